namespace Plugin.App.Enums
{
	/// <summary>
	/// Состояние экрана гостя с QR-кодом.
	/// </summary>
	public enum GuestQrViewState
	{
		Wait,
		Paid,
		Cancel
	}
}
