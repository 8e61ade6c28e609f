namespace Plugin.App.Models
{
	/// <summary>
	/// Касса NewPay в списке выбора.
	/// </summary>
	public class PosItem
	{
		public string Name { get; set; }

		public string Key { get; set; }

		/// <summary>
		/// Marks the register chosen in the selection list.
		/// </summary>
		public bool Selected { get; set; }
	}
}
