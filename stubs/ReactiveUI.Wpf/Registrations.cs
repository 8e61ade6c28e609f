// Заглушка пакета ReactiveUI.WPF (не раздаётся): ReactiveUI находит этот класс по имени
// ReactiveUI.Wpf.Registrations и регистрирует активацию представлений WPF, без которой WhenActivated не работает.
using System;
using System.Reactive.Linq;
using System.Windows;

namespace ReactiveUI.Wpf
{
	public class Registrations : IWantsToRegisterStuff
	{
		public void Register(Action<Func<object>, Type> registerFunction)
		{
			registerFunction(() => new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
		}
	}

	/// <summary>
	/// Представление активно от Loaded до Unloaded.
	/// </summary>
	public class ActivationForViewFetcher : IActivationForViewFetcher
	{
		public int GetAffinityForView(Type view)
		{
			return typeof(FrameworkElement).IsAssignableFrom(view) ? 10 : 0;
		}

		public IObservable<bool> GetActivationForView(IActivatableView view)
		{
			var element = (FrameworkElement)view;
			var loaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
				handler => element.Loaded += handler, handler => element.Loaded -= handler);
			var unloaded = Observable.FromEventPattern<RoutedEventHandler, RoutedEventArgs>(
				handler => element.Unloaded += handler, handler => element.Unloaded -= handler);

			return loaded.Select(_ => true).Merge(unloaded.Select(_ => false));
		}
	}
}
