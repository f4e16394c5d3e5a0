/*
 * Shows one queued UploadFile with its title, path, status and progress. Status changes are
 * written back to the model. The title falls back to the file name when the model has none.
 * SetProgress and SetDownloadState apply their changes through App.InvokeOnMainThread, so the
 * bound properties change on the main thread.
 */
using System;
using System.Threading;
using Mobile.Core;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Api;
using Mobile.Core.Models.Enums;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.ViewModels.Documents
{
    public class UploadFileViewModel : ViewModelBase, IProgessable
	{
		public UploadFileViewModel(UploadFile model)
		{
			UploadFile = model;

			Title = !string.IsNullOrEmpty(model.Title) ? model.Title : model.FileName;
			LocalPath = model.LocalPath;
			UploadStatus = model.UploadStatus;
		}

		public UploadFile UploadFile { get; }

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

		private int _progress;
		public int Progress
		{
			get => _progress;
			set
			{
				if (_progress == value)
					return;
				_progress = value;
				RaisePropertyChanged(nameof(CorrectedProgress));
				RaisePropertyChanged();
			}
		}

		/// <summary>
		/// Failed uploads and uploads put off with SendLater can be retried.
		/// </summary>
		public bool CanRetry => UploadStatus is UploadStatus.Error or UploadStatus.SelectedLater;

		/// <summary>
		/// Shows one point less until the upload ends. Example: Progress 100 while uploading shows
		/// 99, and it shows 100 once the status is Uploaded or Error; Math.Max keeps 0 from
		/// becoming -1.
		/// </summary>
		public int CorrectedProgress => UploadStatus is UploadStatus.Uploaded or UploadStatus.Error ? Progress : Math.Max(0, Progress - 1);

		private UploadStatus _uploadStatus;
		public UploadStatus UploadStatus
		{
			get => _uploadStatus;
			set
			{
				if (_uploadStatus == value)
					return;
				_uploadStatus = value;
				RaisePropertyChanged(nameof(CanRetry));
				RaisePropertyChanged(nameof(CorrectedProgress));
				RaisePropertyChanged();

				// The model's status follows every change made through this property.
				UploadFile.UploadStatus = value;
			}
		}

		public CancellationToken CancellationToken { get; }
		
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

		private DateTime _lastProgressUpdate;
		public void SetProgress(int progress)
		{
			// A value equal to the current Progress is skipped, and the time test applies only to
			// values below 100.
			if (_lastProgressUpdate >= DateTime.Now.AddMilliseconds(500) && progress < 100 || progress == Progress)
				return;

			_lastProgressUpdate = DateTime.Now;
			
			App.InvokeOnMainThread(() =>
			{
				Progress = progress;
			});
		}

		public void SetDownloadState(UploadStatus state)
		{
			App.InvokeOnMainThread(() =>
			{
				UploadStatus = state;
			});
			
		}
	}
}
