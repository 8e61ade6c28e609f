/*
 * Checks what the plugin sets up in iikoFront and what its diagnostics report. PressDiagnostics
 * starts the plugin and runs the callback of its Диагностика menu button with a
 * ConsoleViewManager. It returns all console text written while that runs.
 */
using System;
using System.IO;
using System.Linq;
using iikoFront;
using Plugin.App.Services;
using Xunit;

namespace Plugin.App.Tests
{
	public class StartTests
	{
		private static string PressDiagnostics(Operations operations)
		{
			var output = new StringWriter();
			var console = Console.Out;
			// Console output goes to a StringWriter, and the original writer is put back in
			// finally even if the plugin throws.
			Console.SetOut(output);
			try
			{
				using (Host.Start(operations))
				{
					operations.Buttons.Single(button => button.Key == "Диагностика").Value(new ConsoleViewManager());
				}
			}
			finally
			{
				Console.SetOut(console);
			}

			return output.ToString();
		}

		[Fact]
		public void StartRegistersMenuButtonsAndPaymentSystem()
		{
			var operations = new Operations(new PaymentType[0], new string[0]);

			using (Host.Start(operations))
			{
				Assert.Equal(new[] { "NewPay", "Интерфейс", "Диагностика" }, operations.Buttons.Select(button => button.Key));
				Assert.Equal("new_pay_key", operations.PaymentSystems.Single().PaymentSystemKey);
			}

			// Disposing the plugin at the end of the using block must remove its buttons and its
			// payment system.
			Assert.Empty(operations.Buttons);
			Assert.Empty(operations.PaymentSystems);
		}

		[Fact]
		public void DiagnosticsChecksPaymentTypeAndPluginUser()
		{
			// Success needs a payment type keyed new_pay_key and a known user whose PIN is the
			// plugin's own PIN. The second run has neither.
			var configured = PressDiagnostics(new Operations(
				new[] { new PaymentType(new[] { "Наличные", "cash" }), new PaymentType(new[] { "NewPay", "new_pay_key" }) },
				new[] { new GeneralConstantsService().IikoUserPin }));
			Assert.Contains("Настройка типов оплаты: Success", configured);
			Assert.Contains("Настройка пользователя плагина: Success", configured);

			var empty = PressDiagnostics(new Operations(new[] { new PaymentType(new[] { "Наличные", "cash" }) }, new[] { "1111" }));
			Assert.Contains("Настройка типов оплаты: Warning Тип оплаты не создан.", empty);
			Assert.Contains("Настройка пользователя плагина: Warning Не найден пользователь для плагина.", empty);
		}
	}
}
