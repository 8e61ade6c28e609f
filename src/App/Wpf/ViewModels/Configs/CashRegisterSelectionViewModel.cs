/*
 * Lets the user pick which NewPay cash register the saved configuration points to. LoadConfig
 * reads the stored NewPayConfig into _config and then starts LoadPosItemsCommand, whose result
 * feeds PosItems and whose count feeds ItemsCount. Items are marked Selected by comparing them
 * with _config.PosKey, so the config has to be loaded before the list is built for the saved
 * register to be preselected. SaveConfig writes the selected key back into _config, persists a
 * copy and closes the window, while Back returns to the previous route. Both first dispose the
 * shared exception-logging subscriptions.
 */
using Autofac;
using Clients.NewPay.Pos;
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
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Clients.NewPay.Models;

namespace Plugin.App.Wpf.ViewModels.Configs;

public class CashRegisterSelectionViewModel : ReactiveObject, IRoutableViewModel
{
    /// <summary>
    /// Holds the four ThrownExceptions subscriptions; SaveConfig and Back dispose it before leaving
    /// the screen.
    /// </summary>
    private readonly CompositeDisposable _disposables;
    private readonly ILogger _logger;
    private readonly BaseConfigurationService<NewPayConfig> _configurationService;
    private readonly IPosClient _posClient;
    private readonly IDialogService _dialogService;
    private readonly ObservableAsPropertyHelper<IEnumerable<PosItem>> _posItems;
    /// <summary>
    /// Set by LoadConfig; LoadPosItems reads its PosKey and SaveConfig dereferences and overwrites
    /// it, so SaveConfig needs LoadConfig to have run first.
    /// </summary>
    private NewPayConfig _config;

    public CashRegisterSelectionViewModel(
        ILogger logger,
        BaseConfigurationService<NewPayConfig> configurationService,
        IScreen screen,
        IPosClient posClient,
        IDialogService dialogService)
    {
        _posClient           = posClient;
        _configurationService = configurationService;
        _dialogService       = dialogService;
        _logger              = logger;

        HostScreen = screen;

        LoadPosItemsCommand = ReactiveCommand.CreateFromObservable(LoadPosItems);
        LoadConfigCommand   = ReactiveCommand.CreateFromObservable(LoadConfig);
        SaveConfigCommand   = ReactiveCommand.CreateFromObservable(SaveConfig);
        BackCommand         = ReactiveCommand.CreateFromObservable(Back);

        // PosItems mirrors the latest list emitted by LoadPosItemsCommand, delivered on the main
        // thread scheduler so bound views update on the UI thread.
        _posItems = LoadPosItemsCommand
            .ToProperty(this, x => x.PosItems, scheduler: RxApp.MainThreadScheduler);

        _disposables = new CompositeDisposable();

        // Each command's failures are only logged; ReactiveUI sends failures with no
        // ThrownExceptions subscriber to its default exception handler instead.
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

        _disposables.Add(BackCommand.ThrownExceptions.Subscribe(ex =>
        {
            _logger.Error(ex, ex.Message);
            return;
        }));

        _disposables.Add(LoadPosItemsCommand.ThrownExceptions.Subscribe(ex =>
        {
            _logger.Error(ex, ex.Message);
            return;
        }));
    }

    /// <summary>
    /// Requires HostScreen to be an AppRouterScreen; the dispatcher lets work started as tasks
    /// reach the view's thread.
    /// </summary>
    public System.Windows.Threading.Dispatcher Dispatcher => ((AppRouterScreen)HostScreen).View.Dispatcher;

    #region Implementation of IRoutableViewModel

    public string UrlPathSegment => nameof(CashRegisterSelectionViewModel);

    public IScreen HostScreen { get; }

    #endregion

    public IViewManager ViewManager { get; }
    public IEnumerable<PosItem> PosItems => _posItems.Value;

    #region Properties

    /// <summary>
    /// Количество касс в системе NewPay.
    /// </summary>
    [Reactive]
    public int ItemsCount { get; set; }

    #endregion

    #region Commands

    /// <summary>
    /// Команда получения списка касс в системе NewPay.
    /// </summary>
    public ReactiveCommand<Unit, IEnumerable<PosItem>> LoadPosItemsCommand { get; }

    /// <summary>
    /// Команда по загрузке настроек.
    /// </summary>
    public ReactiveCommand<Unit, Unit> LoadConfigCommand { get; }

    /// <summary>
    /// Команда по сохранению настроек.
    /// </summary>
    public ReactiveCommand<Unit, Unit> SaveConfigCommand { get; }

    /// <summary>
    /// Команда возврата к предыдущему окну.
    /// </summary>
    public ReactiveCommand<Unit, Unit> BackCommand { get; }

    #endregion

    #region Methods

    public IObservable<IEnumerable<PosItem>> LoadPosItems() =>
        Observable.StartAsync(() => Task.Factory.StartNew(() =>
        {
            // A null list from the client becomes an empty list, so ItemsCount ends up 0 and
            // nothing is selected.
            var items = _posClient.GetPosList()
                ?.Select(item => new PosItem
                {
                    Name     = item.PosName,
                    Key      = item.PosKey,
                    Selected = item.PosKey == _config?.PosKey
                })
                .ToList() ?? Enumerable.Empty<PosItem>().ToList();

            if (items.Any())
            {
                // When no register matches the saved key, the first one is preselected: with
                // registers A, B and C and a saved key D, A becomes Selected.
                if (items.All(item => !item.Selected))
                {
                    items[0].Selected = true;
                }
            }

            // ItemsCount is a reactive property, so it is set through the view's dispatcher rather
            // than from inside the task.
            Dispatcher.Invoke(() => ItemsCount = items?.Count() ?? 0);

            return items;
        }), RxApp.MainThreadScheduler);

    public IObservable<Unit> LoadConfig() =>
        Observable.Start(() =>
        {
            _config = _configurationService.Load();
            // The list is loaded only after _config is assigned, so the saved key can be matched;
            // this load is not awaited, so LoadConfigCommand can complete before the list arrives.
            LoadPosItemsCommand.Execute().RunAsync(CancellationToken.None);
        }, RxApp.MainThreadScheduler);

    public IObservable<Unit> SaveConfig() =>
        Observable.StartAsync(() => Task.Factory.StartNew(() =>
        {
            // If no item is Selected, PosKey becomes null.
            _config.PosKey = PosItems
                .FirstOrDefault(item => item.Selected)?.Key;

            // A fresh NewPayConfig is saved with the server credentials and payment lifetime kept
            // from the loaded config and only PosKey changed.
            var config = new NewPayConfig
            {
                Server              = _config.Server,
                ApiKey              = _config.ApiKey,
                UserToken           = _config.UserToken,
                PosKey              = _config.PosKey,
                PayLifetimeInSecond = _config.PayLifetimeInSecond
            };

            _configurationService.Save(config);

            _dialogService.ShowNotification("Настройка завершена успешно",
                                            "Теперь вы можете принимать оплату\nс помощью NewPay.", "Хорошо");

            // Disposal and closing run on the view's dispatcher because the window belongs to the
            // UI thread.
            Dispatcher.Invoke(() =>
            {
                _disposables.Dispose();
                ((AppRouterScreen) HostScreen).View.Close();
            });
        }), RxApp.MainThreadScheduler);

    public IObservable<Unit> Back() =>
        Observable.StartAsync(() => Task.Factory.StartNew(() =>
        {
            Dispatcher.Invoke(() =>
            {
                _disposables.Dispose();
                // Moves to the previous view in the router's stack, started without waiting for it
                // to finish.
                HostScreen.Router.NavigateBack.Execute().RunAsync(CancellationToken.None);
            });
        }), RxApp.MainThreadScheduler);

    #endregion
}
