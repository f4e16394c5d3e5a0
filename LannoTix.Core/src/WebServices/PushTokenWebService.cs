/*
 * Registers or removes this device's push notification token on the /api/PushToken endpoint.
 * AddOrUpdate builds a token model from the arguments and the device idiom, adds SMS reminder
 * settings when the app is the SMS variant, and picks an application type from the runtime
 * platform. Both methods return IsSuccess as set from the client's outcome.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.Models.Enums;
using DeviceType = LannoTix.Core.Models.Enums.DeviceType;
using LannoTix.Core.Models.Local;
using Mobile.Core.Interfaces;
using Microsoft.Maui.Controls;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class PushTokenWebService : WebServiceBase, IPushTokenWebService
    {
        private const string PushTokenEndPoint = "/api/PushToken";

        public PushTokenWebService(IRestService restService) : base(restService)
        {
        }

        public async Task<bool> AddOrUpdate(string token, PushNotificationType pushNotificationType, Models.Version version, string deviceModel, string osVersion)
        {
            // Any idiom other than Phone, desktop included, is reported as Tablet.
            var tokenModel = new PushTokenModel
            {
                Token = token,
                PushNotificationType = pushNotificationType,
                AppVersion = version.ToString(),
                DeviceType = Device.Idiom == TargetIdiom.Phone ? DeviceType.Phone : DeviceType.Tablet,
                DeviceModel = deviceModel,
                OsVersion = osVersion
            };
            // The reminder flags and trigger are only sent by the SMS app. Otherwise they keep the
            // model's defaults.
            if (AppConfigMobile.IsSmsApp)
            {
                var settings = UserSettings.Current;
                tokenModel.SendSmsReminder = settings.IsAutoSmsReminderActivated;
                tokenModel.SendOfficeReminder = settings.SendOfficeReminder;
                tokenModel.Trigger = settings.MobileSmsTrigger;
            }

            // Platforms other than Android and iOS match no case, so ApplicationType keeps its
            // default value.
            switch (Device.RuntimePlatform)
            {
                case Device.Android:
                    tokenModel.ApplicationType = AppConfigMobile.IsSmsApp ? ApplicationType.AndroidAppSms : ApplicationType.Android;
                    break;
                case Device.iOS:
                    tokenModel.ApplicationType = ApplicationType.IOs;
                    break;
            }

            // The response body is ignored. Only the success state copied next matters.
            await Client.PostJson<object>(PushTokenEndPoint, tokenModel);
            SetRestServiceResult();
            return IsSuccess;
        }

        public async Task<bool> Delete(string token)
        {
            // The token goes straight into the query string as given.
            await Client.Delete<object>($"{PushTokenEndPoint}?token={token}");
            SetRestServiceResult();
            return IsSuccess;
        }
    }
}
