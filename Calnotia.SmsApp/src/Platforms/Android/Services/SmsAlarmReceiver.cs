/*
 * Keeps the SMS background sync running with two one-shot alarms aimed at this receiver, each
 * re-armed when it fires. The daily alarm fires at a fixed time of day. The dynamic alarm fires
 * hourly during the day. LaunchSmsAlarm arms both once per process. Each broadcast re-arms the
 * dynamic alarm, and the daily one for its own action, before running SyncService.BackgroundTask,
 * so a failing sync does not stop the chain.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Java.Util;
using Microsoft.Maui.ApplicationModel;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Services;
using Calnotia.SmsApp.Platforms.Android.Helpers;
using LannoTix.Core.Models.Enums;
namespace Calnotia.SmsApp.Platforms.Android.Services;

[BroadcastReceiver(Enabled = true, Exported = false)]
[IntentFilter(new[] { "com.calnotia.monrdvkine.androidsms.ALARM_TRIGGER" })]
[IntentFilter(new[] { "com.calnotia.monrdvkine.androidsms.ALARM_TRIGGERDAY" })]
public class SmsAlarmReceiver : BroadcastReceiver
{
    // Per-process flag: it is false again when the process is recreated, and LaunchSmsAlarm then
    // arms the alarms anew.
    public static bool IsLaunched { get; set; } = false;

    // Distinct request codes keep the daily and dynamic PendingIntents separate, so updating one
    // never replaces the other.
    private const int DailyAlarmRequestCode = 1001;
    private const int DynamicAlarmRequestCode = 1002;

    public override void OnReceive(Context? context, Intent? intent)
    {
        // GoAsync keeps the broadcast alive after OnReceive returns; Finish in the finally block
        // releases it on success and on failure.
        var pendingResult = GoAsync();

        // Exécuter la tâche en arrière-plan
        Task.Run(async () =>
        {
            try
            {
                var action = intent?.Action ?? "unknown";
                DebugHelper.NotifyBackgroundLaunch($"{nameof(SmsAlarmReceiver)} ({action})");

                if (intent?.Action == "com.calnotia.monrdvkine.androidsms.ALARM_TRIGGERDAY")
                {
                    // Only the daily action re-arms the daily alarm, since that alarm is one-shot
                    // and would not fire again otherwise.
                    ScheduleDailyAlarm();
                }

                ScheduleNextLaunch(false);

                var cts = new CancellationTokenSource();
                await SyncService.BackgroundTask(cts.Token).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                DebugHelper.DebugMessage("Background Exception", $"{ex.GetType()}", false);
                MainActivity.SendException(ex, $"{nameof(SmsAlarmReceiver)} v1");
            }
            finally
            {
                pendingResult.Finish();
            }
        });
    }

    public static void LaunchSmsAlarm()
    {
        if (IsLaunched)
            return;

        IsLaunched = true;

        ScheduleDailyAlarm();
        ScheduleNextLaunch(true);
    }

    private static void ScheduleDailyAlarm()
    {
        // Starts from the current time and overwrites only hour, minute and second; with
        // Daily10And17 the target is 10:00:02, otherwise it is 16:30:02.
        var dailyCalendar = Calendar.Instance!;
        dailyCalendar.TimeInMillis = Java.Lang.JavaSystem.CurrentTimeMillis();

        if (UserSettings.Current?.MobileSmsTrigger == MobileSmsTrigger.Daily10And17)
        {
            dailyCalendar.Set(CalendarField.HourOfDay, 10);
            dailyCalendar.Set(CalendarField.Minute, 0);
            dailyCalendar.Set(CalendarField.Second, 2);
        }
        else
        {
            dailyCalendar.Set(CalendarField.HourOfDay, 16);
            dailyCalendar.Set(CalendarField.Minute, 30);
            dailyCalendar.Set(CalendarField.Second, 2);
        }

        // Si l'heure est déjà passée aujourd'hui, planifier pour demain
        if (dailyCalendar.TimeInMillis <= Java.Lang.JavaSystem.CurrentTimeMillis())
        {
            // Example: at 17:00 with the default setting, 16:30:02 today has passed, so the alarm
            // is set for 16:30:02 tomorrow.
            dailyCalendar.Add(CalendarField.Date, 1);
        }

        var dailyIntent = new Intent(global::Android.App.Application.Context, typeof(SmsAlarmReceiver));
        dailyIntent.SetAction("com.calnotia.monrdvkine.androidsms.ALARM_TRIGGERDAY");
        var dailyPendingFlags = GetPendingIntentFlags();
        var dailyPendingIntent = PendingIntent.GetBroadcast(
            global::Android.App.Application.Context,
            DailyAlarmRequestCode,
            dailyIntent,
            dailyPendingFlags);

        AndroidNotificationService.SetAlarm(
            (AlarmManager)global::Android.App.Application.Context.GetSystemService(Context.AlarmService)!,
            dailyCalendar.TimeInMillis,
            dailyPendingIntent,
            AlarmType.RtcWakeup);
    }

    private static void ScheduleNextLaunch(bool isFirstLaunch)
    {
        var dynamicIntent = new Intent(global::Android.App.Application.Context, typeof(SmsAlarmReceiver));
        dynamicIntent.SetAction("com.calnotia.monrdvkine.androidsms.ALARM_TRIGGER");
        var dynamicPendingFlags = GetPendingIntentFlags();
        var dynamicPendingIntent = PendingIntent.GetBroadcast(
            global::Android.App.Application.Context,
            DynamicAlarmRequestCode,
            dynamicIntent,
            dynamicPendingFlags);

        var dynamicAlarmManager = (AlarmManager)global::Android.App.Application.Context.GetSystemService(Context.AlarmService)!;
        // Counts from elapsed time since boot, matching ElapsedRealtimeWakeup below, so changes to
        // the wall clock do not shift the delay.
        var triggerAtMillis = SystemClock.ElapsedRealtime() + GetTimespanToNextLaunch(isFirstLaunch);

        AndroidNotificationService.SetAlarm(
            dynamicAlarmManager,
            triggerAtMillis,
            dynamicPendingIntent,
            AlarmType.ElapsedRealtimeWakeup);
    }

    private static PendingIntentFlags GetPendingIntentFlags()
    {
        // From Android 12 (S), a PendingIntent must declare its mutability, so Mutable is added
        // there. UpdateCurrent refreshes an existing intent with the same request code.
        return Build.VERSION.SdkInt < BuildVersionCodes.S
            ? PendingIntentFlags.UpdateCurrent
            : PendingIntentFlags.Mutable | PendingIntentFlags.UpdateCurrent;
    }

    private static long GetTimespanToNextLaunch(bool isFirstLaunch)
    {
        var now = DateTime.Now;
        var today = now.Date;

        DateTime result;

        if (isFirstLaunch)
        {
            result = now.AddSeconds(5);
        }
        else
        {
            // From 08:00 to 18:59 the next run is one hour ahead. From 19:00 it is 08:00 the next
            // day, and before 08:00 it is 08:00 today; each gets 20 extra seconds.
            switch (now.Hour)
            {
                case >= 8 and < 19:
                    result = now.AddHours(1);
                    break;
                case >= 19:
                    result = today.AddDays(1).AddHours(8);
                    break;
                default:
                    result = today.AddHours(8);
                    break;
            }

            result = result.AddSeconds(20);
        }

        // Example: at 21:15 the target is 08:00:20 tomorrow, so the delay is 10 h 45 min 20 s, or
        // 38,720,000 ms.
        return Convert.ToInt64((result - now).TotalMilliseconds);
    }
}
