/*
 * Registers or deletes a device push token with its type, app version and device details. Unlike
 * most services here, it does not extend IWebServiceBase.
 */
using LannoTix.Core.Models;
using LannoTix.Core.Models.Enums;
using System;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface IPushTokenWebService
	{
		Task<bool> AddOrUpdate(string token, PushNotificationType pushNotificationType, Models.Version version, string deviceModel, string osVersion);
		Task<bool> Delete(string token);
	}
}
