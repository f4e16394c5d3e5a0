using System.Reflection;
using AndroidStandIn;
using LannoTix.Core;
using LannoTix.Core.Converters;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.ViewModels.Prescriptions;
using LannoTix.Core.Views.Cells;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.AppointmentViews;
using LannoTix.Core.Views.Xaml.PrescriptionViews;
using Microsoft.Maui.Controls;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Xunit;

namespace Pages.Tests
{
    /// <summary>
    /// The three pages the first commit named but lacked (issue 6): each built as its caller builds it,
    /// on the stand-in phone's main thread and the local store after a login; no server (APP_URL names
    /// a closed local port).
    /// </summary>
    public class MissingPagesTests
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "missing-pages-" + Environment.ProcessId);

        [Fact]
        public async Task NewAppointmentShowsThePatientAndTheChosenSlotsUntilRemoved()
        {
            await Login("rdv");
            await DbAccessor.Current.InsertAllAsync(new object[]
            {
                new Patient { Id = 31, LastName = "BERNARD", FirstName = "Julie" },
                new PhysicianPatientRelation { PatientId = 31, PhysicianId = "amartin" },
                new Appointment { Id = 901, Status = AppointmentStatus.Available, StartDateTime = DateTime.Today.AddDays(1).AddHours(9) },
                new Appointment { Id = 902, Status = AppointmentStatus.Available, StartDateTime = DateTime.Today.AddDays(1).AddHours(10) }
            });
            var page = OnMainThread(() => new NewAppointment(31, false));
            var viewModel = (NewAppointmentViewModel)page.BindingContext;

            OnMainThread(() => Call(page, "OnAppearing"));
            await Until(() => viewModel.AppointmentGroups.Count == 1);
            Assert.Contains(Find<Label>(page), x => x.Text == "BERNARD Julie");

            // Le choix fait dans SelectSlotModalView : un créneau coché puis validé.
            viewModel.AppointmentGroups[0].Appointments[1].IsSelected = true;
            OnMainThread(viewModel.UpdateSelectedSlots);
            var slots = page.FindByName<StackLayout>("SelectedSlotsLayout");
            Assert.Contains(Find<Label>(Assert.IsType<AppointmentDayCell>(Assert.Single(slots.Children))), x => x.Text == "10:00 ");
            Assert.Equal(new[] { "902" }, viewModel.NewRdvModel.Slots);

            OnMainThread(() => Call(page, "ClearSlotsButton_OnClicked", page, EventArgs.Empty));
            Assert.Empty(slots.Children);
            Assert.Null(viewModel.NewRdvModel.Slots);
        }

        [Fact]
        public async Task PrescriptionEditShowsThePrescriptionAndItsPrescriberUntilRemoved()
        {
            await Login("ordonnance");
            await DbAccessor.Current.InsertAllAsync(new object[]
            {
                new Prescriber { Id = 12, LastName = "DUPONT", FirstName = "Jean" },
                new Prescription { Id = 7, PatientId = 31, Title = "Rééducation genou", PrescriberId = 12 }
            });
            var page = OnMainThread(() => new PrescriptionEditView(7));

            OnMainThread(() => Call(page, "OnAppearing"));
            await Until(() => page.Title == "Rééducation genou");
            Assert.Contains(Find<FrameEntry>(page), x => x.Text == "Rééducation genou");
            var prescriber = Find<Label>(page).Single(x => x.Text == "DUPONT Jean");
            Assert.True(IsShown(prescriber));

            OnMainThread(() => Call(page, "CancelPrescriberButton_OnClicked", page, EventArgs.Empty));
            Assert.False(IsShown(prescriber));
            Assert.True(IsShown(Find<Label>(page).Single(x => x.Text == "Aucun prescripteur sélectionné.")));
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
            var host = new ContentPage { Content = view };

            var boxes = Find<CheckBoxLabel>(view).ToList();
            Assert.Equal(new[] { "Genou", "Dos" }, boxes.Select(x => x.Text));
            OnMainThread(() => boxes[1].IsToggled = true);
            Assert.Equal(new[] { false, true }, selector.Prescriptions.Select(x => x.IsSelected));

            OnMainThread(() => Call(view, "NewPrescriptionButton_OnClicked", view, EventArgs.Empty));
            var edit = Assert.IsType<PrescriptionEditView>(Assert.Single(host.Navigation.ModalStack));
            OnMainThread(() => Call(edit, "OnAppearing"));
            Assert.True(selector.IsNewPrescription);
        }

        private static async Task Login(string user)
        {
            Essentials.Install();
            // Le convertisseur que l'App.xaml de l'application déclare en ligne.
            AppResources.Current.Resources.TryAdd("EnumToBoolConverter", new EnumToBoolConverter());
            Environment.SetEnvironmentVariable("APP_URL", "http://127.0.0.1:9/");
            App.IsTesting = true;
            MobileUnity.RegisterInstance<IFileService>(new Files(Path.Combine(Root, user)));
            App.RegisterServices();
            UserSettings.Logout();
            UserSettings.Initialize(user);
            UserSettings.Current.OfficePhysicians = new OfficePhysicians { Current = "amartin", Physicians = new() };
            await DbAccessor.Current.InitializeDb(user);
            App.RegisterServicesAfterLocals();
        }

        private static void Call(object target, string handler, params object[] args) =>
            target.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, args.Select(x => x.GetType()).ToArray())!.Invoke(target, args);

        private static T OnMainThread<T>(Func<T> create)
        {
            T result = default!;
            Phone.MainLoop.Invoke(() => result = create());
            return result;
        }

        private static void OnMainThread(Action action) => Phone.MainLoop.Invoke(action);

        private static async Task Until(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                await Task.Delay(50);
        }

        private static IEnumerable<T> Find<T>(Element root) => root.GetVisualTreeDescendants().OfType<T>();

        private static bool IsShown(Element element) =>
            element is not VisualElement visual || visual.IsVisible && (element.Parent is null || IsShown(element.Parent));

        /// <summary>The device's private files (one folder, plain files).</summary>
        private sealed class Files(string root) : IFileService
        {
            public string GetFilePath(string filename) => Path.Combine(Directory.CreateDirectory(root).FullName, filename);
            public string GetFilePath(string folder, string filename) => Path.Combine(GetFilePath(folder), filename);
            public IEnumerable<string> GetFiles(string path) => Directory.GetFiles(GetFilePath(path ?? string.Empty));
            public void Move(string from, string to) => File.Move(from, to, true);
            public long GetFileSize(string path) => new FileInfo(path).Length;
            public void WriteOrCreate(string filename, string content) => File.WriteAllText(GetFilePath(filename), content);
            public string ReadFileContent(string filename) => File.ReadAllText(GetFilePath(filename));
            public Task<string> ReadFileContentAsync(string fileName) => File.ReadAllTextAsync(GetFilePath(fileName));
            public bool FileExists(string filename) => File.Exists(GetFilePath(filename));
            public void Delete(string fileName) => File.Delete(GetFilePath(fileName));
            public string CypherString(string value) => throw new NotSupportedException();
            public string DecypherString(string value) => throw new NotSupportedException();
            public void PreviewFile(string fileName, string path) => throw new NotSupportedException();
            public Task<Stream> OpenAsync(FileAccess fileAccess, string fullPath, CancellationToken cancellationToken) => throw new NotSupportedException();
        }
    }
}
