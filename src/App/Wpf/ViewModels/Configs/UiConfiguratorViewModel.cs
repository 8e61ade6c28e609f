/*
 * Edits two UI settings, dark mode and the speech template switch, stored as UiConfig. LoadConfig
 * reads the stored config and copies both flags into reactive properties on the main thread.
 * SaveConfig writes a new UiConfig built from the current flags and closes the window, and Close
 * closes it without saving. Both dispose the exception-logging subscriptions before the view
 * closes.
 */
using Plugin.App.Models;
using Plugin.App.Wpf.Views.Configs;
using Plugin.Sdk.Services;
using Plugin.Sdk.Wpf;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Plugin.App.Wpf.ViewModels.Configs;

public class UiConfiguratorViewModel : ReactiveObject, IRoutableViewModel
{
    /// <summary>
    /// Owns the three ThrownExceptions subscriptions; SaveConfig and Close dispose it just before
    /// the window closes.
    /// </summary>
    private readonly CompositeDisposable _disposables;
    private readonly ILogger _logger;

    private readonly BaseConfigurationService<UiConfig> _configurationService;
    private readonly IDialogService _dialogService;
    /// <summary>
    /// Set by LoadConfig; SaveConfig builds a new UiConfig from the two properties and does not
    /// read this field.
    /// </summary>
    private UiConfig _config;

    public UiConfiguratorViewModel(
        ILogger logger,
        BaseConfigurationService<UiConfig> configurationService,
        IDialogService dialogService,
        IScreen screen,
        IViewManager viewManager
        )
    {
        HostScreen            = screen;
        _configurationService = configurationService;
        _dialogService        = dialogService;
        ViewManager           = viewManager;
        _logger               = logger;

        LoadConfigCommand = ReactiveCommand.CreateFromObservable(LoadConfig);
        SaveConfigCommand = ReactiveCommand.CreateFromObservable(SaveConfig);
        CloseCommand      = ReactiveCommand.CreateFromObservable(Close);

        _disposables = new CompositeDisposable();

        // Exceptions from loading, saving or closing are only logged, and the user gets no dialog.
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

        _disposables.Add(CloseCommand.ThrownExceptions.Subscribe(ex =>
        {
            _logger.Error(ex, ex.Message);
            return;
        }));
    }

    #region Properties

    /// <summary>
    /// Filled by LoadConfig and read back by SaveConfig; [Reactive] raises change notifications for
    /// bindings.
    /// </summary>
    [Reactive]
    public bool DarkMode { get; set; }

    [Reactive]
    public bool EnableSpeechTemplate { get; set; }

    #endregion

    #region Commands

    /// <summary>
    /// Возвращает объект Dispatcher, который связан с потоком в котором создано текущее представление.
    /// </summary>
    public Dispatcher Dispatcher => ((AppRouterScreen) HostScreen).View.Dispatcher;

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
    public ReactiveCommand<Unit, Unit> CloseCommand { get; }

    #endregion

    #region Implementation of IRoutableViewModel

    public string UrlPathSegment => nameof(UiConfiguratorViewModel);
    public IScreen HostScreen { get; }

    #endregion

    public IViewManager ViewManager { get; }

    #region Methods

    public IObservable<Unit> LoadConfig() =>
        Observable.Start(() =>
        {
            _config = _configurationService.Load();

            // Setting the reactive properties raises change notifications, so the view shows the
            // stored values.
            DarkMode = _config.DarkMode;
            EnableSpeechTemplate = _config.EnableSpeechTemplate;
        }, RxApp.MainThreadScheduler);

    public IObservable<Unit> SaveConfig() =>
        Observable.StartAsync(() => Task.Factory.StartNew(() =>
        {
            // Saves whatever the two properties hold at this moment, even if they are unchanged
            // since loading.
            _configurationService.Save(new UiConfig
            {
                DarkMode             = DarkMode,
                EnableSpeechTemplate = EnableSpeechTemplate
            });

            // Closing must run on the view's dispatcher because this block runs as a task;
            // disposing first ends exception logging for this instance.
            Dispatcher.Invoke(() =>
            {
                _disposables.Dispose();
                ((AppRouterScreen) HostScreen).View.Close();
            });
        }), RxApp.MainThreadScheduler);

    public IObservable<Unit> Close() =>
        Observable.StartAsync(() => Task.Factory.StartNew(() =>
        {
            // Same teardown as after saving, without writing anything.
            Dispatcher.Invoke(() =>
            {
                _disposables.Dispose();
                ((AppRouterScreen) HostScreen).View.Close();
            });
        }), RxApp.MainThreadScheduler);

    #endregion
}
