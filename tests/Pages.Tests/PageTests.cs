/*
 * Builds each page, and each view shown in a page's place, from one table of factories, with one
 * xUnit theory case per key, so a construction that throws fails the case named after that page.
 * The table holds lambdas rather than instances, because every page must be created on the main
 * thread after Login; the theory hands the lambda to OnMainThread. Agenda and NewAppointment build
 * a host page only to take its view model, for the pages that need one as an argument. A separate
 * test fills the account form entry by entry and calls ValidateStep to check that an erased postal
 * code stops the form at its third step.
 */
using LannoTix.Core;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Pages;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.Models.Billing.FSVData.Vitale;
using LannoTix.Core.Models.Billing.USB;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Sync;
using LannoTix.Core.ViewModels.Account;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.ViewModels.Billing;
using LannoTix.Core.ViewModels.Documents;
using LannoTix.Core.ViewModels.Patients;
using LannoTix.Core.ViewModels.Prescriptions;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.WPF.Parameters;
using LannoTix.Core.Views.Xaml;
using LannoTix.Core.Views.Xaml.Agenda;
using LannoTix.Core.Views.Xaml.Agenda.NewSlotViews;
using LannoTix.Core.Views.Xaml.AppointmentViews;
using LannoTix.Core.Views.Xaml.Billing;
using LannoTix.Core.Views.Xaml.CrashReport;
using LannoTix.Core.Views.Xaml.CreateAccount;
using LannoTix.Core.Views.Xaml.Documents;
using LannoTix.Core.Views.Xaml.HomeView;
using LannoTix.Core.Views.Xaml.Login;
using LannoTix.Core.Views.Xaml.Notes;
using LannoTix.Core.Views.Xaml.Parameters;
using LannoTix.Core.Views.Xaml.PatientsView;
using LannoTix.Core.Views.Xaml.PatientViews;
using LannoTix.Core.Views.Xaml.Prescribers;
using LannoTix.Core.Views.Xaml.PrescriptionViews;
using LannoTix.Core.Views.Xaml.SMS;
using LannoTix.Core.Views.Xaml.SyncTraceViews;
using LannoTix.Core.Views.Xaml.Videos;
using Microsoft.Maui.Controls;
using Mobile.Core.Helpers;
using Xunit;

using static Pages.Tests.Session;

namespace Pages.Tests
{
    /// <summary>
    /// Every page of LannoTix.Core whose constructor the program calls, and every view it shows in a
    /// page's place (PageWrapper, PageContainer, SplitView panel), built as its caller builds it (view
    /// model or argument included) on the phone's main thread after a login, with the app's resources:
    /// a missing type, converter or resource key makes the construction throw. The views a page builds
    /// itself (cells, user controls) are built with it. Left out: the pages only a page nothing opens
    /// would open (the desktop host's SyncView panels and SyncParametersView, whose menu item never
    /// shows).
    /// </summary>
    public class PageTests
    {
        /// <summary>
        /// Builds an AgendaViewV2 only for its BindingContext. It is called inside a factory, so it
        /// runs on the main thread like the page that uses it.
        /// </summary>
        private static AgendaViewModel Agenda() => (AgendaViewModel)new AgendaViewV2().BindingContext;

        /// <summary>
        /// Follows the same pattern as Agenda, with the same arguments as the NewAppointment entry.
        /// </summary>
        private static NewAppointmentViewModel NewAppointment() => (NewAppointmentViewModel)new NewAppointment(31, true).BindingContext;

        /// <summary>
        /// A no-op patient callback for the views that take one; no test here picks a patient.
        /// </summary>
        private static Task Picked(Patient patient) => Task.CompletedTask;

        /// <summary>
        /// One entry per page, keyed by the name the test runner shows; a duplicate key would make
        /// this initializer throw when the class is first used. Views that are not pages are
        /// wrapped in PageWrapper or PageContainer, so every factory returns a Page.
        /// PageWrapper&lt;T&gt;() lets the wrapper build the view, while views with constructor
        /// arguments are built first and passed in. Entries that need a host view model get it from
        /// Agenda, NewAppointment or a DocumentsView built inside the same lambda. The cards home
        /// page is resolved through PageUnity and cast to Page.
        /// </summary>
        private static readonly Dictionary<string, Func<Page>> Factories = new()
        {
            // Démarrage, connexion, compte (003 App, LoginView, NavigationService).
            { "CrashReportPage", () => new CrashReportPage { OnContinue = () => { } } },
            { "LoginView", () => new LoginView() },
            { "ForgotView", () => new ForgotView(true) },
            { "AccountCreationDispatcher", () => new AccountCreationDispatcher() },
            { "PhysicianAccountCreation", () => new PhysicianAccountCreation() },
            { "NewVersionView", () => new NewVersionView(null, null, true) },
            { "SmsPermissionCheckView", () => new PageWrapper<SmsPermissionCheckView>(new SmsPermissionCheckView(null)) },
            { "LockInBackGroundView", () => new LockInBackGroundView(true) },
            { "HomeView", () => new HomeView((PushNotificationDataModel)null) },
            // SMS.
            { "SendRemindersView", () => new SendRemindersView() },
            { "SmsAllView", () => new SmsAllView() },
            { "SmsByDayView", () => new SmsByDayView(SmsType.ByDay) },
            { "SmsSummariesView", () => new SmsSummariesView() },
            { "SmsLogsView", () => new SmsLogsView() },
            { "SmsLogDetailsView", () => new SmsLogDetailsView(1) },
            { "SmsView", () => new SmsView() },
            { "SmsAppInformation", () => new SmsAppInformation(true) },
            // Paramètres (téléphone, puis tablette), synchronisation, traces.
            { "ParametersView", () => new ParametersView(false) },
            { "AgendaParametersView", () => new PageWrapper<AgendaParametersView>() },
            { "SmsParametersView", () => new PageWrapper<SmsParametersView>() },
            { "PhoneBookParametersView", () => new PageWrapper<PhoneBookParametersView>() },
            { "NotificationsParametersView", () => new PageWrapper<NotificationsParametersView>() },
            { "ActivatePushNotificationsView", () => new PageWrapper<ActivatePushNotificationsView>(new ActivatePushNotificationsView(true)) },
            { "SyncWarningView", () => new SyncWarningView() },
            { "WpfParametersView", () => new WpfParametersView() },
            { "SynchronizationView", () => new SynchronizationView(false) },
            { "SyncTraceListView", () => new SyncTraceListView() },
            { "SyncTraceDetailView", () => new SyncTraceDetailView(new SyncTrace(SyncType.Data)) },
            // Vidéos, contact, QR codes, annuaire, notifications.
            { "VideoListView", () => new VideoListView() },
            { "PlayerView", () => new PlayerView("https://example.org/video.mp4", "Tutoriel") },
            { "ContactView", () => { var view = new ContactView(); view.SetType(ContactType.Contact); return view; } },
            { "QrCodeView", () => new QrCodeView() },
            { "PhoneBookView", () => new PhoneBookView() },
            { "LastNotificationsView", () => new LastNotificationsView() },
            // Agenda.
            { "AgendaViewV2", () => new AgendaViewV2() },
            { "AgendaInfo", () => new AgendaInfo() },
            { "AgendaConfigView", () => new AgendaConfigView(Agenda()) },
            { "AgendaSelectPhysician", () => new AgendaSelectPhysician(Agenda()) },
            { "SerieInfoView", () => { var agenda = Agenda(); agenda.StartSerie(); return new SerieInfoView(agenda.SerieInfo); } },
            { "NewSlotDispatcher", () => new NewSlotDispatcher(DateTime.Today.AddHours(14), Physician) },
            { "NewSlotView", () => new NewSlotView(DateTime.Today.AddHours(14), Physician) },
            { "NewSlotAddPatientView", () => new NewSlotAddPatientView(DateTime.Today.AddHours(14), Physician, true) },
            { "AssignWeek", () => new AssignWeek(DateTime.Today.AddHours(14), Physician) },
            // Rendez-vous.
            { "AppointmentTabbedView", () => new AppointmentTabbedView(1, 31, true) },
            { "AppointmentEdit", () => new AppointmentEdit(1, AppointmentAction.Cancel) },
            { "MoveAppointmentView", () => new MoveAppointmentView(1) },
            { "AppointmentToDoView", () => new AppointmentToDoView() },
            { "NewAppointment", () => new NewAppointment(31, true) },
            { "SelectSlotModalView", () => new SelectSlotModalView(NewAppointment()) },
            { "NewSlotModalView", () => new NewSlotModalView(NewAppointment()) },
            // Patients.
            { "PatientsTabbedView", () => new PatientsTabbedView() },
            { "PatientsListView", () => { var view = new PatientsListView(Picked); view.SetViewModel(new PatientsViewModel()); return view; } },
            { "SelectPatientPopupView", () => new SelectPatientPopupView(Picked) },
            { "PatientTabbedView", () => new PatientTabbedView(31, "BERNARD", "Julie", NotificationRedirection.Patient) },
            { "PatientEditView", () => new PatientEditView(31) },
            { "PatientMailSummaryView", () => new PatientMailSummaryView(31, "BERNARD Julie") },
            // Documents et notes.
            { "DocumentsView", () => new DocumentsView(31) },
            { "DocumentDetailsView", () => new DocumentDetailsView(1) },
            { "UpdateDocumentInfoView", () => new UpdateDocumentInfoView(1) },
            { "NewDocumentView", () => new NewDocumentView(false, null, null, NewDocumentAction.None) },
            { "CurrentUploadsView", () => new CurrentUploadsView() },
            { "PickerView", () => new PickerView(((DocumentsViewModel)new DocumentsView().BindingContext).SortPicker) },
            { "NotesListView", () => new NotesListView(31) },
            { "CreateOrUpdateNoteView", () => new CreateOrUpdateNoteView(DateTime.Today, Physician) },
            // Ordonnances et prescripteurs.
            { "PrescriptionEditView", () => new PrescriptionEditView(1) },
            { "PrescriberListView", () => new PrescriberListView(_ => Task.CompletedTask) },
            { "PrescriberEditView", () => new PrescriberEditView(1) },
            // Facturation.
            { "CardsHomeView", () => (Page)PageUnity.Resolve<ICardsPage>() },
            { "ReadVitaleView", () => new PageContainer<ReadVitaleView>(new ReadVitaleViewModel()) },
            { "ReadCPSView", () => new PageContainer<ReadCPSView>(new ReadCPSViewModel(new CardReaderInfo(1, "Lecteur"))) },
            { "PrescriptionsToBillView", () => new PageContainer<PrescriptionsToBillView>(new PrescriptionsToBillViewModel(new List<BeneficiaireViewModel>(), null)) },
            { "PatientBeneficiaireView", () => new PatientBeneficiaireView(new PatientBeneficiaireViewModel(new BeneficiaireViewModel(new VitaleCard { DonneesAssure = new VitaleDonneesAssure() }, new VitaleBeneficiaire { Identite = new VitaleIdentite { NomUsuel = "BERNARD", Prenom = "Julie" } }), new Patient { Id = 31 })) },
        };

        /// <summary>
        /// Feeds the theory only the keys, so each case is a plain string the runner can list on
        /// its own.
        /// </summary>
        public static TheoryData<string> Pages => new(Factories.Keys);

        [Theory]
        [MemberData(nameof(Pages))]
        public async Task PageIsBuiltWithTheAppResources(string name)
        {
            // The login comes first because a factory may read the session while building, for
            // example Physician or PageUnity registrations.
            await Login("pages");

            // OnMainThread takes the Func<Page> from the table directly and returns the built
            // page.
            var page = OnMainThread(Factories[name]);

            // The real check is that the call above did not throw; NotNull only guards against a
            // factory returning null.
            Assert.NotNull(page);
        }

        [Fact]
        public async Task AccountCreationStopsOnAPostalCodeErasedAtTheLocationStep()
        {
            await Login("compte");
            var page = OnMainThread(() => new PhysicianAccountCreation());
            // Each pair is typed into the FrameEntry found by its placeholder, one main-thread
            // call per pair and in order. The postal code is typed and then cleared, so the form
            // ends with an empty postal code after once holding a value.
            var account = (CreateAccountViewModel)page.BindingContext;
            // Le formulaire rempli ; le code postal tapé puis effacé pour être retapé.
            foreach (var (placeholder, text) in new[] { ("Nom", "MARTIN"), ("Prénom", "Anne"), ("Identifiant", "amartin"), ("Mot de passe", "kine-2024"),
                         ("Email", "anne.martin@example.org"), ("Ville", "Toulouse"), ("Code postal", "31000"), ("Code postal", "") })
                OnMainThread(() => Find<FrameEntry>(page).Single(x => x.Placeholder == placeholder).Text = text);

            // The first two calls succeed with the filled fields and move the form forward one
            // step each.
            Assert.True(await OnMainThread(account.ValidateStep));
            Assert.True(await OnMainThread(account.ValidateStep));
            // « Continuer » de la localisation : pas de récapitulatif avec l'ancien code, qui serait envoyé.
            Assert.False(await OnMainThread(account.ValidateStep));
            // The third call, made at the location step, must fail on the empty postal code, so
            // Step stays Step3 instead of advancing to a summary.
            Assert.Equal(AccountCreationStep.Step3, account.Step);
        }
    }
}
