namespace Clients.NewPay.Models
{
	/// <summary>
	/// Настройки подключения к NewPay.
	/// </summary>
	public class NewPayConfig
	{
		/// <summary>
		/// Адрес сервера NewPay.
		/// </summary>
		public string Server { get; set; }

		public string ApiKey { get; set; }

		public string UserToken { get; set; }

		/// <summary>
		/// Ключ выбранной кассы.
		/// </summary>
		public string PosKey { get; set; }

		/// <summary>
		/// Время жизни платежа в секундах.
		/// </summary>
		public int PayLifetimeInSecond { get; set; } = 300;
	}
}
