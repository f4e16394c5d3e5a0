/*
 * Checks whether a bridge engine for the practice software can read patient data and, if it
 * cannot, whether the needed OLE DB and ODBC drivers are present, then turns the result into bound
 * flags, a title and a text for the view. Initialize probes on a worker thread into the _detected
 * fields and only afterwards copies them to the notifying properties. InstallDriver starts a
 * driver download through the bridge service and tracks its progress events. On completion it
 * detaches its handlers and runs the retry action given to the constructor. Uploading data files
 * is handed to a child UploadDataFilesViewModel.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Sync;
using LannoTix.Core.Models.Bridge;
using LannoTix.Core.Models.Enums;
using System;
using System.Threading.Tasks;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Enums;

namespace LannoTix.Core.ViewModels.Sync
{
    public class SyncVerificationViewModel : ViewModelBase
    {
        /// <summary>
        /// The _detected fields are filled on a worker thread in Initialize; the bound properties
        /// are only set afterwards, back on the caller's context.
        /// </summary>
        private bool _detectedHasDriver;
        /// <summary>
        /// None of the detected fields is reset at the start of Initialize, so a later run keeps
        /// earlier values wherever its path does not assign them. For example, a run whose read
        /// succeeds returns before the OLE DB and ODBC checks.
        /// </summary>
        private bool _detectedCanReadData;
        private bool _detectedHasOledbDrivers;
        private bool _detectedHasOdbcDrivers;
        private string _error;
        /// <summary>
        /// Run by Retry and after each driver download completes, to restart the whole check.
        /// </summary>
        private readonly Func<Task> _retryAction;
        /// <summary>
        /// Written on the worker thread in Initialize and read afterwards to name the software and
        /// to choose the Vega branch.
        /// </summary>
        private SoftwareSource _softwareSource;
        /// <summary>
        /// The fields below back the bound properties and are only written through their setters
        /// so that change notifications are raised.
        /// </summary>
        private bool _hasDriver;
        private bool _canReadData;
        private bool _showDownloadButton;
        private bool _showUploadButton;
        private bool _isSuccess;
        private bool _isDownloading;
        /// <summary>
        /// Raw fraction from the bridge service's progress event; the percent property holds it
        /// times 100, truncated.
        /// </summary>
        private double _downloadProgess;
        private int _downloadProgessPercent;
        private string _title;
        private string _text;
        private string _softwareMessage;
        private UploadDataFilesViewModel _uploadViewModel;
        private bool _hasOledbDrivers;
        private bool _hasOdbcDrivers;

        public bool HasDriver
        {
            get => _hasDriver;
            set
            {
                if (_hasDriver == value)
                    return;
                _hasDriver = value;
                RaisePropertyChanged();
            }
        }

        public bool CanReadData
        {
            get => _canReadData;
            set
            {
                if (_canReadData == value)
                    return;
                _canReadData = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowDownloadButton
        {
            get => _showDownloadButton;
            set
            {
                if (_showDownloadButton == value)
                    return;
                _showDownloadButton = value;
                RaisePropertyChanged();
            }
        }

        public bool ShowUploadButton
        {
            get => _showUploadButton;
            set
            {
                if (_showUploadButton == value)
                    return;
                _showUploadButton = value;
                RaisePropertyChanged();
            }
        }

        public bool IsSuccess
        {
            get => _isSuccess;
            set
            {
                if (_isSuccess == value)
                    return;
                _isSuccess = value;
                RaisePropertyChanged();
            }
        }

        public bool IsDownloading
        {
            get => _isDownloading;
            set
            {
                if (_isDownloading == value)
                    return;
                _isDownloading = value;
                RaisePropertyChanged();
            }
        }

        public double DownloadProgess
        {
            get => _downloadProgess;
            set
            {
                if (_downloadProgess == value)
                    return;
                _downloadProgess = value;
                RaisePropertyChanged();
            }
        }

        public int DownloadProgessPercent
        {
            get => _downloadProgessPercent;
            set
            {
                if (_downloadProgessPercent == value)
                    return;
                _downloadProgessPercent = value;
                RaisePropertyChanged();
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                    return;
                _title = value;
                RaisePropertyChanged();
            }
        }

        public string Text
        {
            get => _text;
            set
            {
                if (string.Equals(_text, value, StringComparison.Ordinal))
                    return;
                _text = value;
                RaisePropertyChanged();
            }
        }

        public string SoftwareMessage
        {
            get => _softwareMessage;
            set
            {
                if (string.Equals(_softwareMessage, value, StringComparison.Ordinal))
                    return;
                _softwareMessage = value;
                RaisePropertyChanged();
            }
        }

        public UploadDataFilesViewModel UploadViewModel
        {
            get => _uploadViewModel;
            set
            {
                if (Equals(_uploadViewModel, value))
                    return;
                _uploadViewModel = value;
                RaisePropertyChanged();
            }
        }

        public bool HasOledbDrivers
        {
            get => _hasOledbDrivers;
            set
            {
                if (_hasOledbDrivers == value)
                    return;
                _hasOledbDrivers = value;
                RaisePropertyChanged();
            }
        }

        public bool HasOdbcDrivers
        {
            get => _hasOdbcDrivers;
            set
            {
                if (_hasOdbcDrivers == value)
                    return;
                _hasOdbcDrivers = value;
                RaisePropertyChanged();
            }
        }

        public SyncVerificationViewModel(Func<Task> retryAction)
        {
            _retryAction = retryAction;
            // The child view model subscribes to the upload service's events in its own
            // constructor and starts from the service's current IsUploading and progress values.
            UploadViewModel = MobileUnity.Resolve<UploadDataFilesViewModel>();
        }

        public async Task Initialize()
        {
            // IsRefreshing stays true for the whole check and is cleared in the finally block even
            // when a bridge call throws.
            IsRefreshing = true;
            try
            {
                // Cleared first so that a rerun does not keep showing an earlier success while
                // probing.
                IsSuccess = false;

                //Check drivers

                await Task.Run(() =>
                {
                    var bridgeService = MobileUnity.Resolve<IBridgeService>();
                    var engine = bridgeService.GetEngineService();
                    // With no engine the probe stops early. The detected fields and
                    // _softwareSource keep their earlier values, and only SoftwareMessage is set.
                    if (engine == null)
                    {
                        SoftwareMessage = "Aucun logiciel trouvé";
                        return;
                    }

                    _softwareSource = engine.SoftwareSource;
                    // _error receives the engine's explanation and is only reported when reading
                    // fails.
                    _detectedCanReadData = engine.CanReadPatientData(out _error);
                    // A successful read implies a usable driver, so driver detection is skipped.
                    if (_detectedCanReadData)
                    {
                        _detectedHasDriver = true;
                        return;
                    }

                    switch (_softwareSource)
                    {
                        case SoftwareSource.Vega:
                        case SoftwareSource.Kine4000:
                            _detectedHasOledbDrivers = bridgeService.HasOledbDrivers();
                            _detectedHasOdbcDrivers = bridgeService.HasOdbcDrivers();
                            // Both driver kinds are needed: OLE DB present but ODBC missing gives
                            // false.
                            _detectedHasDriver = _detectedHasOledbDrivers && _detectedHasOdbcDrivers;
                            break;
                        // KineMax needs no extra drivers, so a failed read there is treated as a
                        // read error rather than a missing driver.
                        case SoftwareSource.KineMax:
                            _detectedHasDriver = true;
                            break;
                    }
                });

                //Display status
                SetSoftwareName(_softwareSource);
                HasOdbcDrivers = _detectedHasOdbcDrivers;
                HasOledbDrivers = _detectedHasOledbDrivers;

                HasDriver = _detectedHasDriver;
                // This value is overwritten in both branches below. The download button ends up
                // visible only when drivers are missing and the software is Vega.
                ShowDownloadButton = !HasDriver;
                // Missing drivers for Kine4000 do not enter this branch; they fall to the
                // read-error path with the upload button. For example, Kine4000 with OLE DB but no
                // ODBC gives HasDriver false, CanReadData false, IsSuccess false and the title
                // Erreur de lecture.
                if (!HasDriver && _softwareSource == SoftwareSource.Vega)
                {
                    Title = " Composants supplémentaires requis";
                    Text = "Afin de lire les données de votre logiciel, " + Global.AppName +
                           " a besoin d'installer des composants supplémentaires. Veuillez télécharger et installer les composants requis avant de recommencer. " +
                           Global.AppName + " installera 2 composants. Un redémarrage peut-être nécessaire.";
                    ShowDownloadButton = true;
                }
                else
                {
                    ShowDownloadButton = false;
                    CanReadData = _detectedCanReadData;
                    // A successful read also sets the detected driver flag, so on a run that reads
                    // data IsSuccess matches CanReadData.
                    IsSuccess = HasDriver && CanReadData;

                    //Access data
                    if (!CanReadData)
                    {
                        Title = " Erreur de lecture";
                        Text = "Données inaccessibles";

                        //Show upload button
                        ShowUploadButton = true;
                        // The failure is passed to LogHelper with the engine's error text. Nothing
                        // in this class sets ShowUploadButton back to false.
                        await LogHelper.ReportErrorOrSave("Data access error", $"Can't read data : {_error}", true);
                    }
                }
            }
            finally
            {
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Only the three known sources set a message. The combined Vega | Kine4000 value and any
        /// other value leave SoftwareMessage as it was, such as Aucun logiciel trouvé from a run
        /// with no engine.
        /// </summary>
        private void SetSoftwareName(SoftwareSource softwareSource)
        {
            switch (softwareSource)
            {
                case SoftwareSource.Vega:
                    SoftwareMessage = "Logiciel trouvé : Véga";
                    break;
                case SoftwareSource.Kine4000:
                    SoftwareMessage = "Logiciel trouvé : Kiné 4000";
                    break;
                case SoftwareSource.KineMax:
                    SoftwareMessage = "Logiciel trouvé : KinéMax";
                    break;
                case SoftwareSource.Vega | SoftwareSource.Kine4000:
                    break;
            }
        }

        /// <summary>
        /// Handlers are attached before the download starts so that early progress and completion
        /// events are caught. isOledb picks which of the two drivers to fetch, so getting both
        /// takes two calls.
        /// </summary>
        public void InstallDriver(bool isOledb)
        {
            var bridgeService = MobileUnity.Resolve<IBridgeService>();

            IsDownloading = true;
            ShowDownloadButton = false;
            bridgeService.DownloadProgress += BridgeServiceOnDownloadProgress;
            bridgeService.DownloadCompleted += BridgeServiceOnDownloadCompleted;

            if (isOledb)
            {
                bridgeService.DownloadOledbDriver();
            }
            else
            {
                bridgeService.DownloadOdbcDriver();
            }
        }

        /// <summary>
        /// Returns the retry action's task so the caller can await the rerun.
        /// </summary>
        public Task Retry()
        {
            return _retryAction();
        }

        /// <summary>
        /// Runs as an async void event handler. It restores the download button, detaches both
        /// handlers, then reruns the whole check through the retry action.
        /// </summary>
        private async void BridgeServiceOnDownloadCompleted(object sender, EventArgs e)
        {
            IsDownloading = false;
            ShowDownloadButton = true;

            var bridgeService = MobileUnity.Resolve<IBridgeService>();
            bridgeService.DownloadProgress -= BridgeServiceOnDownloadProgress;
            bridgeService.DownloadCompleted -= BridgeServiceOnDownloadCompleted;

            //Relaunch the entire process
            if (_retryAction != null)
                await _retryAction();
        }

        /// <summary>
        /// e is a fraction of the download. For example, 0.426 gives DownloadProgess 0.426 and
        /// DownloadProgessPercent 42, because the int cast truncates. Both values are set through
        /// App.InvokeOnMainThread.
        /// </summary>
        private void BridgeServiceOnDownloadProgress(object sender, double e)
        {
            App.InvokeOnMainThread(() =>
            {
                DownloadProgess = e;
                DownloadProgessPercent = (int)(e * 100);
            });
        }
    }
}
