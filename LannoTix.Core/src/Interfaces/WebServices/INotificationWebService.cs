/*
 * Fetches notifications changed since a date and marks all notifications as read.
 */
using LannoTix.Core.Models.Api;
using System;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
	public interface INotificationWebService : IWebServiceBase
	{
		Task<NotificationApiResults> LastFrom(DateTime lastUpdatedDate);

		Task MarkAllAsRead();
	}
}
