using System.Threading.Tasks;
using LannoTix.Core.Interfaces.Sync;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Enums;

namespace LannoTix.Core.ViewModels.Sync
{
    /// <summary>
    /// Sync View Model
    /// </summary>
    /// <seealso cref="ViewModelBase" />
    public class UploadDataFilesViewModel : ViewModelBase
    {
        private readonly IUploadDataFilesService _service;
        private bool _isUploading;
        private string _message;
        private double _progress;

        /// <summary>
        /// Gets or sets the is uploading.
        /// </summary>
        /// <value>
        /// The is uploading.
        /// </value>
        public bool IsUploading
        {
            get => _isUploading;
            set
            {
                if (_isUploading == value)
                    return;
                _isUploading = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message
        {
            get => _message;
            set
            {
                if (string.Equals(_message, value, System.StringComparison.Ordinal))
                    return;
                _message = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// Gets or sets the progress.
        /// </summary>
        /// <value>
        /// The progress.
        /// </value>
        public double Progress
        {
            get => _progress;
            set
            {
                if (_progress == value)
                    return;
                _progress = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UploadDataFilesViewModel" /> class.
        /// </summary>
        public UploadDataFilesViewModel()
        {
            _service = MobileUnity.Resolve<IUploadDataFilesService>();
            
            // The current upload state is read first so a page opened during an upload shows it in
            // progress rather than idle.
            IsUploading = _service.IsUploading;
            Progress = _service.CurrentProgress;
            // The service's events keep this view model alive for as long as the service exists,
            // because no handler is ever detached.
            _service.UploadMessage += ServiceOnUploadMessage;
            _service.UploadProgress += ServiceOnUploadProgress;
            _service.UploadStatus += ServiceOnUploadStatus;
        }



        /// <summary>
        /// Service events may come from a worker thread, so bound properties are only set on the
        /// main thread.
        /// </summary>
        private void ServiceOnUploadProgress(object sender, double e)
        {
            App.InvokeOnMainThread(() => Progress = e);
        }

        private void ServiceOnUploadMessage(object sender, string e)
        {
            App.InvokeOnMainThread(() => Message = e);
        }

        private void ServiceOnUploadStatus(object sender, UploadStatus e)
        {
            App.InvokeOnMainThread(() =>
            {
                // Only Done, Error and NoCompatibleDataFileFound end an upload; every other status
                // counts as still uploading.
                IsUploading = e != UploadStatus.Done && e != UploadStatus.Error && e != UploadStatus.NoCompatibleDataFileFound;
            });
        }


        /// <summary>
        /// Uploads the files.
        /// </summary>
        /// <returns></returns>
        public async Task Upload()
        {
            await _service.UploadFiles();
        }
    }
}
