// Stands in for the Android.Content namespaces of Mono.Android: contexts, intents, broadcast
// receivers, shared preferences (kept in a file, as Android does), package manager and resources.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using AndroidStandIn;

namespace Android.Content
{
    /// <summary>
    /// Imitates Mono.Android's content types on top of the Phone device model. A context hands out
    /// folders under Phone.DataDirectory and records the activities it starts, while broadcasts and
    /// services go to Delivery. Preferences are XML files under shared_prefs, kept in one static
    /// cache keyed by path; they reread their file on every read and rewrite it on every commit.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string TelephonyService = "phone";

        private static readonly Dictionary<string, SharedPreferences> Preferences = new();

        public string PackageName => Phone.PackageName;

        public Context ApplicationContext => Phone.AppContext;

        public PackageManager PackageManager { get; } = new();

        public ContentResolver ContentResolver { get; } = new();

        public Resources Resources { get; } = new();

        public Resources.Theme Theme { get; } = new();

        public Java.IO.File FilesDir => Dir("files");

        public Java.IO.File CacheDir => Dir("cache");

        private static Java.IO.File Dir(string name)
        {
            var path = Path.Combine(Phone.DataDirectory, "data", Phone.PackageName, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public Java.Lang.Object GetSystemService(string name) => Services.Get(name);

        public Permission CheckSelfPermission(string permission) =>
            Phone.IsGranted(permission) ? Permission.Granted : Permission.Denied;

        /// <summary>The preferences file "name", kept as Android keeps it (shared_prefs/name.xml).</summary>
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode)
        {
            // The mode argument is ignored, whereas Android from API 24 throws SecurityException
            // for WorldReadable or WorldWriteable.
            var path = Path.Combine(Phone.DataDirectory, "data", Phone.PackageName, "shared_prefs", name + ".xml");
            lock (Preferences)
            {
                if (!Preferences.TryGetValue(path, out var prefs))
                    Preferences[path] = prefs = new SharedPreferences(path);
                return prefs;
            }
        }

        /// <summary>Android starts another app's screen; the device records the request.</summary>
        public void StartActivity(Intent intent)
        {
            // This only records the intent and never throws ActivityNotFoundException, unlike
            // Android when no activity matches.
            lock (Phone.StartedActivities)
                Phone.StartedActivities.Add(intent);
        }

        public void SendBroadcast(Intent intent) => Delivery.Broadcast(intent);

        public ComponentName StartService(Intent intent)
        {
            Delivery.StartService(intent);
            // An implicit intent gets a name built from its action, whereas Android 5 and later
            // throws IllegalArgumentException for a service intent that is not explicit.
            return new ComponentName(PackageName, intent.ComponentType?.FullName ?? intent.Action);
        }
    }

    public class ContextWrapper : Context
    {
    }

    public class ContentResolver : Java.Lang.Object
    {
        public const string SchemeAndroidResource = "android.resource";
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            PackageName = pkg;
            ClassName = cls;
        }

        public string PackageName { get; }
        public string ClassName { get; }
    }

    public class DialogClickEventArgs : EventArgs
    {
    }

    public enum FileCreationMode
    {
        Private = 0,
        WorldReadable = 1,
        WorldWriteable = 2,
        Append = 32768,
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 1,
        ClearTop = 67108864,
        NewTask = 268435456,
        SingleTop = 536870912,
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";

        private readonly Dictionary<string, object> _extras = new();

        public Intent() { }

        public Intent(string action) => Action = action;

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        /// <summary>
        /// Only ComponentType is set and Component stays null, while Android fills the component
        /// from the context's package and the class.
        /// </summary>
        public Intent(Context packageContext, Type type) => ComponentType = type;

        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        public ComponentName Component { get; private set; }

        /// <summary>The app class this intent is addressed to, for an explicit intent.</summary>
        public Type ComponentType { get; private set; }

        public IReadOnlyDictionary<string, object> Extras => _extras;

        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent SetComponent(ComponentName component) { Component = component; return this; }

        public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, Java.Lang.ICharSequence value) { _extras[name] = value; return this; }
        public Intent PutExtra(string name, int value) { _extras[name] = value; return this; }

        /// <summary>
        /// A non-string extra, such as an int or a char sequence, comes back as its ToString here,
        /// whereas Android's getStringExtra gives null.
        /// </summary>
        public string GetStringExtra(string name) => _extras.TryGetValue(name, out var v) ? v?.ToString() : null;

        public int GetIntExtra(string name, int defaultValue) => _extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;

        /// <summary>Android's Intent.filterEquals: same action, data, type, component.</summary>
        public bool FilterEquals(Intent other) =>
            other != null && Action == other.Action && Type == other.Type && ComponentType == other.ComponentType
            && Data?.ToString() == other.Data?.ToString()
            && Component?.ClassName == other.Component?.ClassName;

        internal Intent Copy()
        {
            var copy = (Intent)MemberwiseClone();
            typeof(Intent).GetField(nameof(_extras), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)!
                .SetValue(copy, new Dictionary<string, object>(_extras));
            return copy;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; }
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);

        /// <summary>The result code the sender gave (for an SMS sent report, Result.Ok or an SmsResultError).</summary>
        public Result ResultCode { get; set; }

        internal PendingResult Pending { get; private set; }

        /// <summary>Keeps the broadcast alive after OnReceive returns, until Finish.</summary>
        public PendingResult GoAsync() => Pending = new PendingResult();

        public sealed class PendingResult
        {
            private readonly TaskCompletionSource _finished = new(TaskCreationOptions.RunContinuationsAsynchronously);

            internal TaskCompletionSource Finished
            {
                set => _finished.Task.ContinueWith(_ => value.TrySetResult());
            }

            /// <summary>
            /// A second Finish is ignored, whereas Android throws IllegalStateException for a
            /// broadcast already finished.
            /// </summary>
            public void Finish() => _finished.TrySetResult();
        }
    }

    public interface ISharedPreferences
    {
        ISharedPreferencesEditor Edit();
        bool Contains(string key);
        bool GetBoolean(string key, bool defValue);
        float GetFloat(string key, float defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        string GetString(string key, string defValue);
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutFloat(string key, float value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
        void Apply();
    }

    /// <summary>A preferences file in Android's XML format (&lt;map&gt; of typed entries).</summary>
    internal sealed class SharedPreferences : ISharedPreferences
    {
        private readonly string _path;

        internal SharedPreferences(string path) => _path = path;

        private Dictionary<string, object> Read()
        {
            var map = new Dictionary<string, object>();
            if (!File.Exists(_path))
                return map;
            foreach (var e in XDocument.Load(_path).Root!.Elements())
            {
                var key = (string)e.Attribute("name");
                var value = (string)e.Attribute("value");
                map[key] = e.Name.LocalName switch
                {
                    "string" => e.Value,
                    "int" => int.Parse(value, CultureInfo.InvariantCulture),
                    "long" => long.Parse(value, CultureInfo.InvariantCulture),
                    "float" => float.Parse(value, CultureInfo.InvariantCulture),
                    "boolean" => bool.Parse(value),
                    _ => null,
                };
            }
            return map;
        }

        private void Write(Dictionary<string, object> map)
        {
            var root = new XElement("map", map.Select(kv => kv.Value switch
            {
                string s => new XElement("string", new XAttribute("name", kv.Key), s),
                int i => new XElement("int", new XAttribute("name", kv.Key), new XAttribute("value", i.ToString(CultureInfo.InvariantCulture))),
                long l => new XElement("long", new XAttribute("name", kv.Key), new XAttribute("value", l.ToString(CultureInfo.InvariantCulture))),
                float f => new XElement("float", new XAttribute("name", kv.Key), new XAttribute("value", f.ToString(CultureInfo.InvariantCulture))),
                bool b => new XElement("boolean", new XAttribute("name", kv.Key), new XAttribute("value", b ? "true" : "false")),
                _ => null,
            }));
            Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
            new XDocument(new XDeclaration("1.0", "utf-8", "yes"), root).Save(_path);
        }

        private T Get<T>(string key, T defValue)
        {
            lock (this)
            {
                // A type mismatch surfaces as .NET InvalidCastException, not
                // Java.Lang.ClassCastException, so a handler catching the Java type will not see
                // it.
                if (!Read().TryGetValue(key, out var value))
                    return defValue;
                // Comme Android : lire une clé d'un autre type lève ClassCastException.
                return value is T t ? t : throw new InvalidCastException($"{key} is not a {typeof(T).Name}.");
            }
        }

        public bool Contains(string key)
        {
            lock (this)
                return Read().ContainsKey(key);
        }

        public bool GetBoolean(string key, bool defValue) => Get(key, defValue);
        public float GetFloat(string key, float defValue) => Get(key, defValue);
        public int GetInt(string key, int defValue) => Get(key, defValue);
        public long GetLong(string key, long defValue) => Get(key, defValue);
        public string GetString(string key, string defValue) => Get(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private sealed class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences _prefs;
            private readonly Dictionary<string, object> _changes = new();
            private readonly HashSet<string> _removed = new();

            public Editor(SharedPreferences prefs) => _prefs = prefs;

            private ISharedPreferencesEditor Put(string key, object value)
            {
                _changes[key] = value;
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);

            public ISharedPreferencesEditor Remove(string key)
            {
                _removed.Add(key);
                return this;
            }

            public bool Commit()
            {
                lock (_prefs)
                {
                    var map = _prefs.Read();
                    // All removals run before all puts, so PutString(k, v).Remove(k) keeps v here;
                    // Android lets the later call win and removes the key.
                    foreach (var key in _removed)
                        map.Remove(key);
                    foreach (var (key, value) in _changes)
                    {
                        if (value == null)
                            map.Remove(key);
                        else
                            map[key] = value;
                    }
                    _prefs.Write(map);
                }
                return true;
            }

            /// <summary>
            /// This writes synchronously, whereas Android's apply returns at once and writes in the
            /// background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenLayout = 256,
        UiMode = 512,
        ScreenSize = 1024,
        SmallestScreenSize = 2048,
        Density = 4096,
    }

    public enum ForegroundService
    {
        TypeSpecialUse = 1073741824,
    }

    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum PackageInfoFlags
    {
        Activities = 1,
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public long LongVersionCode { get; internal set; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
    }

    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureTelephony = "android.hardware.telephony";

        /// <summary>The app's own package info, from its manifest; any other package is not installed.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var manifest = Phone.Manifest;
            if (packageName != manifest.Package)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = manifest.Package, VersionName = manifest.VersionName, LongVersionCode = manifest.VersionCode };
        }

        /// <summary>No other app is installed on the stand-in device, so no activity answers an intent.</summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags) => new List<ResolveInfo>();

        /// <summary>
        /// Every feature other than telephony reports false.
        /// </summary>
        public bool HasSystemFeature(string featureName) => featureName == FeatureTelephony && Phone.HasTelephony;

        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new();

        public class Theme : Java.Lang.Object
        {
            /// <summary>Styles applied to this theme, by resource id.</summary>
            public List<int> AppliedStyles { get; } = new();

            public void ApplyStyle(int resId, bool force) => AppliedStyles.Add(resId);
        }
    }
}
