/*
 * Sets up the app's service container and offers helpers for running work on the UI thread.
 * RegisterServices fills MobileUnity with web service factories, device services and the cards
 * page. RegisterServicesAfterLocals later adds the local database accessor and the repositories,
 * whose factories resolve those web services and the connectivity service when they run. OnStart
 * sends an open event, uploads stored exceptions when online, and then clears IsDesign. The
 * main-thread helpers run work inline when IsTesting is set; otherwise they queue it to the UI
 * thread, and the async forms report completion or failure through a task.
 */
using LannoTix.Core.DataAccessLayer;
using Microsoft.Maui.Controls;
using LannoTix.Core.Helpers;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Services;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using LannoTix.Core.Services;
using LannoTix.Core.Services.Billing;
using LannoTix.Core.Interfaces.Billing.Services;
using LannoTix.Core.Interfaces.Pages;
using LannoTix.Core.Views.Xaml.Billing;
using LannoTix.Core.WebServices;
using System;
using System.Threading.Tasks;

namespace LannoTix.Core
{
    public class App
    {
        /// <summary>
        /// Makes a second call to RegisterServices do nothing. It is set before any registration
        /// runs, so if a call throws partway, later calls will not retry.
        /// </summary>
        private static bool _isServicesRegistered = false;

        /// <summary>
        /// Stays true from startup until OnStart finishes. If uploading exceptions throws, OnStart
        /// stops before the reset and this stays true.
        /// </summary>
        public static bool IsDesign { get; private set; } = true;

        public static int ScreenWidth { get; set; }
        public static int MaxWidth { get; set; }

        public static bool IsTesting = false;
        public static int AnimationSpeed = 250;

        public static event EventHandler OnActivated;

        /// <summary>
        /// Passes a null sender and empty args; with no subscribers, nothing happens.
        /// </summary>
        public static void RaiseOnActivated()
        {
            OnActivated?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Only registers services; repositories need a separate, later call to
        /// RegisterServicesAfterLocals.
        /// </summary>
        public static void Start(PushNotificationDataModel pushData = null)
        {
            RegisterServices();
        }

        public static void RegisterServices()
        {
            if (_isServicesRegistered)
                return;

            _isServicesRegistered = true;

            RegisterWebServices();
            MobileUnity.RegisterType<IDateTimeService, DateTimeService>();

            // A single ConnectivityService is built here and registered as an instance rather than
            // as a factory.
            MobileUnity.RegisterInstance(new ConnectivityService() as IConnectivityService);
            MobileUnity.RegisterType<ITracker, TrackerHelper>();

            // Facturation : bibliothèque SESAM-Vitale, lecteurs de cartes et page des cartes.
            MobileUnity.RegisterInstance<IVitaleService>(new VitaleService());
            MobileUnity.RegisterInstance<IUsbMonitor>(new UsbMonitor());
            // Registered as a factory, so a new CardsHomeView is built each time the factory is
            // invoked, unlike the Vitale and USB objects built once above.
            PageUnity.Register<ICardsPage>(() => new CardsHomeView());
        }

        /// <summary>
        /// DbAccessor.Current is read once, at this call, and registered as the instance every
        /// repository factory resolves, so local storage must be ready first. Call this after
        /// RegisterServices, since the repository factories resolve web services and
        /// IConnectivityService registered there.
        /// </summary>
        public static void RegisterServicesAfterLocals()
        {
            RegisterRepositories();
            MobileUnity.RegisterInstance(new UploadService());
        }

        private static void RegisterWebServices()
        {
            // The token and random id are passed as delegates, so RestServiceBase reads the
            // current UserSettings and GlobalSettings values whenever it calls them, not at
            // registration. A missing settings object yields a null token and an id of 0.
            MobileUnity.RegisterType<IRestService>(() => new RestServiceBase(AppConfigMobile.BaseUrl, () => UserSettings.Current?.IdentityToken, () => GlobalSettings.Current?.RandomId ?? 0));

            //EndPoints
            MobileUnity.RegisterType<IAuthService>(() => new AuthRestService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IAppointmentWebService>(() => new AppointmentWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IAccountWebService>(() => new AccountWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IBeneficiaryWebService>(() => new BeneficiaryWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IBridgeWebService>(() => new BridgeWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IAgendaService>(() => new AgendaWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IMotiveWebService>(() => new MotiveWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IAssetWebService>(() => new AssetWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IDocumentWebService>(() => new DocumentWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IParametersWebService>(() => new ParametersWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IOfficeWebService>(() => new OfficeWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<INoteWebService>(() => new NoteWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IPrescriberWebService>(() => new PrescriberWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IPrescriptionWebService>(() => new PrescriptionWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<INotificationWebService>(() => new NotificationWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IPushTokenWebService>(() => new PushTokenWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IPatientWebService>(() => new PatientWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IVersionWebService>(() => new VersionWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<IPatientsSmsService>(() => new PatientsSmsService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<ISmsTraceWebService>(() => new SmsTraceWebService(MobileUnity.Resolve<IRestService>()));
            MobileUnity.RegisterType<ITutorialsWebService>(() => new TutorialsWebService(MobileUnity.Resolve<IRestService>()));

            //Services
            MobileUnity.RegisterType<VersionService, VersionService>();
            MobileUnity.RegisterType<IAuthService, AuthRestService>();
        }

        /// <summary>
        /// Each factory resolves its dependencies only when the repository is requested, so
        /// DocumentRepository also needs IFileService to be resolvable at that moment.
        /// ParametersRepository, OfficeRepository and TutorialsRepository take no DbAccessor, and
        /// UploadRepository and SmsLogsRepository take no web service or connectivity service.
        /// </summary>
        private static void RegisterRepositories()
        {
            MobileUnity.RegisterInstance(DbAccessor.Current);
            MobileUnity.RegisterType<AppointmentRepository>(() => new AppointmentRepository(MobileUnity.Resolve<DbAccessor>(), MobileUnity.Resolve<IAppointmentWebService>(), MobileUnity.Resolve<IConnectivityService>()));
            MobileUnity.RegisterType<DocumentRepository>(() => new DocumentRepository(MobileUnity.Resolve<DbAccessor>(),MobileUnity.Resolve<IFileService>(), MobileUnity.Resolve<IDocumentWebService>(), MobileUnity.Resolve<IConnectivityService>()));
            MobileUnity.RegisterType<NoteRepository>(() => new NoteRepository(MobileUnity.Resolve<DbAccessor>(), MobileUnity.Resolve<INoteWebService>(), MobileUnity.Resolve<IConnectivityService>()));
            MobileUnity.RegisterType<PrescriberRepository>(() => new PrescriberRepository(MobileUnity.Resolve<DbAccessor>(), MobileUnity.Resolve<IPrescriberWebService>(), MobileUnity.Resolve<IConnectivityService>()));
            MobileUnity.RegisterType<PrescriptionRepository>(() => new PrescriptionRepository(MobileUnity.Resolve<DbAccessor>(), MobileUnity.Resolve<IPrescriptionWebService>(), MobileUnity.Resolve<IConnectivityService>()));
            MobileUnity.RegisterType<AssetRepository>(() => new AssetRepository(MobileUnity.Resolve<DbAccessor>(), MobileUnity.Resolve<IAssetWebService>(), MobileUnity.Resolve<IConnectivityService>()));
            MobileUnity.RegisterType<MotiveRepository>(() => new MotiveRepository(MobileUnity.Resolve<DbAccessor>(), MobileUnity.Resolve<IMotiveWebService>(), MobileUnity.Resolve<IConnectivityService>()));
            MobileUnity.RegisterType<NotificationRepository>(() => new NotificationRepository(MobileUnity.Resolve<DbAccessor>(), MobileUnity.Resolve<INotificationWebService>(), MobileUnity.Resolve<IConnectivityService>()));
            MobileUnity.RegisterType<ParametersRepository>(() => new ParametersRepository(MobileUnity.Resolve<IParametersWebService>(), MobileUnity.Resolve<IConnectivityService>()));
            MobileUnity.RegisterType<PatientRepository>(() => new PatientRepository(MobileUnity.Resolve<DbAccessor>(), MobileUnity.Resolve<IConnectivityService>()));
            MobileUnity.RegisterType<UploadRepository>(() => new UploadRepository(MobileUnity.Resolve<DbAccessor>()));
            MobileUnity.RegisterType<OfficeRepository>(() => new OfficeRepository(MobileUnity.Resolve<IOfficeWebService>(), MobileUnity.Resolve<IConnectivityService>()));
            MobileUnity.RegisterType<SmsLogsRepository>(() => new SmsLogsRepository(MobileUnity.Resolve<DbAccessor>()));
            MobileUnity.RegisterType<TutorialsRepository>(() => new TutorialsRepository(MobileUnity.Resolve<ITutorialsWebService>(), MobileUnity.Resolve<IConnectivityService>()));
        }

        public static async Task OnStart()
        {
            MobileUnity.Resolve<ITracker>().Send("App", "Open app");

            // While offline, the exception upload is skipped.
            if (MobileUnity.Resolve<IConnectivityService>().IsConnected)
                await LogHelper.SendExceptions();

            IsDesign = false;
        }

        /// <summary>
        /// Fire-and-forget: outside tests, it queues the action and returns before the action runs.
        /// In tests, it runs the action synchronously on the caller's thread.
        /// </summary>
        public static void InvokeOnMainThread(Action action)
        {
            if (IsTesting)
            {
                action.Invoke();
                return;
            }

            MainThread.BeginInvokeOnMainThread(action);
        }

        /// <summary>
        /// Unlike InvokeOnMainThread, this ignores IsTesting. Whenever no Application exists, it
        /// runs the action inline on the caller's thread.
        /// </summary>
        public static void InvokeInMainThread(Action action)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Dispatch(action);
            }
            else
            {
                action.Invoke();
            }
        }

        /// <summary>
        /// Turns queued async work into an awaitable task. The lambda given to
        /// BeginInvokeOnMainThread is async void, so the try/catch moves any failure into tcs
        /// instead of letting it escape on the UI thread.
        /// </summary>
        public static Task InvokeOnMainThreadAsync(Func<Task> funcTask)
        {
            if (IsTesting)
            {
                // In tests the caller gets funcTask's own task, so a delegate that throws
                // synchronously throws here instead of returning a faulted task.
                return funcTask();
            }
            else
            {
                var tcs = new TaskCompletionSource<object>();
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        // funcTask is started on the main thread, but ConfigureAwait(false) lets
                        // SetResult run on another thread afterwards.
                        await funcTask().ConfigureAwait(false);
                        tcs.SetResult(null);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetException(ex);
                    }
                });
                return tcs.Task;
            }
        }

        /// <summary>
        /// Works the same way as the non-generic overload, but passes the awaited value through
        /// tcs; for example, a funcTask yielding 5 completes the returned task with 5.
        /// </summary>
        public static Task<T> InvokeOnMainThreadAsync<T>(Func<Task<T>> funcTask)
        {
            if (IsTesting)
            {
                return funcTask();
            }
            else
            {
                var tcs = new TaskCompletionSource<T>();
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        T task = await funcTask().ConfigureAwait(false);
                        tcs.SetResult(task);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetException(ex);
                    }
                });
                return tcs.Task;
            }
        }
    }
}
