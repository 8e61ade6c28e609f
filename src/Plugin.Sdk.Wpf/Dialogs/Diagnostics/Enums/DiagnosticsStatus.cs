namespace Plugin.Sdk.Wpf.Dialogs.Diagnostics.Enums
{
	/// <summary>
	/// Итог проверки диагностики.
	/// </summary>
	public enum DiagnosticsStatus
	{
		Success,
		Warning
	}
}
