/*
 * Code-behind for the cashier's wait window, shown while a payment is pending. While the view is
 * active, it binds the title, description, timer, status message and cancel caption one way from
 * the view model. It also binds the cancel and force-check buttons to the view model's commands.
 * Every binding goes into one CompositeDisposable, so deactivation releases them all. Theme styles
 * are set once, in the constructor, from a registered ResourceService.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using Plugin.Sdk.Wpf.Services;
using Plugin.App.Wpf.ViewModels.Configs;
using Splat;

namespace Plugin.App.Wpf.Views.Configs
{
	/// <summary>
	/// Логика взаимодействия для NewPayWaitView.xaml
	/// </summary>
	public partial class NewPayWaitView : UserControl, IViewFor<NewPayWaitViewModel>
	{
		public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
			nameof(ViewModel), typeof(NewPayWaitViewModel), typeof(NewPayWaitView));

		public NewPayWaitView()
		{
			InitializeComponent();
			this.WhenActivated(ViewModelBindingDisposables);
			Locator.Current
				?.GetService<ResourceService>()
				?.SetTheme(Resources);
		}

		public NewPayWaitViewModel ViewModel
		{
			get => (NewPayWaitViewModel)GetValue(ViewModelProperty);
			set => SetValue(ViewModelProperty, value);
		}

		object IViewFor.ViewModel
		{
			get => ViewModel;
			set => ViewModel = (NewPayWaitViewModel)value;
		}

		private void ViewModelBindingDisposables(CompositeDisposable disposable)
		{
			this.OneWayBind(ViewModel, x => x.Title, x => x.TitleText.Text)
				.DisposeWith(disposable);

			this.OneWayBind(ViewModel, x => x.Description, x => x.DescriptionText.Text)
				.DisposeWith(disposable);

			// Only minutes and seconds are shown, so a value of 2 minutes 5 seconds reads 02:05,
			// and any hours are dropped.
			this.OneWayBind(ViewModel, x => x.Timer, x => x.TimerText.Text, x => x.ToString(@"mm\:ss"))
				.DisposeWith(disposable);

			this.OneWayBind(ViewModel, x => x.StatusMessage, x => x.StatusText.Text)
				.DisposeWith(disposable);

			this.OneWayBind(ViewModel, x => x.CancelButtonText, x => x.CancelButton.Content)
				.DisposeWith(disposable);

			// BindCommand sets the button's Command, so the button's enabled state follows the
			// command's CanExecute.
			this.BindCommand(ViewModel, x => x.CancelCommand, x => x.CancelButton)
				.DisposeWith(disposable);

			this.BindCommand(ViewModel, x => x.ForceCheckCommand, x => x.ForceCheckButton)
				.DisposeWith(disposable);
		}
	}
}
