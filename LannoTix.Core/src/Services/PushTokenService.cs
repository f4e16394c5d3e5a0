/*
 * Stores the device push token in GlobalSettings and registers it on the server for the signed-in
 * user. When the token changes, the previous one is kept as OldPushToken and is deleted on the
 * server only after the new one is registered. When offline, registration is not attempted and
 * ShouldPushToken is set in the user settings instead.
 */
using Microsoft.Maui.Controls;
using Mobile.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Local;
using System.Threading.Tasks;
using Version = LannoTix.Core.Models.Version;

namespace LannoTix.Core.Services
{
    public static class PushTokenService
    {
        public static Task SaveAndSendToken(string token)
        {
            if (string.IsNullOrEmpty(token))
                return Task.CompletedTask;

            // Example: with A stored and B received, OldPushToken becomes A and PushToken becomes
            // B; receiving B again leaves OldPushToken alone.
            if (token != GlobalSettings.Current.PushToken)
                GlobalSettings.Current.OldPushToken = GlobalSettings.Current.PushToken;
            GlobalSettings.Current.PushToken = token;
            GlobalSettings.Save();
        
            return SendPushToken();
        }
        
        public static async Task SendPushToken()
        {
            var userSettings = UserSettings.Current;
            // With no user settings loaded nothing is sent, though the token is already saved
            // globally.
            if (userSettings == null)
                return;

            var pushToken = GlobalSettings.Current.PushToken;
            if (string.IsNullOrEmpty(pushToken))
                return;

            if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
            {
                userSettings.ShouldPushToken = true;
                userSettings.Save();
                return; 
            }
            
            var appInfo = MobileUnity.Resolve<IAppLocalInfo>();
            var currentVersion = new Version(appInfo.VersionName);
            await MobileUnity.Resolve<IPushTokenWebService>().AddOrUpdate(pushToken, (Models.Enums.PushNotificationType)userSettings.PushNotificationType, currentVersion, appInfo.DeviceInfo + ":" + appInfo.DeviceUserName, appInfo.OsVersion);
            // These values are updated only after AddOrUpdate returns; if it throws,
            // ShouldPushToken and OldPushToken keep their previous values.
            userSettings.LastPushedVersion = currentVersion;
            userSettings.ShouldPushToken = false;
            userSettings.Save();
            
            if (!string.IsNullOrEmpty(GlobalSettings.Current.OldPushToken))
            {
                await MobileUnity.Resolve<IPushTokenWebService>().Delete(GlobalSettings.Current.OldPushToken);
                GlobalSettings.Current.OldPushToken = null;
                GlobalSettings.Save();
            }
        }

        public static async Task DeleteToken()
        {
            await DeleteToken(GlobalSettings.Current.PushToken);
        }
        
        /// <summary>
        /// When offline this does nothing and records no retry.
        /// </summary>
        public static async Task DeleteToken(string token)
        {
            if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
                return;
            
            if (!string.IsNullOrEmpty(token))
                await MobileUnity.Resolve<IPushTokenWebService>().Delete(token);
        }
    }
}
