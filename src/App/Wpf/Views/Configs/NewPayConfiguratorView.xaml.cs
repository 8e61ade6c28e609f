/*
 * Edits the server, API key and user token settings through two-way bindings to the view model,
 * and ties the continue and close buttons to its save and close commands. The bindings are created
 * on each activation and disposed with it. On load, the three inputs receive the view model's
 * ViewManager before the configuration load starts, so ViewModel must be assigned by then.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using Plugin.Sdk.Wpf.Converters;
using Plugin.Sdk.Wpf.Services;
using Plugin.App.Wpf.ViewModels.Configs;
using Splat;

namespace Plugin.App.Wpf.Views.Configs
{
	/// <summary>
	/// Логика взаимодействия для NewPayConfiguratorView.xaml
	/// </summary>
	public partial class NewPayConfiguratorView : UserControl, IViewFor<NewPayConfiguratorViewModel>
	{
		public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
			nameof(ViewModel), typeof(NewPayConfiguratorViewModel), typeof(NewPayConfiguratorView));

		public NewPayConfiguratorView()
		{
			InitializeComponent();
			// Bindings live only for the current activation and are released together when it
			// ends.
			this.WhenActivated(ViewModelBindingDisposables);
			// Theming is skipped rather than failing when no ResourceService is registered with
			// Splat.
			Locator.Current
				?.GetService<ResourceService>()
				?.SetTheme(Resources);
		}

		public NewPayConfiguratorViewModel ViewModel
		{
			get => (NewPayConfiguratorViewModel)GetValue(ViewModelProperty);
			set => SetValue(ViewModelProperty, value);
		}

		object IViewFor.ViewModel
		{
			get => ViewModel;
			set => ViewModel = (NewPayConfiguratorViewModel)value;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// The inputs get their ViewManager before loading begins; a missing ViewModel would
			// throw here.
			ServerInput.ViewManager = ViewModel.ViewManager;
			ApiKeyInput.ViewManager = ViewModel.ViewManager;
			UserTokenInput.ViewManager = ViewModel.ViewManager;

			// The load command is started without being awaited and cannot be cancelled.
			ViewModel.LoadConfigCommand.Execute().RunAsync(CancellationToken.None);
		}

		private void ViewModelBindingDisposables(CompositeDisposable disposable)
		{
			// These two-way bindings carry edits back to Server, ApiKey and UserToken and push
			// view-model changes into the inputs.
			this.Bind(ViewModel, x => x.Server, x => x.ServerInput.Text)
				.DisposeWith(disposable);

			this.Bind(ViewModel, x => x.ApiKey, x => x.ApiKeyInput.Text)
				.DisposeWith(disposable);

			this.Bind(ViewModel, x => x.UserToken, x => x.UserTokenInput.Text)
				.DisposeWith(disposable);

			this.BindCommand(ViewModel, x => x.SaveConfigCommand, x => x.ContinueButton)
				.DisposeWith(disposable);

			// The control's Visibility tracks whether saving is running, converted by
			// TrueToHiddenConverter.
			this.WhenAnyObservable(x => x.ViewModel.SaveConfigCommand.IsExecuting)
				.BindTo(this, x => x.Visibility, null, new TrueToHiddenConverter())
				.DisposeWith(disposable);

			this.BindCommand(ViewModel, x => x.CloseCommand, x => x.CloseButton)
				.DisposeWith(disposable);
		}
	}
}
