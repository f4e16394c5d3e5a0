/*
 * Builds the new-appointment page, the prescription edit page and the prescriptions selector after
 * a login, and fills the local store through DbAccessor.Current. It then drives them by calling
 * OnAppearing and click handlers by name. Each test waits with Until for the view model to finish
 * loading before reading labels, entries and bound properties. Each then checks that removing or
 * re-entering state updates both the view and the model.
 */
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.ViewModels.Prescriptions;
using LannoTix.Core.Views.Cells;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.AppointmentViews;
using LannoTix.Core.Views.Xaml.PrescriptionViews;
using Microsoft.Maui.Controls;
using Xunit;

using static Pages.Tests.Session;

namespace Pages.Tests
{
    /// <summary>
    /// The three pages the first commit named but lacked: each built as its caller builds it,
    /// on the stand-in phone's main thread and the local store after a login; no server (APP_URL names
    /// a closed local port).
    /// </summary>
    public class MissingPagesTests
    {
        [Fact]
        public async Task NewAppointmentShowsThePatientAndTheChosenSlotsUntilRemoved()
        {
            await Login("rdv");
            // Patient 31 is linked to a physician, and two available slots are added for tomorrow,
            // at 9:00 and 10:00.
            await DbAccessor.Current.InsertAllAsync(new object[]
            {
                new Patient { Id = 31, LastName = "BERNARD", FirstName = "Julie" },
                new PhysicianPatientRelation { PatientId = 31, PhysicianId = "amartin" },
                new Appointment { Id = 901, Status = AppointmentStatus.Available, StartDateTime = DateTime.Today.AddDays(1).AddHours(9) },
                new Appointment { Id = 902, Status = AppointmentStatus.Available, StartDateTime = DateTime.Today.AddDays(1).AddHours(10) }
            });
            var page = OnMainThread(() => new NewAppointment(31, false));
            var viewModel = (NewAppointmentViewModel)page.BindingContext;

            Call(page, "OnAppearing");
            // Both slots fall on the same day, so loading ends with a single group.
            await Until(() => viewModel.AppointmentGroups.Count == 1);
            Assert.Contains(Find<Label>(page), x => x.Text == "BERNARD Julie");

            // Le choix fait dans SelectSlotModalView : un créneau coché puis validé.
            viewModel.AppointmentGroups[0].Appointments[1].IsSelected = true;
            OnMainThread(viewModel.UpdateSelectedSlots);
            var slots = page.FindByName<StackLayout>("SelectedSlotsLayout");
            Assert.Contains(Find<Label>(Assert.IsType<AppointmentDayCell>(Assert.Single(slots.Children))), x => x.Text == "10:00 ");
            // Selected slot ids are kept as strings, and the time label above carries a trailing
            // space.
            Assert.Equal(new[] { "902" }, viewModel.NewRdvModel.Slots);

            Call(page, "ClearSlotsButton_OnClicked", page, EventArgs.Empty);
            Assert.Empty(slots.Children);
            // Clearing sets Slots to null rather than to an empty list.
            Assert.Null(viewModel.NewRdvModel.Slots);
        }

        [Fact]
        public async Task PrescriptionEditShowsThePrescriptionAndItsPrescriberUntilRemoved()
        {
            await Login("ordonnance");
            // The prescription names prescriber 12, which the page reads after loading the
            // prescription itself.
            await DbAccessor.Current.InsertAllAsync(new object[]
            {
                new Prescriber { Id = 12, LastName = "DUPONT", FirstName = "Jean" },
                new Prescription { Id = 7, PatientId = 31, Title = "Rééducation genou", PrescriberId = 12 }
            });
            var page = OnMainThread(() => new PrescriptionEditView(7));

            Call(page, "OnAppearing");
            // Le titre est posé avant que le prescripteur soit lu.
            await Until(() => page.Title == "Rééducation genou" && Find<Label>(page).Any(x => x.Text == "DUPONT Jean"));
            Assert.Contains(Find<FrameEntry>(page), x => x.Text == "Rééducation genou");
            var prescriber = Find<Label>(page).Single(x => x.Text == "DUPONT Jean");
            Assert.True(IsShown(prescriber));

            // Cancelling hides the prescriber's label and shows the no-prescriber label in its
            // place.
            Call(page, "CancelPrescriberButton_OnClicked", page, EventArgs.Empty);
            Assert.False(IsShown(prescriber));
            Assert.True(IsShown(Find<Label>(page).Single(x => x.Text == "Aucun prescripteur sélectionné.")));
        }

        [Fact]
        public async Task PrescriptionEditKeepsTheNewPrescriberTypedWhenThePageAppearsAgain()
        {
            await Login("nouveau-prescripteur");
            // This prescription has no prescriber, so the page starts without one.
            await DbAccessor.Current.InsertAllAsync(new object[] { new Prescription { Id = 8, PatientId = 31, Title = "Rééducation épaule" } });
            var page = OnMainThread(() => new PrescriptionEditView(8));
            Call(page, "OnAppearing");
            await Until(() => page.Title == "Rééducation épaule");

            // « Nouveau prescripteur », son nom saisi, puis la page réapparaît (retour d'une autre page).
            Call(page, "NewPrescriberButton_OnClicked", page, EventArgs.Empty);
            var name = Find<FrameEntry>(page).Single(x => x.Placeholder == "Nom");
            OnMainThread(() => name.Text = "DURAND");
            Call(page, "OnAppearing");
            // Lets queued main-loop work from the second OnAppearing run, for up to five seconds,
            // before the name is checked.
            AndroidStandIn.Phone.MainLoop.WaitHandlers(TimeSpan.FromSeconds(5));

            Assert.Equal("DURAND", name.Text);
            // The typed name survives in both the entry and the selector's new prescriber.
            Assert.Equal("DURAND", ((PrescriptionEditViewModel)page.BindingContext).PrescriptionsSelectorViewModel.Prescriber.LastName);
        }

        [Fact]
        public async Task PrescriptionsSelectorTicksThePatientsPrescriptionsAndOpensANewOne()
        {
            await Login("selecteur");
            var selector = new PrescriptionsSelectorViewModel
            {
                Prescriptions = [new PrescriptionBooking(new Prescription { Id = 4, Title = "Genou" }), new PrescriptionBooking(new Prescription { Id = 5, Title = "Dos" })]
            };
            var view = OnMainThread(() => new PrescriptionsSelectorView { BindingContext = selector });
            // Hosting the view in a page gives it the navigation that the new-prescription handler
            // pushes its modal onto.
            var host = new ContentPage { Content = view };

            var boxes = Find<CheckBoxLabel>(view).ToList();
            Assert.Equal(new[] { "Genou", "Dos" }, boxes.Select(x => x.Text));
            // The checkbox is bound to IsSelected, so ticking the second box selects only the
            // second booking.
            OnMainThread(() => boxes[1].IsToggled = true);
            Assert.Equal(new[] { false, true }, selector.Prescriptions.Select(x => x.IsSelected));

            Call(view, "NewPrescriptionButton_OnClicked", view, EventArgs.Empty);
            var edit = Assert.IsType<PrescriptionEditView>(Assert.Single(host.Navigation.ModalStack));
            // IsNewPrescription is checked after the edit page appears.
            Call(edit, "OnAppearing");
            Assert.True(selector.IsNewPrescription);
        }
    }
}
