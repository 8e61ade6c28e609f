/*
 * NewPay payment system registered with iikoFront. Pay loads the saved NewPay settings, resolves a
 * payment client with them and creates a payment for the sum. Each failure becomes a
 * PaymentActionFailedException with a message for the cashier. It then opens the guest QR window
 * and a modal wait window. Pay returns normally only if the wait window's paid callback ran;
 * otherwise it throws PaymentActionCancelledException.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using Autofac;
using Clients.NewPay.Models;
using Clients.NewPay.Payment;
using Plugin.App.Wpf.ViewModels.Configs;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.App.Services
{
	/// <summary>
	/// Платёжная система NewPay: гость оплачивает по QR-коду.
	/// </summary>
	public class NewPayPaymentProcessor : IPaymentProcessor
	{
		private readonly ILogger _logger;
		private readonly BaseConfigurationService<NewPayConfig> _configurationService;
		private readonly IDialogService _dialogService;

		public NewPayPaymentProcessor(ILogger logger,
			BaseConfigurationService<NewPayConfig> configurationService,
			IDialogService dialogService)
		{
			_logger = logger;
			_configurationService = configurationService;
			_dialogService = dialogService;
		}

		/// <inheritdoc />
		public string PaymentSystemKey => "new_pay_key";

		/// <inheritdoc />
		public string PaymentSystemName => "NewPay";

		/// <inheritdoc />
		public void Pay(decimal sum, IViewManager viewManager)
		{
			// Settings are loaded on every payment, so a saved change applies to the next one. The
			// name settings must match PaymentClient's constructor parameter.
			var paymentClient = PluginContext.Container.Resolve<IPaymentClient>(
				new NamedParameter("settings", _configurationService.Load()));
			var response = paymentClient.Create(sum);

			// RestSharp reports status 0 when no HTTP response arrived at all, for example on a
			// network failure. This case is checked first so it gets its own message.
			if ((int) response.StatusCode == default)
			{
				throw new PaymentActionFailedException("Неудалось получить доступ к сервису.\nПроверьте доступ к сети интернет.");
			}

			if (!response.IsSuccessStatusCode)
			{
				throw new PaymentActionFailedException("Система NewPay ответила ошибкой попробуйте еще раз.");
			}

			// A success status whose body lacks data or a sale token cannot be tracked or
			// cancelled, so the payment stops here.
			if (response.Data?.SaleToken == null)
			{
				throw new PaymentActionFailedException("Система NewPay не активирована. Проверьте настройки NewPay.");
			}

			if (!WaitForPayment(sum, paymentClient, response.Data))
			{
				throw new PaymentActionCancelledException();
			}
		}

		/// <summary>
		/// Показывает гостю QR-код, кассиру окно ожидания и ждёт, пока платёж оплатят или отменят.
		/// </summary>
		/// <returns>Платёж оплачен.</returns>
		private bool WaitForPayment(decimal sum, IPaymentClient paymentClient, PaymentResponse payment)
		{
			// Captured by the paid callback and read only after the modal wait window has closed.
			var paid = false;
			GuestQrViewModel guestQr = null;
			// Polls the payment state. A failed request has null Data and counts as not paid, and
			// only the exact state paid matches.
			Func<bool> isPaid = () => paymentClient.GetState(payment.SaleToken).Data?.State == PaymentResponse.Paid;

			// Invoke runs this synchronously, so guestQr is assigned before the wait window opens
			// and its callbacks use it.
			_dialogService.ShowWindow(screen => guestQr = new GuestQrViewModel(_logger, screen, payment.QrString));
			// The sum is formatted with two decimals, so 150.5 shows as 150.50, using the current
			// culture's separator.
			_dialogService.ShowWindow(screen => new NewPayWaitViewModel(_logger, screen,
				"Оплата NewPay",
				$"Гость оплачивает {sum:0.00} ₽ по QR-коду.",
				"Отменить",
				isPaid,
				isPaid,
				() =>
				{
					// The Cancel response is not checked; the guest view switches to Cancel either
					// way.
					paymentClient.Cancel(payment.SaleToken);
					guestQr.SetCancelStateCommand.Execute().RunAsync(CancellationToken.None);
				},
				() =>
				{
					paid = true;
					guestQr.SetPaidStateCommand.Execute().RunAsync(CancellationToken.None);
				}), modal: true);

			// Reached only after the modal wait window closes; the result is true only if the paid
			// callback ran.
			return paid;
		}
	}
}
