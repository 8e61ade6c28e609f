/*
 * Code-behind for the guest's QR payment view. UserControl_Loaded starts the view model's
 * GenerateQrCodeCommand. While the view is active, WhenActivated keeps two one-way bindings: the
 * QR image source, and a status text mapped from GuestQrViewState. Both are disposed together when
 * the view deactivates.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using Plugin.Sdk.Wpf.Services;
using Plugin.App.Enums;
using Plugin.App.Wpf.ViewModels.Configs;
using Splat;

namespace Plugin.App.Wpf.Views.Configs
{
	/// <summary>
	/// Логика взаимодействия для GuestQrView.xaml
	/// </summary>
	public partial class GuestQrView : UserControl, IViewFor<GuestQrViewModel>
	{
		public static readonly DependencyProperty ViewModelProperty = DependencyProperty.Register(
			nameof(ViewModel), typeof(GuestQrViewModel), typeof(GuestQrView));

		public GuestQrView()
		{
			InitializeComponent();
			this.WhenActivated(ViewModelBindingDisposables);
			Locator.Current
				?.GetService<ResourceService>()
				?.SetTheme(Resources);
		}

		public GuestQrViewModel ViewModel
		{
			get => (GuestQrViewModel)GetValue(ViewModelProperty);
			set => SetValue(ViewModelProperty, value);
		}

		object IViewFor.ViewModel
		{
			get => ViewModel;
			set => ViewModel = (GuestQrViewModel)value;
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// ViewModel must already be set here, or this line throws. The returned task is not
			// awaited, so the handler returns at once.
			ViewModel.GenerateQrCodeCommand.Execute().RunAsync(CancellationToken.None);
		}

		private void ViewModelBindingDisposables(CompositeDisposable disposable)
		{
			this.OneWayBind(ViewModel, x => x.QrCodeSource, x => x.QrCodeImage.Source)
				.DisposeWith(disposable);

			// Paid and Cancel each get their own text; Wait, or any other value, shows the prompt
			// to scan the QR code.
			this.OneWayBind(ViewModel, x => x.State, x => x.StateText.Text, x =>
					x == GuestQrViewState.Paid ? "Оплачено, спасибо!" :
					x == GuestQrViewState.Cancel ? "Оплата отменена" : "Отсканируйте QR-код для оплаты")
				.DisposeWith(disposable);
		}
	}
}
