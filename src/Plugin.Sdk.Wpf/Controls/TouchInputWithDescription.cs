using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using Resto.Front.Api.UI;

namespace Plugin.Sdk.Wpf.Controls
{
	/// <summary>
	/// Поле ввода, которое по касанию открывает клавиатуру iikoFront.
	/// </summary>
	public class TouchInputWithDescription : TextBox, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Окна iikoFront, через которые открывается клавиатура.
		/// </summary>
		public IViewManager ViewManager { get; set; }

		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			base.OnTextChanged(e);
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Text)));
		}

		protected override void OnTouchDown(TouchEventArgs e)
		{
			base.OnTouchDown(e);
			Text = ViewManager?.ShowKeyboard(Text) ?? Text;
		}
	}
}
