// The start of the SMS app: this program does what Android does for it and no more. It creates the
// app's Application and calls OnCreate, creates MainActivity and calls OnCreate then OnResume, and
// prints the page the app shows. On request it then delivers what Android would deliver:
//   --alarm        the SMS alarm (SmsAlarmReceiver), the one due first
//   --boot         the BOOT_COMPLETED broadcast
//   --work         the WorkManager work the app enqueued
//   --app-action   the launch_sms_reminders shortcut
//   --push k=v...  a Firebase message with these data
// and, before the start, --grant / --revoke PERMISSION sets a permission as the user would in
// Android's settings (SEND_SMS, READ_PHONE_STATE, POST_NOTIFICATIONS…).
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using AndroidStandIn;
using AndroidX.Work;
using Calnotia.SmsApp;
using Calnotia.SmsApp.Platforms.Android.Services;
using Firebase.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

var timeout = TimeSpan.FromMinutes(5);
// The app has settled once its main thread has had nothing to run for a second (web calls done).
var quiet = TimeSpan.FromSeconds(1);
var instrumentation = new Instrumentation();

for (var i = 0; i < args.Length - 1; i++)
{
    if (args[i] == "--grant")
        Phone.Grant(args[i + 1]);
    else if (args[i] == "--revoke")
        Phone.Revoke(args[i + 1]);
}

var app = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
instrumentation.CallApplicationOnCreate(app);
var activity = new MainActivity();
instrumentation.CallActivityOnCreate(activity, null);
instrumentation.CallActivityOnResume(activity);
Phone.MainLoop.WaitQuiet(quiet, timeout);
PrintPage();

for (var i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--alarm":
            var alarms = (AlarmManager)Android.App.Application.Context.GetSystemService(Context.AlarmService);
            var alarm = alarms.Alarms.Where(a => a.Operation.Intent.ComponentType == typeof(SmsAlarmReceiver)).MinBy(a => a.DueAt);
            if (alarm == null)
            {
                Console.WriteLine("Alarm: none set for SmsAlarmReceiver");
                break;
            }
            Console.WriteLine($"Alarm: {alarm.Operation.Intent.Action} (due {alarm.DueAt:G})");
            alarm.Fire().Wait(timeout);
            foreach (var next in alarms.Alarms.OrderBy(a => a.DueAt))
                Console.WriteLine($"  set: {next.Operation.Intent.ComponentType?.Name} {next.Operation.Intent.Action} at {next.DueAt:G}");
            break;
        case "--boot":
            Console.WriteLine("Broadcast: " + Intent.ActionBootCompleted);
            Delivery.Broadcast(new Intent(Intent.ActionBootCompleted)).Wait(timeout);
            break;
        case "--work":
            var workManager = WorkManager.GetInstance(Android.App.Application.Context);
            if (workManager.EnqueuedWorks.Count == 0)
                Console.WriteLine("WorkManager: no work enqueued");
            foreach (var work in workManager.EnqueuedWorks)
                Console.WriteLine($"WorkManager: {work.Name} → {workManager.Run(work.Name)}");
            break;
        case "--app-action":
            Console.WriteLine("App action: launch_sms_reminders");
            instrumentation.CallActivityOnNewIntent(activity, new Intent(PlatformAndroidExtensions.ActionAppAction)
                .PutExtra(PlatformAndroidExtensions.ExtraAppActionId, "launch_sms_reminders"));
            // The pass runs in the app's handler, SMS after SMS: the process stays up until it ends.
            Phone.MainLoop.WaitHandlers(timeout);
            break;
        case "--push":
            var push = new Intent(FirebaseMessagingService.ActionMessagingEvent);
            foreach (var pair in args.Skip(i + 1).TakeWhile(a => !a.StartsWith("--")).Select(a => a.Split('=', 2)))
                push.PutExtra(pair[0], pair.Length > 1 ? pair[1] : string.Empty);
            Console.WriteLine("Push message: " + string.Join(", ", push.Extras.Select(e => $"{e.Key}={e.Value}")));
            Delivery.StartService(push).Wait(timeout);
            break;
    }
}

Phone.MainLoop.WaitQuiet(quiet, timeout);
if (args.Length > 0)
    PrintPage();
var notifications = (NotificationManager)Android.App.Application.Context.GetSystemService(Context.NotificationService);
foreach (var (id, n) in notifications.ActiveNotifications)
    Console.WriteLine($"Notification {id}: {n.Title} — {n.Text}");
foreach (var text in Phone.Toasts)
    Console.WriteLine("Toast: " + text);
foreach (var sms in Android.Telephony.SmsManager.ReadOutbox())
    Console.WriteLine($"SMS to {sms.To} ({sms.Parts} part(s)): {sms.Text}");
return Phone.MainLoop.Crashes.Count == 0 ? 0 : 1;

static void PrintPage()
{
    var page = Microsoft.Maui.Controls.Application.Current?.Windows.FirstOrDefault()?.Page;
    var shown = page is NavigationPage navigation ? navigation.CurrentPage : page;
    Console.WriteLine($"Page: {shown?.GetType().ToString() ?? "(none)"}" + (string.IsNullOrEmpty(shown?.Title) ? "" : $" — {shown.Title}"));
    // The page's message banner (a push message, a sync warning…).
    if (shown?.BindingContext is LannoTix.Core.ViewModels.ViewModelBase { MessageBox.Message.Length: > 0 } viewModel)
        Console.WriteLine($"  Message: {viewModel.MessageBox.Title} — {viewModel.MessageBox.Message}");
}
