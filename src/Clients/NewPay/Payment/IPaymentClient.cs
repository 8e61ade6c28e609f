using Clients.NewPay.Models;
using RestSharp;

namespace Clients.NewPay.Payment
{
	/// <summary>
	/// Платежи NewPay.
	/// </summary>
	public interface IPaymentClient
	{
		/// <summary>
		/// Создаёт платёж на сумму <paramref name="amount"/>.
		/// </summary>
		RestResponse<PaymentResponse> Create(decimal amount);

		/// <summary>
		/// Возвращает платёж с его состоянием.
		/// </summary>
		RestResponse<PaymentResponse> GetState(string saleToken);

		/// <summary>
		/// Отменяет платёж.
		/// </summary>
		RestResponse<PaymentResponse> Cancel(string saleToken);
	}
}
