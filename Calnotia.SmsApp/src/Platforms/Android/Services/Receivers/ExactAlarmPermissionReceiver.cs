/*
 * Listens for the system broadcast sent when the exact-alarm permission changes and, once exact
 * alarms can be scheduled, restarts both the SMS alarm and the background service.
 */
using Android.App;
using Android.Content;
using LannoTix.Core.Services;
using Calnotia.SmsApp.Platforms.Android.Helpers;

namespace Calnotia.SmsApp.Platforms.Android.Services.Receivers
{
    /// <summary>
    /// Exported so that the system-sent permission broadcast can reach this receiver.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = true)]
    [IntentFilter(new[] { "android.app.action.SCHEDULE_EXACT_ALARM_PERMISSION_STATE_CHANGED" })]
    public class ExactAlarmPermissionReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // CanScheduleExactAlarms exists from API 31 only; on older levels the broadcast is
            // ignored.
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.S)
            {
                var alarmManager = (AlarmManager)context.GetSystemService(Context.AlarmService);
                // Only a granted permission leads to rescheduling; a revoked permission or a null
                // alarm manager leaves everything as it is.
                if (alarmManager?.CanScheduleExactAlarms() == true)
                {
                    DebugHelper.DebugMessage("ExactAlarmPermission", "Permission granted, rescheduling alarms");
                    // Planifier l'alarme quotidienne
                    SmsAlarmReceiver.IsLaunched = false;
                    // Each IsLaunched flag is cleared just before its launch call.
                    SmsAlarmReceiver.LaunchSmsAlarm();   
                    
                    // Planifier l'alarme pour l'envoi des SMS
                    BackgroundService.IsLaunched = false;
                    BackgroundService.Launch();
                }
            }
        }
    }
}
