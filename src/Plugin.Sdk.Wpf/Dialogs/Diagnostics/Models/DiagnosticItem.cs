/*
 * One diagnostics check result; the plugin's Diagnostics menu button prints it as name, status and
 * information.
 */
using Plugin.Sdk.Wpf.Dialogs.Diagnostics.Enums;

namespace Plugin.Sdk.Wpf.Dialogs.Diagnostics.Models
{
	/// <summary>
	/// Результат одной проверки диагностики.
	/// </summary>
	public class DiagnosticItem
	{
		public string Name { get; set; }

		public string Information { get; set; }

		public DiagnosticsStatus Status { get; set; }
	}
}
