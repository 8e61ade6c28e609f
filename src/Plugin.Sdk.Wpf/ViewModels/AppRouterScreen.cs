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
			View = CreateWindow("NewPay");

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

		/// <summary>
		/// Создаёт окно плагина: по размеру содержимого, посреди экрана, поверх iikoFront.
		/// </summary>
		internal static Window CreateWindow(string title)
		{
			return new Window
			{
				Title = title,
				SizeToContent = SizeToContent.WidthAndHeight,
				WindowStartupLocation = WindowStartupLocation.CenterScreen,
				Topmost = true
			};
		}
	}
}
