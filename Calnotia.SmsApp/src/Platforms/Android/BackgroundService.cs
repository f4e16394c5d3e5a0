/*
 * Runs the SMS reminder pass at three fixed times a day through AlarmManager. Launch arms three
 * alarms, and each alarm is a PendingIntent that starts this service. When one fires,
 * OnStartCommand tries to go foreground and runs SyncService.BackgroundTask to the end. It then
 * re-arms all three alarms for their next occurrence and stops itself. The static IsLaunched flag,
 * shared by Launch and OnStartCommand, blocks repeat Launch calls and is cleared just before the
 * re-arm so that call goes through.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Java.Util;
using Calnotia.SmsApp.Platforms.Android.Helpers;
using Calnotia.SmsApp.Platforms.Android.Services;
using System.Threading;
using System;
using System.Collections.Generic;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Content.PM;
using Calnotia.SmsApp.Platforms.Android.Helpers;

namespace Calnotia.SmsApp.Platforms.Android;

[Service(ForegroundServiceType = ForegroundService.TypeSpecialUse, Exported = false)]
public class BackgroundService : Service
{
    /// <summary>
    /// Lives only in the process, so a new process starts with it false and arms the alarms again
    /// on its first Launch.
    /// </summary>
    public static bool IsLaunched { get; set; }

    const string ChannelId = "mrk_sms_bg";

    /// <summary>
    /// Returns null, so no client can bind; the service is only started through its alarm
    /// PendingIntents.
    /// </summary>
    public override IBinder OnBind(Intent intent) => null;

    public static void Launch()
    {
        if (IsLaunched) return;
        IsLaunched = true;

        // Heures fixes des rappels SMS (08h05, 14h05, 19h05)
        SetAlarm(8, 100);  // Matin
        // Each slot needs its own request code. With the same code and an equal Intent, the
        // PendingIntent would be the same one, and AlarmManager would replace the earlier alarm
        // instead of adding one.
        SetAlarm(14, 101); // Midi / Après-midi
        SetAlarm(19, 102); // Soir
    }

    private static void SetAlarm(int hour, int requestCode)
    {
        // Mise en place d'une alarme
        var alarmIntent = new global::Android.Content.Intent(global::Android.App.Application.Context, typeof(BackgroundService));

        // Calcul de la première occurrence
        var triggerTime = Calendar.GetInstance(Java.Util.TimeZone.Default);
        triggerTime.Set(CalendarField.HourOfDay, hour);
        triggerTime.Set(CalendarField.Minute, 05);
        triggerTime.Set(CalendarField.Second, 0);

        // A time already past today moves to tomorrow. Example: called at 15:00, hour 14 gives
        // today 14:05, which is not later than now, so the alarm is set for tomorrow 14:05; hour
        // 19 stays at today 19:05.
        if (triggerTime.TimeInMillis <= Java.Lang.JavaSystem.CurrentTimeMillis())
        {
            triggerTime.Add(CalendarField.DayOfYear, 1);
        }

        var pendingFlags =
            Build.VERSION.SdkInt >= BuildVersionCodes.S
                ? PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Mutable
                : PendingIntentFlags.UpdateCurrent;

        var pendingIntentAlarm = PendingIntent.GetService(
            global::Android.App.Application.Context,
            requestCode,
            alarmIntent,
            pendingFlags);

        AndroidNotificationService.SetAlarm(
            (AlarmManager)global::Android.App.Application.Context.GetSystemService(Context.AlarmService),
            triggerTime.TimeInMillis,
            pendingIntentAlarm);
    }

    public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
    {
        bool isForeground = false;
        try
        {
            // From Android 8 the service tries to promote itself with a notification. A refusal is
            // caught, the pass still runs without it, and isForeground stays false.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                try
                {
                    StartForeground(startId);
                    isForeground = true;
                }
                catch (Java.Lang.IllegalStateException)
                {
                    // Android 14+ peut refuser le start foreground depuis AlarmManager
                }
            }

            DebugHelper.NotifyBackgroundLaunch("BackgroundService (AlarmManager)");

            var cts = new CancellationTokenSource();
            // Blocks on the task: OnStartCommand runs on the main thread, so the UI thread is held
            // until the pass ends. The pass runs on a worker thread: its awaits would otherwise
            // resume on the blocked main thread and never end.
            Task.Run(() => SyncService.BackgroundTask(cts.Token)).GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            // A failed pass is logged and reported, and the finally block still re-arms, so one
            // failure does not stop later reminders.
            DebugHelper.DebugMessage("Background Exception", $"{ex.GetType()}", false);
            MainActivity.SendException(ex, "Background service v1");
        }
        finally
        {
            // Cleared first, otherwise the Launch below would return at once and no next alarm
            // would be set.
            IsLaunched = false;

            Launch();

            // StopForeground runs only after a successful StartForeground; its errors are ignored
            // so StopSelf still runs.
            if (isForeground)
            {
                try { StopForeground(StopForegroundFlags.Remove); }
                catch { }
            }
            StopSelf();
        }

        // If the process is killed the system does not restart the service; the next alarm starts
        // it again.
        return StartCommandResult.NotSticky;
    }

    private void StartForeground(int startId)
    {
        var notificationManager = (NotificationManager)GetSystemService(NotificationService);

        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
        {
            var existingChannel = notificationManager.GetNotificationChannel(ChannelId);
            if (existingChannel == null)
            {
                var channel = new NotificationChannel(ChannelId, "Rappels SMS",
                    NotificationImportance.Low);
                channel.SetShowBadge(false);
                notificationManager.CreateNotificationChannel(channel);
            }
        }

        var notification = new Notification.Builder(this, ChannelId)
            .SetContentTitle("MonRdvKiné SMS")
            .SetContentText("Envoi des rappels en cours...")
            .SetSmallIcon(Resource.Drawable.notification_small)
            .SetOngoing(true)
            .Build();

        // From Android 14 the type passed must be among those declared in the Service attribute,
        // here special use.
        if (Build.VERSION.SdkInt >= BuildVersionCodes.UpsideDownCake)
        {
            StartForeground(1, notification, ForegroundService.TypeSpecialUse);
        }
        else
        {
            StartForeground(1, notification);
        }
    }
}
