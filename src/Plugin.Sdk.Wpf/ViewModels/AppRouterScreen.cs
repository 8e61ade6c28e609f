using System;
using System.Reactive.Linq;
using System.Windows;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.ViewModels
{
	/// <summary>
	/// Окно плагина, которое показывает представление текущей модели своего маршрутизатора.
	/// </summary>
	public class AppRouterScreen : IScreen
	{
		public AppRouterScreen()
		{
			View = new Window
			{
				Title = "NewPay",
				SizeToContent = SizeToContent.WidthAndHeight,
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				Topmost = true
			};

			Router.CurrentViewModel
				.Where(viewModel => viewModel != null)
				.Subscribe(viewModel =>
				{
					var view = ViewLocator.Current.ResolveView(viewModel);
					view.ViewModel = viewModel;
					View.Content = view;
				});
		}

		/// <inheritdoc />
		public RoutingState Router { get; } = new RoutingState();

		/// <summary>
		/// Окно экрана.
		/// </summary>
		public Window View { get; }
	}
}
