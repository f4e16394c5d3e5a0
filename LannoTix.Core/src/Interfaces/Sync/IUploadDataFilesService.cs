/*
 * Uploads files through a settable engine and can restart an upload. It raises progress, message
 * and status events, and exposes IsUploading and CurrentProgress as settable state.
 */
using Mobile.Core.Models.Enums;
using LannoTix.Core.Models.Api;
using System;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.Sync
{
	public interface IUploadDataFilesService
	{
		IEngine Engine { get; set; }
		bool IsUploading { get; set; }
		Task UploadFiles();
		Task RestartUpload();

		double CurrentProgress { get; set; }
		event EventHandler<double> UploadProgress;
		event EventHandler<string> UploadMessage;
		event EventHandler<UploadStatus> UploadStatus;
		
	}
}
