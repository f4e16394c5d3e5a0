/*
 * Keeps an observable queue of upload items loaded from the upload repository and sends them one
 * at a time while connected. Each sent item moves from PreparingUpload through Uploading to
 * success or error, and its model is saved back to the repository. When a pass ends, CanClean and
 * CanSendAll are recomputed for the UI. Retry puts errored or cancelled items back into
 * PreparingUpload and starts another pass.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Enums;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Repositories;
using LannoTix.Core.ViewModels;
using LannoTix.Core.ViewModels.Documents;

namespace LannoTix.Core.Services;

public class UploadService : PageViewModelBase
{
    /// <summary>
    /// Static flag set after each processed upload; it is not cleared in this class.
    /// </summary>
    public static bool HasNewUpload { get; set; }

    private bool _isUploading;

    public bool IsUploading
    {
        get => _isUploading;
        private set
        {
            if (_isUploading == value) return;
            _isUploading = value;
            RaisePropertyChanged();
        }
    }

    private bool _canSendAll;

    public bool CanSendAll
    {
        get => _canSendAll;
        set
        {
            if (_canSendAll == value) return;
            _canSendAll = value;
            RaisePropertyChanged();
        }
    }

    private bool _canClean;

    public bool CanClean
    {
        get => _canClean;
        set
        {
            if (_canClean == value) return;
            _canClean = value;
            RaisePropertyChanged();
        }
    }

    public bool HasElem => Queue.Any();

    private IFileService _fileService;
    private IConnectivityService _connectivityService;
    /// <summary>
    /// Statuses that make CanSendAll true.
    /// </summary>
    private readonly UploadStatus[] _statusToSend = [UploadStatus.PreparingUpload, UploadStatus.UploadError, UploadStatus.UploadCancel];

    private IFileService FileService => _fileService ??= MobileUnity.Resolve<IFileService>();

    private IConnectivityService ConnectivityService => _connectivityService ??= MobileUnity.Resolve<IConnectivityService>();

    public async Task Initialize()
    {
        var uploadFileModels = await MobileUnity.Resolve<UploadRepository>().QueueList();
        foreach (var uploadFileModel in uploadFileModels)
        {
            // Matching on the model Id keeps repeated Initialize calls from adding the same item
            // twice.
            if (!Queue.Any(x => x.UploadFile.Id == uploadFileModel.Id))
            {
                Queue.Add(new UploadFileViewModel(uploadFileModel));
            }
        }

        // Successful items are removed from the queue before a new pass starts.
        Clean();
        RaisePropertyChanged(() => HasElem);

        await UploadFiles();
    }

    private async Task UploadFiles()
    {
        try
        {
            // A pass already running makes this call return at once.
            if (IsUploading)
            {
                return;
            }

            IsUploading = true;
            // Offline, items stay in PreparingUpload until a later call.
            if (!ConnectivityService.IsConnected)
            {
                return;
            }

            while (true)
            {
                // Each iteration moves one item out of PreparingUpload, so the loop ends once none
                // are left.
                if (Queue.All(x => x.UploadFile.UploadStatus != UploadStatus.PreparingUpload))
                {
                    return;
                }

                var documentService = MobileUnity.Resolve<IDocumentWebService>();
                var fileViewModel = Queue.First(x => x.UploadFile.UploadStatus == UploadStatus.PreparingUpload);

                fileViewModel.UploadStatus = UploadStatus.Uploading;

                // A missing local file is marked as an error and skipped, without a repository
                // update.
                if (!FileService.FileExists(fileViewModel.LocalPath))
                {
                    fileViewModel.UploadStatus = UploadStatus.UploadError;
                    continue;
                }

                // The returned file info is used only when the service reports success.
                var fileInfo = await documentService.Upload(fileViewModel);
                var model = fileViewModel.UploadFile;
                if (documentService.IsSuccess)
                {
                    fileViewModel.UploadStatus = UploadStatus.UploadSuccess;
                    model.RemoteId = fileInfo.Id;
                    model.LocalSize = FileService.GetFileSize(model.LocalPath);
                }
                else
                {
                    fileViewModel.UploadStatus = UploadStatus.UploadError;
                }

                // The model is persisted for both success and error outcomes.
                await MobileUnity.Resolve<UploadRepository>().Update(model);
                HasNewUpload = true;
            }
        }
        finally
        {
            // Runs in finally, so the flags are also recomputed after an early return or an
            // exception.
            CanClean = Queue.Any(x => x.UploadStatus == UploadStatus.UploadSuccess);
            CanSendAll = Queue.Any(x => _statusToSend.Contains(x.UploadStatus));
            IsUploading = false;
        }
    }

    public ObservableCollection<UploadFileViewModel> Queue { get; } = [];

    public void Clean()
    {
        // ToArray takes a copy, since removing from Queue while enumerating it would throw.
        foreach (var item in Queue.Where(x => x.UploadStatus == UploadStatus.UploadSuccess).ToArray())
        {
            Queue.Remove(item);
        }

        RaisePropertyChanged(() => HasElem);
        CanClean = false;
    }

    public async Task Retry()
    {
        var errorFiles = Queue.Where(x => x.UploadStatus is UploadStatus.UploadError or UploadStatus.UploadCancel).ToArray();
        foreach (var file in errorFiles)
        {
            await ResetFile(file);
        }

        await UploadFiles();
    }

    public async Task Retry(UploadFileViewModel uploadFileViewModel)
    {
        await ResetFile(uploadFileViewModel);
        await UploadFiles();
    }

    private static async Task ResetFile(UploadFileViewModel uploadFileViewModel)
    {
        // UploadFiles selects items by the model's status, so the model is set here as well as the
        // view model.
        uploadFileViewModel.UploadStatus = uploadFileViewModel.UploadFile.UploadStatus = UploadStatus.PreparingUpload;
        uploadFileViewModel.Progress = 0;
        await MobileUnity.Resolve<UploadRepository>().Update(uploadFileViewModel.UploadFile);
    }
}
