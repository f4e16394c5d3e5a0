/*
 * Tests that build the agenda and appointment pages as their callers do, each after Session.Login
 * has opened a local store under the test's own user name and filled it with the given rows. The
 * tests then drive the pages through their non-public handlers and overrides, called by reflection
 * on the phone's main thread (Session.Call). The loads these handlers start finish asynchronously,
 * so each test waits with Session.Until, which polls for up to 100 × 50 ms and then waits for the
 * main loop to go idle. Until never throws on timeout, so a load that never finishes shows up as a
 * failing assertion. UserSettings.Current, DbAccessor.Current and the Application are shared by
 * all tests, which is why Session turns off parallel runs for the assembly.
 */
using System.Reflection;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.Agenda;
using LannoTix.Core.Views.Xaml.Agenda.Canvas;
using LannoTix.Core.Views.Xaml.Agenda.NewSlotViews;
using LannoTix.Core.Views.Xaml.AppointmentViews;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using Xunit;

using static Pages.Tests.Session;

namespace Pages.Tests
{
    /// <summary>
    /// The agenda and appointment pages whose XAML was missing: each built as its caller builds it, on the
    /// stand-in phone's main thread after a login, showing what its code-behind reads from the local
    /// store, and one handler acting on its view model.
    /// </summary>
    public class MissingXamlAgendaPagesTests
    {
        /// <summary>
        /// Each appointment lasts 30 minutes, today, at a whole hour, and belongs to
        /// Session.Physician, the logged-in practitioner. This lets it fall in that practitioner's
        /// agenda; only the status changes between tests.
        /// </summary>
        private static Appointment At(int id, int hour, AppointmentStatus status) => new()
        {
            Id = id, Subject = "BERNARD Julie", Status = status, PhysicianId = Physician,
            StartDateTime = DateTime.Today.AddHours(hour), EndDateTime = DateTime.Today.AddHours(hour).AddMinutes(30)
        };

        [Fact]
        public async Task AgendaShowsTheDayFromTheLocalStoreAndItsActionsOnDoubleTap()
        {
            await Login("agenda", At(501, 9, AppointmentStatus.Confirmed), At(502, 10, AppointmentStatus.Available));
            // Set before the page is created and appears, so the day view shows one day per
            // screen.
            UserSettings.Current.AgendaDayCountPortrait = 1;
            // The Application is given as parent so that lookups going up the element tree reach
            // the app's resources.
            var page = OnMainThread(() => new AgendaViewV2 { Parent = Session.Application });
            var day = page.FindByName<AgendaDayView>("AgendaDay");

            // OnAppearing is protected and is called here as navigation would call it. It starts
            // the read of the day from the store, and that read completes later.
            Call(page, "OnAppearing");
            await Until(() => day.AppointmentsInfo?.Any(x => x.Date == DateTime.Today) == true);

            // The two rows come back in id order: the confirmed 9:00 appointment, then the
            // available 10:00 slot.
            Assert.Equal(new[] { 501, 502 }, day.AppointmentsInfo.Single(x => x.Date == DateTime.Today).Appointments.Select(x => x.Id));
            Assert.NotNull(page.FindByName<LannoTix.Core.Views.Layout.SwipeDateLayout>("SwipeDateLayout"));

            // Double appui sur le rendez-vous confirmé : ses informations sont chargées et les actions de son statut listées.
            Call(page, "AgendaDay_OnDoubleTapped", day, new TimeAppointment(At(501, 9, AppointmentStatus.Confirmed)));
            var actions = page.FindByName<StackLayout>("ActionsPanel");
            await Until(() => actions.Count > 0);
            // The titles are compared exactly, including their leading space and their order.
            Assert.Equal(new[] { " Rappel de facturation", " En salle d'attente", " Présent", " Absent", " Annuler" },
                actions.Cast<ButtonIcon>().Select(x => x.Title));
            // The main loop records in Crashes any exception thrown by a handler, so an empty list
            // means the load and the listing ran without throwing.
            Assert.Empty(AndroidStandIn.Phone.MainLoop.Crashes);
        }

        [Fact]
        public async Task AppointmentEditLoadsTheAppointmentAndAMotiveSetsItsDuration()
        {
            // With CanPatientConfirm set, the checkbox below should start toggled.
            var toConfirm = At(601, 9, AppointmentStatus.ToBeConfirmed);
            toConfirm.CanPatientConfirm = true;
            await Login("modification", toConfirm);
            // Only the id and the action are passed in, so the page reads the appointment itself
            // from the local store.
            var page = OnMainThread(() => new AppointmentEdit(601, AppointmentAction.Update));
            var duration = page.FindByName<FrameEntry>("DurationEntry");

            Call(page, "OnAppearing");
            // The 9:00 to 9:30 slot gives 30 minutes, which is the signal that the load has
            // finished.
            await Until(() => duration.Text == "30");

            Assert.Equal("Modifier un rendez-vous", page.Title);
            // Le patient peut confirmer : la case lit et écrit le rendez-vous, et montre les envois.
            var canConfirm = Find<CheckBoxLabel>(page).Single(x => x.Text == "Le patient peut confirmer");
            Assert.True(canConfirm.IsToggled);
            Assert.True(IsShown(Find<CheckBoxLabel>(page).Single(x => x.Text == "Envoyer un email")));
            OnMainThread(() => canConfirm.IsToggled = false);
            // The change reaches the view model's appointment as soon as the box is toggled, with
            // no save in between.
            Assert.False(((AppointmentEditViewModel)page.BindingContext).EditRdvModel.Appointment.CanPatientConfirm);
            Call(page, "MotivesAssetsSelectorView_OnMotiveSelected", page, new Motive { UseDuration = true, Duration = 45 });
            Assert.Equal("45", duration.Text);
        }

        [Fact]
        public async Task AppointmentDetailsDropsTheActionsTheNewStatusNoLongerAllows()
        {
            await Login("details", At(611, 9, AppointmentStatus.Available));
            // The page reads appointment 611 from the store when it appears.
            var page = OnMainThread(() => new AppointmentTabbedView(611, 0));
            var details = page.FindByName<AppointmentDetailsView>("AppointmentDetailsView");
            // The buttons are read again from the visual tree on each call, so each poll sees the
            // list as the page last rebuilt it.
            List<string> Actions() => Find<SmallActionButton>(details).Select(x => x.Text).ToList();
            Call(page, "OnAppearing");
            await Until(() => Actions().Contains("RDV privé"));

            // Un patient mis sur le créneau, puis le rendez-vous annulé : chaque fois enregistré, la page réapparaît.
            await DbAccessor.Current.InsertOrReplaceAsync(At(611, 9, AppointmentStatus.Confirmed));
            // The row with the same id is replaced in the store, but the page only shows it after
            // OnAppearing runs again.
            Call(page, "OnAppearing");
            await Until(() => Actions().Contains("Annuler"));
            await DbAccessor.Current.InsertOrReplaceAsync(At(611, 9, AppointmentStatus.Cancelled));
            Call(page, "OnAppearing");
            // Until waits for this exact list. The assertion below still checks it, since Until
            // does not fail on timeout.
            await Until(() => Actions().SequenceEqual(["Remettre", "Modifier"]));

            // « Modifier » (de la page) et « Remettre » : ni « RDV privé » sur un créneau pris, ni « Déplacer » pour un rendez-vous annulé.
            Assert.Equal(["Remettre", "Modifier"], Actions());
        }

        [Fact]
        public async Task NewSlotAddPatientShowsTheNewPatientFormOnItsButton()
        {
            await Login("creneau");
            var page = OnMainThread(() => new NewSlotAddPatientView(DateTime.Today.AddHours(11), Physician, false));
            var vm = (NewSlotAddPatientViewModel)page.BindingContext;
            Call(page, "OnAppearing");
            await Until(() => vm.Motives != null && !vm.IsBusy);

            // Calling the button's click handler directly is enough for the view model to switch
            // to the new patient form.
            Call(page, "NewPatientButton_OnClicked", page, EventArgs.Empty);

            Assert.True(vm.IsNewPatient);
            // NewPatientGrid is a non-public field of the page, so it is read by reflection.
            // IsShown then checks visibility up through every parent.
            var form = (StackLayout)page.GetType().GetField("NewPatientGrid", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(page)!;
            Assert.True(IsShown(form));
        }

        [Fact]
        public async Task SerieInfoGivesTheSeriesDurationToItsAppointments()
        {
            await Login("serie");
            // The view model is used without its page. Initialize, then StartSerie, then
            // UpdateSerie add the 14:00 slot as the series' single appointment.
            var agenda = new AgendaViewModel();
            await agenda.Initialize();
            agenda.StartSerie();
            var slot = new Appointment { IsNewSerie = true, PhysicianId = Physician, StartDateTime = DateTime.Today.AddHours(14) };
            agenda.UpdateSerie(new TimeAppointment(slot));
            // The view is given the agenda's SerieInfo, so what it changes is read back through
            // agenda.SerieInfo.
            var page = OnMainThread(() => new SerieInfoView(agenda.SerieInfo));

            Call(page, "MotivesAssetsSelectorView_OnMotiveSelected", page, new Motive { UseDuration = true, Duration = 40 });

            // A 40-minute motive on the 14:00 slot gives an end time of 14:40.
            Assert.Equal(DateTime.Today.AddHours(14).AddMinutes(40), agenda.SerieInfo.Appointments.Single().EndDateTime);
        }

        [Fact]
        public async Task SerieInfoRemovesFromTheSeriesAnAppointmentOfADayNoLongerShown()
        {
            await Login("serie-retrait", At(901, 9, AppointmentStatus.Available));
            UserSettings.Current.AgendaDayCountPortrait = 1;
            var agenda = new AgendaViewModel();
            await agenda.Initialize();
            agenda.StartSerie();
            // The slot is today's available 9:00 appointment, and Next then moves the agenda to
            // the following day.
            agenda.UpdateSerie(new TimeAppointment(agenda.Appointments.Single()));
            await agenda.Next();
            var page = OnMainThread(() => new SerieInfoView(agenda.SerieInfo));

            // Le lendemain affiché, la croix du rendez-vous d'aujourd'hui dans la liste de la série.
            Call(page, "RemoveAppointmentButton_OnClicked", new Button { BindingContext = agenda.SerieInfo.Appointments.Single() }, EventArgs.Empty);

            // The button only carries the appointment as its BindingContext, as a row of the
            // series list would.
            Assert.Empty(agenda.SerieInfo.Appointments);
        }

        [Fact]
        public async Task CalendarMarksAHolidayAmongThePreviousMonthsDaysAfterGoingBackAMonth()
        {
            await Login("calendrier");
            var calendar = OnMainThread(() => new CalendarView());
            // Children[0] is the grid's first day cell. It is kept and checked again after each
            // month change.
            var first = (Button)calendar.FindByName<Grid>("DaysContainer").Children[0];
            OnMainThread(() => calendar.CurrentDate = new DateTime(2027, 5, 10));
            // May 2027 begins on a Saturday, so a first cell showing 26 means the grid starts on
            // Monday 26 April.
            await Until(() => first.Text == "26");

            // Avril 2027 commence un jeudi : ses premières cases sont les 29, 30 et 31 mars, le 29 étant le lundi de Pâques.
            Call(calendar, "PreviousMonthButton_OnClicked", calendar, EventArgs.Empty);
            await Until(() => first.Text == "29");
            Assert.Equal(LannoTix.Core.Views.Theme.HolidayColor, first.BackgroundColor);
        }

        [Fact]
        public async Task AgendaCanvasPaintsAnAppointmentWhereItsSlotIsWhenLaidOut()
        {
            await Login("grille");
            // PaintedCanvas keeps the bitmap of its last paint, so the drawing can be checked by
            // pixel.
            var canvas = OnMainThread(() => new PaintedCanvas());

            OnMainThread(() =>
            {
                // The canvas is laid out before it is given the day, so it is painted at this
                // size.
                canvas.Layout(new Rect(0, 0, 400, 1300));
                canvas.AppointmentsInfo = [new AgendaDayModel(DateTime.Today, [At(801, 10, AppointmentStatus.Confirmed)], true, Physician)];
            });

            // 10:00 est à (10 - 7) heures × 2 lignes × 40 du haut de la grille, après la colonne des heures (55).
            var confirmed = Dictionaries.AppointmentStatusBackgroundColor(AppointmentStatus.Confirmed, SlotColor.Blue, false).ToSKColor();
            // Each half hour is one row of 40, so the 10:00 box covers 240 to 280, and y 276 falls
            // inside it. y 356 is in the empty 11:00 row. x 75 is past the 55-wide hour column.
            Assert.Equal(confirmed, canvas.Painted.GetPixel(75, 240 + 36));
            Assert.NotEqual(confirmed, canvas.Painted.GetPixel(75, 320 + 36));
        }

        /// <summary>The agenda's canvas, keeping what it painted.</summary>
        private sealed class PaintedCanvas : AgendaCanvas
        {
            /// <summary>
            /// This stays null until the first paint.
            /// </summary>
            public SKBitmap Painted { get; private set; } = null!;

            protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
            {
                base.OnPaintSurface(e);
                // The snapshot is taken after the base class has drawn, and each paint replaces
                // it.
                Painted = SKBitmap.FromImage(e.Surface.Snapshot());
            }
        }

        [Fact]
        public void FullDateCellListsTheMotivesWithTheDictionarysMotiveTemplate()
        {
            // The template is taken from the Application's merged dictionaries, with no page
            // involved.
            var template = (DataTemplate)Session.Application.Resources["AppointmentFullDateCellTemplate"];
            var appointment = At(701, 9, AppointmentStatus.Confirmed);
            appointment.Motives = new List<MotiveAppointmentRelation> { new() { Motive = new Motive { Title = "Lombalgie" } } };

            var cell = (ViewCell)template.CreateContent();
            // The binding context is set after CreateContent, so the cell's bindings resolve
            // against the appointment and its motive relations.
            cell.BindingContext = appointment;

            Assert.Contains("Lombalgie", Find<Label>(cell.View).Select(x => x.Text));
        }
    }
}
