/*
 * Implements IDeviceApi on Android. Most requests become an Intent started from the application
 * context with the NewTask flag, which a non-activity context needs in order to start an activity.
 * Invalid phone numbers show a dialog on the current activity instead. The package name and
 * PackageManager are static and come from SetAppId, which has to run before the calls that read
 * them. Battery helpers look up the device manufacturer in AndroidPowerManager.PowerManagerIntents
 * and open that vendor's screens.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Java.IO;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Interfaces;
using LannoTix.Core.Helpers;
using File = Java.IO.File;
using Platform = Microsoft.Maui.ApplicationModel.Platform;
using Uri = Android.Net.Uri;
using System.Text.RegularExpressions;
using Microsoft.Maui.Devices;

namespace Calnotia.SmsApp.Platforms.Android.Services;

public class AndroidDeviceApi : IDeviceApi
{
    /// <summary>
    /// RateApp, OpenSettings and the vendor battery intents read these, so they stay null until
    /// SetAppId is called.
    /// </summary>
    private static string _packageName;
    private static PackageManager _packageManager;

    public static void SetAppId(string packageName, PackageManager packageManager)
    {
        _packageName = packageName;
        _packageManager = packageManager;
    }

    public void Phone(string phoneNumber)
    {
        // The pattern allows an optional leading group of "(", "+", digits and ")", then only
        // digits, spaces, "_", "-" and parentheses. For example, "+12 345-678" passes and "12a"
        // fails. An empty string also passes, since every part is optional.
        var regex = new Regex(@"^(\(?(\+)?[0-9]*\)?)?[0-9_\- \(\)]*$");
        var match = regex.Match(phoneNumber);
        if (match.Success)
        {
            // ActionView on a tel: URI opens the dialer with the number filled in; it places no
            // call.
            var uri = Uri.Parse("tel:" + phoneNumber);
            var intent = new Intent(Intent.ActionView, uri);
            intent.SetFlags(ActivityFlags.NewTask);
            Platform.AppContext.StartActivity(intent);
        }
        else
        {
            // The dialog is built on the current activity, since the application context has no
            // window to show it in.
            new AlertDialog.Builder(Platform.CurrentActivity)
                .SetPositiveButton("OK", (sender, args) => { })
                .SetMessage("Numéro de téléphone invalide.")
                .SetTitle("Erreur")
                .Show();
        }
    }

    /// <summary>
    /// Opens the messaging app on a draft to the number, with "sms_body" as its text. It sends
    /// nothing and returns an already completed task.
    /// </summary>
    public Task Text(string phoneNumber, string message)
    {
        var regex = new Regex(@"^(\(?(\+)?[0-9]*\)?)?[0-9_\- \(\)]*$");
        var match = regex.Match(phoneNumber);
        if (match.Success)
        {
            var uri = Uri.Parse("smsto:" + phoneNumber);
            var intent = new Intent(Intent.ActionSendto, uri);
            intent.SetFlags(ActivityFlags.NewTask);
            intent.PutExtra("sms_body", message);
            Platform.AppContext.StartActivity(intent);
        }
        else
        {
            new AlertDialog.Builder(Platform.CurrentActivity)
                .SetPositiveButton("OK", (sender, args) => { })
                .SetMessage("Numéro de téléphone invalide.")
                .SetTitle("Erreur")
                .Show();
        }

        return Task.CompletedTask;
    }

    public Task Mail(string recipient, string subject, string body, bool isHtml = false)
    {
        var uri = Uri.Parse("mailto:" + recipient);
        var emailIntent = new Intent(Intent.ActionSendto, uri);
        emailIntent.PutExtra(Intent.ExtraSubject, subject);
        emailIntent.SetFlags(ActivityFlags.NewTask);
        if (isHtml)
        {
            emailIntent.PutExtra(Intent.ExtraText, Html.FromHtml(body));
        }
        else
        {
            emailIntent.PutExtra(Intent.ExtraText, body);
        }

        Platform.AppContext.StartActivity(emailIntent);

        return Task.CompletedTask;
    }

    public Task Map(string title, string address)
    {
        // A geo:0,0 URI with a q parameter asks the map app to search for the address rather than
        // show a coordinate.
        var geoUri = Uri.Parse("geo:0,0?q=" + address);
        var mapIntent = new Intent(Intent.ActionView);
        mapIntent.SetFlags(ActivityFlags.NewTask);
        mapIntent.SetData(geoUri);
        Platform.AppContext.StartActivity(mapIntent);

        return Task.CompletedTask;
    }

    public bool CheckDeviceVersion(int major, int minor)
    {
        return false;
    }

    /// <summary>
    /// Opens this package's system details page; the result is always true and does not reflect
    /// what the user does there.
    /// </summary>
    public Task<bool> OpenSettings()
    {
        var intent = new Intent(global::Android.Provider.Settings.ActionApplicationDetailsSettings);
        intent.SetData(Uri.Parse("package:" + _packageName));
        intent.SetFlags(ActivityFlags.NewTask);
        Platform.AppContext.StartActivity(intent);

        return Task.FromResult(true);
    }

    public void RateApp()
    {
        RateApp(_packageName);
    }

    public void RateApp(string packageName)
    {
        const string url = "market://details?id=";

        var playIntent = new Intent(Intent.ActionView);
        playIntent.SetData(Uri.Parse(url + packageName));
        playIntent.SetFlags(ActivityFlags.NewTask);

        if (_packageManager.QueryIntentActivities(playIntent, 0).Any())
            Platform.AppContext.StartActivity(playIntent);
        else
            OpenUrl("https://play.google.com/store/apps/details?id=" + packageName);
    }

    public Task OpenUrl(string url, bool insideApp = false)
    {
        var uri = Uri.Parse(url);
        var intent = new Intent(Intent.ActionView, uri);
        intent.SetFlags(ActivityFlags.NewTask);
        Platform.AppContext.StartActivity(intent);

        return Task.CompletedTask;
    }

    public void LikeFacebookPage(string pageUrl)
    {
        const string facebookUrl = "fb://page/000000000000000";

        var intent = new Intent(Intent.ActionView, Uri.Parse(facebookUrl));
        intent.SetFlags(ActivityFlags.NewTask);
        if (_packageManager.QueryIntentActivities(intent, 0).Any())
            Platform.AppContext.StartActivity(intent);
        else
            OpenUrl(pageUrl);
    }

    public void ShareOnFacebook(string pageUrl)
    {
    }

    public Task<bool> OpenNotificationSettings()
    {
        OpenSettings();
        return Task.FromResult(true);
    }

    public string GetAssetPath()
    {
        return ("file:///android_asset/");
    }

    /// <summary>
    /// Deletes depth-first, because a Java File delete only removes empty directories. The
    /// non-short-circuit &amp; lets the directory delete run even after a child failed, and the
    /// result is true only if every delete succeeded. A null path, or one that is neither file nor
    /// directory, returns false.
    /// </summary>
    public static bool DeleteDir(File dir)
    {
        var success = true;
        if (dir != null && dir.IsDirectory)
        {
            var children = dir.List();
            foreach (var t in children)
            {
                if (!DeleteDir(new File(dir, t))) success = false;
            }

            return dir.Delete() & success;
        }

        return dir != null && dir.IsFile && dir.Delete();
    }

    /// <summary>
    /// Works on a copy of the window attributes and reassigns Attributes so the window applies the
    /// change. Returns the previous value so the caller can restore it; a negative value means the
    /// window follows the system setting.
    /// </summary>
    public float SetBrightness(float brightness)
    {
        var window = Platform.CurrentActivity.Window;
        var winParams = new WindowManagerLayoutParams();
        winParams.CopyFrom(window.Attributes);
        var currentBrightness = winParams.ScreenBrightness;
        winParams.ScreenBrightness = brightness;
        window.Attributes = winParams;

        return currentBrightness;
    }

    public bool HasBatteryPage()
    {
        // The manufacturer name is lowercased before lookup, so PowerManagerIntents keys must be
        // lowercase.
        string manufacturer = DeviceInfo.Manufacturer.ToLower();
        if (AndroidPowerManager.PowerManagerIntents.TryGetValue(manufacturer, out var intents))
        {
            return true;
        }

        return false;
    }

    public bool IsBatteryOptimized()
    {
        var context = Platform.AppContext;
        string packageName = context.PackageName;
        PowerManager pm = (PowerManager)context.GetSystemService(Context.PowerService);
        if (pm.IsIgnoringBatteryOptimizations(packageName))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns true when the app is already exempt. Otherwise it opens the system dialog asking to
    /// exempt this package and returns false at once; the user's answer only shows on a later
    /// check.
    /// </summary>
    public bool DisableBatteryOptimization()
    {
        Intent intent = new Intent();
        var context = Platform.AppContext;
        string packageName = context.PackageName;
        PowerManager pm = (PowerManager)context.GetSystemService(Context.PowerService);
        if (pm.IsIgnoringBatteryOptimizations(packageName))
            intent.SetAction(global::Android.Provider.Settings.ActionIgnoreBatteryOptimizationSettings);
        else
        {
            intent.SetAction(global::Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations);
            intent.SetData(global::Android.Net.Uri.Parse("package:" + packageName));
            intent.SetFlags(ActivityFlags.NewTask);
            context.StartActivity(intent);
            return false;
        }
        return true;
    }


    /// <summary>
    /// Does nothing for a manufacturer missing from the table, including the generic step below.
    /// For a listed one it starts every intent that resolves, skipping components not installed,
    /// and then opens the system battery optimization list.
    /// </summary>
    public void SetBatterySetting()
    {
        string manufacturer = DeviceInfo.Manufacturer.ToLower();
        if (!AndroidPowerManager.PowerManagerIntents.TryGetValue(manufacturer, out var intents)) return;

        foreach (var intent in intents)
        {
            try
            {
                OpenBatteryPermission(intent);
            }
            catch (ActivityNotFoundException ignored)
            {
            }
        }

        try
        {
            var intent = new Intent();
            intent.SetAction(global::Android.Provider.Settings.ActionIgnoreBatteryOptimizationSettings);
            intent.SetFlags(ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(intent);
        }
        catch (ActivityNotFoundException ignored)
        {
        }
    }

    /// <summary>
    /// Builds an explicit intent to the vendor component, with an optional data URI and this
    /// package's name as the "package_name" extra.
    /// </summary>
    private void OpenBatteryPermission(AndroidPowerManager androidPowerManager)
    {
        Intent intent = new Intent();
        intent.SetComponent(new ComponentName(androidPowerManager.ComponentName, androidPowerManager.Cls));
        if (!string.IsNullOrEmpty(androidPowerManager.Uri))
        {
            var uri = global::Android.Net.Uri.Parse(androidPowerManager.Uri);
            intent.SetData(uri);
        }

        intent.PutExtra("package_name", _packageName);
        intent.SetFlags(ActivityFlags.NewTask);
        Platform.AppContext.StartActivity(intent);
    }

    /// <summary>
    /// error stays null on success and on a plain false from DeleteDir. Any exception from the walk
    /// becomes false, with its type and message in error.
    /// </summary>
    public bool DeleteCache(out string error)
    {
        error = null;
        var context = Platform.AppContext;
        try
        {
            return DeleteDir(context.CacheDir);
        }
        catch (Exception e)
        {
            error = $"Erreur lors de la suppression : {e.GetType()} - {e.Message}";
            return false;
        }
    }
}
