/*
 * Calls the NewPay payment endpoints through the RestClient built by the base class, which already
 * sends the API key and user token headers. Create posts a new payment, and GetState and Cancel
 * address an existing one by its sale token.
 */
using Clients.NewPay.Models;
using RestSharp;

namespace Clients.NewPay.Payment
{
	/// <inheritdoc cref="IPaymentClient" />
	public class PaymentClient : NewPayClient, IPaymentClient
	{
		private readonly NewPayConfig _settings;

		public PaymentClient(NewPayConfig settings) : base(settings)
		{
			_settings = settings;
		}

		/// <inheritdoc />
		public RestResponse<PaymentResponse> Create(decimal amount)
		{
			// The lifetime is in seconds and is 300 unless the saved config sets another value.
			return Client.ExecutePost<PaymentResponse>(new RestRequest("payments").AddJsonBody(new
			{
				amount,
				posKey = _settings.PosKey,
				lifetime = _settings.PayLifetimeInSecond
			}));
		}

		/// <inheritdoc />
		public RestResponse<PaymentResponse> GetState(string saleToken)
		{
			return Client.ExecuteGet<PaymentResponse>(new RestRequest($"payments/{saleToken}"));
		}

		/// <inheritdoc />
		public RestResponse<PaymentResponse> Cancel(string saleToken)
		{
			return Client.ExecutePost<PaymentResponse>(new RestRequest($"payments/{saleToken}/cancel"));
		}
	}
}
