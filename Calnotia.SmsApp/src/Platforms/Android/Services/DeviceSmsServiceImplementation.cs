/*
 * Android side of the SMS service: permission checks and requests, exact-alarm and battery access,
 * SIM selection and sending. RequestPermission parks one TaskCompletionSource in _tcs and waits
 * for OnRequestPermissionsResult with request code 25 to complete it, so only one request is in
 * flight at a time. SendSms picks an SmsManager for the chosen SIM through GetSmsManager, splits
 * the text and hands it to the system with per-part report intents. Several checks treat a
 * permission as present on API levels that do not require it.
 */
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Provider;
using Android.Telephony;
using Microsoft.Maui.ApplicationModel;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Local;
using Application = Android.App.Application;
using Console = System.Console;
using Exception = System.Exception;

namespace Calnotia.SmsApp.Platforms.Android.Services;

public class DeviceSmsServiceImplementation : IDeviceSmsService
{
    /// <summary>
    /// The single pending permission request. A new request cancels an unfinished one, and
    /// OnRequestPermissionsResult completes it.
    /// </summary>
    TaskCompletionSource<bool> _tcs;
    const int Permissioncode = 25;

    /// <summary>
    /// With no current activity, the check falls back to the application context.
    /// </summary>
    private static bool HasPermission(string permission)
    {
        var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
        if (activity != null)
            return AndroidX.Core.Content.ContextCompat.CheckSelfPermission(activity, permission) == Permission.Granted;
        // Pre-Android 6 : les permissions sont accordées à l'installation
        return Build.VERSION.SdkInt < BuildVersionCodes.M
            || Application.Context.CheckSelfPermission(permission) == Permission.Granted;
    }

    public async Task<bool> RequestPhoneStatePermission()
    {
        return await RequestPermission(Manifest.Permission.ReadPhoneState).ConfigureAwait(false);
    }

    public async Task<bool> RequestNotifications()
    {
        return await RequestPermission(Manifest.Permission.PostNotifications).ConfigureAwait(false);
    }

    /// <summary>
    /// POST_NOTIFICATIONS is a runtime permission only from Android 13, so earlier versions report
    /// true.
    /// </summary>
    public Task<bool> HasNotificationPermission()
    {
        if (Build.VERSION.SdkInt < BuildVersionCodes.Tiramisu)
            return Task.FromResult(true);

        return Task.FromResult(HasPermission(Manifest.Permission.PostNotifications));
    }

    // -- Exact alarm support (Android 12+ / API 31+) --

    public bool CanScheduleExactAlarms()
    {
        if (Build.VERSION.SdkInt < BuildVersionCodes.S)
            return true; // Pas nécessaire avant Android 12

        var alarmManager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);
        var canSchedule = alarmManager.CanScheduleExactAlarms();
        Helpers.DebugHelper.DebugMessage("ExactAlarms", $"CanSchedule={canSchedule}, API={Build.VERSION.SdkInt}", false);
        return canSchedule;
    }

    /// <summary>
    /// Returns true when access is already there. Otherwise it opens the system exact-alarm page
    /// for this package, or the app details page if that intent fails, and returns false. The
    /// caller has to check again after the user comes back.
    /// </summary>
    public async Task<bool> RequestScheduleExactAlarmPermission()
    {
        // La permission déclarée au manifest (Android 12-13) peut être accordée directement
        if (await RequestPermission(Manifest.Permission.ScheduleExactAlarm).ConfigureAwait(false))
            return true;

        // Android 14+ : SCHEDULE_EXACT_ALARM n'est pas auto-accordée.
        // Rediriger vers les réglages de l'app.
        if (Build.VERSION.SdkInt < BuildVersionCodes.S)
            return true;

        var context = Application.Context;
        if (((AlarmManager)context.GetSystemService(Context.AlarmService))?.CanScheduleExactAlarms() == true)
            return true; // Pas besoin, déjà accordé

        try
        {
            var intent = new Intent(global::Android.Provider.Settings.ActionRequestScheduleExactAlarm);
            intent.SetData(global::Android.Net.Uri.Parse("package:" + context.PackageName));
            intent.SetFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
            return false;
        }
        catch (Exception ex)
        {
            Helpers.DebugHelper.DebugMessage("RequestExactAlarm", "Primary intent failed: " + ex.Message, false);
        }

        // Fallback: ouvrir les réglages généraux de l'app
        try
        {
            var fallback = new Intent(global::Android.Provider.Settings.ActionApplicationDetailsSettings);
            fallback.SetData(global::Android.Net.Uri.Parse("package:" + context.PackageName));
            fallback.SetFlags(ActivityFlags.NewTask);
            context.StartActivity(fallback);
        }
        catch (Exception ex)
        {
            Helpers.DebugHelper.DebugMessage("RequestExactAlarm", "Fallback failed: " + ex.Message, false);
        }

        return false;
    }

    /// <summary>
    /// A null AlarmManager makes the middle check false rather than throwing.
    /// </summary>
    public bool HasScheduleExactAlarmPermission()
    {
        var alarmManager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);

        // Android 12-13 : accordée par le manifest (SCHEDULE_EXACT_ALARM)
        // Android 14+   : verifier canScheduleExactAlarms() ou USE_EXACT_ALARM
        return Build.VERSION.SdkInt < BuildVersionCodes.S
            || alarmManager?.CanScheduleExactAlarms() == true
            || HasPermission(Manifest.Permission.ScheduleExactAlarm);
    }

    public async Task<bool> RequestUseExactAlarmPermission()
    {
        return await RequestPermission(Manifest.Permission.UseExactAlarm).ConfigureAwait(false);
    }

    public async Task<bool> RequestIgnoreBatteryOptimizationsPermission()
    {
        return await RequestPermission(Manifest.Permission.RequestIgnoreBatteryOptimizations).ConfigureAwait(false);
    }

    public bool HasReadPhoneStatePermission()
    {
        return HasPermission(Manifest.Permission.ReadPhoneState);
    }

    public bool HasRequestIgnoreBatteryOptimizations()
    {
        return HasPermission(Manifest.Permission.RequestIgnoreBatteryOptimizations);
    }

    public bool HasUseExactAlarmPermission()
    {
        return HasPermission(Manifest.Permission.UseExactAlarm);
    }

    /// <summary>
    /// Returns true with no dialog when already granted. An unfinished earlier request is
    /// cancelled, so its awaiter gets a TaskCanceledException. With no current activity, the
    /// current state is returned without asking. Otherwise the result arrives through
    /// OnRequestPermissionsResult, and because of ConfigureAwait(false) the caller may resume on a
    /// pool thread.
    /// </summary>
    private async Task<bool> RequestPermission(string permission)
    {
        bool isGranted = HasPermission(permission);

        if (!isGranted)
        {
            if (_tcs != null && !_tcs.Task.IsCompleted)
            {
                _tcs.TrySetCanceled();
                _tcs = null;
            }

            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            if (activity == null || HasPermission(permission))
                return HasPermission(permission);

            _tcs = new TaskCompletionSource<bool>();
            AndroidX.Core.App.ActivityCompat.RequestPermissions(activity, new string[] { permission }, Permissioncode);
            return await _tcs.Task.ConfigureAwait(false);
        }

        return isGranted;
    }

    /// <summary>
    /// Nothing else here completes the pending request, so the activity's permission callback must
    /// forward to this method. It ignores other request codes and callbacks with no pending
    /// request, and reports true only when every result is Granted.
    /// </summary>
    public void OnRequestPermissionsResult(int requestCode, string[] permissions,
        Permission[] grantResults)
    {
        if (requestCode != Permissioncode)
            return;

        if (_tcs == null || _tcs.Task.IsCompleted)
            return;

        _tcs.TrySetResult(grantResults.All(x => x == Permission.Granted));
    }

    public bool CanSendSms()
    {
        // Only tells whether the device has telephony hardware, not whether a SIM or signal is
        // present.
        return Platform.AppContext.PackageManager.HasSystemFeature(PackageManager.FeatureTelephony);
    }

    public int NbSimCard()
    {
        // SubscriptionManager exists from API 22; a null subscription list counts as one card.
        if ((int)Build.VERSION.SdkInt > 21)
        {
            var subsManager = SubscriptionManager.From(Platform.AppContext);
            var subscriptionList = subsManager.ActiveSubscriptionInfoList;
            if (subscriptionList == null)  //handle null list
            {
                return 1;
            }
            return subscriptionList.Count;
        }
        else
        {
            return 1;
        }
    }

    public void SendSms(string phoneNumber, string message, int simNb)
    {
        // A null or empty text returns without sending anything.
        if (string.IsNullOrEmpty(message))
            return;

        var sms = GetSmsManager(simNb);

        try
        {
            // Splits text longer than one SMS into parts that the receiver joins; each part's sent
            // and delivery reports go to the receivers of SmsBroadcastReceiver.cs.
            var parts = sms.DivideMessage(message);
            var context = Application.Context;
            var sent = PendingIntent.GetBroadcast(context, 0, new Intent(context, typeof(Receivers.SmsSentBroadcastReceiver)), PendingIntentFlags.Immutable);
            var delivered = PendingIntent.GetBroadcast(context, 0, new Intent(context, typeof(Receivers.SmsDeliveredReceiver)), PendingIntentFlags.Immutable);
            // The sent and delivered lists repeat the same PendingIntent once per part, so their
            // lengths match parts. The null service center address selects the default one.
            sms.SendMultipartTextMessage(phoneNumber, null, parts, parts.Select(_ => sent).ToList(), parts.Select(_ => delivered).ToList());
        }
        catch (Exception ex)
        {
            // Errors are written to the console and rethrown to the caller.
            Console.WriteLine(ex);
            throw;
        }
    }
    public void SendSms(string phoneNumber, string message)
    {
        // Uses the SIM chosen in UserSettings; with no settings, nothing is sent.
        UserSettings settings = UserSettings.Current;
        if (settings == null)
            return;
        SendSms(phoneNumber, message, settings.SelectedSim);
    }

    public bool IsAirPlaneOn()
    {
        // The airplane setting moved from Settings.System to Settings.Global in API 17. A missing
        // value reads as 0, which means off.
        if ((int)Build.VERSION.SdkInt < 17)
        {
            return Settings.System.GetInt(Platform.AppContext.ContentResolver, Settings.System.AirplaneModeOn, 0) != 0;
        }
        else
        {
            return Settings.Global.GetInt(Platform.AppContext.ContentResolver, Settings.Global.AirplaneModeOn, 0) != 0;
        }
    }

    /// <summary>
    /// Level 0 means no or unknown signal, and a null SignalStrength also gives false. Any
    /// exception gives true, so a failed check counts as having signal.
    /// </summary>
    public bool HasSignal()
    {
        try
        {
            var signalStrength = ((TelephonyManager)Platform.AppContext.GetSystemService(Context.TelephonyService)).SignalStrength;
            if (signalStrength == null)
                return false;
            return signalStrength.Level > 0;
        }
        catch (Exception e)
        {
            return true;
        }
    }

    /// <summary>
    /// simNb is a zero-based index into the active subscriptions. Example: with two SIMs, 1 selects
    /// the second subscription and 2 falls back to the default manager; with a single SIM, any
    /// index uses the default.
    /// </summary>
    private SmsManager GetSmsManager(int simNb)
    {
        if (NbSimCard() <= 1)
            return SmsManager.Default;

        var subsManager = SubscriptionManager.From(Platform.AppContext);
        var subscriptionList = subsManager.ActiveSubscriptionInfoList;
        if (subscriptionList == null || subscriptionList.Count <= simNb)
            return SmsManager.Default;

        return SmsManager.GetSmsManagerForSubscriptionId(subscriptionList[simNb].SubscriptionId);
    }

    /// <summary>
    /// Reverses text whose characters each hold one byte of UTF-8: each char is cut to its low
    /// byte, and the bytes are decoded as UTF-8. Example: "Ã©" (U+00C3, U+00A9) gives bytes C3 A9,
    /// which decode to "é". Chars above U+00FF lose their high byte.
    /// </summary>
    public static string DecodeFromUtf8(string utf8String)
    {
        // read the string as UTF-8 bytes.
        byte[] encodedBytes = new byte[utf8String.Length];
        for (int i = 0; i < utf8String.Length; i++)
        {
            encodedBytes[i] = (byte)utf8String[i];
        }


        // Then return a readable string.
        return System.Text.Encoding.UTF8.GetString(encodedBytes, 0, encodedBytes.Length);
    }
}
