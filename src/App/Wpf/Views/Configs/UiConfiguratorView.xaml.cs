/*
 * Code-behind for the interface settings window. UserControl_Loaded runs LoadConfigCommand. While
 * the view is active, the dark-mode and speech-template check boxes are bound two ways, so ticking
 * one writes the value back to the view model. The save and close buttons are bound to their
 * commands. The theme is read once, in the constructor, so a changed stored UiConfig only affects
 * views constructed afterwards.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using Plugin.Sdk.Wpf.Services;
using Plugin.App.Wpf.ViewModels.Configs;
using Splat;

namespace Plugin.App.Wpf.Views.Configs
{
	/// <summary>
	/// Логика взаимодействия для UiConfiguratorView.xaml
	/// </summary>
	public partial class UiConfiguratorView : UserControl, IViewFor<UiConfiguratorViewModel>
	{
		public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
			nameof(ViewModel), typeof(UiConfiguratorViewModel), typeof(UiConfiguratorView));

		public UiConfiguratorView()
		{
			InitializeComponent();
			this.WhenActivated(ViewModelBindingDisposables);
			Locator.Current
				?.GetService<ResourceService>()
				?.SetTheme(Resources);
		}

		public UiConfiguratorViewModel ViewModel
		{
			get => (UiConfiguratorViewModel)GetValue(ViewModelProperty);
			set => SetValue(ViewModelProperty, value);
		}

		object IViewFor.ViewModel
		{
			get => ViewModel;
			set => ViewModel = (UiConfiguratorViewModel)value;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			ViewModel.LoadConfigCommand.Execute().RunAsync(CancellationToken.None);
		}

		private void ViewModelBindingDisposables(CompositeDisposable disposable)
		{
			// IsChecked is a nullable bool while the view model property is bound as its
			// counterpart, so ReactiveUI converts the value in both directions.
			this.Bind(ViewModel, x => x.DarkMode, x => x.DarkModeCheckBox.IsChecked)
				.DisposeWith(disposable);

			this.Bind(ViewModel, x => x.EnableSpeechTemplate, x => x.EnableSpeechTemplateCheckBox.IsChecked)
				.DisposeWith(disposable);

			this.BindCommand(ViewModel, x => x.SaveConfigCommand, x => x.SaveButton)
				.DisposeWith(disposable);

			this.BindCommand(ViewModel, x => x.CloseCommand, x => x.CloseButton)
				.DisposeWith(disposable);
		}
	}
}
