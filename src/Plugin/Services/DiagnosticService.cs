/*
 * Builds the plugin's diagnostic list, one item per check, in a fixed order: sector, payment type,
 * host, plugin user. Only the payment-type and plugin-user checks query the front API through
 * IOperationService. The sector and host items are returned as warnings without any check. Each
 * item carries a name and a status, and a warning item also carries an explanation in Information.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Plugin.App.Interfaces;
using Plugin.Sdk.Interfaces;
using Plugin.Sdk.Wpf.Dialogs.Diagnostics.Enums;
using Plugin.Sdk.Wpf.Dialogs.Diagnostics.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;

namespace Plugin.App.Services
{
	public class DiagnosticService : IDiagnosticService
	{
		private readonly IOperationService _operationService;
		private readonly IGeneralConstantsService _constantsService;

		public DiagnosticService(IOperationService operationService,
			IGeneralConstantsService constantsService)
		{
			_operationService = operationService;
			_constantsService = constantsService;
		}

		public IEnumerable<DiagnosticItem> GetDiagnosticItems()
		{
			return new List<DiagnosticItem>
			{
				CheckSectorAccess(),
				CheckPaymentType(),
				CheckHostAccess(),
				CheckPluginUser()
			};
		}

		private DiagnosticItem CheckSectorAccess()
		{
			const string name = "Доступность сектора";
			return new DiagnosticItem
			{
				Information = $"Недоступен сектор. Проверьте натройки плагина.",
				Status = DiagnosticsStatus.Warning,
				Name = name
			};
		}

		private DiagnosticItem CheckPaymentType()
		{
			const string name = "Настройка типов оплаты";
			var types = _operationService.GetPaymentTypes();
			// Succeeds if any payment type's payment system key equals "new_pay_key"; an empty
			// list of types gives the warning.
			if (types.Any(item => _operationService.GetPaymentSystemKey(item) == "new_pay_key"))
				return new DiagnosticItem
				{
					Status = DiagnosticsStatus.Success,
					Name = name
				};
			return new DiagnosticItem
			{
				Information = $"Тип оплаты не создан.",
				Status = DiagnosticsStatus.Warning,
				Name = name
			};
		}

		private DiagnosticItem CheckHostAccess()
		{
			const string name = "Доступность хоста";
			return new DiagnosticItem
			{
				Information = $"Не удалось проверить.",
				Status = DiagnosticsStatus.Warning,
				Name = name
			};
		}

		private DiagnosticItem CheckPluginUser()
		{
			const string name = "Настройка пользователя плагина";
			try
			{
				// The authentication attempt with the configured pin is itself the test. Any
				// exception, whatever its cause, is reported as a missing plugin user.
				var pin = _constantsService.IikoUserPin;
				_operationService.AuthenticateByPin(pin);
				return new DiagnosticItem
				{
					Status = DiagnosticsStatus.Success,
					Name = name
				};
			}
			catch (Exception)
			{
				return new DiagnosticItem
				{
					Information = "Не найден пользователь для плагина.",
					Status = DiagnosticsStatus.Warning,
					Name = name
				};
			}
		}
	}
}
