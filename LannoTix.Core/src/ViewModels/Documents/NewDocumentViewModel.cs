/*
 * Collects one file and its details for a new document and queues it for upload. Initialize can
 * preselect a patient by id and takes the first non-empty shared path; AddAttachment takes a
 * picked FileResult instead. Both set FileData and derive HasFile, IsImage and Icon from the file
 * name. Send and SendLater move the file into a new folder under "photos" and add an UploadFile
 * record to the upload repository, carrying the selected patient, the new path, the name, the
 * document details and a status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mobile.Core;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Enums;
using Mobile.Core.Views;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using LannoTix.Core.ViewModels.Patients;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Application = Microsoft.Maui.Controls.Application;


namespace LannoTix.Core.ViewModels.Documents
{
	public class NewDocumentViewModel : PageViewModelBase, IHaveAttachments, ICanSelectPatient
	{
		#region Properties

		private bool _hasFile;
		public bool HasFile
		{
			get => _hasFile;
			set
			{
				if (_hasFile == value)
					return;
				_hasFile = value;
				RaisePropertyChanged(nameof(IsIcon));
				RaisePropertyChanged();
			}
		}

		private bool _isImage;
		public bool IsImage
		{
			get => _isImage;
			set
			{
				if (_isImage == value)
					return;
				_isImage = value;
				RaisePropertyChanged(nameof(IsIcon));
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// True only for a file that is not an image; both the HasFile and IsImage setters raise
		/// this change.
		/// </summary>
		public bool IsIcon => !IsImage && HasFile;

		private AwesomeCharV6 _icon;
		public AwesomeCharV6 Icon
		{
			get => _icon;
			set
			{
				if (_icon == value)
					return;
				_icon = value;
				RaisePropertyChanged();
			}
		}

		public SelectPatientViewModel SelectPatient { get; } = new SelectPatientViewModel();

		private DocumentInfoViewModel _documentInfo = new DocumentInfoViewModel();
		public DocumentInfoViewModel DocumentInfo
		{
			get => _documentInfo;
			set
			{
				if (Equals(_documentInfo, value))
					return;
				_documentInfo = value;
				RaisePropertyChanged();
			}
		}

		private LocalFileData _fileData;
		public LocalFileData FileData
		{
			get => _fileData;
			set
			{
				if (Equals(_fileData, value))
					return;
				_fileData = value;
				RaisePropertyChanged();
			}
		}

		private bool _isAndroid;
		public bool IsAndroid
		{
			get => _isAndroid;
			set
			{
				if (_isAndroid == value)
					return;
				_isAndroid = value;
				RaisePropertyChanged();
			}
		}

		#endregion


		public NewDocumentViewModel()
		{
			IsAndroid = DeviceInfo.Platform == DevicePlatform.Android;
		}

		/// <summary>
		/// The patient is looked up first, and then the shared file is applied.
		/// </summary>
		public async Task Initialize(int? patientId, List<string> sharedFiles)
		{
			await SetPatient(patientId);
			SetSharedFiles(sharedFiles);
		}

		private void SetSharedFiles(List<string> sharedFiles)
		{
			if (sharedFiles == null)
				return;
			
			// Only the first non-empty entry is kept. Example: [null, "", "/a.pdf", "/b.pdf"]
			// gives "/a.pdf".
			var filePath = sharedFiles.FirstOrDefault(x => !string.IsNullOrEmpty(x));
			if (filePath == null)
				return;
			
			FileData = new LocalFileData(filePath);
			SetFileInfo(FileData.Filename);
		}

		private async Task SetPatient(int? patientId)
		{
			// A missing id, or an id with no matching patient, leaves the patient selection
			// unchanged.
			if (!patientId.HasValue)
				return;
			
			var patient = await MobileUnity.Resolve<PatientRepository>()
				.OnePatient(patientId.Value);
			
			if (patient == null)
				return;
			
			SelectPatient.SetPatient(patient);
		}

		public async Task AddAttachment(FileResult mediaFile)
		{
			FileData = await mediaFile.ToLocalFileData();
			SetFileInfo(mediaFile.FileName);
		}

		private void SetFileInfo(string fileName)
		{
			HasFile = true;
			var fileType = fileName.GetFileType();

			IsImage = fileType == FileType.Image;
			
			// Types that have no entry in the icon dictionary fall back to the FileType.Unknow
			// icon.
			try
			{
				Icon = Dictionaries.FileIcons[fileType];
			}
			catch (KeyNotFoundException)
			{
				Icon = Dictionaries.FileIcons[FileType.Unknow];
			}
		}

		/// <summary>
		/// This overload always throws; only the FileResult overload attaches a file.
		/// </summary>
		public void AddAttachment(FileData mediaFile)
		{
			throw new NotSupportedException();
		}


		public async Task<bool> Send()
		{
			return await Send(UploadStatus.None);
		}
		private async Task<bool> Send(UploadStatus status)
		{
			
			// Without a file nothing is moved or stored, and the call returns false.
			if (!HasFile)
			{
				return false;
			}
			
			await Task.Delay(100);

			// The file is moved rather than copied, so after this call the UploadFile points at
			// the new location and not at FileData.Path.
			var localPath = MoveFile();

			// PatientId is null when no patient is selected.
			var uploadFile = new UploadFile
			{
				PatientId = SelectPatient.SelectedPatient?.Id,
				LocalPath = localPath,
				FileName = FileData.Filename,
				UploadStatus = status
			};
			
			// The document details are copied onto the record before it is stored.
			DocumentInfo.UpdateTo(uploadFile);

			await MobileUnity.Resolve<UploadRepository>()
				.Add(uploadFile);
			
			return true;
		}

		private string MoveFile()
		{
			var fileService = MobileUnity.Resolve<IFileService>();
			// Each file gets its own folder, so two files with the same name map to different
			// paths and keep their name, which the upload sends.
			var finalPath = fileService.GetFilePath(System.IO.Path.Combine("photos", Guid.NewGuid().ToString("N")), FileData.Filename);
			fileService.Move(FileData.Path, finalPath);
			return finalPath;
		}

		/// <summary>
		/// The SelectedLater status is one of the two states that UploadFileViewModel.CanRetry
		/// treats as retryable.
		/// </summary>
		public async Task<bool> SendLater()
		{
			return await Send(UploadStatus.SelectedLater);
		}
	}
}
