/*
 * Returns only the deserialized Data from the pos endpoint, so a failed or unreachable request
 * yields null rather than an exception.
 */
using System.Collections.Generic;
using Clients.NewPay.Models;
using RestSharp;

namespace Clients.NewPay.Pos
{
	/// <inheritdoc cref="IPosClient" />
	public class PosClient : NewPayClient, IPosClient
	{
		public PosClient(NewPayConfig settings) : base(settings)
		{
		}

		/// <inheritdoc />
		public List<PosResponse> GetPosList()
		{
			return Client.ExecuteGet<List<PosResponse>>(new RestRequest("pos")).Data;
		}
	}
}
