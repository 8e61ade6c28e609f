/*
 * Shows a QR code built from the string passed to the constructor and lets the host move it
 * through a waiting state and then a paid or cancelled state before closing the window. Each
 * command wraps its work in Observable.StartAsync over a thread-pool task, so the work runs off
 * the UI thread. Every property change is sent back through Dispatcher.Invoke on the host view's
 * dispatcher. After the paid or cancel state is shown, the view closes and the error-logging
 * subscriptions are disposed. Command failures are only logged.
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
	public class GuestQrViewModel : ReactiveObject, IRoutableViewModel
	{
		private readonly CompositeDisposable _disposables;
		private readonly ILogger _logger;
		private readonly string _qrCodeString;

		public GuestQrViewModel(ILogger logger,
			IScreen screen,
			string qrCodeString)
		{
			_qrCodeString = qrCodeString;
			_logger = logger;
			HostScreen = screen;

			// The commands are created before the ThrownExceptions subscriptions below, which log
			// any error from the command observables.
			GenerateQrCodeCommand = ReactiveCommand.CreateFromObservable(GenerateQrCode);
			SetPaidStateCommand = ReactiveCommand.CreateFromObservable(SetPaidState);
			SetCancelStateCommand = ReactiveCommand.CreateFromObservable(SetCancelState);

			_disposables = new CompositeDisposable();

			_disposables.Add(
				GenerateQrCodeCommand.ThrownExceptions
					.Subscribe(ex =>
					{
						logger.Error(ex, ex.Message);
					})
			);
			_disposables.Add(
				SetPaidStateCommand.ThrownExceptions
					.Subscribe(ex =>
					{
						logger.Error(ex, ex.Message);
					})
			);
			_disposables.Add(
				SetCancelStateCommand.ThrownExceptions
					.Subscribe(ex =>
					{
						logger.Error(ex, ex.Message);
					})
			);
		}

		[Reactive]
		public DrawingImage QrCodeSource { get; set; }

		[Reactive]
		public GuestQrViewState State { get; set; }

		/// <summary>
		/// Looked up on each access by casting HostScreen to AppRouterScreen, so the host screen
		/// must be an AppRouterScreen with a view.
		/// </summary>
		public Dispatcher Dispatcher => (this.HostScreen as AppRouterScreen).View.Dispatcher;

		public string UrlPathSegment => nameof(GuestQrViewModel);

		public IScreen HostScreen { get; }

		public ReactiveCommand<Unit, Unit> GenerateQrCodeCommand { get; }

		public ReactiveCommand<Unit, Unit> SetPaidStateCommand { get; }

		public ReactiveCommand<Unit, Unit> SetCancelStateCommand { get; }

		public IObservable<Unit> GenerateQrCode()
		{
			return Observable.StartAsync(() => Task.Factory.StartNew(() =>
			{
				var qrCodeGenerator = new QRCodeGenerator();
				// ECC level L is the lowest error-correction level, which gives the smallest
				// symbol for a given string.
				var qrCodeData = qrCodeGenerator.CreateQrCode(_qrCodeString, QRCodeGenerator.ECCLevel.L);
				var qrCode = new XamlQRCode(qrCodeData);

				Dispatcher.Invoke(() =>
				{
					// Wait is set in the same dispatcher call as the image, so the view sees the
					// state and the picture change together.
					State = GuestQrViewState.Wait;
					// Draws 10 pixels per module, with opaque black modules on a fully transparent
					// background, and no quiet zone (the last argument is false).
					QrCodeSource = qrCode.GetGraphic(10, "#FF000000", "#00FFFFFF", false);
				});
			}), RxApp.MainThreadScheduler);
		}

		public IObservable<Unit> SetPaidState()
		{
			return Observable.StartAsync(() => Task.Factory.StartNew(() =>
			{
				// The paid state stays visible for 5 seconds before closing, while the cancel
				// state in SetCancelState stays for 3.
				SetStateAndClose(GuestQrViewState.Paid, TimeSpan.FromSeconds(5));
			}), RxApp.MainThreadScheduler);
		}

		public IObservable<Unit> SetCancelState()
		{
			return Observable.StartAsync(() => Task.Factory.StartNew(() =>
			{
				SetStateAndClose(GuestQrViewState.Cancel, TimeSpan.FromSeconds(3));
			}), RxApp.MainThreadScheduler);
		}

		private void SetStateAndClose(GuestQrViewState state,
			TimeSpan sleepBeforeClose)
		{
			Dispatcher.Invoke(() =>
			{
				State = state;
			});
			// The sleep blocks the pool thread started by Task.Factory.StartNew, not the UI
			// thread, so the dispatcher can still render the new state during the pause.
			Thread.Sleep(sleepBeforeClose);
			Dispatcher.Invoke(() =>
			{
				try
				{
					(this.HostScreen as AppRouterScreen).View.Close();
				}
				finally
				{
					// Disposing in finally drops the logging subscriptions even if closing the
					// view throws.
					_disposables.Dispose();
				}
			});
		}
	}
}
