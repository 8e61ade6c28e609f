using System.Collections.Generic;
using Clients.NewPay.Models;

namespace Clients.NewPay.Pos
{
	/// <summary>
	/// Кассы NewPay.
	/// </summary>
	public interface IPosClient
	{
		/// <summary>
		/// Возвращает кассы аккаунта или null, если NewPay не ответил.
		/// </summary>
		List<PosResponse> GetPosList();
	}
}
