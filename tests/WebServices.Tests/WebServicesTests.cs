/*
 * End-to-end tests that start a local server per test with Server.Start, aim the app's REST
 * services at it through Server.Rest, and check both what each service returns and what the server
 * recorded, read back through server.Stored by collection name. Most tests sign in first with
 * Server.SignIn, and the services then send the token kept in UserSettings.Current. The later
 * tests also go through SignedInApp, which builds the app's service registry and local database,
 * so view models and repositories run against the same server. Static state such as
 * UserSettings.Current, AppConfigMobile.IsSmsApp and the MobileUnity registrations lives for the
 * whole process, so each test sets again the values it depends on.
 */
using System.Net;
using LannoTix.Core;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Api.PatientModels;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.ViewModels.Account;
using LannoTix.Core.WebServices;
using Mobile.Core.Helpers;
using Xunit;

namespace WebServices.Tests
{
    public class WebServicesTests
    {
        /// <summary>
        /// Evaluated once, when the class is first used, so every test in a run shares the same
        /// date even if the run crosses midnight.
        /// </summary>
        static readonly DateTime Tomorrow = DateTime.Today.AddDays(1);

        [Fact]
        public async Task Wrong_credentials_are_refused_with_the_message_the_login_page_shows()
        {
            // await using disposes the server when the test method ends, after its assertions have
            // run.
            await using var server = await Server.Start();
            var auth = new AuthRestService(Server.Rest());

            // A refused sign-in yields null rather than throwing; the HTTP status stays on the
            // service and the error text on its Client, which is where the two assertions read
            // them.
            var login = await auth.Post("amartin", "wrong");

            Assert.Null(login);
            Assert.Equal(HttpStatusCode.Unauthorized, auth.Status);
            Assert.Equal("Identifiant ou mot de passe incorrect", auth.Client.GetErrorMessage());
        }

        [Fact]
        public async Task Sign_in_gives_the_token_that_later_calls_send()
        {
            await using var server = await Server.Start();
            var auth = new AuthRestService(Server.Rest());
            // The version name registered here is what TestTokenWithPayload sends, and it is the
            // value the assertion at the end expects the server to hold.
            MobileUnity.RegisterInstance<IAppLocalInfo>(new AppConfigMobile { AppType = AppType.PhysicianAndroidSms, VersionName = "1.5.0.0" });
            // Both token checks are expected to fail before the sign-in token is stored below.
            Assert.False(await auth.TestToken());
            Assert.False(await auth.TestTokenWithPayload());

            var login = await auth.Post("anne.martin@example.org", "kine-2024");
            // The token from the response is copied into UserSettings.Current by hand; the checks
            // that follow pass only once it is set there.
            UserSettings.Current.IdentityToken = login.Token;

            Assert.True(auth.IsSuccess);
            Assert.True(await auth.TestToken());
            // As the auto-connect after an update: the token checked with the app's version.
            Assert.True(await auth.TestTokenWithPayload());
            // Reads the first stored user record and expects its payload field "b" to hold the
            // version name registered above.
            Assert.Equal("1.5.0.0", (string)server.Stored("users")[0]["payload"]["b"]);
        }

        [Fact]
        public async Task An_account_is_refused_with_the_reasons_the_page_lists_then_created()
        {
            await using var server = await Server.Start();
            var service = new AccountWebService(Server.Rest());
            // The first attempt is built to break two server rules at once, a user name already in
            // use and a password that is too short.
            var account = new CreateAccountViewModel { UserName = "amartin", Email = "zoe.legrand@example.org", Password = "kine", LastName = "LEGRAND", FirstName = "Zoé" };

            await service.CreateAccount(account);
            Assert.Equal(HttpStatusCode.PreconditionFailed, service.Status);
            // Compared as an ordered sequence, so the messages must come back in this order and
            // with no others.
            Assert.Equal(new[] { "Nom d'utilisateur déjà utilisé", "Mot de passe trop court" }, service.Client.GetErrorMessages().Select(x => x.Message));

            account.UserName = "zlegrand";
            account.Password = "kine-2025";
            await service.CreateAccount(account);
            Assert.True(service.IsSuccess);
            // A fresh AuthRestService signing in with the corrected credentials shows that the
            // second request created the account.
            Assert.NotNull(await new AuthRestService(Server.Rest()).Post("zlegrand", "kine-2025"));
        }

        [Fact]
        public async Task Only_the_versions_of_the_app_newer_than_the_installed_one_are_offered()
        {
            await using var server = await Server.Start();
            MobileUnity.RegisterInstance<IAppLocalInfo>(new AppConfigMobile { AppType = AppType.PhysicianAndroidSms, VersionName = "1.5.0.0" });

            var versions = await new VersionWebService(Server.Rest()).LastVersions();

            Assert.Equal(new[] { "2.0.0.0" }, versions.Select(x => x.VersionName));
        }

        [Fact]
        public async Task A_refreshed_push_token_replaces_the_old_one_with_the_sms_settings()
        {
            await using var server = await Server.Start();
            await Server.SignIn();
            // IsSmsApp, the auto-reminder flag and the trigger set below are expected to reach the
            // stored token, as fields "b", "h" and "j" in the final assertion show.
            AndroidStandIn.Essentials.Install();
            AppConfigMobile.IsSmsApp = true;
            UserSettings.Current.IsAutoSmsReminderActivated = true;
            UserSettings.Current.MobileSmsTrigger = MobileSmsTrigger.LaunchTheDayBeforeFrom8;
            var service = new PushTokenWebService(Server.Rest());

            // As PushTokenService.SendPushToken after Firebase gave a new token: the new one sent, then the old one deleted.
            Assert.True(await service.AddOrUpdate("jeton-1", PushNotificationType.NewOnlineAppointment, new LannoTix.Core.Models.Version("1.5.0.0"), "Pixel 7", "14"));
            // The second token is sent before the first is deleted, so at no point does the server
            // hold no token for this device.
            Assert.True(await service.AddOrUpdate("jeton-2", PushNotificationType.NewOnlineAppointment, new LannoTix.Core.Models.Version("1.5.0.0"), "Pixel 7", "14"));
            Assert.True(await service.Delete("jeton-1"));

            // Assert.Single fails if the delete left the old token or if AddOrUpdate stored a
            // duplicate.
            var token = Assert.Single(server.Stored("pushTokens"));
            // The tuple compares, in order, the token text, the application type as an int, the
            // SMS flag, the trigger as an int and the owning user id in "_u".
            Assert.Equal(("jeton-2", (int)ApplicationType.AndroidAppSms, true, (int)MobileSmsTrigger.LaunchTheDayBeforeFrom8, Server.Martin),
                ((string)token["a"], (int)token["b"], (bool)token["h"], (int)token["j"], (string)token["_u"]));
        }

        [Fact]
        public async Task Office_lists_its_physicians_and_those_sharing_their_sms()
        {
            await using var server = await Server.Start();
            await Server.SignIn();
            var office = new OfficeWebService(Server.Rest());

            // Both calls use the token from SignIn, so the office and the current physician are
            // those of the signed-in user.
            var physicians = await office.Physicians();
            var shared = await office.AllPhysiciansShared();

            Assert.Equal("MARTIN", physicians.GetCurrent().LastName);
            Assert.Equal(new[] { "MARTIN", "DURAND", "LEROUX" }, physicians.Physicians.Select(x => x.LastName));
            // Only two of the three physicians share their SMS, so the third physician of the list
            // above is absent here.
            Assert.Equal(new[] { Server.Martin, Server.Durand }, shared.Select(x => x.ApplicationUserId));
        }

        [Fact]
        public async Task Parameters_come_once_then_304_while_unchanged()
        {
            await using var server = await Server.Start();
            await Server.SignIn();
            var service = new ParametersWebService(Server.Rest());

            // default(DateTime) stands for no local copy, so the server answers with the full
            // parameters.
            var parameters = await service.GetIfNewer(default);
            Assert.True(service.IsSuccess);
            Assert.Equal(8, parameters.StartHour);

            // Sending back the LastModificationDate just received makes the server answer 304 and
            // the service return null, so a caller has to keep its previous parameters in that
            // case.
            Assert.Null(await service.GetIfNewer(parameters.LastModificationDate));
            Assert.Equal(HttpStatusCode.NotModified, service.Status);
        }

        [Fact]
        public async Task Appointment_sync_pages_then_brings_only_the_changes()
        {
            await using var server = await Server.Start();
            await Server.SignIn();
            var service = new AppointmentWebService(Server.Rest());

            // As AppointmentRepository.Refresh: from the newest date of each page while ShouldRetry.
            var first = new List<Appointment>();
            // default(DateTime) as the first lower bound fetches every appointment from the start.
            var lastSync = default(DateTime);
            AppointmentApiResults page;
            do
            {
                // Each page must hold at least one appointment, because Max below throws on an
                // empty sequence.
                page = await service.LastFrom(lastSync);
                first.AddRange(page.Appointments);
                // The newest modification date of a page becomes the lower bound of the next
                // request, and once the loop ends it is kept as the mark for the change query
                // below.
                lastSync = page.Appointments.Max(x => x.LastModificationDate);
            } while (page.ShouldRetry);
            // Distinct allows for an appointment arriving in two pages, since each page starts at
            // the newest date of the one before it; the ids are ordered because the pages need not
            // be.
            Assert.Equal(new[] { 1, 2, 3, 4, 6 }, first.Select(x => x.Id).Distinct().Order());

            await service.AppointmentAction(2, AppointmentShortAction.Confirm);
            await service.AppointmentAction(1, AppointmentShortAction.Cancel);
            await service.AppointmentAction(3, AppointmentShortAction.Delete);
            // Queried from the mark of the first sync, so the results are expected to include the
            // three appointments just acted on.
            var changes = (await service.LastFrom(lastSync)).Appointments;

            Assert.Equal(new[] { 1, 2, 3, 6 }, changes.Select(x => x.Id).Order());
            Assert.Equal(AppointmentStatus.Confirmed, changes.Single(x => x.Id == 2).Status);
            Assert.Equal(AppointmentStatus.Cancelled, changes.Single(x => x.Id == 1).Status);
            // A deleted appointment still comes back in the changes, flagged IsDeleted, so a local
            // copy can learn of the deletion.
            Assert.True(changes.Single(x => x.Id == 3).IsDeleted);
        }

        [Fact]
        public async Task A_booked_appointment_is_moved()
        {
            await using var server = await Server.Start();
            await Server.SignIn();
            var service = new AppointmentWebService(Server.Rest());

            // Books patient 4 on slot "3"; the response model carries the patient, checked through
            // its last name.
            var booking = await service.New(new NewRdvModel { Patient = new Patient { Id = 4 }, Slots = new[] { "3" } });
            Assert.True(booking.IsSuccess);
            Assert.Equal("GIRARD", booking.Model.LastName);

            // LastFrom(DateTime.Today) asks for what changed since the start of today, which
            // includes the booking just made.
            var booked = (await service.LastFrom(DateTime.Today)).Appointments.Single(x => x.Id == 3);
            Assert.Equal((4, AppointmentStatus.Confirmed), (booked.PatientId, booked.Status));
            // Hour is the text "9:5", which the test expects to become 9 hours 5 minutes: the day
            // after tomorrow at 09:05, and with Duration 45 the end at 09:50.
            var move = new EditRdvModel(booked) { Action = AppointmentAction.Move, Day = Tomorrow.AddDays(1), Hour = "9:5", Duration = 45 };
            await service.Edit(move);
            Assert.True(service.IsSuccess);

            var moved = (await service.LastFrom(DateTime.Today)).Appointments.Single(x => x.Id == 3);
            Assert.Equal(Tomorrow.AddDays(1).AddHours(9).AddMinutes(5), moved.StartDateTime);
            Assert.Equal(moved.StartDateTime.AddMinutes(45), moved.EndDateTime);
        }

        [Fact]
        public async Task A_patient_is_created_then_edited()
        {
            await using var server = await Server.Start();
            await Server.SignIn();
            var service = new PatientWebService(Server.Rest());
            var patient = new Patient { LastName = "LEGRAND", FirstName = "Zoé" };
            patient.PhoneNumbers.Add(new PhoneNumber { Phone = "0611223344", PhoneNumberType = PhoneNumberType.Mobile });

            // The id array sent here is replaced on update: after { 2 } is sent below, the
            // relation's Icons is expected to read 2.
            var created = await service.Create(new PatientEditModelApi(patient, new PhysicianPatientRelation(), new[] { 1, 4 }));
            // LastRelations(default) returns every relation; the new one is found by the id that
            // Create returned.
            var saved = (await service.LastRelations(default)).Single(x => x.PatientId == created.Id);
            saved.Patient.City = "Lyon";
            saved.Patient.PhoneNumbers.Add(new PhoneNumber { Phone = "0478000000", PhoneNumberType = PhoneNumberType.House });
            // The saved patient is sent back with its first phone still carrying its server id,
            // plus one new phone without an id.
            await service.Update(new PatientEditModelApi(saved.Patient, saved, new[] { 2 }));

            var edited = (await service.LastRelations(DateTime.Today)).Single(x => x.PatientId == created.Id);
            Assert.Equal(("LEGRAND", "Lyon", 2), (edited.Patient.LastName, edited.Patient.City, edited.Icons));
            Assert.Equal(new[] { "0611223344", "0478000000" }, edited.Patient.PhoneNumbers.Select(x => x.Phone));
            // The first phone keeps its id, so the update edits the existing number in place
            // instead of recreating it.
            Assert.Equal(saved.Patient.PhoneNumbers[0].Id, edited.Patient.PhoneNumbers[0].Id);
        }

        [Fact]
        public async Task Office_reminders_are_the_confirmed_appointments_of_the_physicians_sharing_sms()
        {
            await using var server = await Server.Start();
            await Server.SignIn();
            var service = new AppointmentWebService(Server.Rest());

            // The office reminders for this trigger come with each patient's phone numbers and
            // with the physicians whose appointments were taken.
            var office = await service.SmsForOffice(MobileSmsTrigger.LaunchTheDayBeforeAt19, false);

            Assert.Equal(new[] { 1, 5 }, office.Appointments.Select(x => x.Id));
            Assert.Equal("0623456789", office.Appointments.Last().Patient.PhoneNumbers.Single().Phone);
            // The same two physicians that AllPhysiciansShared returns in the office test above.
            Assert.Equal(new[] { Server.Martin, Server.Durand }, office.Physicians.Select(x => x.ApplicationUserId));
        }

        [Fact]
        public async Task The_sms_of_a_day_are_the_physicians_booked_patients()
        {
            await using var server = await Server.Start();
            await Server.SignIn();
            var service = new AppointmentWebService(Server.Rest());

            // With no physician and false, only appointments 1 and 2 are returned; the second call
            // names a physician and passes true, which also brings the cancelled appointment 6.
            var day = await service.SmsForOfficeByDay(Tomorrow, null, false);
            var withCancelled = await service.SmsForOfficeByDay(Tomorrow, Server.Martin, true);

            Assert.Equal(new[] { 1, 2 }, day.Appointments.Select(x => x.Id));
            Assert.Equal(new[] { 1, 2, 6 }, withCancelled.Appointments.Select(x => x.Id));
        }

        [Fact]
        public async Task The_sms_summary_gives_each_patient_of_the_day_with_their_coming_appointments_and_changes()
        {
            await using var server = await Server.Start();
            await Server.SignIn();
            var service = new AppointmentWebService(Server.Rest());
            // Confirming appointment 2 before the summary is what gives patient 2 the
            // ModificationsCount of 1 asserted below.
            await service.AppointmentAction(2, AppointmentShortAction.Confirm);

            // "-1" asks for the whole office and yields patients 1, 2 and 3; null yields only
            // patients 1 and 2, as the last assertion checks.
            var office = await service.SmsSummary(Tomorrow, "-1", AppointmentSummaryCriteria.StartThatDay);
            var mine = await service.SmsSummary(Tomorrow, null, AppointmentSummaryCriteria.StartThatDay);

            Assert.Equal(new[] { 1, 2, 3 }, office.Summaries.Select(x => x.PatientId).Order());
            var julie = office.Summaries.Single(x => x.PatientId == 1);
            Assert.Equal("0612345678", julie.Patient.PhoneNumbers.Single().Phone);
            Assert.Equal(new[] { 1 }, julie.Appointments.Select(x => x.Id));
            Assert.Equal(1, office.Summaries.Single(x => x.PatientId == 2).ModificationsCount);
            Assert.Equal(new[] { 1, 2 }, mine.Summaries.Select(x => x.PatientId).Order());
        }

        [Fact]
        public async Task Group_sms_counts_and_lists_the_patients_booked_in_the_period()
        {
            await using var server = await Server.Start();
            await Server.SignIn();
            var service = new PatientsSmsService(Server.Rest());

            // A one-day period, tomorrow to tomorrow: two patients are booked and both have a
            // mobile number.
            var summary = await service.GetSummary(false, true, Tomorrow, Tomorrow, null);
            // GetFull returns the patients with their phone numbers, one number for the first and
            // two for the second.
            var phones = await service.GetFull(false, true, Tomorrow, null, null);

            Assert.Equal((2, 2), (summary.PatientsCount, summary.PatientsWithMobile));
            Assert.Equal(new[] { 1, 2 }, phones.Select(x => x.PhoneNumbers.Count()));
        }

        [Fact]
        public async Task An_sms_trace_is_stored()
        {
            await using var server = await Server.Start();
            await Server.SignIn();

            // The counts 2 and 3 are expected in the stored trace's fields "b" and "c", with the
            // signed-in user in "_u".
            var pushed = await new SmsTraceWebService(Server.Rest()).Push(new SmsBulkLog { SmsSent = 2, AppointmentCount = 3, Text = "Rappel" });

            Assert.True(pushed);
            var trace = Assert.Single(server.Stored("smsTraces"));
            Assert.Equal((2, 3, Server.Martin), ((int)trace["b"], (int)trace["c"], (string)trace["_u"]));
        }

        [Fact]
        public async Task A_contact_message_is_stored_without_signing_in()
        {
            await using var server = await Server.Start();

            // Sent straight through WebApiHelper with no sign-in, so the Contact endpoint has to
            // accept a request with no token.
            var response = await WebApiHelper.PostAsync(new ContactApiModel { Title = "Rappels", Text = "Les SMS ne partent plus", Username = "amartin" }, ApiAccessPoint.Contact);

            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("Les SMS ne partent plus", (string)Assert.Single(server.Stored("contacts"))["d"]);
        }

        /// <summary>The app after the sign-in: its services and the user's local store.</summary>
        static async Task SignedInApp(Server server)
        {
            // Runs first, because InitializeDb below opens the local database for
            // UserSettings.Current.Username.
            await Server.SignIn();
            AndroidStandIn.Essentials.Install();
            // The app's files go to a folder named after the server's data directory, so each
            // server gets its own local store.
            MobileUnity.RegisterInstance<Mobile.Core.Interfaces.IFileService>(new TestFiles.DeviceFiles(server.DataDir + "-app"));
            GlobalSettings.Initialize();
            App.RegisterServices();
            await DbAccessor.Current.InitializeDb(UserSettings.Current.Username);
            // Registers the services that depend on the local store, so it comes only after
            // InitializeDb has opened it.
            App.RegisterServicesAfterLocals();
        }

        [Fact]
        public async Task A_resync_right_after_the_sign_in_sync_refills_the_patients()
        {
            await using var server = await Server.Start();
            await SignedInApp(server);

            // La synchronisation qui suit la connexion, puis « Resynchroniser les données locales » aussitôt.
            await new LannoTix.Core.ViewModels.SynchronizationViewModel(true).RefreshAll();
            await new LannoTix.Core.ViewModels.SynchronizationViewModel(true).ReSync();

            Assert.NotEmpty(await DbAccessor.Current.GetAllAsync<Patient>());
            // The newest entry of SyncTraces belongs to the ReSync run, so this checks that its
            // patient step succeeded.
            Assert.Contains("PatientRepository : success", GlobalSettings.Current.SyncTraces.Last().Timer);
        }

        [Fact]
        public async Task A_push_for_a_patient_not_yet_synced_opens_the_patients_page()
        {
            await using var server = await Server.Start();
            // L'app sur le téléphone : ses pages prennent les styles de son App.xaml.
            AndroidStandIn.Phone.DataDirectory = server.DataDir + "-phone";
            new Android.App.Instrumentation().CallApplicationOnCreate(new Calnotia.SmsApp.MainApplication(IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer));
            await SignedInApp(server);
            // Comme dans les tests de l'app : pas de pause de dix secondes entre deux synchronisations des patients.
            App.IsTesting = true;
            // Les praticiens du cabinet, que la synchronisation de la connexion enregistre ; le patient 1 n'est pas encore
            // dans le stockage local.
            await MobileUnity.Resolve<LannoTix.Core.Repositories.OfficeRepository>().Get(true);
            // Values in a push payload are strings, so the patient id and the redirection enum go
            // in as text.
            var push = new LannoTix.Core.Models.Api.Push.PushNotificationDataModel(new Dictionary<string, string>
                { ["Title"] = "Nouveau patient", ["PatientId"] = "1", ["NotificationRedirection"] = ((int)LannoTix.Core.Models.Api.Push.NotificationRedirection.Patient).ToString() });

            // Ce que le tap sur le bandeau de la push ouvre, sur le fil principal du téléphone.
            var opening = new TaskCompletionSource<Task<Microsoft.Maui.Controls.Page>>();
            // GetPageToOpen is called on the phone's main loop; its Task is passed unawaited
            // through the TaskCompletionSource, hence the double await: the outer one waits for
            // the post to run, the inner one for the page.
            AndroidStandIn.Phone.MainLoop.Post(() => opening.SetResult(LannoTix.Core.Helpers.PushNotificationHelper.GetPageToOpen(push)));
            var page = await await opening.Task;

            // Patient 1 was not in local storage, yet the page is expected to open with the
            // patient's names filled in.
            var patient = Assert.IsType<LannoTix.Core.ViewModels.Patients.PatientViewModel>(Assert.IsType<LannoTix.Core.Views.Xaml.PatientViews.PatientTabbedView>(page).BindingContext);
            Assert.Equal((1, "BERNARD", "Julie"), (patient.PatientId, patient.LastName, patient.FirstName));
        }

        [Fact]
        public async Task The_rpps_key_and_billing_identification_typed_on_the_prescriber_edit_page_are_saved()
        {
            await using var server = await Server.Start();
            await SignedInApp(server);
            // Un prescripteur salarié créé avec une ordonnance, RPPS saisi sans sa clé, puis synchronisé.
            await new PrescriptionWebService(Server.Rest()).Edit(new PrescriptionModel { Prescription = new Prescription { Title = "Lombalgie", PatientId = 1 }, IsNewPrescriber = true,
                Prescriber = new Prescriber { LastName = "LAMBERT", Rpps = "10003456789", CodeExercicePrescripteur = Calnotia.Billing.Models.Enums.CodeExercice.S }, PrescriptionVersion = PrescriptionVersion.V1 });
            // Refresh(true) brings the prescriber created on the server into the local database,
            // where the edit page loads it by id.
            await MobileUnity.Resolve<LannoTix.Core.Repositories.PrescriberRepository>().Refresh(true);
            var id = Assert.Single(await DbAccessor.Current.GetAllAsync<Prescriber>()).Id;

            // La page d'édition (son modèle est interne) : chargée pour ce prescripteur, les clés saisies, « Valider ».
            var type = typeof(App).Assembly.GetType("LannoTix.Core.ViewModels.Prescribers.PrescriberEditViewModel");
            var edit = Activator.CreateInstance(type);
            await (Task)type.GetMethod("Initialize").Invoke(edit, new object[] { id });
            var panel = (LannoTix.Core.ViewModels.Prescriptions.PrescriberViewModel)type.GetProperty("PrescriberViewModel").GetValue(edit);
            panel.CleRPPSPrescripteur = "7";
            panel.IdentificationFacturationPrescripteur = "751234567";
            panel.CleFacturationPrescripteur = "1";
            // Update returns Task<bool>; true means the page accepted and saved the edit.
            Assert.True(await (Task<bool>)type.GetMethod("Update").Invoke(edit, null));

            // Read back from the server, not from the local store, so this checks what the edit
            // page sent.
            var saved = Assert.Single(await new PrescriberWebService(Server.Rest()).LastFrom(default));
            Assert.Equal(("LAMBERT", "10003456789", "7", "751234567", "1"),
                (saved.LastName, saved.Rpps, saved.CleRPPSPrescripteur, saved.IdentificationFacturationPrescripteur, saved.CleFacturationPrescripteur));
        }

        [Fact]
        public async Task A_prescription_saved_unchanged_from_its_edit_page_keeps_its_place_and_origin()
        {
            await using var server = await Server.Start();
            await SignedInApp(server);
            var prescriptions = new PrescriptionWebService(Server.Rest());
            await prescriptions.Edit(new PrescriptionModel { Prescription = new Prescription { Title = "Entorse", PatientId = 1, Place = Calnotia.Billing.Models.Enums.LieuExecution.Etablissement,
                PlaceIdentifier = "750100042", OriginePrescription = Calnotia.Billing.Models.Enums.OriginePrescription.MedecinTraitant }, PrescriptionVersion = PrescriptionVersion.V1 });
            await MobileUnity.Resolve<LannoTix.Core.Repositories.PrescriptionRepository>().Refresh(true);
            var id = (await DbAccessor.Current.GetAllAsync<Prescription>()).Single(x => x.Title == "Entorse").Id;

            // La page d'édition (son modèle est interne) : chargée pour cette ordonnance, « Modifier » sans rien changer.
            var type = typeof(App).Assembly.GetType("LannoTix.Core.ViewModels.Prescriptions.PrescriptionEditViewModel");
            var edit = Activator.CreateInstance(type);
            // The type array picks the Initialize(int) method; GetMethod by name alone throws
            // AmbiguousMatchException when a name has several overloads.
            await (Task)type.GetMethod("Initialize", new[] { typeof(int) }).Invoke(edit, new object[] { id });
            // Validate is called without any field changed, so any difference in the record read
            // back comes from the page itself.
            Assert.True(await (Task<bool>)type.GetMethod("Validate").Invoke(edit, null));

            var saved = (await prescriptions.LastFrom(default)).Single(x => x.Id == id);
            Assert.Equal((Calnotia.Billing.Models.Enums.LieuExecution.Etablissement, "750100042", Calnotia.Billing.Models.Enums.OriginePrescription.MedecinTraitant),
                (saved.Place, saved.PlaceIdentifier, saved.OriginePrescription));
        }

        [Fact]
        public async Task The_sms_summaries_rows_come_selected_in_the_sms_app()
        {
            await using var server = await Server.Start();
            await SignedInApp(server);
            // Set after SignedInApp and before the view model is built.
            AppConfigMobile.IsSmsApp = true;
            var summaries = new LannoTix.Core.ViewModels.Sms.SmsSummariesViewModel();

            await summaries.Initialize();

            Assert.NotEmpty(summaries.Items);
            // Every row, not only some of them, must come already selected.
            Assert.All(summaries.Items, x => Assert.True(x.IsSelected));
        }

        [Fact]
        public async Task An_error_reported_while_the_server_is_down_is_sent_at_the_next_start()
        {
            // The file service is registered before any server is running, in a fresh temp folder,
            // so the report cannot be sent and is saved locally instead.
            MobileUnity.RegisterInstance<Mobile.Core.Interfaces.IFileService>(new TestFiles.DeviceFiles(Path.Combine(Path.GetTempPath(), "errors-" + Guid.NewGuid().ToString("N"))));
            await LannoTix.Core.Helpers.LogHelper.ReportErrorOrSave("Sync", "Erreur hors ligne");

            await using var server = await Server.Start();
            // Once the server is up, SendExceptions sends what was saved; the stored error's "m"
            // field carries the original message.
            await LannoTix.Core.Helpers.LogHelper.SendExceptions();

            Assert.Equal("Erreur hors ligne", (string)Assert.Single(server.Stored("errors"))["m"]);
        }
    }
}
