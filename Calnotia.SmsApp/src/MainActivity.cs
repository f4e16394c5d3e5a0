using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics;
using AndroidX.Core.View;
using LannoTix.Core;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Services;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Services;
using LannoTix.Core.Models.Api;
using Calnotia.SmsApp.Platforms.Android;
using Calnotia.SmsApp.Platforms.Android.Models;
using Calnotia.SmsApp.Platforms.Android.Services;
using Environment = System.Environment;
using String = Java.Lang.String;
using Color = Android.Graphics.Color;
using Application = Android.App.Application;

namespace Calnotia.SmsApp;

[Activity(
    Theme = "@style/MyAppTheme",
    ResizeableActivity = true,
    Exported = true,
    MainLauncher = true,
    LaunchMode = LaunchMode.SingleTask,
    ConfigurationChanges = ConfigChanges.UiMode | ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density
)]
[IntentFilter(new[] { "activities.MainActivity" }, Categories = new[] { Intent.CategoryDefault })]
[IntentFilter(new[] { "ACTION_XE_APP_ACTION" }, Categories = new[] { Intent.CategoryDefault })]
public class MainActivity : MauiAppCompatActivity
{
    /// <summary>
    /// Les types de notifications possibles
    /// </summary>
    public static readonly IReadOnlyList<ChannelInfo> ChannelInfos = new List<ChannelInfo>
    {
        new ("Notifications", "mrk_sms_default", NotificationImportance.Default, Resource.Drawable.mrkSmall),
        new ("Message", "mrk_sms_msg", NotificationImportance.High, Resource.Drawable.mrkMsgSmall),
        new ("Rendez-vous", "mrk_sms_app", NotificationImportance.High, Resource.Drawable.mrkCalendar),
        new ("MonRdvKiné", "mrk_sms_high", NotificationImportance.High, Resource.Drawable.mrkKine),
    };

    private static bool _isInitialized;
    private static readonly object LockRegistration = new();

    /// <inheritdoc/>
    protected override void OnCreate(Bundle? bundle)
    {
        // Handlers are registered first so that failures in the setup steps below are also saved
        // as crash reports.
        RegisterExceptionHandlers();
        // Android 8 : déclare les canaux de notifications en amont car il peut être long de les créer 
        CreateChannels();
        UiConfiguration();

        // Démarrer l'alarme SMS immédiatement dans OnCreate
        SmsAlarmReceiver.LaunchSmsAlarm();

        // The splash theme is applied before base.OnCreate so that it is in place when the MAUI
        // content is created.
        Theme?.ApplyStyle(Resource.Style.splash_theme, false);
        base.OnCreate(bundle);
        if (Window != null)
        {
            // Couleur des barres système (style WhatsApp)
            var barColor = Color.ParseColor("#3ec3ef");

            // Rendre la status bar opaque
            Window.SetStatusBarColor(barColor);
            // Rendre la navigation bar opaque
            Window.SetNavigationBarColor(barColor);

            // Content is drawn behind the system bars, and the insets listener pads it back by the
            // size of the bars.
            Window.SetDecorFitsSystemWindows(false);

            // Styler le contenu Android pur pour correspondre aux barres
            var content = FindViewById(Android.Resource.Id.Content);
            if (content != null)
            {
                // Fond du contenu = même couleur que les barres
                content.SetBackgroundColor(barColor);
                
                ViewCompat.SetOnApplyWindowInsetsListener(content, new WindowInsetsListener(barColor));
            }

            // Icônes et texte clairs
            var insetsController = WindowCompat.GetInsetsController(Window, Window.DecorView);
            // False means light icons, which are legible on the blue bar colour.
            insetsController!.AppearanceLightStatusBars = false;
            insetsController.AppearanceLightNavigationBars = false;
        }

        RegisterLocalServices();
        // RegisterServices is also called from the App constructor; the lock and the flag keep
        // this second call from registering twice.
        RegisterServices();
        try
        {
            BackgroundService.Launch();
        }
        catch (Exception e)
        {
            // Background service failures are saved for the crash report page rather than stopping
            // start-up.
            SaveCrashReportSync(e);
        }
    }

    /// <summary>
    /// Gère la taille d'écran.
    /// </summary>
    private void UiConfiguration()
    {
        // Lors du démarrage de l'application, récupérer la taille de l'écran
        // Cette taille peut etre différente de la resolution renvoyée par le device, notamment avec le S23 ultra
        // Width="360" Height="768" >>> 1028 x 2109
        LannoTix.Core.App.ScreenWidth = (int)(Math.Min(Resources!.DisplayMetrics!.WidthPixels, Resources.DisplayMetrics.HeightPixels) / Resources.DisplayMetrics.Density);
        // Both values are in device-independent units: the shorter side becomes ScreenWidth and
        // the longer one MaxWidth. For example, 1080 by 2340 pixels at density 3 gives 360 and
        // 780.
        LannoTix.Core.App.MaxWidth = (int)(Math.Max(Resources!.DisplayMetrics!.WidthPixels, Resources.DisplayMetrics.HeightPixels) / Resources.DisplayMetrics.Density);
    }

    private void CreateChannels()
    {
        foreach (var channelInfo in ChannelInfos)
        {
            AndroidNotificationService.GetOrCreateChannel(channelInfo);
        }
    }

    private void RegisterLocalServices()
    {
        AndroidDeviceApi.SetAppId(ApplicationContext!.PackageName!, PackageManager!);
    }

    internal static void RegisterServices()
    {
        lock (LockRegistration)
        {
            // Registration is skipped only when it has already run and IFileService is still
            // resolvable, so a lost registration is redone.
            if (_isInitialized && MobileUnity.HasRegistered<IFileService>())
            {
                return;
            }
            _isInitialized = true;
            var context = Application.Context;
            var version = context.PackageManager!.GetPackageInfo(context.PackageName!, 0)!.VersionName;
            var deviceUserName = string.Empty;

            // The bluetooth name is read only up to API level 31.
            if (Build.VERSION.SdkInt <= BuildVersionCodes.S)
            {
                deviceUserName = Settings.Secure.GetString(context.ContentResolver!, "bluetooth_name") ?? string.Empty;
            }

            var device = Settings.Global.GetString(context.ContentResolver!, Settings.Global.DeviceName)!;

            // Identical names are kept once; otherwise the result is "bluetooth/device", and a
            // missing bluetooth name gives "/device".
            if (deviceUserName != device)
            {
                deviceUserName = $"{deviceUserName}/{device}";
            }

            // Duplicates are removed first, so a manufacturer equal to the brand appears only once
            // in the joined name.
            var parts = new List<string> { Build.Manufacturer!, Build.Brand!, Build.Product! }.Distinct().ToList();
            var genericModelName = string.Join('-', parts);

            MobileUnity.RegisterInstance<IAppLocalInfo>(new AppConfigMobile
            {
                AppType = AppType.PhysicianAndroidSms, 
                VersionName = version,
                DeviceInfo = $"{Build.Model}:{genericModelName}",
                DeviceUserName = deviceUserName,
                OsVersion = Build.VERSION.Release!,
                Manufacturer = Build.Manufacturer!,
                Platform = "Android",
            });

            // This flag is set and the platform services are registered before
            // RegisterServicesAfterLocals, which comes last.
            AppConfigMobile.IsSmsApp = true;
            MobileUnity.RegisterInstance<IDeviceSmsService>(new DeviceSmsServiceImplementation());

            MobileUnity.RegisterType<IServiceManager, ServiceManagerImplementation>();

            MobileUnity.RegisterInstance<IFileService>(new FileService());
            MobileUnity.RegisterInstance<IDownloadService>(new DownloadService());
            MobileUnity.RegisterType<IDeviceApi, AndroidDeviceApi>();
            MobileUnity.RegisterType<ISettingsAccessor, SettingsAccessor>();
            MobileUnity.RegisterType<ILocalNotifications, AndroidNotificationService>();

            // Enregistrer les services spécifiques APRÈS les services génériques
            LannoTix.Core.App.RegisterServicesAfterLocals();
        }
    }

    /// <summary>
    /// https://docs.microsoft.com/en-us/xamarin/android/deploy-test/crash-reporting
    /// </summary>
    private static void RegisterExceptionHandlers()
    {
        // The handlers are static and removed before being added, so a MainActivity created again
        // in the same process keeps a single registration, and crashes in background work after
        // the activity is destroyed are still recorded.
        // unhandled exception not raised by system
        AndroidEnvironment.UnhandledExceptionRaiser -= HandleAndroidException;
        AndroidEnvironment.UnhandledExceptionRaiser += HandleAndroidException;
        AppDomain.CurrentDomain.UnhandledException -= CurrentDomainOnUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
        TaskScheduler.UnobservedTaskException -= TaskSchedulerOnUnobservedTaskException;
        TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException; //implict too (async void)
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
    {
        // Permission results are forwarded only when the registered SMS service is the Android
        // implementation.
        if (MobileUnity.Resolve<IDeviceSmsService>() is DeviceSmsServiceImplementation deviceSmsService)
        {
            deviceSmsService.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    protected override void OnResume()
    {
        base.OnResume();
        Platform.OnResume(this);
    }

    protected override void OnNewIntent(Intent? intent)
    {
        base.OnNewIntent(intent);
        Platform.OnNewIntent(intent);
    }

    private static void TaskSchedulerOnUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        try
        {
            var exception = e.Exception;
            
            SaveCrashReportSync(exception);
            
            // Tentative d'envoi en arrière-plan (peut échouer si crash)
            _ = SendException(exception).ContinueWith(_ => { }, TaskContinuationOptions.OnlyOnFaulted);
        }
        catch
        {
            // Ignore complètement
        }
    }

    private static void CurrentDomainOnUnhandledException(object? sender, UnhandledExceptionEventArgs e)
    {
        try
        {
            if (e.ExceptionObject is not Exception exception)
            {
                return;
            }
            
            SaveCrashReportSync(exception);
            
            // Tentative d'envoi en arrière-plan (peut échouer si crash)
            _ = SendException(exception).ContinueWith(_ => { }, TaskContinuationOptions.OnlyOnFaulted);
        }
        catch
        {
            // Ignore complètement
        }
    }

    private static void HandleAndroidException(object? sender, RaiseThrowableEventArgs e)
    {
        // Left unhandled, so the runtime ends the app as for any uncaught exception; the report
        // saved below is shown at the next start.
        e.Handled = false;

        try
        {
            SaveCrashReportSync(e.Exception);
            
            // Tentative d'envoi en arrière-plan (peut échouer si crash)
            _ = SendException(e.Exception).ContinueWith(_ => { }, TaskContinuationOptions.OnlyOnFaulted);
        }
        catch (Exception)
        {
            // Ignore complètement - ne pas crasher dans le handler de crash
        }
    }

    /// <summary>
    /// Sauvegarde synchrone du crash report avant toute autre opération
    /// </summary>
    private static void SaveCrashReportSync(Exception exception)
    {
        try
        {
            var userName = "Not logged";
            try
            {
                // If the settings cannot be read, the user name stays "Not logged"; if both are
                // null, it is null.
                userName = UserSettings.Current?.Username ?? GlobalSettings.Current?.LastUsername;
            }
            catch { }
            
            // Sauvegarde synchrone - ne doit pas crasher
            CrashReportService.SaveCrashReport(exception, "Android", userName);
        }
        catch
        {
            // Ignore complètement
        }
    }

    private static async Task SendException(Exception eException)
    {
        try
        {
            // Récupérer les infos minimales directement depuis les Android APIs
            var context = Application.Context;
            // Version data comes straight from the Android APIs, so sending a report does not rely
            // on registered services.
            var appVersion = context.PackageManager?
                .GetPackageInfo(context.PackageName!, 0)?.VersionName;
            
            // Envoi simplifié sans passer par MobileUnity qui peut échouer
            await SendException(eException, appVersion).ConfigureAwait(false);
        }
        catch (Exception)
        {
            // Ignore complètement si l'envoi échoue
        }
    }

    // currentVersionStr is accepted but not passed on to the report.
    public static async Task SendException(Exception exception, string? currentVersionStr)
    {
        var userName = "Not logged";

        try
        {
            userName = UserSettings.Current?.Username ?? GlobalSettings.Current?.LastUsername;
        }
        catch (Exception)
        { }

        await LogHelper.ReportErrorOrSave(exception, "Android ", userName).ConfigureAwait(false);
    }

    private class WindowInsetsListener : Java.Lang.Object, IOnApplyWindowInsetsListener
    {
        private readonly Color _barColor;

        public WindowInsetsListener(Color barColor)
        {
            _barColor = barColor;
        }

        public WindowInsetsCompat OnApplyWindowInsets(Android.Views.View v, WindowInsetsCompat insets)
        {
            // The padding is recomputed on every insets change, so the content follows rotation
            // and bar size changes.
            var systemBars = insets.GetInsets(WindowInsetsCompat.Type.SystemBars());
            v.SetPadding(systemBars.Left, systemBars.Top, systemBars.Right, systemBars.Bottom);
            v.SetBackgroundColor(_barColor);
            // The insets are returned unconsumed so that child views still receive them.
            return insets;
        }
    }
}
