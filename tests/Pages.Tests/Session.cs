using System.Reflection;
using Android.Runtime;
using AndroidStandIn;
using MainActivity = Calnotia.SmsApp.MainActivity;
using MainApplication = Calnotia.SmsApp.MainApplication;
using LannoTix.Core;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using Microsoft.Maui.Controls;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Pages.Tests
{
    /// <summary>
    /// A user logged in on the stand-in phone, as after LoginView: the SMS app's services as its
    /// MainActivity registers them, user settings (practitioner amartin of the office) and the local
    /// store. No server: APP_URL names a closed local port, so the syncs fail and the store is kept.
    /// Pages are built and driven on the phone's main thread.
    /// </summary>
    internal static class Session
    {
        public const string Physician = "amartin";

        private static readonly string Root = Path.Combine(Path.GetTempPath(), "pages-tests-" + Environment.ProcessId);

        /// <summary>
        /// Android's part at the app's start: the phone (its files in the test run), the app's
        /// Application (MainApplication.OnCreate builds App, whose App.xaml merges the app's
        /// dictionaries), the app's services.
        /// </summary>
        private static readonly Lazy<bool> Started = new(() =>
        {
            Environment.SetEnvironmentVariable("ANDROID_STANDIN_DATA", Path.Combine(Root, "phone"));
            new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer).OnCreate();
            typeof(MainActivity).GetMethod("RegisterServices", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, null);
            return true;
        });

        /// <summary>The app's Application, as MainApplication.OnCreate builds it.</summary>
        public static Application Application
        {
            get
            {
                _ = Started.Value;
                return Application.Current;
            }
        }

        public static async Task Login(string user, params object[] rows)
        {
            _ = Started.Value;
            Environment.SetEnvironmentVariable("APP_URL", "http://127.0.0.1:9/");
            App.IsTesting = true;
            MobileUnity.RegisterInstance<IFileService>(new TestFiles.DeviceFiles(Path.Combine(Root, user)));
            GlobalSettings.Initialize();
            App.RegisterServices();
            UserSettings.Logout();
            UserSettings.Initialize(user);
            UserSettings.Current.OfficePhysicians = new OfficePhysicians
            {
                Current = Physician,
                Physicians = [new OfficePhysician { Id = Physician, LastName = "MARTIN", FirstName = "Anne" }]
            };
            // Ce que la synchronisation des paramètres enregistre après la connexion.
            UserSettings.Current.PhysicianParameters = new PhysicianParameters();
            await DbAccessor.Current.InitializeDb(user);
            App.RegisterServicesAfterLocals();
            await DbAccessor.Current.InsertAllAsync(rows);
        }

        public static T OnMainThread<T>(Func<T> create)
        {
            T result = default!;
            Phone.MainLoop.Invoke(() => result = create());
            return result;
        }

        public static void OnMainThread(Action action) => Phone.MainLoop.Invoke(action);

        /// <summary>A handler or override of the page, called on the main thread as the page's control calls it.</summary>
        public static void Call(object target, string method, params object[] args) => OnMainThread(() =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, args.Select(x => x.GetType()).ToArray())!.Invoke(target, args));

        public static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                await Task.Delay(50);
            Phone.MainLoop.WaitIdle(TimeSpan.FromSeconds(5));
        }

        public static IEnumerable<T> Find<T>(Element root) => root.GetVisualTreeDescendants().OfType<T>();

        public static bool IsShown(Element element) =>
            element is not VisualElement visual || visual.IsVisible && (element.Parent is null || IsShown(element.Parent));
    }
}
