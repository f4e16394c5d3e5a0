/*
 * Synchronizes server data into local repositories and exposes per-area progress for binding.
 * RefreshAll and the public RefreshOffice each take a static semaphore shared by all instances,
 * open a sync trace in GlobalSettings and check connectivity. They then await repository refreshes
 * one after another; in finally the trace is stopped and saved and the semaphore released. Each
 * repository step runs SetInProgress, then the repository call, then SetSuccess, which updates the
 * matching RefreshState property, the completed counter and the trace. With isBackground set, no
 * UI state is touched and the office repositories receive false instead of true.
 */
using Microsoft.Maui.ApplicationModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Models.Sync;
using LannoTix.Core.Repositories;

namespace LannoTix.Core.ViewModels
{
    public class SynchronizationViewModel : ViewModelBase
    {
        private readonly UserSettings _userSettings;
        /// <summary>
        /// Fixed at construction. When true, every main-thread property update in this class is
        /// skipped, and OfficeRepository, MotiveRepository and AssetRepository get false as their
        /// argument.
        /// </summary>
        private bool _isBackground;

        public SynchronizationViewModel()
        {
            _userSettings = UserSettings.Current;
        }

        public SynchronizationViewModel(bool isBackground)
        {
            _isBackground = isBackground;
            _userSettings = UserSettings.Current;
        }

        /// <summary>
        /// Each RefreshState property below backs one data area. Its setter notifies only on a real
        /// change, and it is assigned on the main thread through the lambdas built in RefreshAll.
        /// </summary>
        private RefreshState _officeRefreshed;
        public RefreshState OfficeRefreshed
        {
            get => _officeRefreshed;
            set
            {
                if (_officeRefreshed == value) return;
                _officeRefreshed = value;
                RaisePropertyChanged("OfficeRefreshed");
            }
        }

        private RefreshState _appointmentsRefreshed;
        public RefreshState AppointmentsRefreshed
        {
            get => _appointmentsRefreshed;
            set
            {
                if (_appointmentsRefreshed == value) return;
                _appointmentsRefreshed = value;
                RaisePropertyChanged("AppointmentsRefreshed");
            }
        }

        private RefreshState _documentsRefreshed;
        public RefreshState DocumentsRefreshed
        {
            get => _documentsRefreshed;
            set
            {
                if (_documentsRefreshed == value) return;
                _documentsRefreshed = value;
                RaisePropertyChanged("DocumentsRefreshed");
            }
        }

        private RefreshState _notesRefreshed;
        public RefreshState NotesRefreshed
        {
            get => _notesRefreshed;
            set
            {
                if (_notesRefreshed == value) return;
                _notesRefreshed = value;
                RaisePropertyChanged("NotesRefreshed");
            }
        }

        private RefreshState _notificationsRefreshed;
        public RefreshState NotificationsRefreshed
        {
            get => _notificationsRefreshed;
            set
            {
                if (_notificationsRefreshed == value) return;
                _notificationsRefreshed = value;
                RaisePropertyChanged("NotificationsRefreshed");
            }
        }

        private RefreshState _patientsRefreshed;
        public RefreshState PatientsRefreshed
        {
            get => _patientsRefreshed;
            set
            {
                if (_patientsRefreshed == value) return;
                _patientsRefreshed = value;
                RaisePropertyChanged("PatientsRefreshed");
            }
        }

        private RefreshState _parametersRefreshed;
        public RefreshState ParametersRefreshed
        {
            get => _parametersRefreshed;
            set
            {
                if (_parametersRefreshed == value) return;
                _parametersRefreshed = value;
                RaisePropertyChanged("ParametersRefreshed");
            }
        }

        private RefreshState _prescribersRefreshed;
        public RefreshState PrescribersRefreshed
        {
            get => _prescribersRefreshed;
            set
            {
                if (_prescribersRefreshed == value) return;
                _prescribersRefreshed = value;
                RaisePropertyChanged("PrescribersRefreshed");
            }
        }

        private RefreshState _prescriptionsRefreshed;
        public RefreshState PrescriptionsRefreshed
        {
            get => _prescriptionsRefreshed;
            set
            {
                if (_prescriptionsRefreshed == value) return;
                _prescriptionsRefreshed = value;
                RaisePropertyChanged("PrescriptionsRefreshed");
            }
        }

        /// <summary>
        /// Changing either counter also notifies ProgressMessage, since that string is built from
        /// both.
        /// </summary>
        private int _totalTaskCount;
        public int TotalTaskCount
        {
            get => _totalTaskCount;
            set
            {
                if (_totalTaskCount == value) return;
                _totalTaskCount = value;
                RaisePropertyChanged(nameof(ProgressMessage));
                RaisePropertyChanged(nameof(TotalTaskCount));
            }
        }

        private int _completedTaskCount;
        public int CompletedTaskCount
        {
            get => _completedTaskCount;
            set
            {
                if (_completedTaskCount == value) return;
                _completedTaskCount = value;
                RaisePropertyChanged(nameof(ProgressMessage));
                RaisePropertyChanged(nameof(CompletedTaskCount));
            }
        }

        /// <summary>
        /// Formatted as completed over total: 2 finished steps of the 8-step full sync read 2/8.
        /// The public RefreshOffice alone leaves it at 0/0.
        /// </summary>
        public string ProgressMessage => $"{CompletedTaskCount}/{TotalTaskCount}";

        /// <summary>
        /// Static, so one refresh runs at a time across every instance, foreground or background.
        /// </summary>
        private static readonly SemaphoreSlim RefreshSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Rebuilds local storage from scratch. It deletes the database, initializes a new one for
        /// the current username, then runs a full RefreshAll and discards that method's result.
        /// </summary>
        public async Task ReSync()
        {
            await DbAccessor.Current.DeleteDatabase();
            var userSettings = UserSettings.Current;
            await DbAccessor.Current.InitializeDb(userSettings.Username);
            // La base est vide : RefreshAll recharge les patients même juste après une autre synchronisation.
            PatientRepository.ResetLastRefresh();
            await RefreshAll();
        }

        public async Task<bool> RefreshAll()
        {
            // Waited before the try, so the finally block only releases a slot that was actually
            // acquired.
            await RefreshSemaphore.WaitAsync();

            // The trace is created before the connectivity check, so an offline attempt is still
            // recorded and saved with its timing.
            var syncTrace = GlobalSettings.Current.AddSyncTrace(SyncType.Data);
            syncTrace.StartTimer();
            // Reset so progress from a previous run does not carry over into this one.
            CompletedTaskCount = TotalTaskCount = 0;

            try
            {
                var connectivityService = MobileUnity.Resolve<IConnectivityService>();
                // When offline, returns false without touching any repository; finally still stops
                // the timer, saves settings and releases the semaphore.
                if (!connectivityService.IsConnected) return false;

                List<bool> cacheServices;

                if (AppConfigMobile.IsSmsApp)
                {
                    syncTrace.AddStep("Sms App");

                    // 3 matches the calls that reach SetSuccess here: appointments, patients and
                    // parameters. RefreshOffice is not counted, so in foreground
                    // CompletedTaskCount climbs 1, 2, 3.
                    TotalTaskCount = 3;
                    cacheServices = new List<bool>();

                    // Steps are awaited one by one. An exception from any repository skips the
                    // remaining steps and propagates to the caller after finally runs.
                    await RefreshOffice(syncTrace);
                    await Refresh<AppointmentRepository>(s => AppointmentsRefreshed = s, cacheServices, syncTrace);
                    await Refresh<PatientRepository>(s => PatientsRefreshed = s, cacheServices, syncTrace);
                    await Refresh<ParametersRepository>(s => ParametersRefreshed = s, cacheServices, syncTrace);
                }
                else
                {
                    syncTrace.AddStep("Not Sms App");

                    // 8 counts the eight Refresh and RefreshCached calls below; RefreshOffice
                    // again adds nothing to the counter.
                    TotalTaskCount = 8;
                    cacheServices = new List<bool>();

                    await RefreshOffice(syncTrace);
                    await Refresh<AppointmentRepository>(s => AppointmentsRefreshed = s, cacheServices, syncTrace);
                    await RefreshCached<PrescriptionRepository>(s => PrescriptionsRefreshed = s, cacheServices, syncTrace);
                    await RefreshCached<PrescriberRepository>(s => PrescribersRefreshed = s, cacheServices, syncTrace);
                    await Refresh<DocumentRepository>(s => DocumentsRefreshed = s, cacheServices, syncTrace);
                    await Refresh<NoteRepository>(s => NotesRefreshed = s, cacheServices, syncTrace);
                    await Refresh<NotificationRepository>(s => NotificationsRefreshed = s, cacheServices, syncTrace);
                    await Refresh<PatientRepository>(s => PatientsRefreshed = s, cacheServices, syncTrace);
                    await Refresh<ParametersRepository>(s => ParametersRefreshed = s, cacheServices, syncTrace);
                }

                // True when at least one repository reported IsSuccess. A run where every reply
                // was NotModified with IsSuccess false shows Success states in the UI yet returns
                // false here.
                return cacheServices.Any(x => x);
            }
            finally
            {
                syncTrace.StopTimer();
                GlobalSettings.Save();
                RefreshSemaphore.Release();
            }
        }

        /// <summary>
        /// Refreshes only office, motives and assets, with the same semaphore and trace handling as
        /// RefreshAll. Returns false when offline and true otherwise, because failures surface only
        /// as exceptions.
        /// </summary>
        public async Task<bool> RefreshOffice()
        {
            await RefreshSemaphore.WaitAsync();

            var syncTrace = GlobalSettings.Current.AddSyncTrace(SyncType.Data);
            syncTrace.StartTimer();
            CompletedTaskCount = TotalTaskCount = 0;

            try
            {
                var connectivityService = MobileUnity.Resolve<IConnectivityService>();
                if (!connectivityService.IsConnected) return false;

                await RefreshOffice(syncTrace);

                return true;
            }
            finally
            {
                syncTrace.StopTimer();
                GlobalSettings.Save();
                RefreshSemaphore.Release();
            }
        }

        /// <summary>
        /// Sets OfficeRefreshed to InProgress, refreshes office, motives and assets in that order
        /// with one trace step after each, then sets Success. It never sets Error and never changes
        /// the task counters; if a repository throws, the state stays at InProgress.
        /// </summary>
        private async Task<bool> RefreshOffice(SyncTrace syncTrace)
        {
            try
            {
                if (!_isBackground)
                {
                    App.InvokeOnMainThread(() => OfficeRefreshed = RefreshState.InProgress);
                }
            }
            catch (InvalidOperationException) { } // Tests causes System.InvalidOperationException

            await MobileUnity.Resolve<OfficeRepository>().Get(!_isBackground);
            syncTrace.AddStep("OfficeRepository refreshed");
            await MobileUnity.Resolve<MotiveRepository>().Refresh(!_isBackground);
            syncTrace.AddStep("MotiveRepository refreshed");
            await MobileUnity.Resolve<AssetRepository>().Refresh(!_isBackground);
            syncTrace.AddStep("AssetRepository refreshed");

            try
            {
                if (!_isBackground)
                {
                    App.InvokeOnMainThread(() => OfficeRefreshed = RefreshState.Success);
                }
            }
            catch (InvalidOperationException) { } // Tests causes System.InvalidOperationException

            return true;
        }

        /// <summary>
        /// Marks the area InProgress and awaits the resolved repository's parameterless Refresh. It
        /// then hands the web-service result to SetSuccess and returns that result's IsSuccess.
        /// </summary>
        private async Task<bool> Refresh<T>(Action<RefreshState> updateAction, List<bool> statuses, SyncTrace syncTrace = null) where T : class, IRepository
        {
            var repositoryName = SetInProgress<T>(updateAction);

            var response = await MobileUnity.Resolve<T>().Refresh();
            return SetSuccess(updateAction, statuses, syncTrace, response, repositoryName);
        }

        /// <summary>
        /// Same as Refresh, but always calls the ICachedRepository Refresh overload with true.
        /// </summary>
        private async Task<bool> RefreshCached<T>(Action<RefreshState> updateAction, List<bool> statuses, SyncTrace syncTrace = null) where T: class, ICachedRepository
        {
            var repositoryName = SetInProgress<T>(updateAction);

            var response = await MobileUnity.Resolve<T>().Refresh(true);
            return SetSuccess(updateAction, statuses, syncTrace, response, repositoryName);
        }

        /// <summary>
        /// Builds the trace label from typeof(T) with GetClassName and, in foreground only, posts
        /// InProgress to the UI. The label is returned so SetSuccess can prefix its trace step with
        /// it.
        /// </summary>
        private string SetInProgress<T>(Action<RefreshState> updateAction) where T : class
        {
            var repositoryName = typeof(T).ToString().GetClassName();

            try
            {
                if (!_isBackground)
                {
                    App.InvokeOnMainThread(() => updateAction(RefreshState.InProgress));
                }
            }
            catch (InvalidOperationException) { } // Tests causes System.InvalidOperationException

            return repositoryName;
        }

        /// <summary>
        /// Records one finished repository step. The UI state treats NotModified as Success, while
        /// statuses and the return value use IsSuccess alone. statuses.Add runs outside the
        /// foreground check, so background runs still feed RefreshAll's result.
        /// </summary>
        private bool SetSuccess(Action<RefreshState> updateAction, List<bool> statuses, SyncTrace syncTrace, IWebServiceBase serviceBase, string repositoryName)
        {
            try
            {
                if (!_isBackground)
                {
                    App.InvokeOnMainThread(() =>
                    {
                        updateAction(serviceBase.IsSuccess || serviceBase.Status == HttpStatusCode.NotModified
                                    ? RefreshState.Success : RefreshState.Error);
                        // Incremented inside the main-thread lambda, so background runs leave
                        // CompletedTaskCount unchanged.
                        CompletedTaskCount++;
                    });
                }
            }
            catch (InvalidOperationException) { } // Tests causes System.InvalidOperationException

            statuses.Add(serviceBase.IsSuccess);

            // syncTrace defaults to null in Refresh and RefreshCached, so the step is skipped when
            // no trace is given.
            if (syncTrace != null)
            {
                // Trace text is "success" or the HTTP status name: a 304 reply without IsSuccess
                // is logged as the label followed by " : NotModified".
                var response = serviceBase.IsSuccess ? "success" : $"{serviceBase.Status}";
                syncTrace.AddStep(repositoryName + " : " + response);
            }

            return serviceBase.IsSuccess;
        }
    }
}
