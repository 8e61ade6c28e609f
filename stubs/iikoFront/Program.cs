// Заглушка iikoFront (кассовая программа iiko, хост плагинов; на Windows): консольная программа, которая
// даёт плагину типы оплаты и PIN пользователей из командной строки, создаёт его и выполняет команды:
// menu — кнопки меню плагинов, press N — нажать кнопку, pay КЛЮЧ СУММА — оплатить, quit — выйти.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Security.Authentication;
using Plugin.App;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.UI;

namespace iikoFront
{
	public static class Program
	{
		/// <param name="args">"Тип оплаты=ключ платёжной системы" для каждого типа оплаты, иначе PIN пользователя.</param>
		public static void Main(string[] args)
		{
			var operations = new Operations(
				args.Where(arg => arg.Contains("=")).Select(arg => new PaymentType(arg.Split('='))),
				args.Where(arg => !arg.Contains("=")));
			var viewManager = new ConsoleViewManager();
			Resto.Front.Api.PluginContext.Operations = operations;

			using (new NewPayPlugin())
			{
				Console.WriteLine("Команды: menu, press N, pay КЛЮЧ СУММА, quit");
				string line;
				while ((line = Console.ReadLine()) != null && line != "quit")
				{
					var words = line.Split(' ');
					try
					{
						if (words[0] == "menu")
						{
							Console.WriteLine(string.Join("\n", operations.Buttons.Select((button, index) => $"{index}. {button.Key}")));
						}
						else if (words[0] == "press")
						{
							operations.Buttons[int.Parse(words[1])].Value(viewManager);
						}
						else if (words[0] == "pay")
						{
							operations.PaymentSystems.Single(system => system.PaymentSystemKey == words[1])
								.Pay(decimal.Parse(words[2], CultureInfo.InvariantCulture), viewManager);
							Console.WriteLine("Оплачено");
						}
					}
					catch (Exception e)
					{
						Console.WriteLine($"{e.GetType().Name}: {e.Message}");
					}
				}
			}
		}
	}

	public class PaymentType : IPaymentType
	{
		public PaymentType(string[] nameAndKey)
		{
			Name = nameAndKey[0];
			PaymentSystemKey = nameAndKey[1];
		}

		public string Name { get; }

		public string PaymentSystemKey { get; }
	}

	/// <summary>
	/// Операции iikoFront в памяти.
	/// </summary>
	public class Operations : IOperationService
	{
		private readonly List<PaymentType> _paymentTypes;
		private readonly List<string> _pins;

		public Operations(IEnumerable<PaymentType> paymentTypes, IEnumerable<string> pins)
		{
			_paymentTypes = paymentTypes.ToList();
			_pins = pins.ToList();
		}

		/// <summary>
		/// Меню плагинов: подпись и действие кнопки.
		/// </summary>
		public List<KeyValuePair<string, Action<IViewManager>>> Buttons { get; } = new List<KeyValuePair<string, Action<IViewManager>>>();

		public List<IPaymentProcessor> PaymentSystems { get; } = new List<IPaymentProcessor>();

		public IReadOnlyList<IPaymentType> GetPaymentTypes() => _paymentTypes;

		public string GetPaymentSystemKey(IPaymentType paymentType) => ((PaymentType)paymentType).PaymentSystemKey;

		public void AuthenticateByPin(string pin)
		{
			if (!_pins.Contains(pin))
			{
				throw new AuthenticationException("Нет пользователя с таким PIN.");
			}
		}

		public IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback)
		{
			var button = new KeyValuePair<string, Action<IViewManager>>(caption, callback);
			Buttons.Add(button);
			return Disposable.Create(() => Buttons.Remove(button));
		}

		public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor)
		{
			PaymentSystems.Add(paymentProcessor);
			return Disposable.Create(() => PaymentSystems.Remove(paymentProcessor));
		}
	}

	/// <summary>
	/// Окна iikoFront в консоли.
	/// </summary>
	public class ConsoleViewManager : IViewManager
	{
		public void ShowOkPopup(string title, string message)
		{
			// Prints and returns at once, while iikoFront shows a popup window that the user
			// closes with OK.
			Console.WriteLine($"[{title}]\n{message}");
		}

		public string ShowKeyboard(string initialText)
		{
			Console.Write($"Введите текст [{initialText}]: ");
			// Reads a console line instead of showing iikoFront's on-screen keyboard; at end of
			// input, ReadLine gives null.
			return Console.ReadLine();
		}
	}
}
