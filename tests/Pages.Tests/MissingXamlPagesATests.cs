using System.Reflection;
using LannoTix.Core;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.ViewModels.Agenda;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.Agenda;
using LannoTix.Core.Views.Xaml.Agenda.NewSlotViews;
using LannoTix.Core.Views.Xaml.AppointmentViews;
using Microsoft.Maui.Controls;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Xunit;

namespace Pages.Tests
{
    /// <summary>
    /// The pages whose XAML was missing (issue 8, part a): each built with its view model on the local store
    /// as after a login on the Android stand-in, showing what its code-behind reads, and one handler acting on
    /// its view model. No server: APP_URL names a closed local port, so the syncs fail and the store is kept.
    /// </summary>
    public class MissingXamlPagesATests
    {
        private const string Physician = "8f0c5a52-0000-4000-8000-00000000aa01";

        private static async Task<DateTime> OpenStore(params Appointment[] appointments)
        {
            _ = AppResources.Current;
            Environment.SetEnvironmentVariable("APP_URL", "http://127.0.0.1:9/");
            AndroidStandIn.Essentials.Install();
            App.IsTesting = true;
            MobileUnity.RegisterInstance(DispatchProxy.Create<IFileService, Files>());
            App.RegisterServices();
            UserSettings.Logout();
            var user = Guid.NewGuid().ToString("N");
            UserSettings.Initialize(user);
            UserSettings.Current.OfficePhysicians = new OfficePhysicians { Current = Physician, Physicians = new() };
            UserSettings.Current.AgendaDayCountPortrait = 1;
            await DbAccessor.Current.InitializeDb(user);
            App.RegisterServicesAfterLocals();
            await DbAccessor.Current.InsertAllAsync(appointments);
            return DateTime.Today;
        }

        /// <summary>The app's private files in a folder of the test run.</summary>
        public class Files : DispatchProxy
        {
            private static readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "pages-tests-" + Environment.ProcessId)).FullName;

            protected override object? Invoke(MethodInfo? method, object?[]? args) => method!.Name switch
            {
                "GetFilePath" => Path.Combine(Root, (string)args![^1]!),
                "FileExists" => File.Exists(Path.Combine(Root, (string)args![0]!)),
                "WriteOrCreate" => Write((string)args![0]!, (string)args[1]!),
                "GetFiles" => Directory.GetFiles(Root),
                "GetFileSize" => new FileInfo((string)args![0]!).Length,
                "Delete" => Delete((string)args![0]!),
                "ReadFileContent" => File.ReadAllText(Path.Combine(Root, (string)args![0]!)),
                _ => throw new NotSupportedException(method.Name),
            };

            private static object? Delete(string path)
            {
                File.Delete(Path.Combine(Root, path));
                return null;
            }

            private static object? Write(string name, string content)
            {
                File.WriteAllText(Path.Combine(Root, name), content);
                return null;
            }
        }

        private static Appointment At(int id, int hour, AppointmentStatus status) => new()
        {
            Id = id, Subject = "BERNARD Julie", Status = status, PhysicianId = Physician,
            StartDateTime = DateTime.Today.AddHours(hour), EndDateTime = DateTime.Today.AddHours(hour).AddMinutes(30)
        };

        private static void Call(object page, string handler, params object[] args) =>
            page.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(page, args);

        private static async Task Until(Func<bool> done)
        {
            for (var i = 0; i < 100 && !done(); i++) await Task.Delay(50);
            Assert.True(done());
        }

        [Fact]
        public async Task AgendaShowsTheDayFromTheLocalStoreAndItsActionsOnDoubleTap()
        {
            await OpenStore(At(501, 9, AppointmentStatus.Confirmed), At(502, 10, AppointmentStatus.Available));
            var page = new AgendaViewV2();
            var vm = (AgendaViewModel)page.BindingContext;

            await vm.Initialize();

            var day = page.FindByName<AgendaDayView>("AgendaDay");
            Assert.Equal(new[] { 501, 502 }, day.AppointmentsInfo.Single(x => x.Date == DateTime.Today).Appointments.Select(x => x.Id));
            Assert.NotNull(page.FindByName<LannoTix.Core.Views.Layout.SwipeDateLayout>("SwipeDateLayout"));

            // Double tap on the confirmed appointment: its info is loaded and its status's actions are listed.
            Call(page, "AgendaDay_OnDoubleTapped", day, new LannoTix.Core.Models.Agenda.TimeAppointment(At(501, 9, AppointmentStatus.Confirmed)));
            var actions = page.FindByName<StackLayout>("ActionsPanel");
            await Until(() => actions.Count > 0);
            Assert.Equal(new[] { " Rappel de facturation", " En salle d'attente", " Présent", " Absent", " Annuler" },
                actions.Cast<ButtonIcon>().Select(x => x.Title));
        }

        [Fact]
        public async Task AppointmentEditLoadsTheAppointmentAndAMotiveSetsItsDuration()
        {
            await OpenStore(At(601, 9, AppointmentStatus.Confirmed));
            var page = new AppointmentEdit(601, AppointmentAction.Update);
            var vm = (AppointmentEditViewModel)page.BindingContext;

            await vm.Initialize(601, AppointmentAction.Update, false);

            Assert.Equal("Modifier un rendez-vous", page.Title);
            Assert.NotNull(page.FindByName<Button>("ChooseButton"));
            Assert.NotNull(page.FindByName<Button>("RemoveButton"));
            Call(page, "MotivesAssetsSelectorView_OnMotiveSelected", page, new Motive { UseDuration = true, Duration = 45 });
            Assert.Equal("45", page.FindByName<FrameEntry>("DurationEntry").Text);
        }

        [Fact]
        public async Task NewSlotAddPatientShowsTheNewPatientFormOnItsButton()
        {
            var today = await OpenStore();
            var page = new NewSlotAddPatientView(today.AddHours(11), Physician, false);
            var vm = (NewSlotAddPatientViewModel)page.BindingContext;
            await vm.Initialize(today.AddHours(11), false, Physician);

            Call(page, "NewPatientButton_OnClicked", page, EventArgs.Empty);

            Assert.True(vm.IsNewPatient);
            var form = (StackLayout)page.GetType().GetField("NewPatientGrid", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(page)!;
            Assert.True(form.IsVisible);
        }

        [Fact]
        public async Task SerieInfoGivesTheSeriesDurationToItsAppointments()
        {
            await OpenStore();
            var agenda = new AgendaViewModel();
            agenda.StartSerie();
            var slot = new Appointment { IsNewSerie = true, PhysicianId = Physician, StartDateTime = DateTime.Today.AddHours(14) };
            agenda.UpdateSerie(new LannoTix.Core.Models.Agenda.TimeAppointment(slot));
            var page = new SerieInfoView(agenda.SerieInfo);

            Call(page, "MotivesAssetsSelectorView_OnMotiveSelected", page, new Motive { UseDuration = true, Duration = 40 });

            Assert.Equal(DateTime.Today.AddHours(14).AddMinutes(40), agenda.SerieInfo.Appointments.Single().EndDateTime);
        }

        [Fact]
        public void FullDateCellListsTheMotivesWithTheDictionarysMotiveTemplate()
        {
            _ = AppResources.Current;
            var template = (DataTemplate)Application.Current!.Resources["AppointmentFullDateCellTemplate"];
            var appointment = At(701, 9, AppointmentStatus.Confirmed);
            appointment.Motives = new List<MotiveAppointmentRelation> { new() { Motive = new Motive { Title = "Lombalgie" } } };

            var cell = (ViewCell)template.CreateContent();
            cell.BindingContext = appointment;

            var labels = cell.View.GetVisualTreeDescendants().OfType<Label>().Select(x => x.Text);
            Assert.Contains("Lombalgie", labels);
        }
    }
}
