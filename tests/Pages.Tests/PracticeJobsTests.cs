/*
 * Runs document uploads, patient search, document viewing and cache deletion through view models
 * and services, building a page only where its appearing starts the work or holds the button.
 * Tests that move or open real files first register the Android platform IFileService in
 * MobileUnity, before any view model uses it. The upload tests write a shared file to the temp
 * folder, pass its path to NewDocumentViewModel.Initialize, call Send, and then read the queue
 * from UploadService or UploadRepository.
 */
using LannoTix.Core.Models.Db;
using LannoTix.Core.Repositories;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels.Documents;
using LannoTix.Core.ViewModels.Patients;
using LannoTix.Core.Views.Xaml.Documents;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Enums;
using Xunit;

using static Pages.Tests.Session;

namespace Pages.Tests
{
    /// <summary>
    /// The practice jobs driven through their view models and services as the pages call them.
    /// </summary>
    public class PracticeJobsTests
    {
        [Fact]
        public async Task ADocumentSentFromTheNewDocumentPageIsQueuedAndItsUploadTried()
        {
            await Login("uploads");
            // Les fichiers de l'application (le document y est déplacé, puis lu pour l'envoi).
            MobileUnity.RegisterInstance<IFileService>(new Calnotia.SmsApp.Platforms.Android.Services.FileService());
            // The GUID keeps runs apart; later only the first six characters of the title,
            // "bilan-", are compared.
            var shared = Path.Combine(Path.GetTempPath(), $"bilan-{Guid.NewGuid():N}.pdf");
            await File.WriteAllTextAsync(shared, "bilan");
            var newDocument = new NewDocumentViewModel();
            // No patient is given (null); the second argument is the list of shared paths.
            await newDocument.Initialize(null, [shared]);

            Assert.True(await newDocument.Send());
            // La page des envois en cours : le document attend, son envoi est tenté (pas de serveur ici).
            var page = OnMainThread(() => new CurrentUploadsView { Parent = Session.Application });
            Call(page, "OnAppearing");
            var uploads = MobileUnity.Resolve<UploadService>();
            // Appearing starts the upload attempt; the wait ends once CanSendAll is true, which
            // the tuple below also expects after the failed attempt.
            await Until(() => uploads.CanSendAll);

            var queued = Assert.Single(uploads.Queue);
            // With no server the upload ends in Error but can be retried. Title[..6] throws if the
            // title is shorter than six characters.
            Assert.Equal(("bilan-", UploadStatus.Error, true, true), (queued.Title[..6], queued.UploadStatus, queued.CanRetry, uploads.CanSendAll));
            // The repository holds the same single entry, so the queued upload is also stored.
            Assert.Single(await MobileUnity.Resolve<UploadRepository>().QueueList());
            Assert.Empty(AndroidStandIn.Phone.MainLoop.Crashes);
        }

        [Fact]
        public async Task TwoDocumentsOfTheSameNameAreQueuedEachWithItsOwnContent()
        {
            await Login("homonymes");
            MobileUnity.RegisterInstance<IFileService>(new Calnotia.SmsApp.Platforms.Android.Services.FileService());
            // Deux « bilan.pdf » partagés l'un après l'autre, chacun de son dossier.
            foreach (var content in new[] { "genou", "dos" })
            {
                // Each copy gets its own GUID folder, so both can be named bilan.pdf.
                var shared = Path.Combine(Path.GetTempPath(), $"partage-{Guid.NewGuid():N}", "bilan.pdf");
                Directory.CreateDirectory(Path.GetDirectoryName(shared)!);
                await File.WriteAllTextAsync(shared, content);
                var newDocument = new NewDocumentViewModel();
                await newDocument.Initialize(null, [shared]);
                Assert.True(await newDocument.Send());
            }

            // Chaque envoi en attente lit encore son propre fichier.
            var queue = await MobileUnity.Resolve<UploadRepository>().QueueList();
            // Reading each LocalPath back in queue order shows that neither file overwrote the
            // other.
            Assert.Equal(new[] { "genou", "dos" }, queue.Select(x => File.ReadAllText(x.LocalPath)));
        }

        [Fact]
        public async Task APatientIsFoundByHisNameTypedWithItsAccents()
        {
            await Login("search", new Patient { Id = 41, LastName = "Lefèvre", FirstName = "Hélène" }, new Patient { Id = 42, LastName = "BERNARD", FirstName = "Julie" });
            var patients = new PatientsViewModel();
            await patients.Initialize();

            // The filter combines a full first name with a last-name prefix, both with accents;
            // only the first patient may match.
            patients.TextFilter = "Hélène Lef";
            await patients.Filter();

            Assert.Equal(41, Assert.Single(patients.Patients!).Id);
        }

        [Fact]
        public async Task APatientIsFoundByHisPhoneOnceTheListIsReloaded()
        {
            await Login("telephone", new Patient { Id = 43, LastName = "PETIT", FirstName = "Louis" }, new PhoneNumber { Id = 1, PatientId = 43, Phone = "06 12 34 56 78" });
            var patients = new PatientsViewModel();
            await patients.Initialize();
            // "0612" is the start of the stored number without its spaces, so the search has to
            // ignore spaces in the phone number.
            patients.TextFilter = "0612";
            await patients.Filter();

            // La liste réapparaît (retour de la fiche du patient) : relue du stockage, la recherche refaite.
            await patients.Initialize();
            // The second Initialize then Filter reload the list and repeat the search, and the
            // match must survive the reload.
            await patients.Filter();

            Assert.Equal(43, Assert.Single(patients.Patients!).Id);
        }

        [Fact]
        public async Task ConsulterOpensTheDownloadedDocumentInAViewer()
        {
            await Login("consulter");
            MobileUnity.RegisterInstance<IFileService>(new Calnotia.SmsApp.Platforms.Android.Services.FileService());
            // Un document téléchargé, hors du dossier des données du téléphone (le root-path du FileProvider le couvre).
            var path = Path.Combine(Path.GetTempPath(), $"documents-{Guid.NewGuid():N}", "1-bilan.pdf");
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            await File.WriteAllTextAsync(path, "bilan");

            await new FileViewModel(new PhysicianFile { Id = 1, FileName = "bilan.pdf", LocalPath = path }).VisualizeOrDownload();

            // The last started activity must be a VIEW of a PDF whose content URI is the
            // provider's root prefix followed by the absolute path.
            var viewer = AndroidStandIn.Phone.StartedActivities.Last();
            Assert.Equal(("android.intent.action.VIEW", "application/pdf", "content://com.calnotia.monrdvkine.androidsms.fileprovider/root" + path),
                (viewer.Action, viewer.Type, viewer.Data.ToString()));
        }

        [Fact]
        public async Task TheParametersPageDeletesTheCache()
        {
            await Login("cache");
            var page = OnMainThread(() => new LannoTix.Core.Views.Xaml.Parameters.ParametersView { Parent = Session.Application });
            var button = Find<Microsoft.Maui.Controls.Button>(page).Single(x => x.Text == "Supprimer le cache");
            // The button must be shown before it is clicked; success is reported through the view
            // model's Message.
            Assert.True(IsShown(button));

            OnMainThread(() => ((Microsoft.Maui.Controls.IButtonController)button).SendClicked());
            var viewModel = (LannoTix.Core.ViewModels.Parameters.ParametersViewModel)page.BindingContext;
            await Until(() => viewModel.Message == "Cache supprimé");

            Assert.Equal("Cache supprimé", viewModel.Message);
        }
    }
}
