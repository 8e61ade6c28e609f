namespace Clients.NewPay.Models
{
	/// <summary>
	/// Касса NewPay.
	/// </summary>
	public class PosResponse
	{
		/// <summary>
		/// Filled from the posName and posKey of the NewPay cash register list.
		/// </summary>
		public string PosName { get; set; }

		public string PosKey { get; set; }
	}
}
