/*
 * Runs the periodic background job and turns its outcome into an AndroidX Work result.
 * BackgroundTask serializes runs with one semaphore, registers services and initializes the
 * repository, checks for a new version and refreshes data, and reports any error. It then sends
 * queued SMS traces and calls SendSms. SendSms is guarded by a second semaphore and uses
 * CanSendSms to check the reminder setting, the hour window and airplane mode before it bulk-sends
 * reminders and notifies. Each phase records its steps in a sync trace, and GlobalSettings is
 * saved after each phase.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AndroidX.Work;
using Calnotia.SmsApp.Platforms.Android.Helpers;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Models.Sync;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels;
using Mobile.Core.Helpers;
using Microsoft.Maui.ApplicationModel;
using Android.Net;
using Android.Provider;
using AndroidApp = global::Android.App;
using AndroidOS = global::Android.OS;
using Android.Widget;
using LannoTix.Core.Models.Enums;

namespace Calnotia.SmsApp.Platforms.Android.Services;

public static class SyncService
{
    /// <summary>
    /// Both semaphores have a count of 1 and act as async locks: one keeps BackgroundTask from
    /// overlapping itself, the other does the same for SendSms.
    /// </summary>
    private static readonly SemaphoreSlim SyncSemaphoreSlim = new(1);
    private static readonly SemaphoreSlim SmsSemaphoreSlim = new(1);
    
    // Hour start and end of sending sms
    private const int SmsMinHour = 16;
    /// <summary>
    /// The check is now.Hour &gt; SmsMaxHour, so 20:30 (hour 20) is still allowed and sending stops
    /// from 21:00.
    /// </summary>
    private const int SmsMaxHour = 20;

    /// <summary>
    /// Blocks the calling thread until BackgroundTask completes. True maps to success and false to
    /// failure. An exception that escapes BackgroundTask's own catch is logged and reported, and
    /// the job is retried.
    /// </summary>
    public static ListenableWorker.Result RunBackgroundTask(string currentVersionStr)
    {
        try
        {
            var task = Task.Run(async () =>
            {
                // The token source is local and never cancelled, so waits that use this token are
                // never cut short by it.
                var cts = new CancellationTokenSource();
                return await BackgroundTask(cts.Token).ConfigureAwait(false);
            }).GetAwaiter();
            var result = task.GetResult();

            return result ? ListenableWorker.Result.InvokeSuccess() : ListenableWorker.Result.InvokeFailure();
        }
        catch (Exception ex)
        {
            DebugHelper.DebugMessage("Background Exception", $"{ex.GetType()}");
            MainActivity.SendException(ex, currentVersionStr);
            return ListenableWorker.Result.InvokeRetry();
        }
    }

    /// <summary>
    /// Returns false only when repository initialization fails or an exception reaches the outer
    /// catch. Sync, version and trace errors are recorded in the trace but still end in true.
    /// </summary>
    public static async Task<bool> BackgroundTask(CancellationToken ctsToken)
    {
        // When a sms is being sent (up to 4 minutes), the app could be automatically inactive, and then
        // the same task could be restart. This case shouldn't happen, but it doesn't hurt protect this code from
        // being executed twice in parallel.
        await SyncSemaphoreSlim.WaitAsync(ctsToken).ConfigureAwait(false);
        
        try
        {
            var settings = GlobalSettings.Current;
            // The trace is created through the global settings, and GlobalSettings.Save runs at
            // the end of each phase so its steps and timings are stored.
            var syncTrace = settings.AddSyncTrace(SyncType.BackgroundData);
            syncTrace.StartTimer();
            
            MainActivity.RegisterServices();
            syncTrace.AddStep("Service registered");
            
            // Initialize Repository
            var success = await RepoService.Initialize().ConfigureAwait(false);
            // On failure the trace is stopped and saved before returning, and the finally still
            // releases the semaphore.
            if(!success)
            {
                DebugHelper.DebugMessage("Settings initialization", "Error");
                syncTrace.SetMessage(Mobile.Core.Models.Api.MessageType.Error, "RepoService initialisation failed");
                syncTrace.StopTimer();
                GlobalSettings.Save();
                
                return false;
            }
            DebugHelper.DebugMessage("Background Service", "Step 3");
            
            bool syncError = false;
            Exception exception = null;
            try
            {
                // The version check and the data sync share one try, so an exception in
                // VerifyVersion skips SyncData.
                await VerifyVersion().ConfigureAwait(false);
                syncTrace.AddStep("Version verified");

                // The bool result is not used here, so being offline does not set syncError; only
                // a thrown exception does.
                await SyncData(ctsToken).ConfigureAwait(false);
                syncTrace.AddStep("Data synchronized");
            }
            catch (Exception ex)
            {
                syncTrace.SetExceptionInfo(ex, "Data synchronization failed");
                exception = ex;
                syncError = true;
            }
            
            // send Exception trace separately
            if (exception != null)
            {
                // The exception is reported on its own, apart from the trace that already holds
                // its info.
                await LogHelper.ReportErrorOrSave(exception).ConfigureAwait(false);
            }
            syncTrace.StopTimer();
            GlobalSettings.Save();
            
            // A second trace covers the SMS phase. syncError carries over, so a failure in trace
            // sending also triggers the warning below.
            syncTrace = GlobalSettings.Current.AddSyncTrace(SyncType.Sms);
            syncTrace.StartTimer();

            try
            {
                await SmsTraceService.SendAll().ConfigureAwait(false);
                syncTrace.AddStep("Trace sent");
            }
            catch (Exception ex)
            {
                syncTrace.SetExceptionInfo(ex, "Trace sending failed");
                exception = ex;
                syncError = true;
            }
            // SendSms runs even after a sync failure. It returns true whenever its checks pass and
            // no exception occurs, even if zero SMS went out, so the warning can appear with no
            // SMS sent.
            var hasBeenSent = await SendSms(ctsToken, syncTrace).ConfigureAwait(false);
            if (hasBeenSent && syncError)
            {
                var localNotifications = MobileUnity.Resolve<ILocalNotifications>();
                localNotifications.Show("Sms envoyés sans synchronisation", "L'application n'a pas pu se synchroniser avant l'envoi des SMS.");
            }
            
            syncTrace.StopTimer();
            GlobalSettings.Save();
    
            DebugHelper.DebugMessage("Background Service", "On Task : End");
    
            return true;
        }
        catch (Exception e)
        {
            // SendSms has no catch of its own, so its exceptions end up here as a false result.
            return false;
        }
        finally
        {
            SyncSemaphoreSlim.Release();
        }
    }
    
    /// <summary>
    /// Returns false when CanSendSms rejects the run, and true once the bulk send has completed.
    /// The SMS semaphore is released in the finally on every path.
    /// </summary>
    private static async Task<bool> SendSms(CancellationToken ctsToken, SyncTrace syncTrace = null)
    {

        // To avoid the parallele execution of this code in case of reinit service by android
        // Usually, this case shouldn't appear, but fix is cheap and quick...
        await SmsSemaphoreSlim.WaitAsync(ctsToken).ConfigureAwait(false);

        try
        {
            if (!CanSendSms(syncTrace))
                return false;
		
            var appointmentsToRemindFromService = await SmsService.AppointmentsToRemindFromService();

            var userSettings = UserSettings.Current;
            var log = await SmsService.SendBulkSmsReminder(
                appointmentsToRemindFromService,
                userSettings.SendOfficeReminder,
                false,
                userSettings.MobileSmsTrigger); // Mobile background SmsSending
			
            var globalSettings = GlobalSettings.Current;
            // The timestamp is written after the send attempt; CanSendSms compares its date with
            // today to decide whether to show the late-service notice.
            globalSettings.LastSmsBackground = DateTime.Now;
            GlobalSettings.Save();

            if(log == null)
                DebugHelper.DebugMessage("Rappels SMS", "Erreur sur la trace");

            // SmsSent 1 gives "Un rappel SMS envoyé." and 3 gives "3 rappels SMS envoyés". A null
            // log is not equal to 1 and interpolates as empty, giving " rappels SMS envoyés".
            var message = log?.SmsSent == 1 ? "Un rappel SMS envoyé." : $"{log?.SmsSent} rappels SMS envoyés";

            syncTrace?.AddStep("Sms sent : " + message);
            
            // log?.SmsSent == 0 is false for a null log, so a notification is still shown in that
            // case if the setting is on.
            if (!userSettings.ShowSmsReminderNotification || log?.SmsSent == 0)
            	return true;
            
            MobileUnity.Resolve<ILocalNotifications>().Show(
                "Rappel SMS automatique", 
                message,
                globalSettings.GetNotificationId());

            return true;
        }
        finally
        {
            SmsSemaphoreSlim.Release();
        }
    }
    
    /// <summary>
    /// Does nothing when offline, when ShouldNotifyNewVersion(true) says no, or when the version
    /// list is null or empty. Otherwise it shows a notification with the name of the entry that has
    /// the highest VersionCode.
    /// </summary>
    private static async Task VerifyVersion()
    {
        if (!IsConnected()) return;
        
        var globalSettings = GlobalSettings.Current;
        
        if (!globalSettings.ShouldNotifyNewVersion(true))
            return;

        var versionService = MobileUnity.Resolve<VersionService>();
        var versions = await versionService.LastVersions().ConfigureAwait(false);
        if (versions is null || !versions.Any())
            return;
                
        var newVersion = versions.OrderByDescending(x => x.VersionCode).First();
        var notificationId = globalSettings.GetNotificationId();
        
        MobileUnity.Resolve<ILocalNotifications>().Show("Nouvelle version disponible!", "Version " + newVersion.VersionName, notificationId);
    }

    /// <returns>
    /// - Boolean: true = synchronize successfully; false = synchronize error (internet or any others errors)
    /// ex.: timeout, internet not accessible, api not found...
    /// </returns>
    private static async Task<bool> SyncData(CancellationToken ctsToken)
    {
        // Offline returns false without touching the view model.
        if (!IsConnected()) 
        {
            DebugHelper.DebugMessage("Syncing", "Not connected");
            return false;
        }

        DebugHelper.DebugMessage("Syncing", "", true);
        var viewModel = new SynchronizationViewModel(true);

        // With office reminders on, only the office data is refreshed; otherwise everything is
        // refreshed.
        if (UserSettings.Current.SendOfficeReminder)
        {
            await viewModel.RefreshOffice().ConfigureAwait(false);
        }
        else
            await viewModel.RefreshAll().ConfigureAwait(false);
					
        return true;
    }
    
    /// <summary>
    /// Allows sending only when auto reminders are on, the hour is inside the window and airplane
    /// mode is off. For triggers other than OnNewRdv, 15:xx is too early, 16:00–20:59 passes and
    /// 21:00 is too late. For OnNewRdv, 07:xx is too early and 08:00–20:59 passes.
    /// </summary>
    private static bool CanSendSms(SyncTrace syncTrace)
    {
        var settings = GlobalSettings.Current;
        var userSettings = UserSettings.Current;
		
        // Sms scheduler
        DateTime now = DateTime.Now;

        // The service starts only if IsAutoSmsReminderActivated
        if (userSettings?.IsAutoSmsReminderActivated != true)
        {
            // The bracketed flag tells a missing settings object apart from the feature being
            // switched off.
            syncTrace?.AddStep($"IsAutoSmsReminderActivated not activated ({userSettings == null})");
            return false;
        }

        // Sms are sent only between 16:00-20:00
        var beforeSendingTime = now.Hour < SmsMinHour && userSettings.MobileSmsTrigger != MobileSmsTrigger.OnNewRdv;

        // Sms are sent even in the night on new rdv
        var beforeSendingTimeNewRdv = now.Hour < 8 && userSettings.MobileSmsTrigger == MobileSmsTrigger.OnNewRdv;
        
        var afterSendingTime = now.Hour > SmsMaxHour;

        if (beforeSendingTime || afterSendingTime || beforeSendingTimeNewRdv)
        {
            syncTrace?.AddStep($"Not the time {beforeSendingTime} {beforeSendingTimeNewRdv} {afterSendingTime}");

            // Message if timeout and service is launch today but after 20h
            if (afterSendingTime && settings.LastSmsBackground.Date < now.Date)
            {
                // To avoid the sending of sms between 8h-20h if the service was slowed for a while
                MobileUnity.Resolve<ILocalNotifications>().Show(
                    "Rappels SMS automatique",
                    "Le service SMS ne s'est pas enclenché à temps. Pas de SMS envoyé aujourd'hui.",
                    settings.GetNotificationId());
                // Stamping today's time makes the next check see LastSmsBackground.Date equal to
                // today, so the late notice is shown at most once a day.
                settings.LastSmsBackground = now;
                GlobalSettings.Save();

                DebugHelper.DebugMessage("Rappel SMS scheduler",
                    $"Trop tard et pas de messages envoyés... Dernier envoi le {settings.LastSmsBackground:ddd d MMM à HH:mm}.");
            }
            else
                DebugHelper.DebugMessage("Rappel SMS scheduler", $"Pas le moment. Il est {now:HH:mm}.", true);
            
            return false;
        }
        DebugHelper.DebugMessage("Rappel SMS scheduler", $"C'est le moment. Il est {now:HH:mm}.", true);

        // I sms reminder is planned between 16:00-20:00
        // It'll try to launch the rappel sms method
        if (!IsAirplaneModeOn()) 
            return true;
        
        syncTrace?.AddStep("Air plane on");
        MobileUnity.Resolve<ILocalNotifications>().Show("Rappels SMS automatique", "Désactivez le mode avion. Aucun SMS envoyé.", settings.GetNotificationId());
        return false;
    }
    
    private static bool IsConnected()
    {
        var cm = (ConnectivityManager)Platform.AppContext.GetSystemService(AndroidApp.Service.ConnectivityService);
        // On API 23 and later, the device counts as connected only if the active network has a
        // Wifi, Cellular or Ethernet transport; it checks the transport type only. Older versions
        // fall back to ActiveNetworkInfo.IsConnected.
        if (AndroidOS.Build.VERSION.SdkInt >= AndroidOS.BuildVersionCodes.M)
        {
            var activeNetwork = cm?.ActiveNetwork;
            if (activeNetwork is null)
                return false;
        
            var capabilities = cm?.GetNetworkCapabilities(activeNetwork);
            return capabilities != null && (capabilities.HasTransport(TransportType.Wifi) ||
                                            capabilities.HasTransport(TransportType.Cellular) ||
                                            capabilities.HasTransport(TransportType.Ethernet));
        }

        var activeNetworkInfo = cm?.ActiveNetworkInfo;
        return activeNetworkInfo is { IsConnected: true };
    }
    
    /// <summary>
    /// Checks if airplane mode on
    /// </summary>
    private static bool IsAirplaneModeOn()
    {
        try
        {
            // Any nonzero value of the global airplane-mode setting counts as on, and a missing
            // setting counts as off.
            return Settings.Global.GetInt(Platform.AppContext.ContentResolver, Settings.Global.AirplaneModeOn) != 0;
        }
        catch (Settings.SettingNotFoundException)
        {
            return false;
        }
    }
}
