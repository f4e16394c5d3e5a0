/*
 * Builds the app's startup path and routes shortcut actions. The constructor sets French culture
 * defaults, adds the mobile styles, starts the shared core, registers the Android services, and
 * loads global settings, plus that user's settings when a last username is stored. A pending crash
 * report is shown first, and its continue callback swaps in the login page; otherwise the login
 * page is shown at once. Shortcut actions and dispatched actions are sent to the main thread.
 */
using System.Globalization;
using LannoTix.Core.Resources.Styles;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.Xaml.CrashReport;
using LannoTix.Core.Views.Xaml.Login;
using LannoTix.Core.Models.Local;
using Calnotia.SmsApp.Platforms.Android;
using Microsoft.Maui.ApplicationModel;
using System.Threading;
using Calnotia.SmsApp.Platforms.Android.Services;
using LannoTix.Core.Services;

// ReSharper disable once CheckNamespace
namespace Calnotia.SmsApp;

public partial class App : Application
{
    public App()
    {
        try
        {
            var culture = new CultureInfo("fr-FR");
            // These defaults apply to threads that have not set their own culture, so dates and
            // numbers format as fr-FR.
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            InitializeComponent();
        }
        catch (Exception)
        {
            throw;
        }

        // Initialiser le style spécifique MOBILE
        Resources.MergedDictionaries.Add(new MobileSpecific());

        LannoTix.Core.App.Start();

        // Repeat calls skip registration once it has run and IFileService is registered.
        MainActivity.RegisterServices();

        // Charger les paramètres globaux
        GlobalSettings.Initialize();
        var globalSettings = GlobalSettings.Current;
        if (!string.IsNullOrEmpty(globalSettings.LastUsername))
        {
            UserSettings.Initialize(globalSettings.LastUsername);
        }

        if (CrashReportService.HasPendingCrashReport())
        {
            var crashReportPage = new CrashReportPage
            {
                OnContinue = () =>
                {
                    SetLoginPage();
                }
            };
            MainPage = new NavigationPageBase(crashReportPage);
            // Returning here keeps SetLoginPage below from replacing the crash report page.
            return;
        }
        SetLoginPage();
    }

    private void SetLoginPage()
    {
        MainPage = new NavigationPageBase(new LoginView());
    }

    protected override async void OnStart()
    {
        await LannoTix.Core.App.OnStart().ConfigureAwait(false);

        base.OnStart();
    }

    /// <summary>
    /// Gère une app action reçue (launch_sms_reminders)
    /// </summary>
    public static void HandleAppAction(AppAction appAction)
    {
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            // Any other action id is ignored.
            if (appAction.Id == "launch_sms_reminders")
            {
                await SyncService.BackgroundTask(CancellationToken.None).ConfigureAwait(false);
            }
        });
    }

    /// <summary>
    /// Invoke an action in main Thread
    /// </summary>
    /// <remark> Works only in Application.Current.Dispatcher </remark>
    public static void InvokeInMainThread(Action action)
    {
        if (Current != null)
        {
            Current.Dispatcher.Dispatch(action);
            return;
        }
        // With no Application yet, the action runs at once on the caller's thread.
        action();
    }
}
