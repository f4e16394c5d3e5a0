/*
 * Wraps one PhysicianFile for display and tracks whether its content is stored on the device. The
 * constructor probes for a local copy, first at the path saved on the record and then at a path
 * computed from the file id and name under "documents". VisualizeOrDownload previews a found copy,
 * saving the found path to the repository when it differs from the record, and otherwise calls
 * Download. Download fetches the file to the computed path and records that path. DeleteLocal
 * removes the copy and clears the path on the view, the record and the repository.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models;
using Mobile.Core.Models.ApisResults;
using Mobile.Core.ViewModels;
using Mobile.Core.Views;
using LannoTix.Core.Extensions;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Repositories;
using LannoTix.Core.ViewModels.Patients;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Application = Microsoft.Maui.Controls.Application;
using PermissionStatus = Microsoft.Maui.ApplicationModel.PermissionStatus;

namespace LannoTix.Core.ViewModels.Documents
{
	public class FileViewModel : ViewModelBase
	{
		/// <summary>
		/// Static, so one resolved service is shared by every instance, while the download service
		/// and repository below are resolved once per instance.
		/// </summary>
		private static IFileService _fileService;
		
		private IFileService FileService => _fileService ?? (_fileService = MobileUnity.Resolve<IFileService>());

		private IDownloadService _downloadService;
		private DocumentRepository _documentRepository;

		private IDownloadService DownloadService => _downloadService ?? (_downloadService = MobileUnity.Resolve<IDownloadService>());
		private DocumentRepository DocumentRepository => _documentRepository ?? (_documentRepository = MobileUnity.Resolve<DocumentRepository>());

		public FileViewModel(PhysicianFile file)
		{
			File = file;

			Title = file.Title;
			SubTitle = file.FileName;

			IsLocal = TryGetLocalPath(out var local);
			LocalPath = local;
		}

		public PhysicianFile File { get; }

		#region Properties

		private string _title;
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

		private string _subTitle;
		public string SubTitle
		{
			get => _subTitle;
			set
			{
				if (string.Equals(_subTitle, value, StringComparison.Ordinal))
					return;
				_subTitle = value;
				RaisePropertyChanged();
			}
		}

		private string _information;
		public string Information
		{
			get => _information;
			set
			{
				if (string.Equals(_information, value, StringComparison.Ordinal))
					return;
				_information = value;
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Derived from IsLocal, whose setter raises the change for this property too.
		/// </summary>
		public bool ShowPicture => File.FileType == FileType.Image && IsLocal;

		private bool _isLocal;
		public bool IsLocal
		{
			get => _isLocal;
			set
			{
				if (_isLocal == value)
					return;
				_isLocal = value;
				RaisePropertyChanged(nameof(ShowPicture));
				RaisePropertyChanged();
			}
		}

		private string _localPath;
		public string LocalPath
		{
			get => _localPath;
			set
			{
				if (string.Equals(_localPath, value, StringComparison.Ordinal))
					return;
				_localPath = value;
				RaisePropertyChanged();
			}
		}

		private bool _isSelecting;
		public bool IsSelecting
		{
			get => _isSelecting;
			set
			{
				if (_isSelecting == value)
					return;
				_isSelecting = value;
				RaisePropertyChanged();
			}
		}

		private bool _isSelected;
		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				if (_isSelected == value)
					return;
				_isSelected = value;
				RaisePropertyChanged();
			}
		}
		#endregion


		public Task UpdateLocal(string path)
		{
			return DocumentRepository.UpdateFileInfo(File.Id, path);
		}

		public async Task VisualizeOrDownload()
		{
			if (TryGetLocalPath(out var path))
			{
				// A copy found at the computed path, rather than at the saved one, is written back
				// so the next lookup can use the saved path.
				if (File.LocalPath != path)
				{
					await UpdateLocal(path);
				}
				
				FileService.PreviewFile(File.FileName, path);
				return;
			}
			await Download();
		}

		/// <summary>
		/// On a hit this also sets IsLocal and LocalPath through SetLocalPath; on a miss it leaves
		/// them as they were. Example: with an empty saved path, id 42 and name "scan.pdf", it
		/// checks "42-scan.pdf" in the "documents" location.
		/// </summary>
		public bool TryGetLocalPath(out string path)
		{
			if (!string.IsNullOrEmpty(File.LocalPath) && FileService.FileExists(File.LocalPath))
			{
				path = SetLocalPath(File.LocalPath);
				return true;
			}

			var computed = GenerateFinalPath();
			if (!string.IsNullOrEmpty(computed) && FileService.FileExists(computed))
			{
				path = SetLocalPath(computed);
				return true;
			}
			
			path = null;
			return false;
		}


		public async Task<bool> Download()
		{
			try
			{
				// Reset in the finally block, so the refresh indicator clears even when a
				// permission call or the download throws.
				IsRefreshing = true;
				
				// Each permission is requested only when not already granted, and the outcome does
				// not change the steps that follow.
				if (await Permissions.CheckStatusAsync<Permissions.StorageRead>() != PermissionStatus.Granted)
					await Permissions.RequestAsync<Permissions.StorageRead>();
				
				if (await Permissions.CheckStatusAsync<Permissions.StorageWrite>() != PermissionStatus.Granted)
					await Permissions.RequestAsync<Permissions.StorageWrite>();

				var finalPath = GenerateFinalPath();

				// An existing file returns true without updating the repository or this view's
				// local state.
				if (FileService.FileExists(finalPath))
				{
					return true;
				}

				var url = WebServices.DocumentWebService.FileUrl(File.Id);
				var success = await DownloadService.Download(File.Id, url, finalPath, File.FileName);
				// The path is saved and shown only after a successful download; on failure the
				// method returns false and leaves the state unchanged.
				if (success)
				{
					await DocumentRepository.UpdateFileInfo(File.Id, finalPath);
					SetLocalPath(finalPath);
				}

				return success;
			}
			finally
			{
				IsRefreshing = false;
			}
		}

		private string GenerateFinalPath()
		{
			// The id prefix keeps files that share a name apart, for example "7-report.pdf" and
			// "8-report.pdf".
			return FileService.GetFilePath("documents", $"{File.Id}-{File.FileName}");
		}

		/// <summary>
		/// Returns its argument so TryGetLocalPath can set the out value in the same step.
		/// </summary>
		public string SetLocalPath(string finalPath)
		{
			IsLocal = true;
			LocalPath = finalPath;
			return finalPath;
		}

		/// <summary>
		/// The view state, the record and the repository are cleared even when no local copy was
		/// found to delete.
		/// </summary>
		public async Task DeleteLocal()
		{
			if (TryGetLocalPath(out var path))
			{
				FileService.Delete(path);
			}
			IsLocal = false;
			LocalPath = null;
			
			File.LocalPath = null;

			await DocumentRepository.UpdateFileInfo(File.Id, null);
			
		}
	}
}
