/*
 * Lists documents as FileViewModels, either the user's own or those of one patient, sorted by the
 * key stored in UserSettings.Current.MyDocumentsSort. Initialize sets the title, loads the local
 * list from DocumentRepository, then refreshes the repository and reloads the list if that refresh
 * succeeds. Every rebuild of the list passes through SetDocuments, which sorts the items, fills
 * each item's Information text for the active sort, and marks items whose download is unfinished.
 * The shared download notifier, DownloadAll, the selection methods and the delete methods then
 * update single items in that list.
 */
using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Logging;
using Mobile.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;

namespace LannoTix.Core.ViewModels.Documents
{
    public class DocumentsViewModel : PageViewModelBase
    {
        #region Constructors

        public DocumentsViewModel()
        {
            // The stored sort becomes the picker's starting key, so the list opens in the order
            // the user last chose.
            var currentSortKey = UserSettings.Current.MyDocumentsSort;

            SortPicker = new PickerViewModel<FileSort>
            {
                Title = "Trier les documents",
                Items = new List<PickerItem<FileSort>>
                {
                    new PickerItem<FileSort>(FileSort.Date, "Date"),
                    new PickerItem<FileSort>(FileSort.DateDesc, "Date décroissante"),
                    new PickerItem<FileSort>(FileSort.Title, "Titre"),
                    new PickerItem<FileSort>(FileSort.TitleDesc, "Titre décroissant"),
                    new PickerItem<FileSort>(FileSort.Size, "Taille"),
                    new PickerItem<FileSort>(FileSort.SizeDesc, "Taille décroissante"),
                    new PickerItem<FileSort>(FileSort.FileName, "Nom"),
                    new PickerItem<FileSort>(FileSort.FileNameDesc, "Nom décroissant"),
                    new PickerItem<FileSort>(FileSort.Type, "Type")
                },
                SelectedKey = currentSortKey
            };
            // Selecting an entry runs SortDocumentsEvent, which saves the new key and re-sorts the
            // current list.
            SortPicker.Selected += SortDocumentsEvent;
            SortPicker.SelectedKey = UserSettings.Current.MyDocumentsSort;
            SortPicker.SetText();
            DownloadProgressNotifier.DownloadProgressEvent += OnDownloadProgressEvent;
        }

        #endregion

        #region Properties

        private IList<FileViewModel> _documents;

        public IList<FileViewModel> Documents
        {
            get => _documents;
            set
            {
                if (Equals(_documents, value))
                {
                    return;
                }
                _documents = value;
                RaisePropertyChanged(nameof(Documents));
            }
        }

        private bool _isSelecting;

        public bool IsSelecting
        {
            get => _isSelecting;
            set
            {
                if (_isSelecting == value)
                {
                    return;
                }
                _isSelecting = value;
                RaisePropertyChanged(nameof(IsSelecting));
            }
        }


        /// <summary>
        /// Reuses the patient id from the last Initialize call, so a refresh reloads the same list;
        /// an id of zero or less means the user's own documents.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => { await Initialize(_patientId); });

        private string _title;

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal))
                {
                    return;
                }
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Download Service
        /// </summary>
        private IDownloadService DownloadService => _downloadService ?? (_downloadService = MobileUnity.Resolve<IDownloadService>());

        private IFileService FileService => _fileService ?? (_fileService = MobileUnity.Resolve<IFileService>());

        private PickerViewModel<FileSort> _sortPicker;

        public PickerViewModel<FileSort> SortPicker
        {
            get => _sortPicker;
            set
            {
                if (Equals(_sortPicker, value))
                {
                    return;
                }
                _sortPicker = value;
                // IsFilterDesc depends on SortPicker.SelectedKey, so it is announced together with
                // a new picker.
                RaisePropertyChanged(nameof(IsFilterDesc));
                RaisePropertyChanged(nameof(SortPicker));
            }
        }

        /// <summary>
        /// True only for the four descending keys held in _descSort; FileSort.Type has no
        /// descending entry, so it gives false.
        /// </summary>
        public bool IsFilterDesc => _descSort.Contains(SortPicker.SelectedKey);

        #endregion

        #region Fields

        /// <summary>
        /// Field to hold file service
        /// </summary>
        private IFileService _fileService;

        /// <summary>
        /// Field to hold all filed that can be sorted in desc way
        /// </summary>
        readonly IReadOnlyList<FileSort> _descSort = new List<FileSort>
        {
            FileSort.DateDesc,
            FileSort.FileNameDesc,
            FileSort.SizeDesc,
            FileSort.TitleDesc
        };

        private IDownloadService _downloadService;

        private bool _isDownloadingAll;

        private int _patientId;

        #endregion

        #region Public Methods

        public async Task DownloadAll()
        {
            // _isDownloadingAll stops overlapping runs. It also tells OnDownloadProgressEvent not
            // to refresh after each failed download, because this method refreshes once at the
            // end.
            if (_isDownloadingAll)
            {
                return;
            }
            _isDownloadingAll = true;

            var tasks = new List<Task<bool>>();
            foreach (var document in Documents)
            {
                // Items that are already downloading are skipped, so no second download starts for
                // them.
                if (document.IsRefreshing)
                {
                    continue;
                }

                // Files that already have a local path are updated in place, awaited one after
                // another; the other files download at the same time and are awaited together
                // below.
                if (document.TryGetLocalPath(out var localPath))
                {
                    await document.UpdateLocal(localPath);
                }
                else
                {

                    var task = document.Download();
                    tasks.Add(task);
                }
            }
            // Refreshes once when at least one download returned false and the device is
            // connected. For example, downloads returning true, false and true lead to a single
            // RefreshAsync call.
            if ((await Task.WhenAll(tasks)).Any(x => !x) && MobileUnity.Resolve<IConnectivityService>().IsConnected)
            {
                await RefreshAsync();
            }
            _isDownloadingAll = false;
        }

        /// <summary>
        /// Task to initialize the viewmodel
        /// </summary>
        public async Task Initialize(int patientId)
        {
            _patientId = patientId;
            try
            {
                IsRefreshing = true;
                // A positive id shows that patient's documents under the patient's full name, or
                // under "Documents" when no patient is found; otherwise the user's own documents
                // are shown.
                if (patientId > 0)
                {
                    var patient = await MobileUnity.Resolve<PatientRepository>().OnePatient(patientId);
                    Title = patient?.FullName ?? "Documents";
                }
                else
                {
                    Title = "Mes Documents";
                }
                // InitializeAsync runs on the thread pool. Waiting for a one second delay as well
                // keeps IsRefreshing true for at least one second, even when loading is faster.
                await Task.WhenAll(Task.Run(InitializeAsync),
                    Task.Delay(1000));
            }
            finally
            {
                // The finally block clears the indicator even if loading throws.
                IsRefreshing = false;
            }
        }

        private async Task InitializeAsync()
        {
            // The local list is shown first; RefreshAsync replaces it only if the repository
            // refresh succeeds.
            await SetDocumentFromCache();
            await RefreshAsync();
        }

        private async Task SetDocumentFromCache()
        {
            var repository = MobileUnity.Resolve<DocumentRepository>();
            IList<PhysicianFile> docs;

            // Uses the same rule as Initialize: a positive id selects that patient's documents,
            // and anything else selects the user's own.
            if (_patientId > 0)
            {
                docs = await repository.AllForPatient(_patientId);
            }
            else
            {
                docs = await repository.AllMine();
            }
            var fileViewModels = docs.Select(x => new FileViewModel(x)).ToList();
            SetDocuments(fileViewModels);
        }

        /// <summary>
        /// Sort Document
        /// </summary>
        private void SortDocuments()
        {
            // The key must be saved before SetDocuments runs, because SortDocuments(docs) reads it
            // from UserSettings and not from the picker.
            UserSettings.Current.MyDocumentsSort = SortPicker.SelectedKey;
            UserSettings.Current.Save();
            // Re-sorts the existing items without reloading them, so each FileViewModel keeps its
            // selection and download flags.
            SetDocuments(Documents);
        }

        private void SetDocuments(IEnumerable<FileViewModel> docs)
        {
            // ToArray turns the ordered sequence into a fixed array, which Documents stores as its
            // IList.
            Documents = SortDocuments(docs).ToArray();
            // Every unfinished download whose id matches an item marks that item as refreshing, so
            // a list rebuilt from the repository still shows downloads already in progress.
            foreach (var info in DownloadService.ProgressList())
            {
                switch (info.DownloadStatus)
                {
                    case DownloadStatus.Successful:
                    case DownloadStatus.Failed:
                        continue;
                    case DownloadStatus.Pending:
                    default:
                        var current = Documents.FirstOrDefault(x => x.File.Id == info.DownloadId);
                        if (current != null)
                        {
                            current.IsRefreshing = true;
                        }

                        break;
                }
            }
        }

        /// <summary>
        /// Handles only finished downloads, and returns early for documents not in the list or
        /// while Documents is still null.
        /// </summary>
        private async void OnDownloadProgressEvent(int id, DownloadInfo info)
        {
            switch (info.DownloadStatus)
            {
                case DownloadStatus.Successful:
                case DownloadStatus.Failed:
                    break;
                case DownloadStatus.Pending:
                default:
                    return;
            }
            var document = Documents?.FirstOrDefault(x => x.File.Id == info.DownloadId);
            if (document == null)
            {
                return;
            }

            // A success stores the final path on the main thread. A failure triggers a refresh
            // only while DownloadAll is not running, since DownloadAll refreshes once itself, and
            // only when connected.
            if (info.DownloadStatus == DownloadStatus.Successful)
            {
                App.InvokeOnMainThread(() =>
                {
                    document.SetLocalPath(info.FinalPath);
                });
            }
            else if (!_isDownloadingAll && MobileUnity.Resolve<IConnectivityService>().IsConnected)
            {
                await RefreshAsync();
            }

            // Clears the refreshing flag on the main thread for both outcomes, after any refresh
            // has finished.
            App.InvokeOnMainThread(() =>
            {
                document.IsRefreshing = false;
            });
        }

        private void SortDocumentsEvent(object sender, EventArgs eventArgs)
        {
            // IsFilterDesc is derived from the picker key, so it is announced here whenever the
            // key changes.
            RaisePropertyChanged(nameof(IsFilterDesc));
            SortDocuments();
        }

        private IEnumerable<FileViewModel> SortDocuments(IEnumerable<FileViewModel> docs)
        {
            // Each case fills Information with the text shown for that sort and then orders the
            // items. Date sorts show the creation date, size sorts show a formatted size, and
            // every other sort shows the file note. An unknown key leaves both the order and
            // Information untouched.
            switch (UserSettings.Current.MyDocumentsSort)
            {
                case FileSort.Date:
                    SetCreationDateInformation(docs);
                    return docs.OrderBy(x => x.File.CreationDate);
                case FileSort.DateDesc:
                    SetCreationDateInformation(docs);
                    return docs.OrderByDescending(x => x.File.CreationDate);
                case FileSort.Title:
                    docs.ForEach(x => x.Information = x.File.Note);
                    // Items with equal titles are ordered by FileName, in the same direction as
                    // the title sort.
                    return docs.OrderBy(x => x.Title).ThenBy(x => x.File.FileName);
                case FileSort.TitleDesc:
                    docs.ForEach(x => x.Information = x.File.Note);
                    return docs.OrderByDescending(x => x.Title).ThenByDescending(x => x.File.FileName);
                case FileSort.Size:
                    docs.ForEach(x => x.Information = x.File.Size.ToFileSize(1));
                    return docs.OrderBy(x => x.File.Size);
                case FileSort.SizeDesc:
                    docs.ForEach(x => x.Information = x.File.Size.ToFileSize(1));
                    return docs.OrderByDescending(x => x.File.Size);
                case FileSort.FileName:
                    docs.ForEach(x => x.Information = x.File.Note);
                    return docs.OrderBy(x => x.File.FileName);
                case FileSort.FileNameDesc:
                    docs.ForEach(x => x.Information = x.File.Note);
                    return docs.OrderByDescending(x => x.File.FileName);
                case FileSort.Type:
                    docs.ForEach(x => x.Information = x.File.Note);
                    // Sorting by Type groups the items by FileType, then orders them by Title and
                    // FileName, all ascending.
                    return docs.OrderBy(x => x.File.FileType).ThenBy(x => x.Title).ThenBy(x => x.File.FileName);
                default:
                    return docs;
            }
        }

        private static void SetCreationDateInformation(IEnumerable<FileViewModel> docs)
        {
            // Compares each date's year with the year from IDateTimeService. Dates in that year
            // show the abbreviated weekday, day, abbreviated month and time, without the year.
            // Dates in any other year show a two-digit day, the full month name, the year and the
            // time.
            var currentYear = MobileUnity.Resolve<IDateTimeService>().Now.Year;
            foreach (var doc in docs)
            {
                if (doc.File.CreationDate.Year == currentYear)
                {
                    doc.Information = doc.File.CreationDate.ToString("ddd d MMM à HH:mm", CultureInfoExtension.DateTimeUpperCase);
                }
                else
                {
                    doc.Information = doc.File.CreationDate.ToString("dd MMMM yyyy à HH:mm", CultureInfoExtension.DateTimeUpperCase);
                }
            }
        }

        private async Task RefreshAsync()
        {
            // When the repository refresh fails, this returns and leaves the current list in
            // place.
            var result = await MobileUnity.Resolve<DocumentRepository>().Refresh();

            if (!result.IsSuccess)
            {
                return;
            }

            // The list is reloaded on the main thread, where it replaces Documents.
            App.InvokeOnMainThread(async () =>
            {
                await SetDocumentFromCache();
            });
        }

        public void UpdateSelection()
        {
            // Enters selection mode: once an item is selected while not yet in selecting mode,
            // every item switches to selecting mode.
            if (Documents.Any(x => x.IsSelected && !x.IsSelecting))
            {
                Documents.ForEach(x =>
                {
                    x.IsSelecting = true;
                });
                IsSelecting = true;
                return;
            }

            // Leaves selection mode only when every item is in selecting mode and none is
            // selected, for example after the last checked item is unchecked.
            if (Documents.All(x => !x.IsSelected && x.IsSelecting))
            {
                CancelSelection();
            }
        }

        /// <summary>
        /// Deletes the selected documents remotely
        /// </summary>
        public async Task DeleteRemote()
        {
            var webservice = MobileUnity.Resolve<IDocumentWebService>();

            // Collects the ids of the selected items only; the same items are deleted locally if
            // the web service reports success.
            var ids = Documents.Where(x => x.IsSelected).Select(x => x.File.Id).ToArray();

            if (await webservice.Delete(ids))
            {
                await DeleteLocally();
            }

            // The refresh runs whether or not the remote delete succeeded.
            await RefreshAsync();
        }

        /// <summary>
        /// Delete Locally
        /// </summary>
        public async Task DeleteLocally()
        {
            // The local copies are deleted one at a time, each awaited before the next.
            foreach (var doc in Documents.Where(x => x.IsSelected))
            {
                await doc.DeleteLocal();
            }
            // Clears the selection afterwards, so the list leaves selection mode.
            CancelSelection();
        }

        /// <summary>
        /// CancelSelection
        /// </summary>
        public void CancelSelection()
        {
            // The chained assignment sets both IsSelected and IsSelecting to false on every item.
            Documents.ForEach(x => { x.IsSelecting = x.IsSelected = false; });
            IsSelecting = false;
        }

        #endregion
    }
}
