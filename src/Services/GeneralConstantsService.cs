/*
 * Supplies fixed values through IGeneralConstantsService: the license module id, the release
 * version and type, the plugin user pin, and the logging endpoints and project name. Every value
 * is a literal, so changing one needs a rebuild.
 */
using System;
using Plugin.Sdk.Interfaces;

namespace Plugin.App.Services
{
	/// <inheritdoc />
	public sealed class GeneralConstantsService : IGeneralConstantsService
	{
		/// <summary>
		/// These public constants back PluginLicenseModuleId and ReleaseVersion. As const fields
		/// they are copied into any assembly that reads them directly.
		/// </summary>
		public const int PluginLicense = 21016318;

		public const string Version = "0.8.29";

		/// <inheritdoc />
		public int PluginLicenseModuleId => PluginLicense;

		/// <inheritdoc />
		public string IikoUserPin => "PLUGIN_USER_PIN";

		/// <inheritdoc />
		public string ReleaseVersion => Version;

		/// <inheritdoc />
		public string SentryDsn => "https://SENTRY_KEY@sentry.example/38";

		/// <inheritdoc />
		public string ElkUrl => "https://logs.example";

		/// <inheritdoc />
		public string ProjectName => "iiko-newpay";

		/// <inheritdoc />
		public string ReleaseType => "dev";
	}
}
