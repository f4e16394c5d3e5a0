/*
 * Drives the home screen: it shows counters for pending uploads, unread notifications, on-hold
 * appointments and today's notes, read first from the local repositories and then after a server
 * refresh. Initialize refreshes the office first and can stop there; otherwise, on a background
 * thread, it checks for an upgrade, pushes the token when needed, loads the cached counts and then
 * refreshes. Refreshes run one at a time, and non-forced refreshes are skipped within 20 minutes
 * of the previous one. Counter values are computed off the UI thread and assigned through
 * App.InvokeOnMainThread. The office state returned by a refresh can trigger a logout and the
 * Disconnect event.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using LannoTix.Core.Services;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.ViewModels;

public class HomeViewModel : PageViewModelBase, IHaveRefreshCommand
{
    /// <summary>
    /// An initial count of 1 lets only one refresh body run at a time; a second caller that gets
    /// past the IsRefreshing check waits here.
    /// </summary>
    private readonly SemaphoreSlim _refreshSemaphore = new SemaphoreSlim(1);
    private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
    private readonly UploadRepository _uploadRepository = MobileUnity.Resolve<UploadRepository>();
    private readonly NotificationRepository _notificationRepository = MobileUnity.Resolve<NotificationRepository>();
    private readonly NoteRepository _noteRepository = MobileUnity.Resolve<NoteRepository>();
    private readonly ParametersRepository _parametersRepository = MobileUnity.Resolve<ParametersRepository>();
    private readonly PatientRepository _patientRepository = MobileUnity.Resolve<PatientRepository>();
    private readonly DocumentRepository _documentRepository = MobileUnity.Resolve<DocumentRepository>();
    private readonly PrescriptionRepository _prescriptionRepository = MobileUnity.Resolve<PrescriptionRepository>();
    private readonly PrescriberRepository _prescriberRepository = MobileUnity.Resolve<PrescriberRepository>();

    public HomeViewModel()
    {
        IsWindows = DeviceInfo.Platform == DevicePlatform.WinUI;
    }

    /// <summary>
    /// Each read creates a new Command; it always forces a refresh, bypassing the 20-minute
    /// throttle.
    /// </summary>
    public ICommand RefreshCommand =>
        new Command(async () => { await RefreshAsync(true); });

    private int _lastNotificationCount;

    public int LastNotificationCount
    {
        get { return _lastNotificationCount; }
        set
        {
            if (_lastNotificationCount == value)
                return;
            _lastNotificationCount = value;
            RaisePropertyChanged(nameof(LastNotificationCount));
        }
    }

    private int _appointmentToDoCount;

    public int AppointmentToDoCount
    {
        get { return _appointmentToDoCount; }
        set
        {
            if (_appointmentToDoCount == value)
                return;
            _appointmentToDoCount = value;
            RaisePropertyChanged(nameof(AppointmentToDoCount));
        }
    }

    private bool _showUpgrade;

    public bool ShowUpgrade
    {
        get { return _showUpgrade; }
        set
        {
            if (_showUpgrade == value)
                return;
            _showUpgrade = value;
            RaisePropertyChanged(nameof(ShowUpgrade));
        }
    }

    private int _pendingUploadCount;

    public int PendingUploadCount
    {
        get { return _pendingUploadCount; }
        set
        {
            if (_pendingUploadCount == value)
                return;
            _pendingUploadCount = value;
            RaisePropertyChanged(nameof(PendingUploadCount));
        }
    }

    private int _notesCount;

    public int NotesCount
    {
        get { return _notesCount; }
        set
        {
            if (_notesCount == value)
                return;
            _notesCount = value;
            RaisePropertyChanged(nameof(NotesCount));
        }
    }

    public event EventHandler Disconnect;

    /// <summary>
    /// Starts at DateTime.MinValue, so the first non-forced refresh always passes the 20-minute
    /// check.
    /// </summary>
    private DateTime _lastRefresh;

    private bool _isWindows;

    public bool IsWindows
    {
        get { return _isWindows; }
        set
        {
            if (_isWindows == value)
                return;
            _isWindows = value;
            RaisePropertyChanged(nameof(IsWindows));
        }
    }

    public async Task<bool> Initialize(bool forceRefresh)
    {
        var refreshTask = MobileUnity.Resolve<OfficeRepository>();
        // When the office refresh returns true and office sync is enabled, the method returns true
        // at once, with no counters loaded and no refresh; otherwise it returns false once the
        // background work has finished.
        if (await refreshTask.Refresh(forceRefresh) && UserSettings.Current.SyncOffice)
            return true;

        await Task.Run(async () =>
        {
            ShouldUpgrade();
            // These cache reads and the token push run concurrently; RefreshAsync starts only
            // after all of them finish, so the cached counts appear before the network values
            // replace them.
            await Task.WhenAll(PushNewVersion(),
                SetNotesToDoCountFromCache(),
                PendingUploadCountFromCache(),
                SetNotificationsCountFromCache(),
                SetAppointmentToDoCountFromCache());

            await RefreshAsync(forceRefresh);
        });

        return false;
    }

    private void ShouldUpgrade()
    {
        var versions = GlobalSettings.Current.LastVersions;
        // A null or empty version list leaves ShowUpgrade unchanged.
        if (versions?.Any() != true)
            return;

        var info = MobileUnity.Resolve<IAppLocalInfo>();

        var currentVersion = new Models.Version(info.VersionName);
        // True when any listed version compares greater than the running one under Models.Version
        // ordering.
        ShowUpgrade = versions.Any(x => new Models.Version(x.VersionName) > currentVersion);
    }

    private async Task PushNewVersion()
    {
        var info = MobileUnity.Resolve<IAppLocalInfo>();
        var current = new Models.Version(info.VersionName);
        var last = UserSettings.Current.LastPushedVersion;
        // With no version recorded as pushed, PushNotificationType is set to int.MaxValue and
        // saved before the token is sent.
        if (last == null)
        {
            UserSettings.Current.PushNotificationType = int.MaxValue;
            UserSettings.Current.Save();
        }

        // The token is sent on first run, when the running version differs from the last pushed
        // one, or when the settings flag asks for it.
        if (last == null || last != current || UserSettings.Current.ShouldPushToken)
        {
            await PushTokenService.SendPushToken();
        }
    }

    private async Task PendingUploadCountFromCache()
    {
        var files = await _uploadRepository.QueueList();
        var pendingUploadCount = files.Count;
        // The count is captured in a local, so the main-thread lambda assigns the value read here.
        App.InvokeOnMainThread(() => { PendingUploadCount = pendingUploadCount; });
    }

    private async Task SetNotificationsCountFromCache()
    {
        var notificationCount = await _notificationRepository.ToReadCount();

        App.InvokeOnMainThread(() => { LastNotificationCount = notificationCount; });
    }

    private async Task SetAppointmentToDoCountFromCache()
    {
        var appointmentsToDoCount = await _appointmentRepository.OnHoldCount();

        App.InvokeOnMainThread(() => { AppointmentToDoCount = appointmentsToDoCount; });
    }

    private async Task SetNotesToDoCountFromCache()
    {
        var notes = await _noteRepository.TodayOnHome();
        var noteCount = notes.Count;
        App.InvokeOnMainThread(() => { NotesCount = noteCount; });
    }

    public async Task Refresh()
    {
        await Task.Run(async () => { await RefreshAsync(true); });
    }

    private async Task RefreshAsync(bool force)
    {
        var now = MobileUnity.Resolve<IDateTimeService>().Now;
        // Example: a non-forced call 15 minutes after the last refresh returns here, while one
        // after 25 minutes continues.
        if (!force && (now - _lastRefresh).TotalMinutes < 20)
            return;

        // Checked before waiting on the semaphore, so a call made while a refresh is running
        // returns at once instead of queueing.
        if (IsRefreshing)
            return;

        try
        {
            await _refreshSemaphore.WaitAsync();

            IsRefreshing = true;
            ShowProgressBar(true);

            // When offline, the short delay is followed by a return, but the finally block still
            // runs, so _lastRefresh is updated and a non-forced retry is throttled for 20 minutes.
            if (!MobileUnity.Resolve<IConnectivityService>().IsConnected)
            {
                await Task.Delay(100);
                return;
            }

            // The office is fetched first because its ShouldDisconnect and LogoutDate decide,
            // after the other refreshes, whether to log out.
            var office = await MobileUnity.Resolve<OfficeRepository>().Get(force);

            // All refreshes run concurrently; the appointment, notification and note wrappers
            // update their counters only when their service reports success.
            await Task.WhenAll(
                RefreshAppointments(),
                RefreshNotifications(),
                _patientRepository.Refresh(),
                _parametersRepository.Refresh(),
                _documentRepository.Refresh(),
                RefreshNotes(),
                _prescriberRepository.Refresh(force),
                _prescriptionRepository.Refresh(force));

            // && binds tighter than ||, so this logs out when ShouldDisconnect is set or when a
            // logout date exists and is already past.
            if (office.ShouldDisconnect || office.LogoutDate != null && office.LogoutDate < now)
            {
                await Logout();
                Disconnect?.Invoke(this, EventArgs.Empty);
            }

            // Any logout date, even a future one, turns off phone book sync; the None check means
            // the contacts are deleted only once until sync is switched on again.
            if (office.LogoutDate != null)
            {
                var settings = UserSettings.Current;
                if (settings.PhoneBookSynchronized != Models.Enums.PhoneBookSynchronization.None)
                {
                    settings.PhoneBookSynchronized = Models.Enums.PhoneBookSynchronization.None;
                    settings.Save();
                    await Task.Run(() => MobileUnity.Resolve<IPhoneBookApi>()?.DeleteAllContacts());
                }
            }
        }
        finally
        {
            // The finally block runs on every path, including the offline return, so the progress
            // bar and IsRefreshing are reset and the semaphore is released.
            await Task.Delay(10);
            ShowProgressBar(false);
            IsRefreshing = false;
            // Recorded even when the refresh was offline or failed.
            _lastRefresh = MobileUnity.Resolve<IDateTimeService>().Now;
            _refreshSemaphore.Release();
        }
    }

    private async Task<IWebServiceBase> RefreshAppointments()
    {
        // A failed service is returned without touching the counter; the callers in RefreshAsync
        // ignore the returned value.
        var service = await _appointmentRepository.Refresh();
        if (!service.IsSuccess)
            return service;

        await SetAppointmentToDoCountFromCache();

        return service;
    }

    private async Task<IWebServiceBase> RefreshNotifications()
    {
        var service = await _notificationRepository.Refresh();
        if (!service.IsSuccess)
            return service;

        await SetNotificationsCountFromCache();

        return service;
    }

    private async Task<IWebServiceBase> RefreshNotes()
    {
        var service = await _noteRepository.Refresh();
        if (!service.IsSuccess)
            return service;

        await SetNotesToDoCountFromCache();

        return service;
    }

    /// <summary>
    /// Static so it can be called without a home screen instance. Order: delete the push token,
    /// clear the user settings, turn off auto-connect, drop the stored password, then save the
    /// global settings.
    /// </summary>
    public static async Task Logout()
    {
        await PushTokenService.DeleteToken();

        UserSettings.Logout();
        GlobalSettings.Current.AutoConnect = false;
        GlobalSettings.Current.LastPassword = null;
        GlobalSettings.Save();

        // Permissions are only checked, not requested, and contacts are deleted only when both
        // read and write are already granted.
        if (AppConfigMobile.IsNotSmsApp)
        {
            var writeStatus = await Permissions.CheckStatusAsync<Permissions.ContactsWrite>();
            var readStatus = await Permissions.CheckStatusAsync<Permissions.ContactsRead>();
            if (writeStatus == PermissionStatus.Granted && readStatus == PermissionStatus.Granted)
                MobileUnity.Resolve<IPhoneBookApi>()?.DeleteAllContacts();
        }
    }
}
