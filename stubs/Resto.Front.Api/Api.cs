// Заглушка iiko Resto.Front.Api (API плагинов iikoFront, не раздаётся): только то, что вызывает плагин.
// Настоящую сборку даёт iikoFront; здесь её реализует stubs/iikoFront.
using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
	/// <summary>
	/// Плагин, который создаёт iikoFront.
	/// </summary>
	public interface IFrontPlugin : IDisposable
	{
	}

	/// <summary>
	/// Доступ плагина к iikoFront.
	/// </summary>
	public static class PluginContext
	{
		public static IOperationService Operations { get; set; }
	}

	/// <summary>
	/// Операции iikoFront.
	/// </summary>
	public interface IOperationService
	{
		IReadOnlyList<IPaymentType> GetPaymentTypes();

		string GetPaymentSystemKey(IPaymentType paymentType);

		/// <summary>
		/// Входит пользователем с этим PIN; если такого нет, бросает исключение.
		/// </summary>
		void AuthenticateByPin(string pin);

		/// <summary>
		/// Добавляет кнопку в меню плагинов; Dispose убирает её.
		/// </summary>
		IDisposable AddButtonToPluginsMenu(string caption, Action<IViewManager> callback);

		/// <summary>
		/// Регистрирует платёжную систему; Dispose снимает регистрацию.
		/// </summary>
		IDisposable RegisterPaymentSystem(IPaymentProcessor paymentProcessor);
	}

	/// <summary>
	/// Платёжная система плагина.
	/// </summary>
	public interface IPaymentProcessor
	{
		string PaymentSystemKey { get; }

		string PaymentSystemName { get; }

		/// <summary>
		/// Проводит оплату; при неудаче бросает исключение из Resto.Front.Api.Exceptions.
		/// </summary>
		void Pay(decimal sum, IViewManager viewManager);
	}
}

namespace Resto.Front.Api.Data.Payments
{
	public interface IPaymentType
	{
		string Name { get; }
	}
}

namespace Resto.Front.Api.UI
{
	/// <summary>
	/// Окна iikoFront.
	/// </summary>
	public interface IViewManager
	{
		void ShowOkPopup(string title, string message);

		/// <summary>
		/// Открывает клавиатуру и возвращает введённый текст.
		/// </summary>
		string ShowKeyboard(string initialText);
	}
}

namespace Resto.Front.Api.Exceptions
{
	/// <summary>
	/// Оплата не прошла; iikoFront показывает сообщение кассиру.
	/// </summary>
	public class PaymentActionFailedException : Exception
	{
		public PaymentActionFailedException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Оплату отменили.
	/// </summary>
	public class PaymentActionCancelledException : Exception
	{
	}
}
