namespace Plugin.App.Models
{
	/// <summary>
	/// Настройки интерфейса.
	/// </summary>
	public class UiConfig
	{
		/// <summary>
		/// Тёмная тема.
		/// </summary>
		public bool DarkMode { get; set; }

		public bool EnableSpeechTemplate { get; set; }
	}
}
