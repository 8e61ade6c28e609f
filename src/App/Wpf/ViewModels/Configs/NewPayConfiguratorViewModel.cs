/*
 * Edits the NewPay server address, API key and user token as the first step of NewPay setup.
 * LoadConfig copies the stored values into the bound properties and keeps the whole config in
 * _config. SaveConfig builds a new config from the edited fields plus PosKey and
 * PayLifetimeInSecond taken from _config, so LoadConfig must run first. Saving is gated by
 * CanSaveConfigObservable and then by a live request through CheckAccessToNewPay before anything
 * is written. On success the config is persisted and the dialog service navigates to
 * CashRegisterSelectionViewModel.
 */
using Autofac;
using Clients.NewPay;
using Clients.NewPay.Payment;
using Plugin.App.Wpf.Views.Configs;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Threading;
using Clients.NewPay.Models;
using Serilog;

namespace Plugin.App.Wpf.ViewModels.Configs;

public class NewPayConfiguratorViewModel : ReactiveObject, IRoutableViewModel
{
    private readonly CompositeDisposable _disposables;
    private readonly ILogger _logger;

    private readonly BaseConfigurationService<NewPayConfig> _configurationService;
    private readonly IDialogService _dialogService;
    private NewPayConfig _config;

    public IObservable<bool> CanSaveConfigObservable { get; }

    public NewPayConfiguratorViewModel(
        ILogger logger,
        BaseConfigurationService<NewPayConfig> configurationService,
        IScreen screen,
        IViewManager viewManager,
        IDialogService dialogService)
    {
        HostScreen            = screen;
        _configurationService = configurationService;
        ViewManager           = viewManager;
        _dialogService        = dialogService;
        _logger               = logger;

        // Re-evaluated whenever any of the three fields changes. For example, Server "s", ApiKey
        // "" and UserToken "t" yield false, which disables SaveConfigCommand.
        CanSaveConfigObservable = this
            .WhenAnyValue(x => x.Server, x=>x.ApiKey, x=>x.UserToken)
            .Select(value => CanSaveConfig(value.Item1, value.Item2, value.Item3));

        LoadConfigCommand = ReactiveCommand.CreateFromObservable(LoadConfig);
        SaveConfigCommand = ReactiveCommand.CreateFromObservable(SaveConfig, CanSaveConfigObservable);

        _disposables = new CompositeDisposable();

        // Failures of either command are only logged; the only dialogs the user sees here come
        // from CheckAccessToNewPay.
        _disposables.Add(LoadConfigCommand.ThrownExceptions.Subscribe(ex =>
        {
            _logger.Error(ex, ex.Message);
            return;
        }));

        _disposables.Add(SaveConfigCommand.ThrownExceptions.Subscribe(ex =>
        {
            _logger.Error(ex, ex.Message);
            return;
        }));
    }

    #region Properties

    /// <summary>
    /// Адрес сервера NewPay.
    /// </summary>
    [Reactive]
    public string Server { get; set; }

    /// <summary>
    /// ApiKey.
    /// </summary>
    [Reactive]
    public string ApiKey { get; set; }

    /// <summary>
    /// UserToken.
    /// </summary>
    [Reactive]
    public string UserToken { get; set; }

    #endregion

    #region Commands

    /// <summary>
    /// Возвращает объект Dispatcher, который связан с потоком в котором создано текущее представление.
    /// </summary>
    public Dispatcher Dispatcher => ((AppRouterScreen)HostScreen).View.Dispatcher;

    /// <summary>
    /// Команда по загрузке настроек.
    /// </summary>
    public ReactiveCommand<Unit, Unit> LoadConfigCommand { get; }

    /// <summary>
    /// Команда по сохранению настроек.
    /// </summary>
    public ReactiveCommand<Unit, Unit> SaveConfigCommand { get; }
    /// <summary>
    /// Команда закрытия окна.
    /// </summary>
    public ReactiveCommand<Unit, Unit> CloseCommand =>
        ReactiveCommand.Create(((AppRouterScreen)HostScreen).View.Close);

    #endregion

    #region Implementation of IRoutableViewModel

    public string UrlPathSegment => nameof(NewPayConfiguratorViewModel);

    public IScreen HostScreen { get; }

    #endregion

    public IViewManager ViewManager { get; }

    #region Methods

    public IObservable<Unit> LoadConfig() =>
        Observable.Start(() =>
        {
            // Kept whole so SaveConfig can carry over PosKey and PayLifetimeInSecond, which this
            // screen does not edit.
            _config = _configurationService.Load();

            // Assigning the reactive properties on the main thread updates the view and re-runs
            // the CanSaveConfig check.
            Server    = _config.Server;
            ApiKey    = _config.ApiKey;
            UserToken = _config.UserToken;
        }, RxApp.MainThreadScheduler);

    public IObservable<Unit> SaveConfig() =>
        Observable.StartAsync(() => Task.Factory.StartNew(() =>
        {
            var config = new NewPayConfig
            {
                Server              = Server,
                ApiKey              = ApiKey,
                UserToken           = UserToken,
                PosKey              = _config.PosKey,
                PayLifetimeInSecond = _config.PayLifetimeInSecond
            };

            // A failed check stops here after its dialog has been shown, so the stored config
            // stays unchanged and the user remains on this screen.
            if (!CheckAccessToNewPay(config))
            {
                return;
            }

            _configurationService.Save(config);

            // Navigation touches the view, so it is marshalled from the task to the view's
            // dispatcher.
            Dispatcher.Invoke(() => _dialogService.Navigate<CashRegisterSelectionViewModel>(HostScreen));
        }), RxApp.MainThreadScheduler);

    /// <summary>
    /// All three values must be non-null and non-empty; a value made only of spaces passes.
    /// </summary>
    internal bool CanSaveConfig(string server, string apiKey, string userToken)
    {
        if (string.IsNullOrEmpty(server))
        {
            return false;
        }

        if (string.IsNullOrEmpty(apiKey))
        {
            return false;
        }

        if (string.IsNullOrEmpty(userToken))
        {
            return false;
        }

        return true;
    }

    internal bool CheckAccessToNewPay(NewPayConfig config)
    {
        // Builds a payment client from the candidate config, passed as its settings parameter, so
        // the check uses the entered credentials rather than the stored ones.
        var paymentClient = PluginContext.Container.Resolve<IPaymentClient>(new NamedParameter("settings", config));
        var response      = paymentClient.Create(100);

        // A status code of 0 means no HTTP status was obtained, which the dialog reports as a
        // network problem.
        if ((int) response.StatusCode == default)
        {
            _dialogService.ShowNotification("Ошибка", "Неудалось получить доступ к сервису.\nПроверьте доступ к сети интернет.", "Назад");

            return false;
        }

        if (!response.IsSuccessStatusCode)
        {
            _dialogService.ShowNotification("Ошибка", "Система NewPay ответила ошибкой попробуйте еще раз.", "Назад");
            return false;
        }

        // A successful response without a SaleToken is reported as NewPay not being activated.
        if (response.Data?.SaleToken == null)
        {
            _dialogService.ShowNotification("Ошибка", "Система NewPay не активирована. Вернитесь на предыдущий шаг и проверьте корректность введенных данных.", "Назад");
            return false;
        }

        return true;
    }

    #endregion
}
