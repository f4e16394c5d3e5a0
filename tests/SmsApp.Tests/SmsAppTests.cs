/*
 * End-to-end tests of the SMS app on the Android phone library. Each Host.Start repeats a process
 * start: the Application's OnCreate, then MainActivity's OnCreate and OnResume. The tests then
 * reach the app through platform entry points such as alarms, services, intents, the SMS manager
 * and settings, and check what the phone recorded (outbox, toasts, started activities, alarms,
 * main-loop crashes) or what the app stored. Host's static constructor places the files in a
 * folder for this process and points the server URLs at port 9, where web calls fail at once.
 * Crash reports, GlobalSettings and the static IsLaunched flags outlive a single test, so the
 * tests that change them restore them in finally.
 */
using Android.App;
using Android.Content;
using Android.Telephony;
using AndroidStandIn;
using Calnotia.SmsApp.Platforms.Android;
using Calnotia.SmsApp.Platforms.Android.Services;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Models.Sync;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels.Sms;
using LannoTix.Core.Views.Xaml.CrashReport;
using LannoTix.Core.Views.Xaml.Login;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Xunit;

namespace SmsApp.Tests
{
    public class SmsAppTests
    {
        /// <summary>
        /// The intent action used to pick the SMS alarm out of the alarm manager's list.
        /// </summary>
        private const string HourlyAlarm = "com.calnotia.monrdvkine.androidsms.ALARM_TRIGGER";

        [Fact]
        public void Start_registers_the_platform_services_and_shows_the_login_page()
        {
            Host.Start();

            // Each interface resolves to the platform implementation registered during the start.
            Assert.IsType<DeviceSmsServiceImplementation>(MobileUnity.Resolve<IDeviceSmsService>());
            Assert.IsType<FileService>(MobileUnity.Resolve<IFileService>());
            Assert.IsType<SettingsAccessor>(MobileUnity.Resolve<ISettingsAccessor>());
            Assert.IsType<LoginView>(Host.CurrentPage());
        }

        [Fact]
        public void A_pending_crash_report_is_shown_before_the_login_page()
        {
            Host.Start();
            // The first start registers the services the report is saved through. The second start
            // then has to show the report instead of the login page.
            CrashReportService.SaveCrashReport(new InvalidOperationException("boom"), "Android", "kine");
            try
            {
                Host.Start();

                Assert.IsType<CrashReportPage>(Host.CurrentPage());
            }
            finally
            {
                // The report is cleared so that later starts in this process open on the login
                // page again.
                CrashReportService.ClearCrashReport();
            }
        }

        [Fact]
        public void An_exception_on_the_main_thread_is_saved_for_the_next_start_and_ends_the_app()
        {
            Host.Start();
            var boom = new InvalidOperationException("boom");
            try
            {
                // Throwing on the main loop is meant to reach the app's handler, which saves the
                // report. The loop also records the exception in Crashes.
                Phone.MainLoop.Post(() => throw boom);
                Phone.MainLoop.WaitIdle(Host.Timeout);

                Assert.True(CrashReportService.HasPendingCrashReport());
                Assert.Contains(boom, Phone.MainLoop.Crashes);
            }
            finally
            {
                CrashReportService.ClearCrashReport();
                // The exception is removed so that later checks of Crashes in this process do not
                // count it.
                lock (Phone.MainLoop.Crashes)
                    Phone.MainLoop.Crashes.Remove(boom);
            }
        }

        [Fact]
        public void The_sms_alarm_sets_its_next_alarm_when_it_goes_off()
        {
            // The flag is static and survives earlier tests in the process, so it is cleared
            // before this start.
            SmsAlarmReceiver.IsLaunched = false;
            Host.Start();
            var alarms = (AlarmManager)Android.App.Application.Context.GetSystemService(Context.AlarmService);
            var alarm = alarms.Alarms.Single(a => a.Operation.Intent.Action == HourlyAlarm);

            // Wait returns false on timeout, so a pass that hangs fails the assertion instead of
            // blocking the test.
            Assert.True(alarm.Fire().Wait(Host.Timeout));

            var next = alarms.Alarms.Single(a => a.Operation.Intent.Action == HourlyAlarm);
            Assert.NotSame(alarm, next);
            // A new alarm object that is due more than 15 seconds from now shows that the alarm
            // was set again for later, not fired straight away.
            Assert.True(next.DueAt > DateTime.Now.AddSeconds(15), $"next alarm at {next.DueAt}");
        }

        [Fact]
        public void The_background_service_alarm_runs_a_pass_and_sets_its_alarms_again()
        {
            BackgroundService.IsLaunched = false;
            Host.Start();
            // Un utilisateur déjà connecté : la passe ouvre sa base avant de synchroniser.
            GlobalSettings.Current.AutoConnect = true;
            // With AutoConnect set and a last username saved, the pass finds a logged-in user and
            // opens that user's store.
            GlobalSettings.Current.LastUsername = "kine";
            GlobalSettings.Save();
            try
            {
                var alarms = (AlarmManager)Android.App.Application.Context.GetSystemService(Context.AlarmService);
                // Of the BackgroundService alarms, the earliest one is fired.
                var alarm = alarms.Alarms.Where(a => a.Operation.Intent.ComponentType == typeof(BackgroundService)).MinBy(a => a.DueAt);

                // The 30-second limit catches a pass that blocks the main thread.
                Assert.True(alarm.Fire().Wait(TimeSpan.FromSeconds(30)), "the pass blocked the main thread");

                // After the pass there are three BackgroundService alarms.
                Assert.Equal(3, alarms.Alarms.Count(a => a.Operation.Intent.ComponentType == typeof(BackgroundService)));
            }
            finally
            {
                GlobalSettings.Current.AutoConnect = false;
                GlobalSettings.Save();
            }
        }

        [Fact]
        public async Task Tomorrows_reminder_sent_from_the_reminders_page_is_logged_and_its_trace_kept_offline()
        {
            Host.Start();
            Phone.Grant("SEND_SMS");
            Phone.Grant("READ_PHONE_STATE");
            UserSettings.Logout();
            UserSettings.Initialize("kine");
            // The store of user kine is opened directly, without a login page, before the rows are
            // added.
            await DbAccessor.Current.InitializeDb("kine");
            var start = DateTime.Today.AddDays(1).AddHours(9);
            await DbAccessor.Current.InsertAllAsync(new object[]
            {
                new PhoneNumber { Id = 71, PatientId = 71, Phone = "0611223344", PhoneNumberType = PhoneNumberType.Mobile },
                new Appointment { Id = 71, PatientId = 71, Subject = "BERNARD Julie", Status = AppointmentStatus.Confirmed, StartDateTime = start, EndDateTime = start.AddMinutes(30) },
            });
            // With the network off, the SMS trace stays in SmsTracesToSend instead of being sent
            // to the server.
            Phone.NetworkConnected = false;
            try
            {
                var viewModel = new SendRemindersViewModel();
                // This trigger chooses tomorrow's appointments, so the 9:00 appointment is picked
                // up by UpdateAppointments.
                viewModel.SelectedTrigger = viewModel.Trigger.Single(t => t.Key == MobileSmsTrigger.LaunchTheDayBeforeAt19);
                viewModel.Text = "Rappel : rendez-vous le %%d.";
                await viewModel.UpdateAppointments();

                await viewModel.Send();
                Phone.MainLoop.WaitIdle(Host.Timeout);

                Assert.Equal("Un SMS envoyé.", viewModel.MessageBox.Message);
                // %%d becomes the start time in French, and the H\hmm part gives 9h00 for 9:00.
                Assert.Contains(SmsManager.ReadOutbox(), s => s.To == "0611223344" && s.Text == "Rappel : rendez-vous le " + start.ToString("dddd d MMMM à H\\hmm", new System.Globalization.CultureInfo("fr-FR")) + ".");
                // The stored row is read back to confirm that the reminder flag was written.
                Assert.True((await DbAccessor.Current.GetAllAsync<Appointment>(a => a.Id == 71)).Single().HasSentReminder);
                Assert.Contains(UserSettings.Current.SmsTracesToSend, t => t.SmsSent == 1 && t.IsManual);
            }
            finally
            {
                Phone.NetworkConnected = true;
            }
        }

        [Fact]
        public void The_bell_of_an_appointment_to_confirm_texts_a_proposal_to_the_patient()
        {
            Host.Start();
            UserSettings.Logout();
            UserSettings.Initialize("kine");
            // « Varier le texte » décoché et aucun texte personnalisé : le texte du rappel vient de l'app.
            UserSettings.Current.UseMorphing = false;
            var start = DateTime.Today.AddDays(2).AddHours(10);
            // The list is cleared so that activities started by earlier starts are not counted.
            Phone.StartedActivities.Clear();

            // Le panneau des téléphones du détail d'un rendez-vous proposé au patient, puis la cloche touchée.
            Phone.MainLoop.Invoke(() =>
            {
                var panel = new LannoTix.Core.Views.UserControls.PhonePanel
                {
                    PhoneNumbers = [new PhoneNumber { Id = 72, PatientId = 72, Phone = "0611223344", PhoneNumberType = PhoneNumberType.Mobile }],
                    Appointment = new Appointment { Id = 72, PatientId = 72, Status = AppointmentStatus.ToBeConfirmed, StartDateTime = start, EndDateTime = start.AddMinutes(30) },
                };
                panel.PhoneViews.Single().FindByName<Microsoft.Maui.Controls.Button>("AlertButton").SendClicked();
            });
            // WaitHandlers lets the click's asynchronous handler finish before the checks.
            Phone.MainLoop.WaitHandlers(Host.Timeout);

            // Exactly one activity is started, the SMS composer, and its text is in the sms_body
            // extra.
            var sms = Assert.Single(Phone.StartedActivities);
            Assert.Equal("Bonjour, c'est votre kiné. Je vous propose un rendez-vous le " + start.ToString("dddd d MMMM à H\\hmm", new System.Globalization.CultureInfo("fr-FR")) + ". Bonne journée!",
                sms.GetStringExtra("sms_body"));
        }

        [Fact]
        public void A_push_message_shows_in_the_banner_of_the_page_shown()
        {
            Host.Start();
            var push = new Intent(Firebase.Messaging.FirebaseMessagingService.ActionMessagingEvent)
                .PutExtra("Title", "Cabinet").PutExtra("Body", "Rendez-vous annulé");

            // Delivery.StartService returns a task that is awaited with a timeout, so a service
            // that hangs fails instead of blocking.
            Assert.True(Delivery.StartService(push).Wait(Host.Timeout));
            Phone.MainLoop.WaitIdle(Host.Timeout);

            // The cast expects the current page's BindingContext to be a ViewModelBase, whose
            // MessageBox is the banner.
            var banner = ((LannoTix.Core.ViewModels.ViewModelBase)Host.CurrentPage().BindingContext).MessageBox;
            // Le style et le tap du bandeau (ouvrir la page poussée) sont ceux d'une notification push.
            Assert.Equal(("Cabinet", "Rendez-vous annulé", Mobile.Core.Models.Api.MessageType.PushNotification), (banner.Title, banner.Message, banner.MessageType));
        }

        [Fact]
        public void A_push_message_while_the_crash_report_is_shown_is_dropped_without_a_crash()
        {
            Host.Start();
            CrashReportService.SaveCrashReport(new InvalidOperationException("boom"), "Android", "kine");
            try
            {
                Host.Start();
                var push = new Intent(Firebase.Messaging.FirebaseMessagingService.ActionMessagingEvent)
                    .PutExtra("Title", "Cabinet").PutExtra("Body", "Rendez-vous annulé");

                // La page du rapport n'a pas de bandeau : le service rend la main sans erreur.
                Assert.True(Delivery.StartService(push).Wait(Host.Timeout));
                // Waiting for idle lets the main thread finish whatever the delivery posted before
                // the page is checked.
                Phone.MainLoop.WaitIdle(Host.Timeout);

                Assert.IsType<CrashReportPage>(Host.CurrentPage());
            }
            finally
            {
                CrashReportService.ClearCrashReport();
            }
        }

        [Fact]
        public void The_launcher_shortcut_runs_the_background_pass()
        {
            var activity = Host.Start();
            // Un utilisateur déjà connecté : la passe va jusqu'à son étape SMS.
            GlobalSettings.Current.AutoConnect = true;
            GlobalSettings.Current.LastUsername = "kine";
            GlobalSettings.Save();
            UserSettings.Initialize("kine");
            // The user's settings are saved so that the pass can load them from storage.
            UserSettings.Current.Save();
            try
            {
                // CallActivityOnNewIntent delivers the shortcut's app-action intent to the
                // activity that is already running, with its id as the extra.
                new Instrumentation().CallActivityOnNewIntent(activity, new Intent(Microsoft.Maui.ApplicationModel.PlatformAndroidExtensions.ActionAppAction)
                    .PutExtra(Microsoft.Maui.ApplicationModel.PlatformAndroidExtensions.ExtraAppActionId, "launch_sms_reminders"));
                // Comme le démarrage (SmsAppHost) : attendre la fin de la passe.
                Phone.MainLoop.WaitHandlers(Host.Timeout);

                // The last sync trace shows that the pass reached its SMS step.
                Assert.Equal(SyncType.Sms, GlobalSettings.Current.SyncTraces.Last().SyncType);
            }
            finally
            {
                GlobalSettings.Current.AutoConnect = false;
                GlobalSettings.Save();
            }
        }

        [Fact]
        public void A_reminder_goes_to_the_outbox_and_its_sent_report_to_the_receiver()
        {
            Host.Start();
            Phone.Grant("SEND_SMS");
            Phone.Toasts.Clear();

            MobileUnity.Resolve<IDeviceSmsService>().SendSms("0612345678", "Rappel : rendez-vous demain à 10h", 0);
            Phone.MainLoop.WaitIdle(Host.Timeout);

            // The outbox entry has one part, and the toasts show the sent report and then the
            // delivered report.
            Assert.Contains(SmsManager.ReadOutbox(), s => s.To == "0612345678" && s.Text == "Rappel : rendez-vous demain à 10h" && s.Parts == 1);
            Assert.Equal(new[] { "SMS envoye", "SMS delivre" }, Phone.Toasts);
        }

        [Fact]
        public void In_airplane_mode_the_sent_report_says_the_radio_is_off()
        {
            Host.Start();
            Phone.Grant("SEND_SMS");
            Phone.Toasts.Clear();
            Phone.AirplaneMode = true;
            try
            {
                MobileUnity.Resolve<IDeviceSmsService>().SendSms("0699999999", "Rappel", 0);
                Phone.MainLoop.WaitIdle(Host.Timeout);
            }
            finally
            {
                // Airplane mode is switched off in finally, so it is off again even if the send
                // throws.
                Phone.AirplaneMode = false;
            }

            // Nothing for this number reaches the outbox, and only the radio-off toast is shown.
            Assert.DoesNotContain(SmsManager.ReadOutbox(), s => s.To == "0699999999");
            Assert.Equal(new[] { "Radio eteinte" }, Phone.Toasts);
        }

        [Fact]
        public void Settings_written_by_the_accessor_are_read_back_after_a_restart()
        {
            Host.Start();
            MobileUnity.Resolve<ISettingsAccessor>().Add("reminderCount", 3);

            // Phone.Reset ends the run that wrote the value, so the next start has to read it from
            // the phone's storage.
            Phone.Reset();
            Host.Start();

            Assert.Equal(3, MobileUnity.Resolve<ISettingsAccessor>().ReadInt("reminderCount"));
        }
    }
}
