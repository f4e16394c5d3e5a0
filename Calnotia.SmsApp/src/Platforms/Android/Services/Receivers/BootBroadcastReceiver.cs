/*
 * Restarts the background SMS service after the device boots. OnReceive calls GoAsync and moves
 * the work to a thread-pool task, which registers services and initializes the repository. Only
 * when auto-connect is on and a last username is stored does the task schedule the SMS alarm, open
 * that user's database and settings, and start the background service. Exceptions from the boot
 * branch are captured and reported after the catch, and the finally always finishes the pending
 * broadcast.
 */
using Android.App;
using Android.Content;
using Android.Util;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Services;
using Calnotia.SmsApp.Platforms.Android.Helpers;
using System;
using System.Threading.Tasks;

namespace Calnotia.SmsApp.Platforms.Android.Services.Receivers
{
    /// <summary>
    /// Exported so the system's boot-completed broadcast can reach this receiver; the filter
    /// matches only that action.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new[] { Intent.ActionBootCompleted }, Categories = new[] { Intent.CategoryDefault })]
    public class BootBroadcastReceiver : BroadcastReceiver
    {
        const string LogTagName = "BootBroadcastReceiver";

        public override void OnReceive(Context context, Intent intent)
        {    
            Log.Debug(LogTagName, "MRK SMS - BootBroadcastReceiver OnReceive");
            
            // GoAsync keeps the broadcast open after OnReceive returns, until Finish is called on
            // the pending result in the finally below.
            var pendingResult = GoAsync();
            _ = Task.Run(async () =>
            {
                try
                {
                    MainActivity.RegisterServices();
                    await RepoService.Initialize().ConfigureAwait(false);
                    DebugHelper.NotifyBackgroundLaunch("BootBroadcastReceiver (device boot)");
                    Exception exception = null;
                    try
                    {
                        if (intent.Action == Intent.ActionBootCompleted)
                        {
                            DebugHelper.DebugMessage("SMS Background Service Boot", "intent ok");

                            var globalSettings = GlobalSettings.Current;

                            // Returning here still runs the outer finally, so the pending result
                            // is finished even when nothing is started.
                            if (!globalSettings.AutoConnect || string.IsNullOrEmpty(globalSettings.LastUsername))
                                return;
                            // Plan the alarm on the same principle as reinit service to avoid double init of service
                            SmsAlarmReceiver.LaunchSmsAlarm();
                            // The database and the user settings are both keyed by the last
                            // username before the service is started.
                            await DbAccessor.Current.InitializeDb(globalSettings.LastUsername).ConfigureAwait(false);
                            UserSettings.Initialize(globalSettings.LastUsername);

                            DebugHelper.DebugMessage("SMS Background Service Boot", "launching service");
                            var serviceManagerImplementation = new ServiceManagerImplementation();
                            serviceManagerImplementation.StartBackgroundService();
                            DebugHelper.DebugMessage("SMS Background Service Boot", "service launched");
                        }
                    }
                    catch (Exception e)
                    {
                        exception = e;
                        DebugHelper.DebugMessage("SMS Background Service Boot", "Exception " + e.GetType());
                    }
                    
                    // The exception is only recorded inside the catch and sent afterwards. A
                    // failure in SendException itself is not caught here, but the finally still
                    // finishes the broadcast.
                    if (exception != null)
                        await MainActivity.SendException(exception, "Android SMS Service").ConfigureAwait(false);
                }
                finally
                {
                    pendingResult.Finish();
                }
            });
        }
    }
}
