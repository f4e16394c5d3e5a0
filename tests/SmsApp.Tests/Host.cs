using Android.App;
using Android.Runtime;
using AndroidStandIn;
using Calnotia.SmsApp;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace SmsApp.Tests
{
    /// <summary>Does Android's part for the tests: starts the app on the stand-in phone, as SmsAppHost does.</summary>
    internal static class Host
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromMinutes(2);

        static Host()
        {
            // Un dossier à part pour les fichiers de l'app et du téléphone ; aucun serveur n'écoute
            // sur le port 9, les appels web échouent aussitôt.
            var root = Path.Combine(Path.GetTempPath(), "smsapp-tests-" + Environment.ProcessId);
            Environment.SetEnvironmentVariable("HOME", root);
            Environment.SetEnvironmentVariable("APP_URL", "http://127.0.0.1:9/");
            Environment.SetEnvironmentVariable("APPOINTMENTS_URL", "http://127.0.0.1:9/");
            Phone.DataDirectory = Path.Combine(root, "phone");
        }

        /// <summary>A process start: the app's Application, then MainActivity's OnCreate and OnResume.</summary>
        public static MainActivity Start()
        {
            var instrumentation = new Instrumentation();
            instrumentation.CallApplicationOnCreate(new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            var activity = new MainActivity();
            instrumentation.CallActivityOnCreate(activity, null);
            instrumentation.CallActivityOnResume(activity);
            Phone.MainLoop.WaitIdle(Timeout);
            return activity;
        }

        /// <summary>The page the app shows.</summary>
        public static Microsoft.Maui.Controls.Page CurrentPage() =>
            (Microsoft.Maui.Controls.Application.Current.Windows.Last().Page as Microsoft.Maui.Controls.NavigationPage)?.CurrentPage;
    }
}
