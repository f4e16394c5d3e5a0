// Stands in for the Android device the SMS app runs on: its settings, the permissions the user
// granted, the app's data folder, the main thread, and what the system did for the app (activities
// started, toasts, dialogs). Runs and tests read and change the device through this class, as a
// user would through Android's settings.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.Content;

namespace AndroidStandIn
{
    public static class Phone
    {
        private static readonly object Sync = new();
        private static string _dataDirectory;
        private static AppManifest _manifest;
        private static MainLoop _mainLoop;

        /// <summary>Permissions that Android grants only at the user's word (runtime and special permissions).</summary>
        private static readonly HashSet<string> UserGrantedPermissions = new()
        {
            "android.permission.SEND_SMS", "android.permission.READ_SMS", "android.permission.RECEIVE_SMS",
            "android.permission.RECEIVE_MMS", "android.permission.RECEIVE_WAP_PUSH",
            "android.permission.READ_PHONE_STATE", "android.permission.POST_NOTIFICATIONS",
            "android.permission.SCHEDULE_EXACT_ALARM", "android.permission.READ_CONTACTS",
            "android.permission.WRITE_CONTACTS", "android.permission.CAMERA", "android.permission.RECORD_AUDIO",
            "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE",
        };

        // Le téléphone joué : un Pixel 7 sous Android 14.
        public static int SdkInt { get; set; } = 34;
        public static string Manufacturer { get; set; } = "Google";
        public static string Brand { get; set; } = "google";
        public static string Product { get; set; } = "panther";
        public static string Model { get; set; } = "Pixel 7";
        public static string Release { get; set; } = "14";

        public static bool NetworkConnected { get; set; } = true;
        public static int SignalLevel { get; set; } = 4;
        public static int SimCount { get; set; } = 1;
        public static bool HasTelephony { get; set; } = true;
        public static bool IgnoringBatteryOptimizations { get; set; }

        /// <summary>Settings.Global / Secure / System values, by name.</summary>
        public static ConcurrentDictionary<string, string> Settings { get; } = new();

        public static bool AirplaneMode
        {
            get => Settings.TryGetValue("airplane_mode_on", out var v) && v != "0";
            set => Settings["airplane_mode_on"] = value ? "1" : "0";
        }

        /// <summary>Folder of the app's private data (files, shared_prefs, cache) and of the device's own records.</summary>
        public static string DataDirectory
        {
            get
            {
                lock (Sync)
                {
                    return _dataDirectory ??= System.Environment.GetEnvironmentVariable("ANDROID_STANDIN_DATA")
                        ?? Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, System.Environment.SpecialFolderOption.Create), "android-standin");
                }
            }
            set
            {
                lock (Sync)
                {
                    _dataDirectory = value;
                }
            }
        }

        internal static string PathOf(params string[] parts)
        {
            var path = Path.Combine(new[] { DataDirectory }.Concat(parts).ToArray());
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            return path;
        }

        /// <summary>The installed app's manifest (AndroidManifest.xml next to the app's assemblies).</summary>
        public static AppManifest Manifest
        {
            get
            {
                lock (Sync)
                {
                    return _manifest ??= AppManifest.Load(Path.Combine(System.AppContext.BaseDirectory, "AndroidManifest.xml"));
                }
            }
        }

        public static string PackageName => Manifest.Package;

        /// <summary>The assembly of the app's Application class: Android finds the app's components there, as in its manifest.</summary>
        public static Assembly AppAssembly { get; internal set; }

        internal static Context AppContext { get; set; }

        public static MainLoop MainLoop
        {
            get
            {
                lock (Sync)
                {
                    return _mainLoop ??= new MainLoop();
                }
            }
        }

        public static Android.App.Activity CurrentActivity { get; internal set; }

        /// <summary>Activities the app asked Android to start (settings pages, browser, dialer…).</summary>
        public static List<Intent> StartedActivities { get; } = new();

        /// <summary>Toast texts, in the order they were shown.</summary>
        public static List<string> Toasts { get; } = new();

        /// <summary>Dialogs shown: title and message.</summary>
        public static List<(string Title, string Message)> Dialogs { get; } = new();

        internal static string ClipboardText { get; set; }

        /// <summary>
        /// What the user chooses in the next pickers (files, gallery, camera), in order: the path of a
        /// file the phone holds, or null for a picker the user leaves without choosing (as when none is left).
        /// </summary>
        public static ConcurrentQueue<string> Picks { get; } = new();

        // -- Permissions, as set in Android's settings --

        private static string GrantsFile => PathOf("system", "granted-permissions");

        private static HashSet<string> ReadGrants()
        {
            var file = GrantsFile;
            return File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Length > 0).ToHashSet() : new HashSet<string>();
        }

        private static string FullName(string permission) =>
            permission.Contains('.') ? permission : "android.permission." + permission;

        /// <summary>The user grants a permission to the app (SEND_SMS or android.permission.SEND_SMS).</summary>
        public static void Grant(string permission)
        {
            lock (Sync)
            {
                var grants = ReadGrants();
                grants.Add(FullName(permission));
                File.WriteAllLines(GrantsFile, grants);
            }
        }

        /// <summary>The user withdraws a permission from the app.</summary>
        public static void Revoke(string permission)
        {
            lock (Sync)
            {
                var grants = ReadGrants();
                grants.Remove(FullName(permission));
                File.WriteAllLines(GrantsFile, grants);
            }
        }

        /// <summary>
        /// A permission is granted when the manifest declares it and, for a runtime or special
        /// permission, when the user granted it too.
        /// </summary>
        public static bool IsGranted(string permission)
        {
            permission = FullName(permission);
            if (!Manifest.Permissions.Contains(permission))
                return false;
            if (!UserGrantedPermissions.Contains(permission))
                return true;
            lock (Sync)
            {
                return ReadGrants().Contains(permission);
            }
        }

        // -- Components of the app, found as Android finds them from the manifest --

        internal static IEnumerable<Type> ComponentsFor(string action, Type baseType)
        {
            var assembly = AppAssembly ?? throw new InvalidOperationException("No app is installed: create its Application first.");
            return assembly.GetTypes()
                .Where(t => !t.IsAbstract && baseType.IsAssignableFrom(t))
                .Where(t => t.GetCustomAttributes<Android.App.IntentFilterAttribute>().Any(f => f.Actions.Contains(action)));
        }

        internal static object Create(Type type) =>
            Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, null, null);

        /// <summary>Forgets the device's state in memory (managers, lists); files stay in DataDirectory.</summary>
        public static void Reset()
        {
            lock (Sync)
            {
                _manifest = null;
                Settings.Clear();
                StartedActivities.Clear();
                Toasts.Clear();
                Dialogs.Clear();
                ClipboardText = null;
                Picks.Clear();
                CurrentActivity = null;
                Services.Reset();
            }
        }
    }

    /// <summary>What the system keeps for the app: its system services.</summary>
    internal static class Services
    {
        private static readonly ConcurrentDictionary<string, Java.Lang.Object> Instances = new();

        internal static Java.Lang.Object Get(string name) => Instances.GetOrAdd(name, n => n switch
        {
            Context.AlarmService => new Android.App.AlarmManager(),
            Context.NotificationService => new Android.App.NotificationManager(),
            Context.ConnectivityService => new Android.Net.ConnectivityManager(),
            Context.PowerService => new Android.OS.PowerManager(),
            Context.TelephonyService => new Android.Telephony.TelephonyManager(),
            _ => null,
        });

        internal static void Reset() => Instances.Clear();
    }

    /// <summary>The parts of AndroidManifest.xml that Android reads: package, version, label and permissions.</summary>
    public sealed class AppManifest
    {
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public string Package { get; private set; } = "com.example.app";
        public string VersionName { get; private set; } = "1.0";
        public int VersionCode { get; private set; } = 1;
        public string Label { get; private set; }
        public HashSet<string> Permissions { get; private set; } = new();

        internal static AppManifest Load(string path)
        {
            var manifest = new AppManifest();
            if (!File.Exists(path))
                return manifest;
            var root = XDocument.Load(path).Root!;
            manifest.Package = (string)root.Attribute("package") ?? manifest.Package;
            manifest.VersionName = (string)root.Attribute(AndroidNs + "versionName") ?? manifest.VersionName;
            manifest.VersionCode = (int?)root.Attribute(AndroidNs + "versionCode") ?? manifest.VersionCode;
            manifest.Label = (string)root.Element("application")?.Attribute(AndroidNs + "label");
            manifest.Permissions = root.Elements("uses-permission")
                .Select(e => (string)e.Attribute(AndroidNs + "name")).Where(n => n != null).ToHashSet();
            return manifest;
        }
    }

    /// <summary>
    /// The app's main thread: one thread that runs posted work in order, as Android's main looper.
    /// An exception that escapes posted work goes to AndroidEnvironment.UnhandledExceptionRaiser.
    /// </summary>
    public sealed class MainLoop
    {
        private readonly BlockingCollection<Action> _queue = new();
        private readonly Thread _thread;
        private int _pending;
        private int _operations;
        private long _lastRun;

        internal MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        /// <summary>Exceptions no handler marked as handled: on a phone each would have ended the app.</summary>
        public List<Exception> Crashes { get; } = new();

        public void Post(Action action)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(action);
        }

        /// <summary>Runs the action on the main thread once the delay has passed.</summary>
        public void PostDelayed(TimeSpan delay, Action action) =>
            Task.Delay(delay).ContinueWith(_ => Post(action));

        /// <summary>Runs the action on the main thread and waits for it; its exception is thrown here.</summary>
        public void Invoke(Action action)
        {
            if (IsCurrentThread)
            {
                action();
                return;
            }
            var done = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    action();
                    done.SetResult();
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            done.Task.GetAwaiter().GetResult();
        }

        /// <summary>Waits until the main thread has nothing left to run now (delayed work not counted), or the timeout passes.</summary>
        public bool WaitIdle(TimeSpan timeout) => WaitUntil(() => Volatile.Read(ref _pending) == 0, timeout);

        /// <summary>
        /// Waits until the main thread has had nothing to run for the whole quiet period, or the
        /// timeout passes: work the app awaits off the main thread (a web call) resumes there.
        /// </summary>
        public bool WaitQuiet(TimeSpan quiet, TimeSpan timeout) =>
            WaitUntil(() => Volatile.Read(ref _pending) == 0 && DateTime.UtcNow - new DateTime(Volatile.Read(ref _lastRun), DateTimeKind.Utc) >= quiet, timeout);

        /// <summary>Waits until the async void handlers started on the main thread have ended, or the timeout passes.</summary>
        public bool WaitHandlers(TimeSpan timeout) => WaitUntil(() => Volatile.Read(ref _operations) == 0, timeout);

        private static bool WaitUntil(Func<bool> done, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (!done())
            {
                if (DateTime.UtcNow > end)
                    return false;
                Thread.Sleep(10);
            }
            return true;
        }

        private void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new LoopContext(this));
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    if (!Android.Runtime.AndroidEnvironment.Raise(e))
                    {
                        lock (Crashes)
                            Crashes.Add(e);
                        Console.Error.WriteLine("FATAL EXCEPTION: main\n" + e);
                    }
                }
                finally
                {
                    Volatile.Write(ref _lastRun, DateTime.UtcNow.Ticks);
                    Interlocked.Decrement(ref _pending);
                }
            }
        }

        private sealed class LoopContext : SynchronizationContext
        {
            private readonly MainLoop _loop;

            public LoopContext(MainLoop loop) => _loop = loop;

            public override void Post(SendOrPostCallback d, object state) => _loop.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _loop.Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;

            // An async void handler started on the main thread (a tap, an app action) until it ends.
            public override void OperationStarted() => Interlocked.Increment(ref _loop._operations);

            public override void OperationCompleted() => Interlocked.Decrement(ref _loop._operations);
        }
    }
}
