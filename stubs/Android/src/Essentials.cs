// Stands in for the Android implementations of MAUI Essentials that the app calls (on plain
// net10.0 they throw NotImplementedInReferenceAssemblyException), and for Android's main-thread
// dispatcher. Installed through Essentials' own hooks (SetCurrent / SetDefault, reached by
// reflection); the permission check, request and rationale, which have no hook, are patched with
// Harmony to answer from the permissions the device has granted, and so is the reading of a picked
// file (FileBase), which reads it from its path as Android's does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Content;
using HarmonyLib;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Media;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace AndroidStandIn
{
    public static class Essentials
    {
        private static bool _installed;

        internal static AppActionsImplementation AppActions { get; } = new();

        /// <summary>Android permissions behind each Essentials permission, as MAUI's Android build declares them.</summary>
        private static readonly Dictionary<Type, string[]> PermissionNames = new()
        {
            [typeof(Permissions.Sms)] = new[]
            {
                "android.permission.SEND_SMS", "android.permission.READ_SMS", "android.permission.RECEIVE_WAP_PUSH",
                "android.permission.RECEIVE_MMS", "android.permission.RECEIVE_SMS",
            },
            [typeof(Permissions.ContactsRead)] = new[] { "android.permission.READ_CONTACTS" },
            [typeof(Permissions.ContactsWrite)] = new[] { "android.permission.WRITE_CONTACTS" },
            [typeof(Permissions.StorageRead)] = new[] { "android.permission.READ_EXTERNAL_STORAGE" },
            [typeof(Permissions.StorageWrite)] = new[] { "android.permission.WRITE_EXTERNAL_STORAGE" },
            [typeof(Permissions.Camera)] = new[] { "android.permission.CAMERA" },
            [typeof(Permissions.Microphone)] = new[] { "android.permission.RECORD_AUDIO" },
        };

        /// <summary>Sets this device's Essentials implementations and dispatcher (MAUI's Platform.Init on Android).</summary>
        public static void Install()
        {
            lock (AppActions)
            {
                if (_installed)
                    return;
                _installed = true;
            }
            Set(typeof(Connectivity), "SetCurrent", new ConnectivityImplementation());
            Set(typeof(DeviceInfo), "SetCurrent", new DeviceInfoImplementation());
            Set(typeof(FileSystem), "SetCurrent", new FileSystemImplementation());
            Set(typeof(AppInfo), "SetCurrent", new AppInfoImplementation());
            Set(typeof(Microsoft.Maui.ApplicationModel.AppActions), "SetCurrent", AppActions);
            Set(typeof(Browser), "SetDefault", new BrowserImplementation());
            Set(typeof(Email), "SetDefault", new EmailImplementation());
            Set(typeof(PhoneDialer), "SetDefault", new PhoneDialerImplementation());
            Set(typeof(Clipboard), "SetDefault", new ClipboardImplementation());
            Set(typeof(HapticFeedback), "SetDefault", new HapticFeedbackImplementation());
            Set(typeof(DeviceDisplay), "SetCurrent", new DeviceDisplayImplementation());
            Set(typeof(FilePicker), "SetDefault", new FilePickerImplementation());
            Set(typeof(MediaPicker), "SetDefault", new MediaPickerImplementation());

            DependencyService.RegisterSingleton<IFontNamedSizeService>(new FontNamedSizeService());

            var loop = Phone.MainLoop;
            DispatcherProvider.SetCurrent(new LoopDispatcherProvider(loop));
            typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.NonPublic)!
                .Invoke(null, new object[] { (Func<bool>)(() => loop.IsCurrentThread), (Action<Action>)loop.Post });

            var harmony = new Harmony("android.standin.permissions");
            var basePermission = typeof(Permissions.BasePlatformPermission);
            harmony.Patch(basePermission.GetMethod(nameof(Permissions.BasePlatformPermission.CheckStatusAsync)),
                prefix: new HarmonyMethod(typeof(Essentials), nameof(PermissionStatusPrefix)));
            harmony.Patch(basePermission.GetMethod(nameof(Permissions.BasePlatformPermission.RequestAsync)),
                prefix: new HarmonyMethod(typeof(Essentials), nameof(PermissionRequestPrefix)));
            harmony.Patch(basePermission.GetMethod(nameof(Permissions.BasePlatformPermission.ShouldShowRationale)),
                prefix: new HarmonyMethod(typeof(Essentials), nameof(ShouldShowRationalePrefix)));
            harmony.Patch(typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic),
                prefix: new HarmonyMethod(typeof(Essentials), nameof(OpenReadPrefix)));
        }

        private static void Set(Type essentials, string method, object implementation) =>
            essentials.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)!
                .Invoke(null, new[] { implementation });

        /// <summary>
        /// Check and request give the same answer: granted when the device grants every Android
        /// permission behind it that the manifest declares (the stand-in user answers requests as
        /// set in the device's settings).
        /// </summary>
        private static bool PermissionStatusPrefix(Permissions.BasePlatformPermission __instance, ref Task<PermissionStatus> __result)
        {
            __result = Task.FromResult(AndroidNames(__instance).All(Phone.IsGranted) ? PermissionStatus.Granted : PermissionStatus.Denied);
            return false;
        }

        /// <summary>Android permissions the user refused when the app asked (Android then shows a rationale).</summary>
        private static readonly HashSet<string> Refused = new();

        private static bool PermissionRequestPrefix(Permissions.BasePlatformPermission __instance, ref Task<PermissionStatus> __result)
        {
            // No dialog is shown here, unlike Android's request: each permission that is not yet
            // granted is recorded as refused at once.
            lock (Refused)
                Refused.UnionWith(AndroidNames(__instance).Where(x => !Phone.IsGranted(x)));
            return PermissionStatusPrefix(__instance, ref __result);
        }

        /// <summary>As Android's shouldShowRequestPermissionRationale: a permission refused before and still not granted.</summary>
        private static bool ShouldShowRationalePrefix(Permissions.BasePlatformPermission __instance, ref bool __result)
        {
            lock (Refused)
                __result = AndroidNames(__instance).Any(x => Refused.Contains(x) && !Phone.IsGranted(x));
            return false;
        }

        /// <summary>As Android's FileBase.PlatformOpenReadAsync for a file on the device: the file at its path.</summary>
        private static bool OpenReadPrefix(FileBase __instance, ref Task<System.IO.Stream> __result)
        {
            __result = Task.FromResult<System.IO.Stream>(System.IO.File.OpenRead(__instance.FullPath));
            return false;
        }

        private static string[] AndroidNames(Permissions.BasePlatformPermission permission)
        {
            var names = PermissionNames.TryGetValue(permission.GetType(), out var n) ? n : Array.Empty<string>();
            return permission is Permissions.Sms ? names.Where(Phone.Manifest.Permissions.Contains).ToArray() : names;
        }

        /// <summary>The named font sizes (sp) of MAUI's Android build, which styles write as FontSize="Medium".</summary>
        private sealed class FontNamedSizeService : IFontNamedSizeService
        {
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Medium => 17,
                NamedSize.Large => 22,
                NamedSize.Body => 16,
                NamedSize.Header => 96,
                NamedSize.Title => 24,
                NamedSize.Subtitle => 16,
                NamedSize.Caption => 12,
                _ => 14,
            };
        }

        private sealed class LoopDispatcherProvider : IDispatcherProvider
        {
            private readonly LoopDispatcher _dispatcher;

            public LoopDispatcherProvider(MainLoop loop) => _dispatcher = new LoopDispatcher(loop);

            public IDispatcher GetForCurrentThread() => _dispatcher.IsDispatchRequired ? null : _dispatcher;
        }

        private sealed class LoopDispatcher : IDispatcher
        {
            private readonly MainLoop _loop;

            public LoopDispatcher(MainLoop loop) => _loop = loop;

            public bool IsDispatchRequired => !_loop.IsCurrentThread;

            public bool Dispatch(Action action)
            {
                _loop.Post(action);
                return true;
            }

            public bool DispatchDelayed(TimeSpan delay, Action action)
            {
                _loop.PostDelayed(delay, action);
                return true;
            }

            public IDispatcherTimer CreateTimer() => new LoopTimer(_loop);
        }

        private sealed class LoopTimer : IDispatcherTimer
        {
            private readonly MainLoop _loop;
            private int _generation;

            public LoopTimer(MainLoop loop) => _loop = loop;

            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; } = true;
            public bool IsRunning { get; private set; }
            public event EventHandler Tick;

            public void Start()
            {
                if (IsRunning)
                    return;
                IsRunning = true;
                Schedule(++_generation);
            }

            public void Stop()
            {
                IsRunning = false;
                _generation++;
            }

            private void Schedule(int generation) => _loop.PostDelayed(Interval, () =>
            {
                if (generation != _generation || !IsRunning)
                    return;
                Tick?.Invoke(this, EventArgs.Empty);
                if (IsRepeating && IsRunning && generation == _generation)
                    Schedule(generation);
                else
                    IsRunning = false;
            });
        }

        private sealed class ConnectivityImplementation : IConnectivity
        {
            /// <summary>
            /// Once connected, this stub always reports a single WiFi profile and never raises
            /// ConnectivityChanged, while MAUI on Android reads the transports of the active
            /// networks and raises the event when they change.
            /// </summary>
            public IEnumerable<ConnectionProfile> ConnectionProfiles =>
                Phone.NetworkConnected ? new[] { ConnectionProfile.WiFi } : Array.Empty<ConnectionProfile>();

            public NetworkAccess NetworkAccess => Phone.NetworkConnected ? NetworkAccess.Internet : NetworkAccess.None;

            public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;
        }

        private sealed class DeviceInfoImplementation : IDeviceInfo
        {
            public string Model => Phone.Model;
            public string Manufacturer => Phone.Manufacturer;
            public string Name => Android.Provider.Settings.Global.GetString(null, Android.Provider.Settings.Global.DeviceName);
            public string VersionString => Phone.Release;
            public Version Version => Version.TryParse(Phone.Release.Contains('.') ? Phone.Release : Phone.Release + ".0", out var v) ? v : new Version(0, 0);
            public DevicePlatform Platform => DevicePlatform.Android;
            /// <summary>
            /// Idiom is fixed at Phone, and DeviceType on the next line at Physical, in this stub;
            /// MAUI on Android derives the idiom from the screen and reports Virtual on an
            /// emulator.
            /// </summary>
            public DeviceIdiom Idiom => DeviceIdiom.Phone;
            public DeviceType DeviceType => DeviceType.Physical;
        }

        private sealed class FileSystemImplementation : IFileSystem
        {
            public string CacheDirectory => Phone.AppContext.CacheDir.AbsolutePath;

            public string AppDataDirectory => Phone.AppContext.FilesDir.AbsolutePath;

            /// <summary>The app ships no assets.</summary>
            public Task<System.IO.Stream> OpenAppPackageFileAsync(string filename) =>
                Task.FromException<System.IO.Stream>(new System.IO.FileNotFoundException(filename));

            /// <summary>
            /// Always false in this stub; MAUI on Android checks for the file among the app's
            /// assets.
            /// </summary>
            public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(false);
        }

        private sealed class AppInfoImplementation : IAppInfo
        {
            public string PackageName => Phone.PackageName;
            public string Name => Phone.Manifest.Label ?? Phone.PackageName;
            public string VersionString => Phone.Manifest.VersionName;
            public Version Version => Version.TryParse(VersionString, out var v) ? v : new Version(0, 0);
            public string BuildString => Phone.Manifest.VersionCode.ToString(System.Globalization.CultureInfo.InvariantCulture);
            /// <summary>
            /// Theme and layout direction are fixed values here, while MAUI on Android reads them
            /// from the current configuration.
            /// </summary>
            public AppTheme RequestedTheme => AppTheme.Light;
            public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
            public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

            public void ShowSettingsUI() => Phone.AppContext.StartActivity(
                new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + PackageName)));
        }

        /// <summary>The launcher's shortcuts: the actions the app set, and the one the user taps.</summary>
        internal sealed class AppActionsImplementation : IAppActions
        {
            private List<AppAction> _actions = new();

            public bool IsSupported => Phone.SdkInt >= 25;

            public event EventHandler<AppActionEventArgs> AppActionActivated;

            public Task<IEnumerable<AppAction>> GetAsync() => Task.FromResult<IEnumerable<AppAction>>(_actions.ToList());

            public Task SetAsync(IEnumerable<AppAction> actions)
            {
                // The actions are only kept in memory here; MAUI on Android publishes them to the
                // launcher as dynamic shortcuts through the ShortcutManager.
                _actions = actions.ToList();
                return Task.CompletedTask;
            }

            internal void Activate(AppAction action) => AppActionActivated?.Invoke(null, new AppActionEventArgs(action));
        }

        private sealed class BrowserImplementation : IBrowser
        {
            /// <summary>
            /// The options are ignored here, and a plain view intent is always started; MAUI on
            /// Android opens a Custom Tab for the system-preferred launch mode.
            /// </summary>
            public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
            {
                Phone.AppContext.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.AbsoluteUri)).SetFlags(ActivityFlags.NewTask));
                return Task.FromResult(true);
            }
        }

        private sealed class EmailImplementation : IEmail
        {
            public bool IsComposeSupported => true;

            public Task ComposeAsync(EmailMessage message)
            {
                // Only the recipients, subject and body are passed on here; MAUI on Android also
                // carries Cc, Bcc and attachments.
                var intent = new Intent(Intent.ActionSendto, Android.Net.Uri.Parse("mailto:" + string.Join(",", message?.To ?? new List<string>())));
                intent.PutExtra(Intent.ExtraSubject, message?.Subject);
                intent.PutExtra(Intent.ExtraText, message?.Body);
                Phone.AppContext.StartActivity(intent.SetFlags(ActivityFlags.NewTask));
                return Task.CompletedTask;
            }
        }

        private sealed class PhoneDialerImplementation : IPhoneDialer
        {
            public bool IsSupported => Phone.HasTelephony;

            /// <summary>
            /// The number is not checked here; MAUI on Android throws for an empty number or when
            /// the device has no telephony.
            /// </summary>
            public void Open(string number) => Phone.AppContext.StartActivity(
                new Intent("android.intent.action.DIAL", Android.Net.Uri.Parse("tel:" + number)).SetFlags(ActivityFlags.NewTask));
        }

        /// <summary>The phone's vibration motor: a click is felt, nothing is kept.</summary>
        private sealed class HapticFeedbackImplementation : IHapticFeedback
        {
            public bool IsSupported => true;

            /// <summary>
            /// The body is empty in this stub, so nothing is felt; MAUI on Android performs the
            /// feedback on the current activity's view.
            /// </summary>
            public void Perform(HapticFeedbackType type)
            {
            }
        }

        /// <summary>The phone's screen (its display metrics) and the window's keep-screen-on flag.</summary>
        private sealed class DeviceDisplayImplementation : IDeviceDisplay
        {
            /// <summary>
            /// The value is only stored here, whereas MAUI on Android sets or clears the
            /// keep-screen-on flag of the current activity's window.
            /// </summary>
            public bool KeepScreenOn { get; set; }

            public DisplayInfo MainDisplayInfo
            {
                get
                {
                    var metrics = Phone.AppContext?.Resources.DisplayMetrics ?? new Android.Util.DisplayMetrics();
                    // Orientation and rotation are fixed at portrait and zero here; MAUI on
                    // Android reads them from the display and raises MainDisplayInfoChanged when
                    // they change, which this stub never does.
                    return new DisplayInfo(metrics.WidthPixels, metrics.HeightPixels, metrics.Density, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
                }
            }

            public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged;
        }

        /// <summary>The user's next choice in a picker (Phone.Picks): the file chosen, or null when the user cancels.</summary>
        private static Task<FileResult> NextPick() =>
            Task.FromResult(Phone.Picks.TryDequeue(out var path) && path != null ? new FileResult(path) : null);

        private static async Task<List<FileResult>> NextPicks() => await NextPick() is { } file ? new List<FileResult> { file } : new List<FileResult>();

        /// <summary>Android's document picker: the file the user chooses on the phone.</summary>
        private sealed class FilePickerImplementation : IFilePicker
        {
            public Task<FileResult> PickAsync(PickOptions options) => NextPick();

            public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options) => await NextPicks();
        }

        /// <summary>The phone's gallery and camera: the photo or video the user chooses or takes.</summary>
        private sealed class MediaPickerImplementation : IMediaPicker
        {
            public bool IsCaptureSupported => true;
            public Task<FileResult> PickPhotoAsync(MediaPickerOptions options) => NextPick();
            public Task<List<FileResult>> PickPhotosAsync(MediaPickerOptions options) => NextPicks();
            public Task<FileResult> CapturePhotoAsync(MediaPickerOptions options) => NextPick();
            public Task<FileResult> PickVideoAsync(MediaPickerOptions options) => NextPick();
            public Task<List<FileResult>> PickVideosAsync(MediaPickerOptions options) => NextPicks();
            public Task<FileResult> CaptureVideoAsync(MediaPickerOptions options) => NextPick();
        }

        private sealed class ClipboardImplementation : IClipboard
        {
            public bool HasText => !string.IsNullOrEmpty(Phone.ClipboardText);

            public event EventHandler<EventArgs> ClipboardContentChanged;

            public Task SetTextAsync(string text)
            {
                Phone.ClipboardText = text;
                // The change event is raised here on each set, and only for the app's own writes;
                // MAUI on Android raises it from the system clipboard's change listener.
                ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
                return Task.CompletedTask;
            }

            public Task<string> GetTextAsync() => Task.FromResult(Phone.ClipboardText);
        }
    }
}
