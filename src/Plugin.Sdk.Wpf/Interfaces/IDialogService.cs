using System;
using ReactiveUI;

namespace Plugin.Sdk.Wpf.Interfaces
{
	/// <summary>
	/// Окна плагина.
	/// </summary>
	public interface IDialogService
	{
		/// <summary>
		/// Показывает уведомление и ждёт, пока его закроют.
		/// </summary>
		void ShowNotification(string title, string message, string buttonText);

		/// <summary>
		/// Показывает в окне экрана <paramref name="screen"/> модель представления из контейнера.
		/// </summary>
		void Navigate<TViewModel>(IScreen screen) where TViewModel : IRoutableViewModel;

		/// <summary>
		/// Открывает окно с моделью представления, созданной для его экрана.
		/// </summary>
		/// <param name="modal">Ждать, пока окно закроют.</param>
		void ShowWindow(Func<IScreen, IRoutableViewModel> createViewModel, bool modal = false);
	}
}
