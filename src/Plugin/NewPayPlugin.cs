/*
 * Plugin entry point created by iikoFront. The constructor builds an Autofac container holding the
 * logger, settings storage, NewPay clients, dialog service, view models and payment processor, and
 * stores it in PluginContext.Container. It then maps each view model to its view in Splat, so
 * AppRouterScreen can resolve views. Finally it registers the payment processor and three
 * plugins-menu buttons with the host. The container and every host registration go into one
 * CompositeDisposable, which Dispose releases.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Disposables;
using Autofac;
using Clients.NewPay.Models;
using Clients.NewPay.Payment;
using Clients.NewPay.Pos;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Services;
using Plugin.App.Wpf.ViewModels.Configs;
using Plugin.App.Wpf.Views.Configs;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.Services;
using ReactiveUI;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using Splat;

namespace Plugin.App
{
	/// <summary>
	/// Плагин NewPay, который создаёт iikoFront.
	/// </summary>
	public sealed class NewPayPlugin : IFrontPlugin
	{
		private readonly CompositeDisposable _registrations = new CompositeDisposable();

		public NewPayPlugin()
		{
			var constantsService = new GeneralConstantsService();
			var builder = new ContainerBuilder();

			builder.RegisterInstance(constantsService).As<IGeneralConstantsService>();
			// The log file is AppData/ProjectName/logs/plugin.log, in the same folder as the XML
			// settings files of BaseConfigurationService.
			builder.RegisterInstance(new LoggerConfiguration()
				.WriteTo.File(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
					constantsService.ProjectName, "logs", "plugin.log"))
				.CreateLogger()).As<Serilog.ILogger>();
			builder.RegisterInstance(Resto.Front.Api.PluginContext.Operations).As<IOperationService>();
			builder.RegisterType<DiagnosticService>().As<IDiagnosticService>();
			// SingleInstance on the open generic gives one shared instance per closed type: one
			// for NewPayConfig and another for UiConfig.
			builder.RegisterGeneric(typeof(BaseConfigurationService<>)).SingleInstance();
			// No NewPayConfig is registered, so resolving IPaymentClient needs a parameter named
			// settings, as NewPayPaymentProcessor passes.
			builder.RegisterType<PaymentClient>().As<IPaymentClient>();
			// The saved NewPayConfig is read from disk on each resolve, so a new PosClient always
			// uses the latest stored settings.
			builder.Register(context => new PosClient(context.Resolve<BaseConfigurationService<NewPayConfig>>().Load()))
				.As<IPosClient>();
			// One DialogService instance means one Lazy dispatcher, so every plugin window shares
			// the same UI thread.
			builder.RegisterType<DialogService>().As<IDialogService>().SingleInstance();
			builder.RegisterType<NewPayConfiguratorViewModel>();
			builder.RegisterType<CashRegisterSelectionViewModel>();
			builder.RegisterType<UiConfiguratorViewModel>();
			builder.RegisterType<NewPayPaymentProcessor>();

			var container = PluginContext.Container = builder.Build();
			_registrations.Add(container);

			// Each factory creates a new view on every lookup, so every window gets its own view
			// instance.
			Locator.CurrentMutable.Register(() => new NewPayConfiguratorView(), typeof(IViewFor<NewPayConfiguratorViewModel>));
			Locator.CurrentMutable.Register(() => new CashRegisterSelectionView(), typeof(IViewFor<CashRegisterSelectionViewModel>));
			Locator.CurrentMutable.Register(() => new UiConfiguratorView(), typeof(IViewFor<UiConfiguratorViewModel>));
			Locator.CurrentMutable.Register(() => new NewPayWaitView(), typeof(IViewFor<NewPayWaitViewModel>));
			Locator.CurrentMutable.Register(() => new GuestQrView(), typeof(IViewFor<GuestQrViewModel>));
			// The delegate loads UiConfig from disk each time a view calls SetTheme, and resolves
			// the service from the container only then.
			Locator.CurrentMutable.RegisterConstant(new ResourceService(
				() => container.Resolve<BaseConfigurationService<UiConfig>>().Load().DarkMode));

			var operations = container.Resolve<IOperationService>();
			var dialogService = container.Resolve<IDialogService>();

			// Opens a non-modal window. Its view model is resolved with the new screen and the
			// host's view manager as typed constructor parameters.
			void ShowWindow<TViewModel>(IViewManager viewManager) where TViewModel : IRoutableViewModel =>
				dialogService.ShowWindow(screen => container.Resolve<TViewModel>(
					new TypedParameter(typeof(IScreen), screen), new TypedParameter(typeof(IViewManager), viewManager)));

			_registrations.Add(operations.RegisterPaymentSystem(container.Resolve<NewPayPaymentProcessor>()));
			_registrations.Add(operations.AddButtonToPluginsMenu("NewPay", ShowWindow<NewPayConfiguratorViewModel>));
			_registrations.Add(operations.AddButtonToPluginsMenu("Интерфейс", ShowWindow<UiConfiguratorViewModel>));
			// Shows a host popup with one line per item, formatted as Name: Status Information,
			// where Status prints as Success or Warning.
			_registrations.Add(operations.AddButtonToPluginsMenu("Диагностика", viewManager =>
				viewManager.ShowOkPopup("Диагностика", string.Join("\n", container.Resolve<IDiagnosticService>()
					.GetDiagnosticItems()
					.Select(item => $"{item.Name}: {item.Status} {item.Information}")))));
		}

		public void Dispose()
		{
			_registrations.Dispose();
		}
	}
}
