/*
 * Builds pages and controls on the main thread after a Login with a per-test name, takes the view
 * model from BindingContext, and checks that the elements the page code reads are present and
 * bound and that one user action reaches the view model. Most tests follow the same order: log in,
 * construct the page through OnMainThread, locate controls with Find or FindByName, trigger a
 * handler (OnAppearing, OnDisappearing or a button's SendClicked), then wait with Until for the
 * view model to change. Phone state such as granted permissions or NetworkConnected is set before
 * the page is built. The offline test restores the network in a finally block, so later tests see
 * it connected.
 */
using AndroidStandIn;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.ViewModels;
using LannoTix.Core.ViewModels.Account;
using LannoTix.Core.ViewModels.Billing;
using LannoTix.Core.ViewModels.Parameters;
using LannoTix.Core.ViewModels.Patients;
using LannoTix.Core.ViewModels.Sms;
using LannoTix.Core.Views;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.Billing;
using LannoTix.Core.Views.Xaml.CreateAccount;
using LannoTix.Core.Views.Xaml.Parameters;
using LannoTix.Core.Views.Xaml.PatientsView;
using LannoTix.Core.Views.Xaml.PatientViews;
using LannoTix.Core.Views.Xaml.SMS;
using Microsoft.Maui.Controls;
using Mobile.Core.Models.Api;
using Mobile.Core.Views.AwesomeV6;
using Xunit;

using static Pages.Tests.Session;

namespace Pages.Tests
{
    /// <summary>
    /// The other pages whose XAML was missing, each built as its caller builds it, on the
    /// stand-in phone's main thread, after a login (services, user settings, local store): the
    /// elements its code-behind reads are there and bound, and one handler acts on its view model.
    /// </summary>
    public class MissingXamlOtherPagesTests
    {
        [Fact]
        public async Task SmsParametersPageShowsTheStoredSettingsAndSavesThePractitionersSims()
        {
            // The custom reminder settings are saved before the page is built, because the page
            // shows them when it is created; the checkbox and editor assertions below depend on
            // this order.
            await Login("sms");
            UserSettings.Current.IsCustomSmsReminderText = true;
            UserSettings.Current.CustomSmsReminderText = "Rappel : RDV le %%d";
            UserSettings.Current.Save();

            var page = OnMainThread(() => new SmsParametersView());
            var viewModel = Assert.IsType<SmsParametersViewModel>(page.BindingContext);
            // The checkbox is picked by its label text, so Single throws if that label changes in
            // the page or appears twice.
            var reminderText = Find<CheckBoxLabel>(page).Single(x => x.Text == "Configurer le texte du sms de rappel");
            Assert.True(reminderText.IsToggled);
            Assert.Contains(Find<FrameEditor>(page), x => x.Text == "Rappel : RDV le %%d");

            // The mapping is set on the view model directly; OnDisappearing is expected to write
            // it to UserSettings.Current, and the assertion reads it back by user id.
            viewModel.SimMapping = [new SmsSimMapping { ApplicationUserId = "pdurand", FullName = "DURAND Paul", Sim2 = true }];
            await OnMainThread(() => ((IWrappedView)page).OnDisappearing());

            Assert.True(UserSettings.Current.SmsSimMapping.Single(x => x.ApplicationUserId == "pdurand").Sim2);
        }

        [Fact]
        public async Task ReadVitalePageWithoutACardOpensTheManualAdriRequest()
        {
            await Login("vitale");

            // The test supplies the view model itself, as the PageContainer entry in PageTests
            // does, and the page must contain exactly one ReadCPSView.
            var page = OnMainThread(() => new ReadVitaleView { BindingContext = new ReadVitaleViewModel() });
            Assert.Single(Find<ReadCPSView>(page));

            // After OnAppearing the main loop is drained for up to five seconds, so work queued on
            // appearing finishes before the state is read; with no card the state must end at the
            // manual request.
            await OnMainThread(page.OnAppearing);
            Phone.MainLoop.WaitIdle(TimeSpan.FromSeconds(5));

            Assert.Equal(ReadVitaleState.Bs05AdriManualRequest, ((ReadVitaleViewModel)page.BindingContext).VitaleState);
            // Several buttons may share this label, so the one whose grandparent is a visible
            // ScrollView is chosen; Single fails if none or more than one match.
            Assert.True(IsShown(Find<Button>(page).Single(x => x.Text == "Interroger ADRi" && x.Parent.Parent is ScrollView { IsVisible: true })));
        }

        [Fact]
        public async Task AccountCreationPageOffersTheCountriesAndValidatesItsFirstStep()
        {
            await Login("account");

            var page = OnMainThread(() => new PhysicianAccountCreation());
            var viewModel = Assert.IsType<CreateAccountViewModel>(page.BindingContext);
            // The country list is filled asynchronously, so the test waits for a selection before
            // reading it. The default is expected to be France, out of 8 countries.
            await Until(() => viewModel.SelectedCountry != null);
            Assert.Equal("France", viewModel.SelectedCountry?.DisplayValue);
            Assert.Equal(8, viewModel.CountryList.Count);
            var continueButton = Find<ButtonLocked>(page).First(x => x.Text == "Continuer");

            // Pressing Continue with empty fields must keep Step1 and add the first-name error.
            // Waiting for a non-empty ValidationErrors keeps the check from racing the click
            // handler.
            OnMainThread(() => ((IButtonController)continueButton).SendClicked());
            await Until(() => viewModel.ValidationErrors.Count > 0);

            Assert.Equal(AccountCreationStep.Step1, viewModel.Step);
            Assert.Contains("Veuillez saisir votre prénom.", viewModel.ValidationErrors);
        }

        [Fact]
        public async Task AccountCreationFadesTheSecondStepInOnceTheNamesAreTyped()
        {
            await Login("account2");
            var page = OnMainThread(() => new PhysicianAccountCreation());
            var viewModel = (CreateAccountViewModel)page.BindingContext;
            // OnAppearing runs through Call before the names are filled in, as it would on a page
            // that is shown.
            Call(page, "OnAppearing");
            viewModel.FirstName = "Zoé";
            viewModel.LastName = "LEGRAND";

            OnMainThread(() => ((IButtonController)Find<ButtonLocked>(page).First(x => x.Text == "Continuer")).SendClicked());
            // The second step's container is the parent of its "Identifiants" heading. The test
            // waits until its Opacity reaches 1, which marks the end of the fade-in.
            var step2 = (View)Find<Label>(page).Single(x => x.Text == "Identifiants").Parent;
            await Until(() => step2.Opacity == 1);

            Assert.Equal(AccountCreationStep.Step2, viewModel.Step);
            Assert.True(IsShown(step2));
            Assert.Equal(1, step2.Opacity);
        }

        [Fact]
        public async Task PatientPagesShowThePatientAndItsAppointments()
        {
            await Login("patient");
            var viewModel = new PatientViewModel();

            // Both patient views share one PatientViewModel: the details view receives it through
            // SetViewModel, and the appointment list through BindingContext.
            var details = OnMainThread(() => new PatientDetailsView(true));
            OnMainThread(() => details.SetViewModel(viewModel));
            var appointments = OnMainThread(() => new PatientAppointmentView { BindingContext = viewModel });

            Assert.Same(viewModel, details.BindingContext);
            // Among the AwesomeButtonV6 controls of the details view, exactly three must carry the
            // file, envelope or location icon.
            Assert.Equal(3, Find<LannoTix.Core.Views.AwesomeButtonV6>(details).Count(x => x.Icon is AwesomeCharV6.FileLines or AwesomeCharV6.Envelope or AwesomeCharV6.LocationDot));
            // Une ligne de la liste des rendez-vous, comme la liste la crée pour un rendez-vous du patient.
            var appointment = new Appointment { Subject = "BERNARD Julie", PhysicianName = "MARTIN Anne", Motives = [new MotiveAppointmentRelation { Motive = new Motive { Title = "Lombalgie" } }] };
            // The list's ItemTemplate is instantiated on the main thread and bound to the
            // appointment by hand, so its labels show what a real row would.
            var cell = OnMainThread(() =>
            {
                var content = (ViewCell)Find<CustomList>(appointments).Single().ItemTemplate.CreateContent();
                content.BindingContext = appointment;
                return content;
            });
            // The physician name is shown with an "Avec " prefix, and the motive title appears as
            // a label text of its own.
            Assert.Contains("Avec MARTIN Anne", Find<Label>(cell.View).Select(x => x.Text));
            Assert.Contains("Lombalgie", Find<Label>(cell.View).Select(x => x.Text));
        }

        [Fact]
        public async Task PatientPickerListsTheWaitingQueueFromTheLocalStore()
        {
            // The patient comes from Login. The relation row queues that patient for today under
            // the session's physician, and this row is what the picker's queue list should read.
            await Login("queue", new Patient { Id = 41, LastName = "BERNARD", FirstName = "Julie" });
            await LannoTix.Core.DataAccessLayer.DbAccessor.Current.InsertAllAsync(new[] { new PhysicianPatientRelation { Id = 1, PatientId = 41, PhysicianId = Session.Physician, IsOnQueue = true, QueueDate = DateTime.Today } });
            var viewModel = new PatientsViewModel();
            // The selection callback does nothing; the test only reads the queue that is loaded on
            // appearing.
            var page = OnMainThread(() => new PatientsListView(_ => Task.CompletedTask));
            OnMainThread(() => page.SetViewModel(viewModel));

            Call(page, "OnAppearing");
            // QueueList can still be null before loading, hence the comparison with true.
            await Until(() => viewModel.QueueList?.Any() == true);

            Assert.Equal(41, Assert.Single(viewModel.QueueList).PatientId);
        }

        [Fact]
        public async Task SummariesSentBeforeAnyListCameSendNothingWithoutCrashing()
        {
            await Login("summaries");
            // Permissions are granted before the page is built, so the send path runs with them
            // already in place.
            foreach (var permission in new[] { "SEND_SMS", "READ_SMS", "RECEIVE_SMS", "RECEIVE_MMS", "RECEIVE_WAP_PUSH", "READ_PHONE_STATE" })
                Phone.Grant(permission);
            var page = OnMainThread(() => new SmsSummariesView());
            var viewModel = (SmsSummariesViewModel)page.BindingContext;
            // No server: the summaries never come and the list stays empty.
            Call(page, "OnAppearing");
            // No summaries ever arrive, so the send below runs against an empty list.
            await Until(() => !viewModel.IsRefreshing);
            viewModel.Text = "Bonjour, votre prochain rendez-vous : %%r";

            // SendButton is looked up by its x:Name. The feedback must be the success text even
            // though nothing was sent, and the main loop must record no crash.
            OnMainThread(() => page.FindByName<Button>("SendButton").SendClicked());
            await Until(() => viewModel.FeedBack == "Messages envoyés");

            Assert.Equal("Messages envoyés", viewModel.FeedBack);
            Assert.Empty(Phone.MainLoop.Crashes);
        }

        [Fact]
        public async Task DaySmsSentOfflineStopTheRefreshAndSendNothingWithoutCrashing()
        {
            await Login("byday");
            foreach (var permission in new[] { "SEND_SMS", "READ_SMS", "RECEIVE_SMS", "RECEIVE_MMS", "RECEIVE_WAP_PUSH", "READ_PHONE_STATE" })
                Phone.Grant(permission);
            // The network is off for this test only; the finally block turns it back on even if an
            // assertion fails.
            Phone.NetworkConnected = false;
            try
            {
                var page = OnMainThread(() => new SmsByDayView(SmsType.ByDay));
                var viewModel = (SmsByDayViewModel)page.BindingContext;
                Call(page, "OnAppearing");
                // With no network the refresh must still end, and Items stays null because nothing
                // was loaded.
                await Until(() => !viewModel.IsRefreshing);
                Assert.False(viewModel.IsRefreshing);
                viewModel.Message = "Bonjour";

                OnMainThread(() => Find<Button>(page).Single(x => x.Text == "Envoyer").SendClicked());
                // WaitHandlers gives the click's handlers up to ten seconds before Items and
                // Crashes are checked.
                Phone.MainLoop.WaitHandlers(TimeSpan.FromSeconds(10));

                Assert.Null(viewModel.Items);
                Assert.Empty(Phone.MainLoop.Crashes);
            }
            finally
            {
                Phone.NetworkConnected = true;
            }
        }

        [Fact]
        public async Task MessageBannerShowsAMessageInItsColourThenIsCleared()
        {
            await Login("message");
            var viewModel = new MessageBoxViewModel();
            // The banner is bound to a view model the test keeps, so messages are set and cleared
            // through that view model rather than through the control.
            var box = OnMainThread(() => new MessageBox { BindingContext = viewModel });

            // A warning must select the circle-exclamation icon on the control named Icon.
            viewModel.SetMessage(MessageType.Warning, "Pas de connexion internet");
            await Until(() => viewModel.Message != null);
            Assert.Equal(AwesomeCharV6.circle_exclamation, box.FindByName<LannoTix.Core.Views.AwesomeButtonV6>("Icon").Icon);
            viewModel.Reset();
            // After Reset the test waits for Message to become null, then checks that the type is
            // back to None.
            await Until(() => viewModel.Message == null);

            Assert.Equal(MessageType.None, viewModel.MessageType);
            Assert.Empty(Phone.MainLoop.Crashes);
        }
    }
}
