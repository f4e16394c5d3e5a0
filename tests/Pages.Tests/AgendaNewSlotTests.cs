using System.Reflection;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.Views.Layout;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.Agenda;
using LannoTix.Core.Views.Xaml.Agenda.Canvas;
using LannoTix.Core.Views.Xaml.Agenda.NewSlotViews;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Xunit;

using static Pages.Tests.Session;

namespace Pages.Tests
{
    /// <summary>
    /// The agenda's way in to a new slot (NewSlotDispatcher and its forms) and its date bar,
    /// driven through the pages' handlers and gestures on the stand-in phone's main thread; no server.
    /// </summary>
    public class AgendaNewSlotTests
    {
        private static Appointment At(int id, double hour, int day = 0) => new()
        {
            Id = id, Subject = "BERNARD Julie", Status = AppointmentStatus.Confirmed, PhysicianId = Physician,
            StartDateTime = DateTime.Today.AddDays(day).AddHours(hour), EndDateTime = DateTime.Today.AddDays(day).AddHours(hour).AddMinutes(30)
        };

        /// <summary>The agenda of one day per screen, shown from the local store, its grid laid out.</summary>
        private static async Task<(AgendaViewV2 Page, AgendaDayView Day)> Agenda(string user, params object[] rows)
        {
            await Login(user, rows);
            UserSettings.Current.AgendaDayCountPortrait = 1;
            var page = OnMainThread(() => new AgendaViewV2 { Parent = Session.Application });
            var day = page.FindByName<AgendaDayView>("AgendaDay");
            OnMainThread(() => Find<AgendaCanvas>(day).Single().Layout(new Rect(0, 0, 400, 1300)));
            Call(page, "OnAppearing");
            await Until(() => day.AppointmentsInfo?.Any(x => x.Date == DateTime.Today) == true);
            return (page, day);
        }

        /// <summary>A tap (taps: 1) or double tap (2) on the view at (x, y), as its gesture recognizer reports it.</summary>
        private static void Tap(View view, int taps, double x, double y) => OnMainThread(() =>
        {
            var recognizer = view.GestureRecognizers.OfType<TapGestureRecognizer>().Single(t => t.NumberOfTapsRequired == taps);
            typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(recognizer, [view, (Func<IElement?, Point?>)(_ => new Point(x, y))]);
        });

        /// <summary>A double tap on the day's grid at (x, y).</summary>
        private static void DoubleTap(AgendaDayView day, double x, double y) => Tap(Find<AgendaCanvas>(day).Single(), 2, x, y);

        [Fact]
        public async Task ADoubleTapOnAnEmptyCellOpensTheNewSlotChoicesForItsTimeAndPractitioner()
        {
            var (page, day) = await Agenda("case-vide", At(511, 9));

            // 09:00 est le rendez-vous : son panneau, pas de créneau ; 14:00 est vide (7 h × 2 lignes × 40 sous 07:00).
            DoubleTap(day, 75, 170);
            await Until(() => page.FindByName<StackLayout>("ActionsPanel").Count > 0);
            Assert.Empty(page.Navigation.ModalStack);
            DoubleTap(day, 75, 570);

            var modal = Assert.IsType<NavigationPageBase>(Assert.Single(page.Navigation.ModalStack));
            var dispatcher = Assert.IsType<NewSlotDispatcher>(modal.RootPage);
            Assert.Equal(DateTime.Today.AddHours(14), ((NewSlotDispatcherViewModel)dispatcher.BindingContext).DateTime);
            Assert.Equal(Physician, typeof(NewSlotDispatcher).GetField("_userId", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(dispatcher));
        }

        [Fact]
        public async Task ADoubleTapOnTheLineBetweenTwoAppointmentsOpensTheActionsOfOne()
        {
            var (page, day) = await Agenda("bord", At(513, 9), At(514, 9.5));

            // 09:30 (200 sous 07:00) : le bas de la case de 09:00, haute d'un point de plus, et le haut de celle de 09:30.
            DoubleTap(day, 75, 200);
            await Until(() => page.FindByName<StackLayout>("ActionsPanel").Count > 0);

            Assert.Empty(AndroidStandIn.Phone.MainLoop.Crashes);
            Assert.NotEmpty(page.FindByName<StackLayout>("ActionsPanel"));
        }

        [Fact]
        public async Task APatientPickedInTheListKeepsTheTimeAndDurationTyped()
        {
            await Login("choix-patient");
            var tomorrow = DateTime.Today.AddDays(1);
            var page = OnMainThread(() => new NewSlotAddPatientView(tomorrow.AddHours(14), Physician, false));
            var vm = (NewSlotAddPatientViewModel)page.BindingContext;
            Call(page, "OnAppearing");
            await Until(() => vm.Motives != null && !vm.IsBusy);
            OnMainThread(() =>
            {
                Find<FrameTimePicker>(page).Single().Time = new TimeSpan(15, 30, 0);
                Find<FrameEntry>(page).Single(x => x.Placeholder == "Durée du créneau (en min)").Text = "45";
            });

            // « Sélectionner », un patient choisi dans la liste : elle se ferme et la page réapparaît.
            Call(page, "SelectPatientButton_OnClicked", page, EventArgs.Empty);
            var picker = Assert.IsType<LannoTix.Core.Views.Xaml.PatientsView.PatientsListView>(Assert.Single(page.Navigation.ModalStack));
            OnMainThread(() => picker.FindByName<CollectionView>("PatientList").SelectedItem = new Patient { Id = 51, LastName = "PETIT", FirstName = "Louis" });
            await Until(() => vm.IsPatientDefined && page.Navigation.ModalStack.Count == 0);
            Call(page, "OnAppearing");
            await Until(() => !vm.IsBusy);

            Assert.Equal(("PETIT Louis", tomorrow.AddHours(15.5), 45), (vm.PatientName, vm.Date.Add(vm.Time), vm.Duration));
        }

        [Fact]
        public async Task DatesPickedInTheWeekTemplateRecheckTheBankHolidays()
        {
            await Login("semaine-type");
            var page = OnMainThread(() => new AssignWeek(new DateTime(2025, 12, 10, 14, 0, 0), Physician));
            var vm = (AssignWeekViewModel)page.BindingContext;
            Call(page, "OnAppearing");
            await Until(() => vm.BankHolidays != null && !vm.IsBusy);
            Assert.Empty(vm.BankHolidays);

            // La semaine de Noël choisie dans les deux sélecteurs de dates.
            var pickers = Find<DatePicker>(page).ToList();
            OnMainThread(() => pickers[0].Date = new DateTime(2025, 12, 22));
            OnMainThread(() => pickers[1].Date = new DateTime(2025, 12, 28));

            Assert.Equal("25-12-2025", Assert.Single(vm.BankHolidays).DateFormat);
        }

        [Fact]
        public async Task AfterADateTappedInTheDateBarASwipeMovesFromIt()
        {
            var (page, day) = await Agenda("barre-dates");

            // Les cases de la barre font 60 de large, aujourd'hui à gauche : x 510 est dans celle de J+8.
            Tap(page.FindByName<SwipeDateLayout>("SwipeDateLayout"), 1, 510, 30);
            await Until(() => day.AppointmentsInfo.Single().Date == DateTime.Today.AddDays(8));
            Call(page, "AgendaDay_OnSwiped", day, new SwipedEventArgs(null, SwipeDirection.Left));
            await Until(() => day.AppointmentsInfo.Single().Date == DateTime.Today.AddDays(9));

            Assert.Equal(DateTime.Today.AddDays(9), day.AppointmentsInfo.Single().Date);
        }

        [Fact]
        public async Task ASwipeMarksTheDayItShowsAsCurrentAndListsEachDateOnceInTheBar()
        {
            // La barre compte les créneaux libres : un à J+20, un à J+31.
            var (free20, free31) = (At(515, 9, 20), At(516, 9, 31));
            free20.Status = free31.Status = AppointmentStatus.Available;
            var (page, day) = await Agenda("glissement", free20, free31);
            var vm = (AgendaViewModel)page.BindingContext;
            AndroidStandIn.Phone.MainLoop.WaitHandlers(TimeSpan.FromSeconds(5));

            // Le lendemain : la barre reçoit le jour qui lui manque, J+31.
            Call(page, "AgendaDay_OnSwiped", day, new SwipedEventArgs(null, SwipeDirection.Left));
            await Until(() => vm.Dates.Any(x => x.DateTime == DateTime.Today.AddDays(31)));

            var shown = day.AppointmentsInfo.Single();
            Assert.Equal((DateTime.Today.AddDays(1), true, 1), (shown.Date, shown.IsCurrent, vm.Dates.Count(x => x.DateTime == DateTime.Today.AddDays(20))));
        }
    }
}
