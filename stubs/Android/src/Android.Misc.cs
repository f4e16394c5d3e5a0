// Stands in for the smaller namespaces of Mono.Android the SMS app uses: graphics, media, network,
// OS, settings, runtime, telephony (with an SMS manager that keeps an outbox), text, views, widgets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using AndroidStandIn;

namespace Android
{
    /// <summary>
    /// Imitates the smaller Mono.Android namespaces on top of the Phone device model. Build data,
    /// settings, network state, signal, SIM count and permissions are read from Phone. Toasts are
    /// added to Phone.Toasts. A sent message is appended as a JSON line to an outbox file, and the
    /// intents for each of its parts fire at once.
    /// </summary>
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string RequestIgnoreBatteryOptimizations = "android.permission.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
            public const string ScheduleExactAlarm = "android.permission.SCHEDULE_EXACT_ALARM";
            public const string UseExactAlarm = "android.permission.USE_EXACT_ALARM";
            public const string SendSms = "android.permission.SEND_SMS";
        }
    }

    public static class Resource
    {
        public static class Id
        {
            public const int Content = 16908290;
        }
    }
}

namespace Android.Graphics
{
    public readonly struct Color
    {
        private Color(int argb) => ToArgb = argb;

        public int ToArgb { get; }

        /// <summary>Parses #RRGGBB or #AARRGGBB.</summary>
        public static Color ParseColor(string colorString)
        {
            // Colour names such as "red", which Android's parseColor accepts, throw here.
            if (colorString == null || colorString[0] != '#' || (colorString.Length != 7 && colorString.Length != 9))
                throw new Java.Lang.IllegalArgumentException("Unknown color");
            var value = uint.Parse(colorString.AsSpan(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (colorString.Length == 7)
                value |= 0xFF000000;
            return new Color(unchecked((int)value));
        }
    }
}

namespace Android.Media
{
    public enum AudioContentType
    {
        Sonification = 4,
    }

    public enum AudioUsageKind
    {
        Notification = 5,
    }

    public class AudioAttributes : Java.Lang.Object
    {
        public AudioContentType ContentType { get; private set; }
        public AudioUsageKind Usage { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly AudioAttributes _attributes = new();

            public Builder SetContentType(AudioContentType contentType) { _attributes.ContentType = contentType; return this; }
            public Builder SetUsage(AudioUsageKind usage) { _attributes.Usage = usage; return this; }
            public AudioAttributes Build() => _attributes;
        }
    }

    /// <summary>The stand-in device has no speaker: a player only records that it was started.</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        private MediaPlayer(Android.Net.Uri uri) => Uri = uri;

        public Android.Net.Uri Uri { get; }
        public bool IsPlaying { get; private set; }

        /// <summary>
        /// Any non-null uri gives a player, even one naming no sound, whereas Android returns null
        /// when it cannot create one.
        /// </summary>
        public static MediaPlayer Create(Context context, Android.Net.Uri uri) => uri == null ? null : new MediaPlayer(uri);

        /// <summary>Raised when playback reaches the end; nothing plays here, so it is never raised.</summary>
        public event EventHandler Completion;

        public void Start() => IsPlaying = true;

        public void Release() => IsPlaying = false;
    }
}

namespace Android.Net
{
    public enum TransportType
    {
        Cellular = 0,
        Wifi = 1,
        Ethernet = 3,
    }

    public class Network : Java.Lang.Object
    {
    }

    public class NetworkCapabilities : Java.Lang.Object
    {
        public bool HasTransport(TransportType transportType) => transportType == TransportType.Wifi;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected => Phone.NetworkConnected;
    }

    /// <summary>The device is on Wi-Fi while Phone.NetworkConnected is true.</summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public Network ActiveNetwork => Phone.NetworkConnected ? new Network() : null;

        public NetworkInfo ActiveNetworkInfo => Phone.NetworkConnected ? new NetworkInfo() : null;

        public NetworkCapabilities GetNetworkCapabilities(Network network) => network == null ? null : new NetworkCapabilities();
    }

    public sealed class Uri : Java.Lang.Object
    {
        private readonly string _value;

        private Uri(string value) => _value = value;

        /// <summary>
        /// A null string gives null here, whereas Android's Uri.parse throws NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString) => uriString == null ? null : new Uri(uriString);

        /// <summary>
        /// Everything before the first colon counts as the scheme, even past a slash, so "a/b:c"
        /// gives "a/b"; Android only takes a colon that comes before any slash, question mark or
        /// hash.
        /// </summary>
        public string Scheme => _value.Contains(':') ? _value[.._value.IndexOf(':')] : null;

        public override string ToString() => _value;
    }
}

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Kitkat = 19,
        M = 23,
        O = 26,
        S = 31,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    public static class Build
    {
        public static string Brand => Phone.Brand;
        public static string Manufacturer => Phone.Manufacturer;
        public static string Model => Phone.Model;
        public static string Product => Phone.Product;

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => (BuildVersionCodes)Phone.SdkInt;
            public static string Release => Phone.Release;
        }
    }

    public class Bundle : Java.Lang.Object
    {
    }

    public interface IBinder
    {
    }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";

        /// <summary>A folder of the device's shared storage (DataDirectory/storage/emulated/0/type).</summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var path = Path.Combine(Phone.DataDirectory, "storage", "emulated", "0", type);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }
    }

    public class PowerManager : Java.Lang.Object
    {
        public bool IsIgnoringBatteryOptimizations(string packageName) =>
            packageName == Phone.PackageName && Phone.IgnoringBatteryOptimizations;
    }

    public static class SystemClock
    {
        /// <summary>Milliseconds since the device booted.</summary>
        public static long ElapsedRealtime() => System.Environment.TickCount64;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
        public const string ActionIgnoreBatteryOptimizationSettings = "android.settings.IGNORE_BATTERY_OPTIMIZATION_SETTINGS";
        public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
        public const string ActionRequestScheduleExactAlarm = "android.settings.REQUEST_SCHEDULE_EXACT_ALARM";

        private static string Value(string name) => name switch
        {
            _ when Phone.Settings.TryGetValue(name, out var v) => v,
            "airplane_mode_on" => "0",
            "device_name" or "bluetooth_name" => Phone.Model,
            _ => null,
        };

        private static int IntValue(string name) =>
            int.TryParse(Value(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : throw new SettingNotFoundException(name);

        public class SettingNotFoundException : Android.Util.AndroidException
        {
            public SettingNotFoundException(string name) : base(name) { }
        }

        public static class Global
        {
            public const string AirplaneModeOn = "airplane_mode_on";
            public const string DeviceName = "device_name";

            public static int GetInt(ContentResolver cr, string name) => IntValue(name);

            public static int GetInt(ContentResolver cr, string name, int def)
            {
                try
                {
                    return IntValue(name);
                }
                catch (SettingNotFoundException)
                {
                    return def;
                }
            }

            public static string GetString(ContentResolver resolver, string name) => Value(name);
        }

        public static class Secure
        {
            public static string GetString(ContentResolver resolver, string name) => Value(name);
        }

        public static class System
        {
            public const string AirplaneModeOn = "airplane_mode_on";

            public static int GetInt(ContentResolver cr, string name, int def) => Global.GetInt(cr, name, def);
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e) => Exception = e;

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>Offers an exception that escaped the app's code on the main thread to the handlers; true when one handled it.</summary>
        internal static bool Raise(Exception e)
        {
            var args = new RaiseThrowableEventArgs(e);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }
}

namespace Android.Telephony
{
    public enum SmsResultError
    {
        GenericFailure = 1,
        RadioOff = 2,
        NullPdu = 3,
        NoService = 4,
    }

    public class SignalStrength : Java.Lang.Object
    {
        public int Level => Phone.SignalLevel;
    }

    public class TelephonyManager : Java.Lang.Object
    {
        public SignalStrength SignalStrength => new();
    }

    public class SubscriptionInfo : Java.Lang.Object
    {
        internal SubscriptionInfo(int id) => SubscriptionId = id;

        public int SubscriptionId { get; }
    }

    public class SubscriptionManager : Java.Lang.Object
    {
        public static SubscriptionManager From(Context context) => new();

        /// <summary>One subscription per SIM of the device (ids 1, 2…), or null with no SIM.</summary>
        public IList<SubscriptionInfo> ActiveSubscriptionInfoList =>
            Phone.SimCount == 0 ? null : Enumerable.Range(1, Phone.SimCount).Select(i => new SubscriptionInfo(i)).ToList();
    }

    /// <summary>
    /// Sends text messages: each message goes to the device's outbox file (one JSON line: number,
    /// text, part count, SIM), then, as Android does, each part's sent and delivery intents are
    /// sent back with the result (Result.Ok, or RadioOff in airplane mode, NoService without signal).
    /// </summary>
    public class SmsManager : Java.Lang.Object
    {
        private static readonly object Outbox = new();

        // Alphabet GSM 03.38 : les autres caractères imposent l'UCS-2.
        private const string GsmBasic = "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\u001bÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";
        private const string GsmExtension = "^{}\\[~]|€\f";

        private SmsManager(int subscriptionId) => SubscriptionId = subscriptionId;

        public int SubscriptionId { get; }

        public static SmsManager Default => new(1);

        public static SmsManager GetSmsManagerForSubscriptionId(int subId) => new(subId);

        public static string OutboxPath => Path.Combine(Phone.DataDirectory, "telephony", "outbox.jsonl");

        /// <summary>The messages sent so far, oldest first.</summary>
        public static IReadOnlyList<SentSms> ReadOutbox()
        {
            lock (Outbox)
            {
                return File.Exists(OutboxPath)
                    ? File.ReadLines(OutboxPath).Select(l => JsonSerializer.Deserialize<SentSms>(l)).ToList()
                    : new List<SentSms>();
            }
        }

        /// <summary>Splits a text into SMS parts: 160 GSM characters (153 per part when split), or 70 UCS-2 ones (67).</summary>
        public IList<string> DivideMessage(string text)
        {
            text ??= string.Empty;
            var gsm = text.All(c => GsmBasic.Contains(c) || GsmExtension.Contains(c));
            int Cost(char c) => gsm && GsmExtension.Contains(c) ? 2 : 1;
            var single = gsm ? 160 : 70;
            if (text.Sum(Cost) <= single)
                return new List<string> { text };
            var perPart = gsm ? 153 : 67;
            var parts = new List<string>();
            var start = 0;
            var used = 0;
            for (var i = 0; i < text.Length; i++)
            {
                if (used + Cost(text[i]) > perPart)
                {
                    parts.Add(text[start..i]);
                    start = i;
                    used = 0;
                }
                used += Cost(text[i]);
            }
            parts.Add(text[start..]);
            return parts;
        }

        public void SendMultipartTextMessage(string destinationAddress, string scAddress, IList<string> parts,
            IList<PendingIntent> sentIntents, IList<PendingIntent> deliveryIntents)
        {
            if (string.IsNullOrEmpty(destinationAddress))
                throw new Java.Lang.IllegalArgumentException("Invalid destinationAddress");
            if (parts == null || parts.Count == 0)
                throw new Java.Lang.IllegalArgumentException("Invalid message body");
            if (!Phone.IsGranted(Android.Manifest.Permission.SendSms))
                throw new Java.Lang.SecurityException("Sending SMS message: uid does not have android.permission.SEND_SMS.");

            // The scAddress argument is ignored, and the result comes only from Phone's airplane
            // mode and signal level.
            int result = Phone.AirplaneMode ? (int)SmsResultError.RadioOff
                : Phone.SignalLevel <= 0 ? (int)SmsResultError.NoService
                : (int)Result.Ok;
            if (result == (int)Result.Ok)
            {
                var sms = new SentSms(destinationAddress, string.Concat(parts), parts.Count, SubscriptionId, DateTimeOffset.Now);
                lock (Outbox)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(OutboxPath)!);
                    File.AppendAllText(OutboxPath, JsonSerializer.Serialize(sms) + "\n");
                }
            }
            for (var i = 0; i < parts.Count; i++)
            {
                if (sentIntents != null && i < sentIntents.Count)
                    sentIntents[i]?.Send(result);
                // Delivery reports fire at once with Result.Ok and carry no pdu extra, whereas
                // Android sends them only when the network reports delivery.
                if (result == (int)Result.Ok && deliveryIntents != null && i < deliveryIntents.Count)
                    deliveryIntents[i]?.Send((int)Result.Ok);
            }
        }
    }

    public sealed record SentSms(string To, string Text, int Parts, int SubscriptionId, DateTimeOffset SentAt);
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public static class Html
    {
        private sealed class Spanned : Java.Lang.Object, ISpanned
        {
            private readonly string _text;

            public Spanned(string text) => _text = text;

            public override string ToString() => _text;
        }

        /// <summary>The text of an HTML fragment: tags dropped, line breaks kept, entities decoded.</summary>
        public static ISpanned FromHtml(string source)
        {
            // Source whitespace and newlines are kept as they stand and no spans are made, whereas
            // Android collapses HTML whitespace and styles the text.
            var text = Regex.Replace(source ?? string.Empty, @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return new Spanned(System.Net.WebUtility.HtmlDecode(text));
        }
    }
}

namespace Android.Util
{
    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException(string message) : base(message) { }
    }

    /// <summary>A Pixel 7 screen: 1080 × 2400 pixels at 2.625 pixels per dp.</summary>
    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2.625f;
        public int HeightPixels { get; set; } = 2400;
        public int WidthPixels { get; set; } = 1080;
    }

    public interface IAttributeSet
    {
    }

    public static class Log
    {
        /// <summary>Writes to the device log (stderr when ANDROID_STANDIN_LOGCAT is set).</summary>
        public static int Debug(string tag, string msg)
        {
            if (System.Environment.GetEnvironmentVariable("ANDROID_STANDIN_LOGCAT") != null)
                Console.Error.WriteLine($"D/{tag}: {msg}");
            // This always returns 0, whereas Android's Log.d returns the number of bytes written.
            return 0;
        }
    }
}

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() { }

        /// <summary>
        /// The base context is not kept, so this wrapper answers from its own new properties
        /// instead of delegating to the base as Android does.
        /// </summary>
        public ContextThemeWrapper(Context @base, int themeResId) => Theme.ApplyStyle(themeResId, true);
    }

    public class View : Java.Lang.Object
    {
        public View() { }

        public View(Context context) => Context = context;

        public Context Context { get; }

        public Android.Content.Res.Resources Resources => Context?.Resources ?? new Android.Content.Res.Resources();

        public int BackgroundColor { get; private set; }
        public (int Left, int Top, int Right, int Bottom) Padding { get; private set; }
        public bool ClipToOutline { get; set; }

        public void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color.ToArgb;

        public void SetPadding(int left, int top, int right, int bottom) => Padding = (left, top, right, bottom);

        /// <summary>
        /// This does nothing, whereas Android schedules a redraw of the view.
        /// </summary>
        public void PostInvalidate() { }
    }

    public class ViewGroup : View
    {
        public ViewGroup() { }

        public ViewGroup(Context context) : base(context) { }
    }

    public class WindowManagerLayoutParams : Java.Lang.Object
    {
        /// <summary>-1: the user's brightness.</summary>
        public float ScreenBrightness { get; set; } = -1f;

        /// <summary>
        /// Only ScreenBrightness is copied and 0 is returned, whereas Android copies every field
        /// and returns a mask of the fields that changed.
        /// </summary>
        public int CopyFrom(WindowManagerLayoutParams o)
        {
            if (o != null)
                ScreenBrightness = o.ScreenBrightness;
            return 0;
        }
    }

    /// <summary>An activity's window: its decor view, content view, bar colours and attributes.</summary>
    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            DecorView = new ViewGroup(context);
            Content = new ViewGroup(context);
        }

        public View DecorView { get; }
        internal View Content { get; }
        public WindowManagerLayoutParams Attributes { get; set; } = new();
        public int StatusBarColor { get; private set; }
        public int NavigationBarColor { get; private set; }
        public bool DecorFitsSystemWindows { get; private set; } = true;

        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color.ToArgb;
        public void SetNavigationBarColor(Android.Graphics.Color color) => NavigationBarColor = color.ToArgb;
        public void SetDecorFitsSystemWindows(bool decorFitsSystemWindows) => DecorFitsSystemWindows = decorFitsSystemWindows;
    }
}

namespace Android.Webkit
{
    public class MimeTypeMap : Java.Lang.Object
    {
        private static readonly Dictionary<string, string> Types = new(StringComparer.OrdinalIgnoreCase)
        {
            ["pdf"] = "application/pdf", ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png",
            ["txt"] = "text/plain", ["csv"] = "text/csv", ["html"] = "text/html", ["mp4"] = "video/mp4",
            ["doc"] = "application/msword", ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xls"] = "application/vnd.ms-excel", ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
        };

        public static MimeTypeMap Singleton { get; } = new();

        /// <summary>
        /// Only the listed extensions are known and any other gives null, whereas Android's table
        /// covers far more types.
        /// </summary>
        public string GetMimeTypeFromExtension(string extension) =>
            extension != null && Types.TryGetValue(extension.TrimStart('.'), out var type) ? type : null;
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string _text;

        private Toast(string text) => _text = text;

        /// <summary>
        /// The duration and context are ignored, and Show only adds the text to Phone.Toasts.
        /// </summary>
        public static Toast MakeText(Context context, string text, ToastLength duration) => new(text);

        public void Show()
        {
            lock (Phone.Toasts)
                Phone.Toasts.Add(_text);
        }
    }
}
