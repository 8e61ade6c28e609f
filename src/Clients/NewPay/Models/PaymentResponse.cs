namespace Clients.NewPay.Models
{
	/// <summary>
	/// Платёж NewPay.
	/// </summary>
	public class PaymentResponse
	{
		/// <summary>
		/// Состояние оплаченного платежа.
		/// </summary>
		public const string Paid = "paid";

		public string SaleToken { get; set; }

		/// <summary>
		/// Строка QR-кода, которую открывает гость.
		/// </summary>
		public string QrString { get; set; }

		/// <summary>
		/// Состояние: wait, paid или cancel.
		/// </summary>
		public string State { get; set; }
	}
}
