/*
 * Runs the plugin against the NewPay stub server on this machine. xUnit builds a new instance for
 * each test, so each test gets its own server on a fresh loopback address. That server accepts key
 * "key" and token "token" and offers two cash registers. Each test also gets a plugin started with
 * no payment types, and Dispose shuts down both. Settings builds a config for that server, and
 * either credential can be swapped to cause a failure.
 */
using System;
using System.Linq;
using System.Net;
using Autofac;
using Clients.NewPay.Models;
using Clients.NewPay.Payment;
using Clients.NewPay.Pos;
using iikoFront;
using NewPayServer;
using Plugin.App.Wpf.ViewModels.Configs;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using ReactiveUI;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Xunit;

namespace Plugin.App.Tests
{
	/// <summary>
	/// Плагин против заглушки NewPay, запущенной на этой машине.
	/// </summary>
	public class NewPayTests : IDisposable
	{
		private readonly string _address = Host.FreeAddress();
		private readonly Server _server;
		private readonly Operations _operations = new Operations(new PaymentType[0], new string[0]);
		private readonly NewPayPlugin _plugin;

		public NewPayTests()
		{
			_server = new Server(_address, "key", "token", new[] { "Касса 1=pos-1", "Касса 2=pos-2" });
			_server.Start();
			_plugin = Host.Start(_operations);
		}

		public void Dispose()
		{
			_plugin.Dispose();
			_server.Dispose();
		}

		private NewPayConfig Settings(string apiKey = "key", string userToken = "token")
		{
			return new NewPayConfig { Server = _address, ApiKey = apiKey, UserToken = userToken, PosKey = "pos-1" };
		}

		[Fact]
		public void SetupChecksAccessAndShowsEachNotice()
		{
			var dialogService = new RecordingDialogService();
			var viewModel = PluginContext.Container.Resolve<NewPayConfiguratorViewModel>(
				new TypedParameter(typeof(IScreen), null),
				new TypedParameter(typeof(IViewManager), null),
				new TypedParameter(typeof(IDialogService), dialogService));

			// Good settings pass without a notice. Each of the three failures below adds one
			// notice, in call order: nothing listening at the address, a key the stub rejects with
			// 401, and a token the stub treats as not activated.
			Assert.True(viewModel.CheckAccessToNewPay(Settings()));
			Assert.Empty(dialogService.Messages);

			var nobody = Settings();
			nobody.Server = Host.FreeAddress();
			Assert.False(viewModel.CheckAccessToNewPay(nobody));
			Assert.False(viewModel.CheckAccessToNewPay(Settings(apiKey: "wrong")));
			Assert.False(viewModel.CheckAccessToNewPay(Settings(userToken: "unknown")));

			Assert.Equal(3, dialogService.Messages.Count);
			Assert.StartsWith("Неудалось получить доступ к сервису.", dialogService.Messages[0]);
			Assert.StartsWith("Система NewPay ответила ошибкой", dialogService.Messages[1]);
			Assert.StartsWith("Система NewPay не активирована.", dialogService.Messages[2]);
		}

		[Fact]
		public void CashRegistersComeFromSavedSettings()
		{
			PluginContext.Container.Resolve<BaseConfigurationService<NewPayConfig>>().Save(Settings());

			var poses = PluginContext.Container.Resolve<IPosClient>().GetPosList();

			Assert.Equal(new[] { "Касса 1:pos-1", "Касса 2:pos-2" }, poses.Select(pos => $"{pos.PosName}:{pos.PosKey}"));
		}

		[Fact]
		public void PaymentIsPaidByOpeningItsQrStringAndCanBeCancelled()
		{
			// NamedParameter passes this config to the constructor parameter named settings, so
			// the client talks to this test's server with these keys.
			var client = PluginContext.Container.Resolve<IPaymentClient>(new NamedParameter("settings", Settings()));

			var paid = client.Create(150).Data;
			Assert.Equal("wait", client.GetState(paid.SaleToken).Data.State);
			// Opening the QR string hits the stub's pay path, which turns a waiting payment into
			// paid.
			new WebClient().DownloadString(paid.QrString);
			Assert.Equal(PaymentResponse.Paid, client.GetState(paid.SaleToken).Data.State);

			var cancelled = client.Create(150).Data;
			// The stub only cancels a payment that is still in wait, as this new one is.
			client.Cancel(cancelled.SaleToken);
			Assert.Equal("cancel", client.GetState(cancelled.SaleToken).Data.State);
		}

		[Fact]
		public void PayFailsWithNoticeWhenNewPayRefuses()
		{
			var settings = PluginContext.Container.Resolve<BaseConfigurationService<NewPayConfig>>();
			// The plugin registered this payment system in the test's Operations when it started.
			var newPay = _operations.PaymentSystems.Single(system => system.PaymentSystemKey == "new_pay_key");

			// Settings are saved before each Pay call, and the test expects Pay to read them from
			// the file at that moment. A null view manager is passed.
			settings.Save(Settings(apiKey: "wrong"));
			Assert.StartsWith("Система NewPay ответила ошибкой",
				Assert.Throws<PaymentActionFailedException>(() => newPay.Pay(150, null)).Message);

			settings.Save(Settings(userToken: "unknown"));
			Assert.StartsWith("Система NewPay не активирована.",
				Assert.Throws<PaymentActionFailedException>(() => newPay.Pay(150, null)).Message);
		}
	}
}
