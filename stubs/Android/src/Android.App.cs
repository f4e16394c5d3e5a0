// Stands in for the Android.App namespace of Mono.Android: application, activity, service,
// alarms, notifications, pending intents, and the component attributes the manifest is made from.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidStandIn;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool ResizeableActivity { get; set; }
        public bool Exported { get; set; }
        public bool MainLauncher { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
        public ForegroundService ForegroundServiceType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) => Actions = actions;

        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    public class Application : ContextWrapper
    {
        public Application()
        {
            Phone.AppContext = this;
            Phone.AppAssembly = GetType().Assembly;
            // Sur Android, le dossier personnel de l'app (SpecialFolder.Personal) existe dès
            // l'installation ; ici ~/Documents, créé au démarrage du processus.
            System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, System.Environment.SpecialFolderOption.Create);
        }

        public Application(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        /// <summary>The application's context, as soon as the app's Application exists.</summary>
        public static Context Context => Phone.AppContext;

        public virtual void OnCreate() { }
    }

    public class Activity : Android.Views.ContextThemeWrapper
    {
        public Activity()
        {
            Window = new Android.Views.Window(this);
            Intent = new Intent("android.intent.action.MAIN");
        }

        public Android.Views.Window Window { get; }

        public Intent Intent { get; set; }

        /// <summary>
        /// Only Android.Resource.Id.Content is looked up here, giving the window's content view;
        /// any other id gives null, whereas Android searches the activity's view hierarchy for it.
        /// </summary>
        public Android.Views.View FindViewById(int id) =>
            id == Android.Resource.Id.Content ? Window.Content : null;

        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
            Phone.CurrentActivity = this;
        }

        protected internal virtual void OnResume()
        {
            Phone.CurrentActivity = this;
        }

        protected internal virtual void OnNewIntent(Intent intent) { }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }
    }

    /// <summary>Android's test hook that drives an app's lifecycle; each call runs on the main thread.</summary>
    public class Instrumentation
    {
        public void CallApplicationOnCreate(Application app) => Phone.MainLoop.Invoke(app.OnCreate);

        public void CallActivityOnCreate(Activity activity, Bundle icicle) => Phone.MainLoop.Invoke(() => activity.OnCreate(icicle));

        public void CallActivityOnResume(Activity activity) => Phone.MainLoop.Invoke(activity.OnResume);

        public void CallActivityOnNewIntent(Activity activity, Intent intent) => Phone.MainLoop.Invoke(() => activity.OnNewIntent(intent));
    }

    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2,
    }

    public enum StartCommandResult
    {
        StickyCompatibility = 0,
        Sticky = 1,
        NotSticky = 2,
        RedeliverIntent = 3,
    }

    public enum StopForegroundFlags
    {
        Remove = 1,
        Detach = 2,
    }

    public abstract class Service : ContextWrapper
    {
        public abstract IBinder OnBind(Intent intent);

        public virtual void OnCreate() { }

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        /// <summary>The notification of this service while it runs in the foreground.</summary>
        public Notification ForegroundNotification { get; private set; }

        public bool IsStopped { get; private set; }

        /// <summary>
        /// The id is ignored and the notification is only kept in ForegroundNotification, not added
        /// to the NotificationManager's active notifications; Android shows it under that id while
        /// the service stays in the foreground.
        /// </summary>
        public void StartForeground(int id, Notification notification) => ForegroundNotification = notification;

        public void StartForeground(int id, Notification notification, ForegroundService foregroundServiceType) => ForegroundNotification = notification;

        /// <summary>
        /// The flags are ignored and the notification is always dropped; with Detach, Android keeps
        /// showing it after the service leaves the foreground.
        /// </summary>
        public void StopForeground(StopForegroundFlags flags) => ForegroundNotification = null;

        /// <summary>
        /// Only marks the service stopped; Android also destroys the service.
        /// </summary>
        public void StopSelf() => IsStopped = true;
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    public enum AlarmType
    {
        RtcWakeup = 0,
        Rtc = 1,
        ElapsedRealtimeWakeup = 2,
        ElapsedRealtime = 3,
    }

    /// <summary>Keeps the alarms the app set; an alarm goes off when a run or test fires it.</summary>
    public class AlarmManager : Java.Lang.Object
    {
        private readonly List<Alarm> _alarms = new();

        public IReadOnlyList<Alarm> Alarms
        {
            get
            {
                lock (_alarms)
                    return _alarms.ToList();
            }
        }

        public bool CanScheduleExactAlarms() =>
            Phone.SdkInt < 31
            || Phone.IsGranted("android.permission.SCHEDULE_EXACT_ALARM")
            || Phone.IsGranted("android.permission.USE_EXACT_ALARM");

        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Add(type, triggerAtMillis, operation, false);

        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) => AddExact(type, triggerAtMillis, operation);

        public void SetAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Add(type, triggerAtMillis, operation, false);

        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => AddExact(type, triggerAtMillis, operation);

        private void AddExact(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            if (!CanScheduleExactAlarms())
                throw new Java.Lang.SecurityException("Caller needs to hold SCHEDULE_EXACT_ALARM to set exact alarms.");
            Add(type, triggerAtMillis, operation, true);
        }

        private void Add(AlarmType type, long triggerAtMillis, PendingIntent operation, bool exact)
        {
            lock (_alarms)
            {
                // Une alarme pour le même PendingIntent remplace la précédente, comme sous Android.
                _alarms.RemoveAll(a => a.Operation.Equals(operation));
                _alarms.Add(new Alarm(type, triggerAtMillis, operation, exact, this));
            }
        }

        internal bool Remove(Alarm alarm)
        {
            lock (_alarms)
                return _alarms.Remove(alarm);
        }
    }

    public class AlertDialog : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            private string _title;
            private string _message;

            public Builder(Context context) { }

            public Builder SetTitle(string title)
            {
                _title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                _message = message;
                return this;
            }

            /// <summary>
            /// The text and handler are dropped, so the handler never runs; Android shows the
            /// button and calls the handler when it is tapped.
            /// </summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => this;

            public AlertDialog Show()
            {
                Phone.Dialogs.Add((_title, _message));
                return new AlertDialog();
            }
        }
    }

    public enum NotificationImportance
    {
        Unspecified = -1000,
        None = 0,
        Min = 1,
        Low = 2,
        Default = 3,
        High = 4,
        Max = 5,
    }

    public enum NotificationPriority
    {
        Min = -2,
        Low = -1,
        Default = 0,
        High = 1,
        Max = 2,
    }

    public class Notification : Java.Lang.Object
    {
        public string ChannelId { get; private set; }
        public string Title { get; private set; }
        public string Text { get; private set; }
        public int Number { get; private set; }
        public int SmallIcon { get; private set; }
        public bool AutoCancel { get; private set; }
        public bool Ongoing { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _n = new();

            public Builder(Context context) { }

            public Builder(Context context, string channelId) => _n.ChannelId = channelId;

            public Builder SetAutoCancel(bool autoCancel) { _n.AutoCancel = autoCancel; return this; }
            public Builder SetContentText(string text) { _n.Text = text; return this; }
            public Builder SetContentTitle(string title) { _n.Title = title; return this; }
            public Builder SetNumber(int number) { _n.Number = number; return this; }
            public Builder SetOngoing(bool ongoing) { _n.Ongoing = ongoing; return this; }
            /// <summary>
            /// The priority is ignored and not kept on the notification, unlike Android's builder.
            /// </summary>
            public Builder SetPriority(int pri) => this;
            public Builder SetSmallIcon(int icon) { _n.SmallIcon = icon; return this; }

            public Notification Build() => _n;
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
            Id = id;
            Name = name;
            Importance = importance;
        }

        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
        public bool Lights { get; private set; }
        public bool Vibration { get; private set; }
        public bool ShowBadge { get; private set; } = true;
        public Android.Net.Uri Sound { get; private set; }

        public void EnableLights(bool lights) => Lights = lights;
        public void EnableVibration(bool vibration) => Vibration = vibration;
        public void SetShowBadge(bool showBadge) => ShowBadge = showBadge;
        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes) => Sound = sound;
    }

    /// <summary>Keeps the app's channels and the notifications it shows.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        private readonly Dictionary<string, NotificationChannel> _channels = new();
        private readonly Dictionary<int, Notification> _active = new();

        public IReadOnlyDictionary<int, Notification> ActiveNotifications
        {
            get
            {
                lock (_active)
                    return new Dictionary<int, Notification>(_active);
            }
        }

        public IReadOnlyList<NotificationChannel> NotificationChannels
        {
            get
            {
                lock (_channels)
                    return _channels.Values.ToList();
            }
        }

        public NotificationChannel GetNotificationChannel(string channelId)
        {
            lock (_channels)
                return channelId != null && _channels.TryGetValue(channelId, out var c) ? c : null;
        }

        public void CreateNotificationChannel(NotificationChannel channel)
        {
            lock (_channels)
                _channels.TryAdd(channel.Id, channel);
        }

        /// <summary>
        /// Shows the notification, unless Android would drop it: without POST_NOTIFICATIONS from
        /// API 33, or with no existing channel from API 26.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            if (Phone.SdkInt >= 33 && !Phone.IsGranted("android.permission.POST_NOTIFICATIONS"))
                return;
            if (Phone.SdkInt >= 26 && GetNotificationChannel(notification.ChannelId) == null)
                return;
            lock (_active)
                _active[id] = notification;
        }

        public void Cancel(int id)
        {
            lock (_active)
                _active.Remove(id);
        }
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 1073741824,
        NoCreate = 536870912,
        CancelCurrent = 268435456,
        UpdateCurrent = 134217728,
        Immutable = 67108864,
        Mutable = 33554432,
    }

    /// <summary>
    /// A token for a later broadcast or service start. Android gives back the same token for the
    /// same kind, request code and intent (action, data, component); UpdateCurrent replaces its extras.
    /// </summary>
    public sealed class PendingIntent : Java.Lang.Object
    {
        private static readonly List<PendingIntent> Existing = new();

        private PendingIntent(string kind, int requestCode, Intent intent)
        {
            Kind = kind;
            RequestCode = requestCode;
            Intent = intent;
        }

        public string Kind { get; }
        public int RequestCode { get; }
        public Intent Intent { get; private set; }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            Get("broadcast", requestCode, intent, flags);

        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            Get("service", requestCode, intent, flags);

        private static PendingIntent Get(string kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // Depuis Android 12, la mutabilité doit être précisée.
            if (Phone.SdkInt >= 31 && (flags & (PendingIntentFlags.Mutable | PendingIntentFlags.Immutable)) == 0)
                throw new Java.Lang.IllegalArgumentException("Targeting S+ requires that one of FLAG_IMMUTABLE or FLAG_MUTABLE be specified when creating a PendingIntent.");
            lock (Existing)
            {
                // Only UpdateCurrent changes the outcome here: with NoCreate a missing token is
                // still created instead of null, CancelCurrent gives back the old token instead of
                // a new one, and a OneShot token can be sent again.
                var found = Existing.FirstOrDefault(p => p.Kind == kind && p.RequestCode == requestCode && p.Intent.FilterEquals(intent));
                if (found == null)
                {
                    found = new PendingIntent(kind, requestCode, intent.Copy());
                    Existing.Add(found);
                }
                else if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                {
                    found.Intent = intent.Copy();
                }
                return found;
            }
        }

        public void Send() => SendAsync(0);

        public void Send(int code) => SendAsync(code);

        /// <summary>Performs the operation; the task ends when the receiver or service is done.</summary>
        public Task SendAsync(int code = 0) =>
            Kind == "broadcast" ? Delivery.Broadcast(Intent.Copy(), code) : Delivery.StartService(Intent.Copy());
    }
}

namespace AndroidStandIn
{
    /// <summary>An alarm kept by the AlarmManager.</summary>
    public sealed class Alarm
    {
        private readonly Android.App.AlarmManager _manager;

        internal Alarm(Android.App.AlarmType type, long triggerAtMillis, Android.App.PendingIntent operation, bool exact, Android.App.AlarmManager manager)
        {
            Type = type;
            TriggerAtMillis = triggerAtMillis;
            Operation = operation;
            Exact = exact;
            _manager = manager;
        }

        public Android.App.AlarmType Type { get; }
        public long TriggerAtMillis { get; }
        public Android.App.PendingIntent Operation { get; }
        public bool Exact { get; }

        /// <summary>When the alarm goes off, in local time, whatever its clock.</summary>
        public DateTime DueAt => Type is Android.App.AlarmType.Rtc or Android.App.AlarmType.RtcWakeup
            ? DateTimeOffset.FromUnixTimeMilliseconds(TriggerAtMillis).LocalDateTime
            : DateTime.Now.AddMilliseconds(TriggerAtMillis - Android.OS.SystemClock.ElapsedRealtime());

        /// <summary>The alarm goes off: Android forgets it and performs its operation.</summary>
        public Task Fire()
        {
            _manager.Remove(this);
            return Operation.SendAsync();
        }
    }
}
