/*
 * Sends SMS bulk logs to the server. When offline, Send appends the log to SmsTracesToSend in the
 * current user settings, and SendAll later pushes that queue once online.
 */
using LannoTix.Core.Models.Db;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Networking;
using Mobile.Core.Helpers;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Local;

namespace LannoTix.Core.Services
{
    public static class SmsTraceService
    {
        public static async Task Send(SmsBulkLog smsBulkLog)
        {
            // When offline with no user settings loaded, the log is dropped.
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
            {
                var currentUserSettings = UserSettings.Current;
                if (currentUserSettings == null)
                    return;
                
                var traces = currentUserSettings.SmsTracesToSend ?? [];
                traces.Add(smsBulkLog);
                currentUserSettings.SmsTracesToSend = traces;
                currentUserSettings.Save();
                return;
            }
            
            // When online, the log is pushed directly and is not queued if the push throws.
            await MobileUnity.Resolve<ISmsTraceWebService>().Push(smsBulkLog);
        }
        
        public static async Task SendAll()
        {
            if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
                return;

            var currentUserSettings = UserSettings.Current;
            if (currentUserSettings == null)
                return;

            var smsTraces = currentUserSettings.SmsTracesToSend ?? [];
            if (!smsTraces.Any())
                return;

            try
            {
                // Iterates over a copy so items can be removed as each push completes. If the
                // second of three pushes throws, the first is already removed, the finally saves
                // the two that are left, and the exception propagates.
                foreach (var smsTrace in smsTraces.ToList())
                {
                    await MobileUnity.Resolve<ISmsTraceWebService>().Push(smsTrace);
                    smsTraces.Remove(smsTrace);
                }
            }
            finally
            {
                currentUserSettings.SmsTracesToSend = smsTraces;
                currentUserSettings.Save();
            }
        }
    }
}
