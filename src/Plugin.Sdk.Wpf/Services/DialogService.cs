/*
 * Opens the plugin's WPF windows on one dedicated STA thread, created on first use.
 * ShowNotification and ShowWindow marshal onto it with Dispatcher.Invoke, which blocks the caller
 * until the delegate returns. For a dialog, that means until the window closes. Navigate instead
 * routes an existing screen to a view model resolved from the Autofac scope.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Autofac;
using Plugin.Sdk.Wpf.Interfaces;
using Plugin.Sdk.Wpf.ViewModels;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Services
{
	/// <inheritdoc />
	public class DialogService : IDialogService
	{
		private readonly ILifetimeScope _scope;
		/// <summary>
		/// Lazy&lt;T&gt; is thread-safe by default, so at most one UI thread starts per
		/// DialogService instance, on the first call that needs it.
		/// </summary>
		private readonly Lazy<Dispatcher> _dispatcher = new Lazy<Dispatcher>(StartUiThread);

		public DialogService(ILifetimeScope scope)
		{
			_scope = scope;
		}

		/// <inheritdoc />
		public void ShowNotification(string title, string message, string buttonText)
		{
			_dispatcher.Value.Invoke(() =>
			{
				var window = AppRouterScreen.CreateWindow(title);
				var button = new Button { Content = buttonText, IsDefault = true };
				button.Click += (sender, args) => window.Close();
				window.Content = new StackPanel
				{
					Margin = new Thickness(20),
					Children = { new TextBlock { Text = message }, button }
				};
				window.ShowDialog();
			});
		}

		/// <inheritdoc />
		public void Navigate<TViewModel>(IScreen screen) where TViewModel : IRoutableViewModel
		{
			// The command's observable does nothing until subscribed; the empty Subscribe starts
			// the navigation.
			screen.Router.Navigate.Execute(_scope.Resolve<TViewModel>(new TypedParameter(typeof(IScreen), screen)))
				.Subscribe();
		}

		/// <inheritdoc />
		public void ShowWindow(Func<IScreen, IRoutableViewModel> createViewModel, bool modal = false)
		{
			_dispatcher.Value.Invoke(() =>
			{
				var screen = new AppRouterScreen();
				screen.Router.Navigate.Execute(createViewModel(screen)).Subscribe();

				if (modal)
				{
					// ShowDialog runs inside Invoke, so a modal ShowWindow returns to its caller
					// only after the window closes.
					screen.View.ShowDialog();
				}
				else
				{
					screen.View.Show();
				}
			});
		}

		/// <summary>
		/// Запускает поток STA, на котором живут все окна плагина.
		/// </summary>
		private static Dispatcher StartUiThread()
		{
			Dispatcher dispatcher = null;
			var started = new ManualResetEventSlim();
			var thread = new Thread(() =>
			{
				dispatcher = Dispatcher.CurrentDispatcher;
				// Process-wide: from here on, ReactiveUI schedules its main-thread work, such as
				// bindings, on this dispatcher.
				RxApp.MainThreadScheduler = new DispatcherScheduler(dispatcher);
				started.Set();
				Dispatcher.Run();
			}) { IsBackground = true };
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			// Waiting on the event guarantees dispatcher has been assigned by the new thread
			// before it is returned.
			started.Wait();

			return dispatcher;
		}
	}
}
