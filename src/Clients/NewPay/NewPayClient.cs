using Clients.NewPay.Models;
using RestSharp;

namespace Clients.NewPay
{
	/// <summary>
	/// Клиент API NewPay, который шлёт ключ API и токен пользователя с каждым запросом.
	/// </summary>
	public abstract class NewPayClient
	{
		protected readonly RestClient Client;

		protected NewPayClient(NewPayConfig settings)
		{
			Client = new RestClient(settings.Server);
			Client.AddDefaultHeader("X-Api-Key", settings.ApiKey);
			Client.AddDefaultHeader("X-User-Token", settings.UserToken);
		}
	}
}
