/*
 * Applies a dark or light scheme to one view's resource dictionary. It adds implicit styles keyed
 * by element type: a background for Grid, and a foreground for TextBlock, CheckBox and
 * RadioButton. The dark flag comes from the constructor's delegate and is read again on every
 * SetTheme call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Plugin.Sdk.Wpf.Services
{
	/// <summary>
	/// Оформление представлений плагина.
	/// </summary>
	public class ResourceService
	{
		private readonly Func<bool> _darkMode;

		/// <param name="darkMode">Возвращает сохранённый признак тёмной темы.</param>
		public ResourceService(Func<bool> darkMode)
		{
			_darkMode = darkMode;
		}

		/// <summary>
		/// Задаёт ресурсам представления цвета фона и текста тёмной или светлой темы.
		/// </summary>
		public void SetTheme(ResourceDictionary resources)
		{
			var dark = _darkMode();
			// Dark gives a background of RGB 45, 45, 48 with white text; light gives a white
			// background with black text.
			var background = dark ? new SolidColorBrush(Color.FromRgb(0x2D, 0x2D, 0x30)) : Brushes.White;
			var foreground = dark ? Brushes.White : Brushes.Black;

			// A Type key makes an implicit style, which applies within this dictionary's scope to
			// matching elements that set no Style of their own. The indexer replaces any earlier
			// entry.
			resources[typeof(Grid)] = CreateStyle(typeof(Grid), Panel.BackgroundProperty, background);
			resources[typeof(TextBlock)] = CreateStyle(typeof(TextBlock), TextBlock.ForegroundProperty, foreground);
			resources[typeof(CheckBox)] = CreateStyle(typeof(CheckBox), Control.ForegroundProperty, foreground);
			resources[typeof(RadioButton)] = CreateStyle(typeof(RadioButton), Control.ForegroundProperty, foreground);
		}

		private static Style CreateStyle(Type type, DependencyProperty property, object value)
		{
			return new Style(type) { Setters = { new Setter(property, value) } };
		}
	}
}
