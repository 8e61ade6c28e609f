// Заглушка сервиса NewPay (сервер оплаты по QR-коду): HttpListener на адресе loopback из командной строки,
// ключ API, токен пользователя и кассы аккаунта оттуда же, платежи в памяти. Неверный ключ API — 401,
// чужой токен пользователя — 200 без токена продажи (аккаунт не активирован). Гость платит, открывая строку QR-кода.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace NewPayServer
{
	public class Server : IDisposable
	{
		private readonly HttpListener _listener = new HttpListener();
		private readonly string _prefix;
		private readonly string _apiKey;
		private readonly string _userToken;
		private readonly IEnumerable<string[]> _poses;
		private readonly ConcurrentDictionary<string, string> _payments = new ConcurrentDictionary<string, string>();

		/// <param name="prefix">Адрес вида http://127.0.0.1:8080/.</param>
		/// <param name="poses">Кассы вида "Имя=ключ".</param>
		public Server(string prefix, string apiKey, string userToken, IEnumerable<string> poses)
		{
			_prefix = prefix;
			_apiKey = apiKey;
			_userToken = userToken;
			_poses = poses.Select(pos => pos.Split('=')).ToList();
		}

		/// <summary>
		/// Аргументы: адрес, ключ API, токен пользователя, кассы "Имя=ключ".
		/// </summary>
		public static void Main(string[] args)
		{
			new Server(args[0], args[1], args[2], args.Skip(3)).Start();
			Console.WriteLine($"NewPay слушает {args[0]}");
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			_listener.Prefixes.Add(_prefix);
			_listener.Start();
			Task.Run(() =>
			{
				while (_listener.IsListening)
				{
					var context = _listener.GetContext();
					var answer = Answer(context.Request, out var status);
					var body = Encoding.UTF8.GetBytes(answer as string ?? JsonSerializer.Serialize(answer));
					context.Response.StatusCode = status;
					context.Response.ContentType = answer is string ? "text/plain; charset=utf-8" : "application/json";
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			});
		}

		public void Dispose()
		{
			_listener.Close();
		}

		private object Answer(HttpListenerRequest request, out int status)
		{
			var path = request.Url.AbsolutePath.Trim('/').Split('/');
			status = 200;

			if (path[0] == "pay")
			{
				_payments.TryUpdate(path[1], "paid", "wait");
				return "Оплачено";
			}

			if (request.Headers["X-Api-Key"] != _apiKey)
			{
				status = 401;
				return new { error = "Неверный ключ API" };
			}

			var activated = request.Headers["X-User-Token"] == _userToken;

			if (path[0] == "pos")
			{
				return activated ? _poses.Select(pos => new { posName = pos[0], posKey = pos[1] }) : Enumerable.Empty<object>();
			}

			if (path.Length == 1)
			{
				if (!activated)
				{
					return new { };
				}

				var token = Guid.NewGuid().ToString("N");
				_payments[token] = "wait";
				Console.WriteLine($"Платёж создан, QR-код: {_prefix}pay/{token}");
				return Payment(token);
			}

			if (!_payments.ContainsKey(path[1]))
			{
				status = 404;
				return new { error = "Платёж не найден" };
			}

			if (path.Length == 3)
			{
				_payments.TryUpdate(path[1], "cancel", "wait");
			}

			return Payment(path[1]);
		}

		private object Payment(string token)
		{
			return new { saleToken = token, qrString = $"{_prefix}pay/{token}", state = _payments[token] };
		}
	}
}
