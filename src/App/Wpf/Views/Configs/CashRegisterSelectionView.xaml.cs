/*
 * Shows the view model's list of POS items and their count, and ties the continue and back buttons
 * to its save and back commands. The bindings are created on each activation and released through
 * that activation's CompositeDisposable. Theme resources are applied in the constructor, and the
 * configuration load starts once the control has loaded.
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
using Plugin.App.Models;
using Splat;

namespace Plugin.App.Wpf.Views.Configs
{
	/// <summary>
	/// Логика взаимодействия для CashRegisterSelectionView.xaml
	/// </summary>
	public partial class CashRegisterSelectionView : UserControl, IViewFor<CashRegisterSelectionViewModel>
	{
		public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
			nameof(ViewModel), typeof(CashRegisterSelectionViewModel), typeof(CashRegisterSelectionView));

		public CashRegisterSelectionView()
		{
			InitializeComponent();
			// Bindings are built each time the view is activated and disposed together when it
			// deactivates.
			this.WhenActivated(ViewModelBindingDisposables);
			// If Splat has no ResourceService registered, the null-conditional chain skips theming
			// instead of throwing.
			Locator.Current
				?.GetService<ResourceService>()
				?.SetTheme(Resources);
		}

		public CashRegisterSelectionViewModel ViewModel
		{
			get => (CashRegisterSelectionViewModel)GetValue(ViewModelProperty);
			set => SetValue(ViewModelProperty, value);
		}

		object IViewFor.ViewModel
		{
			get => ViewModel;
			set => ViewModel = (CashRegisterSelectionViewModel)value;
		}

		/// <summary>
		/// ViewModel must already be set here, since it is dereferenced without a null check.
		/// </summary>
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// The load command is started without being awaited and cannot be cancelled.
			ViewModel.LoadConfigCommand.Execute().RunAsync(CancellationToken.None);
		}

		private void ViewModelBindingDisposables(CompositeDisposable disposable)
		{
			this.OneWayBind(ViewModel, x => x.PosItems, x => x.ItemsControl.ItemsSource)
				.DisposeWith(disposable);

			this.OneWayBind(ViewModel, x => x.ItemsCount, x => x.CountRun.Text)
				.DisposeWith(disposable);

			// The count block only appears for longer lists: an ItemsCount of 6 gives Visible,
			// while 5 or fewer gives Collapsed.
			this.OneWayBind(ViewModel, x => x.ItemsCount,
				x => x.CountBlock.Visibility,
				x => x > 5 ? Visibility.Visible : Visibility.Collapsed)
				.DisposeWith(disposable);

			this.BindCommand(ViewModel, x => x.SaveConfigCommand, x => x.ContinueButton)
				.DisposeWith(disposable);

			// The whole control's Visibility follows the save command's IsExecuting stream through
			// TrueToHiddenConverter.
			this.WhenAnyObservable(x => x.ViewModel.SaveConfigCommand.IsExecuting)
				.BindTo(this, x => x.Visibility, null, new TrueToHiddenConverter())
				.DisposeWith(disposable);

			this.BindCommand(ViewModel, x => x.BackCommand, x => x.BackButton)
				.DisposeWith(disposable);
		}
	}
}
