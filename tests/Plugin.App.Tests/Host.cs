/*
 * Helpers for starting the plugin against the iikoFront stub in tests. Start gives each run a new,
 * empty settings folder and puts the Operations object into the static Resto context before the
 * plugin is built. Test parallelization is turned off because that context and the environment
 * variable are shared by the whole process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using iikoFront;
using Plugin.App;
using Plugin.Sdk.Wpf.Interfaces;
using ReactiveUI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.App.Tests
{
	/// <summary>
	/// Запуск плагина под заглушкой iikoFront, каждый раз с пустой папкой настроек.
	/// </summary>
	internal static class Host
	{
		public static NewPayPlugin Start(Operations operations)
		{
			// On Unix, .NET takes ApplicationData from XDG_CONFIG_HOME, so
			// BaseConfigurationService files go into this new, empty temp folder.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")));
			Resto.Front.Api.PluginContext.Operations = operations;
			return new NewPayPlugin();
		}

		public static NewPayPlugin Start()
		{
			return Start(new Operations(new[] { new PaymentType(new[] { "NewPay", "new_pay_key" }) }, new string[0]));
		}

		/// <summary>
		/// Адрес на этой машине, который никто не слушает.
		/// </summary>
		public static string FreeAddress()
		{
			// Port 0 lets the system pick a free port, and stopping the listener releases it
			// before the address is returned.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return $"http://127.0.0.1:{port}/";
		}
	}

	/// <summary>
	/// Запоминает уведомления вместо окон.
	/// </summary>
	internal class RecordingDialogService : IDialogService
	{
		public List<string> Messages { get; } = new List<string>();

		public void ShowNotification(string title, string message, string buttonText) => Messages.Add(message);

		public void Navigate<TViewModel>(IScreen screen) where TViewModel : IRoutableViewModel
		{
		}

		public void ShowWindow(Func<IScreen, IRoutableViewModel> createViewModel, bool modal = false)
		{
		}
	}
}
