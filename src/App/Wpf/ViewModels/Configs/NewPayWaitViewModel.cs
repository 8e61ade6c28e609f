/*
 * Shows a payment-waiting screen that polls caller-supplied callbacks until the payment finishes
 * or is cancelled, then runs the matching callback and closes the host view. One timer adds a
 * second to Timer every second to show elapsed time. A second timer calls isComplete every 5
 * seconds, after a 10-second delay, and runs CompleteCommand when it returns true. ForceCheck lets
 * the user query isForceComplete on demand. Cancel and Complete share the _finished flag, so only
 * the first of them to run acts. The one that acts disposes all subscriptions, which also stops
 * both timers.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Threading;
using Plugin.App.Enums;
using Plugin.App.Interfaces;
using QRCoder;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Resto.Front.Api;
using Plugin.Sdk.Wpf.ViewModels;
using Serilog;

namespace Plugin.App.Wpf.ViewModels.Configs
{
	public class NewPayWaitViewModel : ReactiveObject, IRoutableViewModel
	{
		private readonly CompositeDisposable _disposables;
		private readonly ILogger _logger;
		private readonly IPurchaseService _purchaseService;

		private readonly Func<bool> _isComplete;
		private readonly Func<bool> _isForceComplete;
		private readonly Action _onCancel;
		private readonly Action _onComplete;
		/// <summary>
		/// Holds 0 while waiting; whichever of Cancel or Complete runs first sets it to 1
		/// atomically.
		/// </summary>
		private int _finished;

		public NewPayWaitViewModel(ILogger logger,
			IScreen screen,
			string title,
			string description,
			string cancelButtonText,
			Func<bool> isComplete,
			Func<bool> isForceComplete,
			Action onCancel,
			Action onComplete)
		{
			_logger = logger;
			_isComplete = isComplete;
			_isForceComplete = isForceComplete;
			_onCancel = onCancel;
			_onComplete = onComplete;
			Title = title;
			Description = description;
			CancelButtonText = cancelButtonText;
			StatusMessage = string.Empty;

			HostScreen = screen;

			CancelCommand = ReactiveCommand.CreateFromObservable(Cancel);
			CompleteCommand = ReactiveCommand.CreateFromObservable(Complete);
			ForceCheckCommand = ReactiveCommand.CreateFromObservable(ForceCheck);

			_disposables = new CompositeDisposable();

			_disposables.Add(
				CancelCommand.ThrownExceptions
					.Subscribe(ex =>
					{
						logger.Error(ex, ex.Message);
					})
			);
			_disposables.Add(
				CompleteCommand.ThrownExceptions
					.Subscribe(ex =>
					{
						logger.Error(ex, ex.Message);
					})
			);
			_disposables.Add(
				Observable
					.Timer(TimeSpan.FromSeconds(0), TimeSpan.FromSeconds(1), RxApp.MainThreadScheduler)
					.Subscribe(_ =>
					{
						// The first tick comes at 0 s, so Timer reads 00:00:01 right after
						// construction and then grows by one second per tick on the main thread.
						Timer = Timer.Add(TimeSpan.FromSeconds(1));
					})
			);
			_disposables.Add(
				Observable
					.Timer(TimeSpan.FromSeconds(10), TimeSpan.FromSeconds(5), RxApp.MainThreadScheduler)
					.Subscribe(x =>
					{
						// Polling runs on the thread pool so a slow isComplete does not block the
						// UI. An exception is logged, and the next tick polls again.
						Task.Run(() =>
						{
							try
							{
								if (_isComplete.Invoke())
								{
									// RunAsync subscribes to the cold Execute() observable so the
									// command actually runs; its result is not awaited. If Cancel
									// already set _finished, Complete does nothing.
									CompleteCommand.Execute().RunAsync(CancellationToken.None);
								}
							}
							catch (Exception e)
							{
								logger.Error(e, e.Message);
							}
						});
					})
			);
		}

		[Reactive]
		public DateTime LastForce { get; set; }

		[Reactive]
		public string Title { get; set; }

		[Reactive]
		public string Description { get; set; }

		[Reactive]
		public string CancelButtonText { get; set; }

		[Reactive]
		public TimeSpan Timer { get; set; }

		[Reactive]
		public string StatusMessage { get; set; }

		[Reactive]
		public DrawingImage QrCodeSource { get; set; }

		public Dispatcher Dispatcher => (this.HostScreen as AppRouterScreen).View.Dispatcher;

		public string UrlPathSegment => nameof(NewPayWaitViewModel);

		public IScreen HostScreen { get; }

		public ReactiveCommand<Unit, Unit> CancelCommand { get; }

		public ReactiveCommand<Unit, Unit> ForceCheckCommand { get; }

		public ReactiveCommand<Unit, Unit> CompleteCommand { get; }

		public IObservable<Unit> Cancel()
		{
			return Observable.StartAsync(() => Task.Factory.StartNew(() =>
			{
				// Interlocked.Exchange returns the old value, so only the first caller sees 0. For
				// example, a poll that completes just after a cancel click sees 1 and skips
				// everything.
				if (Interlocked.Exchange(ref _finished, 1) == 0)
				{
					Dispatcher.Invoke(() =>
					{
						StatusMessage = "Отмена";
					});
					// The short pause (300 ms here, 250 ms in Complete) keeps the status text on
					// screen before the callback runs and the view closes.
					Thread.Sleep(300);
					// The callback runs on another pool thread. If it throws, the error is logged
					// and the view is still closed afterwards.
					Task.Run(() =>
					{
						try
						{
							_onCancel.Invoke();
						}
						catch (Exception e)
						{
							_logger.Error(e, e.Message);
						}

						Dispatcher.Invoke(() =>
						{
							try
							{
								(this.HostScreen as AppRouterScreen).View.Close();
							}
							finally
							{
								_disposables.Dispose();
							}
						});
					});
				}
			}), RxApp.MainThreadScheduler);
		}

		public IObservable<Unit> Complete()
		{
			return Observable.StartAsync(() => Task.Factory.StartNew(() =>
			{
				if (Interlocked.Exchange(ref _finished, 1) == 0)
				{
					Dispatcher.Invoke(() =>
					{
						StatusMessage = "Готово";
					});
					Thread.Sleep(250);
					Task.Run(() =>
					{
						try
						{
							_onComplete.Invoke();
						}
						catch (Exception e)
						{
							_logger.Error(e, e.Message);
						}

						Dispatcher.Invoke(() =>
						{
							try
							{
								(this.HostScreen as AppRouterScreen).View.Close();
							}
							finally
							{
								_disposables.Dispose();
							}
						});
					});
				}
			}), RxApp.MainThreadScheduler);
		}

		public IObservable<Unit> ForceCheck()
		{
			return Observable.StartAsync(() => Task.Factory.StartNew(() =>
			{
				try
				{
					Dispatcher.Invoke(() =>
					{
						// Records the time of the latest manual check; CanForceCheck measures from
						// a value like this.
						LastForce = DateTime.Now;
					});
					// isForceComplete runs on the worker thread. Exceptions from it or from the
					// dispatcher call are logged and do not fault the command.
					if (_isForceComplete())
					{
						CompleteCommand.Execute().RunAsync(CancellationToken.None);
					}
				}
				catch (Exception e)
				{
					_logger.Error(e, e.Message);
				}
			}), RxApp.MainThreadScheduler);
		}

		public bool CanForceCheck(DateTime lastForce)
		{
			// Returns true until 10 seconds after lastForce, inclusive. For a lastForce of
			// 12:00:00, this is true through 12:00:10 and false afterwards.
			return lastForce.AddSeconds(10) >= DateTime.Now;
		}
	}
}
