using Autofac;

namespace Plugin.App
{
	/// <summary>
	/// Общее состояние плагина.
	/// </summary>
	public static class PluginContext
	{
		/// <summary>
		/// Контейнер, который собирает <see cref="NewPayPlugin"/>.
		/// </summary>
		public static IContainer Container { get; set; }
	}
}
