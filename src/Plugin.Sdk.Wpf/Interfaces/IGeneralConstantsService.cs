namespace Plugin.Sdk.Interfaces
{
	/// <summary>
	/// Общие константы плагина.
	/// </summary>
	public interface IGeneralConstantsService
	{
		/// <summary>
		/// Номер модуля лицензии плагина.
		/// </summary>
		int PluginLicenseModuleId { get; }

		/// <summary>
		/// PIN пользователя iiko, от имени которого работает плагин.
		/// </summary>
		string IikoUserPin { get; }

		/// <summary>
		/// Версия выпуска.
		/// </summary>
		string ReleaseVersion { get; }

		/// <summary>
		/// Адрес Sentry.
		/// </summary>
		string SentryDsn { get; }

		/// <summary>
		/// Адрес сервера логов.
		/// </summary>
		string ElkUrl { get; }

		/// <summary>
		/// Имя проекта, оно же имя папки настроек.
		/// </summary>
		string ProjectName { get; }

		/// <summary>
		/// Тип выпуска.
		/// </summary>
		string ReleaseType { get; }
	}
}
