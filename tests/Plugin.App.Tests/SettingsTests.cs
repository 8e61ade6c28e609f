/*
 * Checks that settings are saved and loaded and how the configurator view models behave. Each test
 * runs inside its own plugin start with an empty settings folder. Resolve asks the container for a
 * view model with null IScreen and IViewManager arguments, since no windows are shown.
 */
using System;
using System.Reactive.Linq;
using Autofac;
using Clients.NewPay.Models;
using Plugin.App.Models;
using Plugin.App.Wpf.ViewModels.Configs;
using Plugin.Sdk.Services;
using ReactiveUI;
using Resto.Front.Api.UI;
using Xunit;

namespace Plugin.App.Tests
{
	public class SettingsTests
	{
		private static TViewModel Resolve<TViewModel>()
		{
			return PluginContext.Container.Resolve<TViewModel>(
				new TypedParameter(typeof(IScreen), null), new TypedParameter(typeof(IViewManager), null));
		}

		[Fact]
		public void ConfigurationLoadsMissingFileAsNewAndSavedOneBack()
		{
			using (Host.Start())
			{
				var service = PluginContext.Container.Resolve<BaseConfigurationService<NewPayConfig>>();
				// No file exists yet, so Load returns a new config whose Server is null.
				Assert.Null(service.Load().Server);

				// A lifetime of 60 differs from the default 300, so the check proves the value was
				// read back from the file.
				service.Save(new NewPayConfig { Server = "http://newpay", ApiKey = "key", UserToken = "token", PosKey = "pos-1", PayLifetimeInSecond = 60 });
				var loaded = service.Load();

				Assert.Equal(new object[] { "http://newpay", "key", "token", "pos-1", 60 },
					new object[] { loaded.Server, loaded.ApiKey, loaded.UserToken, loaded.PosKey, loaded.PayLifetimeInSecond });
			}
		}

		[Fact]
		public void ContinueIsAllowedOnlyWhenServerApiKeyAndUserTokenAreFilled()
		{
			using (Host.Start())
			{
				var viewModel = Resolve<NewPayConfiguratorViewModel>();
				// Starting at true means the first assert shows that the observable sent false as
				// soon as it was subscribed to.
				var canSave = true;
				viewModel.CanSaveConfigObservable.Subscribe(value => canSave = value);
				Assert.False(canSave);

				viewModel.Server = "http://newpay";
				viewModel.ApiKey = "key";
				Assert.False(canSave);

				viewModel.UserToken = "token";
				Assert.True(canSave);

				viewModel.ApiKey = "";
				Assert.False(canSave);
			}
		}

		[Fact]
		public void InterfaceSettingsShowSavedValues()
		{
			using (Host.Start())
			{
				PluginContext.Container.Resolve<BaseConfigurationService<UiConfig>>()
					.Save(new UiConfig { DarkMode = true, EnableSpeechTemplate = true });
				var viewModel = Resolve<UiConfiguratorViewModel>();

				// Wait blocks until the command has finished loading.
				viewModel.LoadConfigCommand.Execute().Wait();

				Assert.True(viewModel.DarkMode);
				Assert.True(viewModel.EnableSpeechTemplate);
			}
		}
	}
}
