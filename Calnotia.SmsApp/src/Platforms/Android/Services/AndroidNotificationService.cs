/*
 * Shows and cancels local notifications on one default channel and offers static helpers. SetAlarm
 * arms an AlarmManager alarm with the most exact method the API level and exact-alarm access
 * allow. GetOrCreateChannel registers channels described by ChannelInfo. Channels are created only
 * when missing, through CreateChannel, which adds lights, vibration and an optional custom sound.
 */
using System;
using Android.App;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Text;
using LannoTix.Core.Interfaces;
using Calnotia.SmsApp.Platforms.Android.Models;
using Platform = Microsoft.Maui.ApplicationModel.Platform;
using AlarmType = Android.App.AlarmType;

namespace Calnotia.SmsApp.Platforms.Android.Services;

public class AndroidNotificationService : ILocalNotifications
{
    private const string ChannelId = "mrk_sms_default";

    /// <summary>
    /// Posting again with the same id replaces the earlier notification. The id is also set as the
    /// notification number, and AutoCancel false keeps it after a tap.
    /// </summary>
    public void Show(string title, string description, int id)
    {
        var notificationManager = (NotificationManager)Platform.AppContext.GetSystemService(global::Android.Content.Context.NotificationService);

        Notification.Builder builder;
        // From Android 8 every notification needs a channel, created on first use; older versions
        // set the priority on the builder instead.
        if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
        {
            var channel = GetOrCreateChannel(notificationManager, ChannelId, "MonRdvKiné");
            builder = new Notification.Builder(Platform.AppContext, channel.Id);
        }
        else
        {
            builder = new Notification.Builder(Platform.AppContext);
            builder.SetPriority((int)NotificationPriority.Default);
        }

        builder.SetAutoCancel(false)
            .SetContentTitle(title)
            .SetNumber(id)
            .SetSmallIcon(Resource.Drawable.notification_small)
            .SetContentText(description);

        notificationManager.Notify(id, builder.Build());
    }

    /// <summary>
    /// Picks the most exact call the device allows. Before Android 6 it uses SetExact, or Set
    /// before 4.4, where Set was still exact. From 6 it uses the AllowWhileIdle forms, which can
    /// fire in Doze. From 12, without exact-alarm access, it uses the inexact SetAndAllowWhileIdle,
    /// which the system may defer. The SecurityException catch falls back the same way. RtcWakeup
    /// takes wall-clock milliseconds and wakes the device.
    /// </summary>
    public static void SetAlarm(AlarmManager alarmManager, long triggerTime, PendingIntent pendingIntent, AlarmType alarmType = AlarmType.RtcWakeup)
    {
        if (Build.VERSION.SdkInt < BuildVersionCodes.M)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
            {
                alarmManager.SetExact(alarmType, triggerTime, pendingIntent);
            }
            else
            {
                alarmManager.Set(alarmType, triggerTime, pendingIntent);
            }
        }
        else
        {

            if (Build.VERSION.SdkInt >= BuildVersionCodes.S && !alarmManager.CanScheduleExactAlarms())
            {
                alarmManager.SetAndAllowWhileIdle(alarmType, triggerTime, pendingIntent);
            }
            else
            {
                try
                {
                    alarmManager.SetExactAndAllowWhileIdle(alarmType, triggerTime, pendingIntent);
                }
                catch (Java.Lang.SecurityException ex)
                {
                    alarmManager.SetAndAllowWhileIdle(alarmType, triggerTime, pendingIntent);
                }
            }
        }

    }

    /// <summary>
    /// Does nothing before Android 8. An existing channel is left as it is, since its importance
    /// and sound cannot change once created; ResourceId becomes the channel sound.
    /// </summary>
    public static void GetOrCreateChannel(ChannelInfo channelInfo)
    {
        if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            return;

        var notificationManager = (NotificationManager)Platform.AppContext.GetSystemService(global::Android.Content.Context.NotificationService);
        var existingChannel = notificationManager.GetNotificationChannel(channelInfo.Id);
        if (existingChannel == null)
        {
            CreateChannel(notificationManager, channelInfo.Name, channelInfo.Id, channelInfo.Importance, channelInfo.ResourceId);
        }
    }

    private static NotificationChannel GetOrCreateChannel(NotificationManager notificationManager, string channelId, string channelName, NotificationImportance importance = NotificationImportance.Default)
    {
        var existingChannel = notificationManager.GetNotificationChannel(channelId);

        return existingChannel ?? CreateChannel(notificationManager, channelName, channelId, importance);
    }

    private static NotificationChannel CreateChannel(NotificationManager notificationManager, string channelName, string channelId, NotificationImportance importance, int soundResourceId = 0)
    {
        var channel = new NotificationChannel(channelId, channelName, importance);
        channel.EnableLights(true);
        channel.EnableVibration(true);

        if (soundResourceId > 0)
        {
            var soundUri = global::Android.Net.Uri.Parse($"{(global::Android.Content.ContentResolver.SchemeAndroidResource)}://{Platform.AppContext.PackageName}/{soundResourceId}");
            var audioAttributes = new AudioAttributes.Builder()
                .SetContentType(AudioContentType.Sonification)
                .SetUsage(AudioUsageKind.Notification)
                .Build();
            channel.SetSound(soundUri, audioAttributes);
        }

        notificationManager.CreateNotificationChannel(channel);
        return channel;
    }

    public void Cancel(int id)
    {
        var notificationManager = (NotificationManager)Platform.AppContext.GetSystemService(global::Android.Content.Context.NotificationService);
        notificationManager.Cancel(id);
    }
}
