/*
 * Shows a single document. Initialize first fills the page from the local repository through
 * SetFile. It then refreshes the repository and, only if that refresh succeeds, runs SetFile again
 * so the page shows the updated record. SetFile builds a FileViewModel, loads the linked patient
 * when there is one, picks the title, and marks the file as refreshing while a download for it is
 * unfinished. The download progress handler subscribed in the constructor later clears that flag,
 * and it stores the local path when the download succeeds.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using System.Threading.Tasks;
using LannoTix.Core.Interfaces.WebServices;

namespace LannoTix.Core.ViewModels.Documents
{
    /// <summary>
    /// Documents Details View Model
    /// </summary>
    public class DocumentDetailsViewModel : PageViewModelBase
    {
        #region Properties

        /// <summary>
        /// Document Repository
        /// </summary>
        private DocumentRepository _documentRepository;

        /// <summary>
        /// Download Service
        /// </summary>
        private IDownloadService _downloadService;

        /// <summary>
        /// File Service
        /// </summary>
        private IFileService _fileService;

        /// <summary>
        /// The current document id
        /// </summary>
        private int _documentId;

        /// <summary>
        /// Backing field for PatientRepository below; it stays null until the first access.
        /// </summary>
        private PatientRepository _patientRepository;

        /// <summary>
        /// Each of these accessors resolves its dependency through MobileUnity on first access and
        /// keeps it in the backing field, so later accesses reuse that instance.
        /// </summary>
        private DocumentRepository DocumentRepository => _documentRepository ?? (_documentRepository = MobileUnity.Resolve<DocumentRepository>());

        private PatientRepository PatientRepository => _patientRepository ?? (_patientRepository = MobileUnity.Resolve<PatientRepository>());

        private IDownloadService DownloadService => _downloadService ?? (_downloadService = MobileUnity.Resolve<IDownloadService>());

        private IFileService FileService => _fileService ?? (_fileService = MobileUnity.Resolve<IFileService>());

        private FileViewModel _fileViewModel;

        public FileViewModel FileViewModel
        {
            get => _fileViewModel;
            set
            {
                // Reassigning the same instance raises nothing; SetFile always builds a new
                // FileViewModel, so each successful SetFile call raises this notification.
                if (Equals(_fileViewModel, value))
                {
                    return;
                }
                _fileViewModel = value;
                RaisePropertyChanged(nameof(FileViewModel));
            }
        }

        private string _title;

        public string Title
        {
            get => _title;
            set
            {
                // Ordinal comparison, so a change of letter case alone counts as a change, and
                // null equals only null.
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }


        private bool _isPatient;

        public bool IsPatient
        {
            get => _isPatient;
            set
            {
                if (_isPatient == value)
                {
                    return;
                }
                _isPatient = value;
                RaisePropertyChanged(nameof(IsPatient));
            }
        }

        private Patient _patient;

        public Patient Patient
        {
            get => _patient;
            set
            {
                if (Equals(_patient, value))
                {
                    return;
                }
                _patient = value;
                RaisePropertyChanged(nameof(Patient));
            }
        }

        #endregion

        #region Constructors

        public DocumentDetailsViewModel()
        {
           
            // Subscribes to the shared notifier so that a download finishing while this page is
            // open still updates FileViewModel; the handler ignores events for other documents.
            DownloadProgressNotifier.DownloadProgressEvent += OnDownloadProgressEvent;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Task to initialize the viewmodel
        /// </summary>
        public async Task Initialize(int documentId)
        {
            // Kept for DeleteRemote, which sends this single id to the web service.
            _documentId = documentId;
            // First pass uses the local data, so the page is filled before the repository refresh
            // completes.
            await SetFile(documentId);

            var result = await DocumentRepository.Refresh();
            // When the refresh fails, the values from the first pass stay on the page.
            if (!result.IsSuccess)
            {
                return;
            }
            await SetFile(documentId);
        }

        /// <summary>
        /// Set the file
        /// </summary>
        private async Task SetFile(int documentId)
        {
            var file = await DocumentRepository.One(documentId);
            // An id not found in the repository leaves every property as it was.
            if (file == null)
            {
                return;
            }
            FileViewModel = new FileViewModel(file);

            // Only a PatientId above zero counts as a linked patient; this is the one place in the
            // shown code that sets IsPatient, and it only ever sets it to true.
            if (file.PatientId > 0)
            {
                IsPatient = true;
                Patient = await PatientRepository.OnePatient((int)file.PatientId);
            }
            // Falls back to the file name when the title is null or empty. For example, a
            // FileViewModel with an empty Title and a FileName of "scan.pdf" gives the title
            // "scan.pdf".
            Title = string.IsNullOrEmpty(FileViewModel.Title) ? file.FileName : FileViewModel.Title;

            // Runs last because SetDownloadStatus writes to the FileViewModel created above.
            SetDownloadStatus(file);
        }

        /// <summary>
        /// Delete Remote
        /// </summary>
        public async Task<bool> DeleteRemote()
        {
            // The web service is resolved on each call and is not cached in a field.
            var docWebservice = MobileUnity.Resolve<IDocumentWebService>();
            // A false result returns before anything local is touched, so the local copy is kept
            // when the remote delete fails.
            if (!await docWebservice.Delete(new[] { _documentId }))
            {
                return false;
            }
            await DeleteLocally();
            return true;
        }

        /// <summary>
        /// Delete Locally
        /// </summary>
        public Task DeleteLocally()
        {
            return FileViewModel.DeleteLocal();
        }

        #endregion

        #region Private Methods

        private void OnDownloadProgressEvent(int id, DownloadInfo info)
        {
            // Only finished downloads, Successful or Failed, go past this switch; Pending and any
            // other status return here.
            switch (info.DownloadStatus)
            {
                case DownloadStatus.Successful:
                case DownloadStatus.Failed:
                    break;
                case DownloadStatus.Pending:
                default:
                    return;
            }

            // With FileViewModel still null, the null-conditional gives null and the comparison
            // returns early, just as it does for downloads of other documents.
            if (info.DownloadId != FileViewModel?.File.Id)
            {
                return;
            }

            if (info.DownloadStatus == DownloadStatus.Successful)
            {
                // Only a successful download records a final path; a failed one only clears the
                // refreshing flag below.
                FileViewModel.SetLocalPath(info.FinalPath);
            }
            FileViewModel.IsRefreshing = false;
        }

        /// <summary>
        /// SetDownloadStatus
        /// </summary>
        private void SetDownloadStatus(PhysicianFile file)
        {
            // Takes the first progress entry whose DownloadId matches this file's Id; with no
            // entry, IsRefreshing is left as it is.
            var info = DownloadService.ProgressList().FirstOrDefault(x => x.DownloadId == file.Id);
            if (info == null)
            {
                return;
            }
            // Only unfinished downloads set IsRefreshing; OnDownloadProgressEvent clears it once
            // the download ends.
            switch (info.DownloadStatus)
            {
                case DownloadStatus.Successful:
                case DownloadStatus.Failed:
                    return;
                case DownloadStatus.Pending:
                default:
                    FileViewModel.IsRefreshing = true;
                    break;
            }
        }

        #endregion
    }
}
