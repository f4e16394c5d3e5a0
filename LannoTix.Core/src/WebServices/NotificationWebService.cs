/*
 * Reads notification changes since a date and marks every notification as read on the server. The
 * office flag is added when the user syncs the office. Both calls end with SetRestServiceResult,
 * so callers check the base class for the outcome of the request.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using Mobile.Core.Interfaces;
using System;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class NotificationWebService : WebServiceBase, INotificationWebService
    {
        private const string NotificationEndPoint = "/api/Notification";

        public NotificationWebService(IRestService restService) : base(restService)
        {
        }

        /// <summary>
        /// One page of changes from lastUpdatedDate; ShouldRetry asks for the next one.
        /// </summary>
        public async Task<NotificationApiResults> LastFrom(DateTime lastUpdatedDate)
        {
            var url = $"{NotificationEndPoint}?lmd={lastUpdatedDate:u}";

            if (UserSettings.Current.SyncOffice)
                url += "&isOffice=true";

            var result = await Client.Get<NotificationApiResults>(url);
            SetRestServiceResult();
            return result;
        }

        public async Task MarkAllAsRead()
        {
            // This is a PUT with a null body, so the route alone names the action.
            await Client.PutJson<object>($"{NotificationEndPoint}/MarkAllAsRead", null);
            SetRestServiceResult();
        }
    }
}
