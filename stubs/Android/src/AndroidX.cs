// Stands in for the AndroidX bindings the SMS app uses (Core, AppCompat, WorkManager) and for
// Firebase Cloud Messaging's service. WorkManager keeps its queue in a file, as the real one keeps
// it in its database, so that work enqueued by one run can be run by a later one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using AndroidStandIn;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Android asks the user; the stand-in user answers as set in the device's settings, and
        /// the answer comes back to the activity on the main thread.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = permissions.Select(p => Phone.IsGranted(p) ? Permission.Granted : Permission.Denied).ToArray();
            Phone.MainLoop.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
    }

    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// A content URI for a file, as the app's FileProvider gives it from the roots its file_paths.xml
        /// declares (shipped beside the assemblies): the most specific root holding the file names it.
        /// root-path is the device's root, which on the stand-in holds the app's home folder too.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            var path = Path.GetFullPath(file.AbsolutePath);
            // Elements other than files-path and external-path, such as cache-path or
            // external-files-path, are all read here as root-path, unlike the real FileProvider,
            // which maps each of them to its own folder.
            var roots = System.Xml.Linq.XDocument.Load(Path.Combine(System.AppContext.BaseDirectory, "file_paths.xml")).Root!.Elements()
                .Select(e => (Name: (string)e.Attribute("name"), Folder: Path.GetFullPath(Path.Combine(e.Name.LocalName switch
                {
                    "files-path" => context.FilesDir.AbsolutePath,
                    "external-path" => Path.Combine(Phone.DataDirectory, "storage", "emulated", "0"),
                    _ => "/", // root-path
                }, (string)e.Attribute("path") ?? "."))))
                .Where(r => path.StartsWith(r.Folder, StringComparison.Ordinal)).ToList();
            if (roots.Count == 0)
                throw new Java.Lang.IllegalArgumentException("Failed to find configured root that contains " + path);
            var (name, folder) = roots.MaxBy(r => r.Folder.Length);
            var relative = Path.GetRelativePath(folder, path).Replace(Path.DirectorySeparatorChar, '/');
            return Android.Net.Uri.Parse($"content://{authority}/{name}/{Uri.EscapeDataString(relative).Replace("%2F", "/")}");
        }
    }
}

namespace AndroidX.Core.Graphics
{
    public class Insets : Java.Lang.Object
    {
        public Insets(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }
}

namespace AndroidX.Core.View
{
    public interface IOnApplyWindowInsetsListener
    {
        WindowInsetsCompat OnApplyWindowInsets(Android.Views.View v, WindowInsetsCompat insets);
    }

    /// <summary>
    /// The listener is called once and not kept, unlike Android, which stores it and calls it again
    /// whenever the view's insets are dispatched.
    /// </summary>
    public static class ViewCompat
    {
        /// <summary>The listener gets the window insets at once, as at the view's first layout.</summary>
        public static void SetOnApplyWindowInsetsListener(Android.Views.View v, IOnApplyWindowInsetsListener listener) =>
            listener?.OnApplyWindowInsets(v, new WindowInsetsCompat());
    }

    public static class WindowCompat
    {
        /// <summary>
        /// Each call gives a new controller whose light-bar flags are only stored, unlike AndroidX,
        /// where setting them changes the colours of the status and navigation bar icons.
        /// </summary>
        public static WindowInsetsControllerCompat GetInsetsController(Android.Views.Window window, Android.Views.View view) => new();
    }

    /// <summary>The insets of a Pixel 7: a 24 dp status bar and a 16 dp gesture bar, at 2.625 px per dp.</summary>
    public class WindowInsetsCompat : Java.Lang.Object
    {
        public AndroidX.Core.Graphics.Insets GetInsets(int typeMask) =>
            (typeMask & (Type.StatusBars() | Type.NavigationBars())) == 0 ? new AndroidX.Core.Graphics.Insets(0, 0, 0, 0)
            : new AndroidX.Core.Graphics.Insets(0, (typeMask & Type.StatusBars()) != 0 ? 63 : 0, 0, (typeMask & Type.NavigationBars()) != 0 ? 42 : 0);

        public static class Type
        {
            public static int StatusBars() => 1;
            public static int NavigationBars() => 2;
            public static int SystemBars() => 7;
        }
    }

    public class WindowInsetsControllerCompat : Java.Lang.Object
    {
        public bool AppearanceLightNavigationBars { get; set; }
        public bool AppearanceLightStatusBars { get; set; }
    }
}

namespace AndroidX.Core.Widget
{
    public class NestedScrollView : Android.Views.ViewGroup
    {
        public NestedScrollView(Context context) : base(context) { }

        public bool FillViewport { get; set; }
    }
}

namespace AndroidX.Work
{
    /// <summary>
    /// This interface has no members, unlike WorkManager's Operation, which exposes the operation's
    /// state and a future for its result.
    /// </summary>
    public interface IOperation
    {
    }

    public sealed class ExistingWorkPolicy : Java.Lang.Object
    {
        private ExistingWorkPolicy(string name) => Name = name;

        public string Name { get; }
        public static ExistingWorkPolicy Keep { get; } = new("KEEP");
        public static ExistingWorkPolicy Replace { get; } = new("REPLACE");
    }

    public sealed class ExistingPeriodicWorkPolicy : Java.Lang.Object
    {
        private ExistingPeriodicWorkPolicy(string name) => Name = name;

        public string Name { get; }
        public static ExistingPeriodicWorkPolicy Keep { get; } = new("KEEP");
        public static ExistingPeriodicWorkPolicy Replace { get; } = new("REPLACE");
    }

    public class WorkerParameters : Java.Lang.Object
    {
        internal WorkerParameters(Guid id) => Id = id;

        public Guid Id { get; }
    }

    public abstract class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context appContext, WorkerParameters workerParams)
        {
            ApplicationContext = appContext;
            Id = workerParams.Id;
        }

        protected ListenableWorker(IntPtr javaReference, JniHandleOwnership transfer) { }

        public Context ApplicationContext { get; }
        public Guid Id { get; }

        public class Result : Java.Lang.Object
        {
            private Result(string kind) => Kind = kind;

            /// <summary>SUCCESS, FAILURE or RETRY.</summary>
            public string Kind { get; }

            public static Result InvokeSuccess() => new("SUCCESS");
            public static Result InvokeFailure() => new("FAILURE");
            public static Result InvokeRetry() => new("RETRY");

            public override string ToString() => Kind;
        }
    }

    public abstract class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams) : base(context, workerParams) { }

        protected Worker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract Result DoWork();
    }

    public abstract class WorkRequest : Java.Lang.Object
    {
        protected WorkRequest(Type workerType)
        {
            WorkerType = workerType;
            Id = Guid.NewGuid();
        }

        public Guid Id { get; }
        public Type WorkerType { get; }
    }

    public class OneTimeWorkRequest : WorkRequest
    {
        private OneTimeWorkRequest(Type workerType) : base(workerType) { }

        public class Builder : Java.Lang.Object
        {
            private readonly Type _workerType;

            private Builder(Type workerType) => _workerType = workerType;

            public static Builder From<TWorker>() where TWorker : Worker => new(typeof(TWorker));

            public OneTimeWorkRequest Build() => new(_workerType);
        }
    }

    public class PeriodicWorkRequest : WorkRequest
    {
        private PeriodicWorkRequest(Type workerType, TimeSpan repeatInterval, TimeSpan flexInterval) : base(workerType)
        {
            RepeatInterval = repeatInterval;
            FlexInterval = flexInterval;
        }

        public TimeSpan RepeatInterval { get; }
        public TimeSpan FlexInterval { get; }

        public class Builder : Java.Lang.Object
        {
            private readonly Type _workerType;
            private readonly TimeSpan _repeat;
            private readonly TimeSpan _flex;

            private Builder(Type workerType, TimeSpan repeat, TimeSpan flex)
            {
                _workerType = workerType;
                _repeat = repeat;
                _flex = flex;
            }

            /// <summary>
            /// Both intervals are kept as given, unlike WorkManager, which raises a repeat interval
            /// under 15 minutes to 15 minutes and keeps the flex within its allowed range; Enqueue
            /// then stores only the repeat interval.
            /// </summary>
            public static Builder From<TWorker>(TimeSpan repeatInterval, TimeSpan flexInterval) where TWorker : Worker =>
                new(typeof(TWorker), repeatInterval, flexInterval);

            public PeriodicWorkRequest Build() => new(_workerType, _repeat, _flex);
        }
    }

    /// <summary>Keeps the app's unique work (in DataDirectory/system/work.json) and runs it when asked.</summary>
    public class WorkManager : Java.Lang.Object
    {
        private static readonly WorkManager Instance = new();

        private sealed class Operation : IOperation
        {
        }

        /// <summary>A unique work kept by WorkManager.</summary>
        public sealed record EnqueuedWork(string Name, string WorkerType, bool Periodic, double RepeatMinutes, Guid Id);

        private static string StorePath => Path.Combine(Phone.DataDirectory, "system", "work.json");

        public static WorkManager GetInstance(Context context) => Instance;

        public IReadOnlyList<EnqueuedWork> EnqueuedWorks
        {
            get
            {
                lock (Instance)
                    return File.Exists(StorePath) ? JsonSerializer.Deserialize<List<EnqueuedWork>>(File.ReadAllText(StorePath)) : new List<EnqueuedWork>();
            }
        }

        private void Save(List<EnqueuedWork> works)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath)!);
            File.WriteAllText(StorePath, JsonSerializer.Serialize(works));
        }

        private IOperation Enqueue(string name, bool keep, WorkRequest request, bool periodic, TimeSpan repeat)
        {
            lock (Instance)
            {
                var works = EnqueuedWorks.ToList();
                if (works.Any(w => w.Name == name) && keep)
                    return new Operation();
                works.RemoveAll(w => w.Name == name);
                works.Add(new EnqueuedWork(name, request.WorkerType.AssemblyQualifiedName, periodic, repeat.TotalMinutes, request.Id));
                Save(works);
            }
            return new Operation();
        }

        public IOperation EnqueueUniquePeriodicWork(string uniqueWorkName, ExistingPeriodicWorkPolicy existingPeriodicWorkPolicy, PeriodicWorkRequest request) =>
            Enqueue(uniqueWorkName, existingPeriodicWorkPolicy == ExistingPeriodicWorkPolicy.Keep, request, true, request.RepeatInterval);

        public IOperation EnqueueUniqueWork(string uniqueWorkName, ExistingWorkPolicy existingWorkPolicy, OneTimeWorkRequest request) =>
            Enqueue(uniqueWorkName, existingWorkPolicy == ExistingWorkPolicy.Keep, request, false, TimeSpan.Zero);

        /// <summary>
        /// Runs one enqueued work now, on a worker thread, as WorkManager does when its constraints
        /// are met. A one-time work that succeeded or failed is then forgotten; a periodic one stays.
        /// </summary>
        public ListenableWorker.Result Run(string uniqueWorkName)
        {
            var work = EnqueuedWorks.FirstOrDefault(w => w.Name == uniqueWorkName)
                ?? throw new InvalidOperationException($"No work named {uniqueWorkName} is enqueued.");
            var type = Type.GetType(work.WorkerType, throwOnError: true);
            var worker = (Worker)Activator.CreateInstance(type, Phone.AppContext, new WorkerParameters(work.Id));
            var result = System.Threading.Tasks.Task.Run(worker.DoWork).GetAwaiter().GetResult();
            if (!work.Periodic && result.Kind != "RETRY")
            {
                lock (Instance)
                {
                    var works = EnqueuedWorks.ToList();
                    works.RemoveAll(w => w.Name == uniqueWorkName);
                    Save(works);
                }
            }
            return result;
        }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) => Data = data;

        public IDictionary<string, string> Data { get; }
    }

    /// <summary>
    /// Firebase's service: Google Play services start it with the MESSAGING_EVENT intent; a message
    /// (its data in the intent's extras) goes to OnMessageReceived.
    /// </summary>
    public class FirebaseMessagingService : Service
    {
        public const string ActionMessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        public override Android.OS.IBinder OnBind(Intent intent) => null;

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // OnMessageReceived runs synchronously inside OnStartCommand, on the thread that
            // started the service, unlike Firebase, which calls it on a background thread.
            if (intent?.Action == ActionMessagingEvent)
                OnMessageReceived(new RemoteMessage(intent.Extras.ToDictionary(e => e.Key, e => e.Value?.ToString())));
            StopSelf();
            return StartCommandResult.NotSticky;
        }

        public virtual void OnMessageReceived(RemoteMessage message) { }

        /// <summary>
        /// Nothing in this stub ever calls OnNewToken, whereas Firebase calls it whenever a
        /// registration token is generated or refreshed.
        /// </summary>
        public virtual void OnNewToken(string token) { }
    }
}
