namespace Plugin.App.Interfaces
{
	/// <summary>
	/// Покупки плагина.
	/// </summary>
	public interface IPurchaseService
	{
	}
}
