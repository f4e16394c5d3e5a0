/*
 * Opens the new-document page and answers its picker buttons from Phone.Picks, a queue the tests
 * fill before tapping; a null entry is a pick that returns no file. Open builds the page with the
 * application as its parent, runs OnAppearing through Call and, when a patient id is given, waits
 * until that patient is selected. Tap presses the single button with a given label. PhoneFile
 * writes a temporary file whose path is queued as the picked file.
 */
using AndroidStandIn;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Documents;
using LannoTix.Core.Views.Xaml.Documents;
using Microsoft.Maui.Controls;
using Xunit;

using static Pages.Tests.Session;

namespace Pages.Tests
{
    /// <summary>
    /// The new-document page's buttons, answered by the phone's pickers with the files the user chooses (Phone.Picks).
    /// </summary>
    public class PickerTests
    {
        static async Task<(NewDocumentView Page, NewDocumentViewModel ViewModel)> Open(int? patientId = null)
        {
            var page = OnMainThread(() => new NewDocumentView(false, patientId) { Parent = Session.Application });
            Call(page, "OnAppearing");
            var viewModel = (NewDocumentViewModel)page.BindingContext;
            // With no patient id the condition is true at once, so Open returns without waiting.
            await Until(() => patientId == null || viewModel.SelectPatient.SelectedPatient != null);
            return (page, viewModel);
        }

        static void Tap(Page page, string text) => OnMainThread(() => Find<Button>(page).Single(b => b.Text == text).SendClicked());

        static string PhoneFile(string name, string content)
        {
            // The GUID prefix keeps files from different tests apart, while the name still ends
            // with the given file name; the photo test relies on this with EndsWith.
            var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}-{name}");
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public async Task AFilePickedForAPatientIsCopiedIntoTheCacheAndShown()
        {
            await Login("picks", new Patient { Id = 51, LastName = "BERNARD", FirstName = "Julie" });
            var (page, viewModel) = await Open(51);

            Phone.Picks.Enqueue(PhoneFile("ordonnance.pdf", "%PDF-1.4 ordonnance"));
            Tap(page, "Ajouter un fichier");
            await Until(() => viewModel.HasFile);

            // The tuple checks three things at once: the patient is kept, the file is shown as an
            // icon, and its copy sits directly in the cache directory.
            Assert.Equal((51, true, Microsoft.Maui.Storage.FileSystem.CacheDirectory), (viewModel.SelectPatient.SelectedPatient!.Id, viewModel.IsIcon, Path.GetDirectoryName(viewModel.FileData.Path)));
            Assert.Equal("%PDF-1.4 ordonnance", await File.ReadAllTextAsync(viewModel.FileData.Path));
        }

        [Fact]
        public async Task ACancelledPhotoAddsNothingAndTheNextPhotoTakenIsAdded()
        {
            await Login("camera");
            Phone.Grant("CAMERA");
            var (page, viewModel) = await Open();

            // The first tap consumes the null entry and leaves the photo queued; Count falling to
            // 1 shows that the first pick was taken, and HasFile must still be false.
            Phone.Picks.Enqueue(null);
            Phone.Picks.Enqueue(PhoneFile("seance.jpg", "jpeg"));
            Tap(page, "Prendre une photo");
            await Until(() => Phone.Picks.Count == 1);
            Assert.False(viewModel.HasFile);

            // The second tap takes the queued photo, which must be added as an image named after
            // the file.
            Tap(page, "Prendre une photo");
            await Until(() => viewModel.HasFile);
            Assert.True(viewModel.IsImage);
            Assert.EndsWith("seance.jpg", viewModel.FileData.Filename);
            Assert.Empty(Phone.MainLoop.Crashes);
        }
    }
}
