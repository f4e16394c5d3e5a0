/*
 * Download contract: Download reports success as a bool, and ProgressList exposes DownloadInfo
 * entries for tracking downloads.
 */
using LannoTix.Core.Models.Local;
namespace LannoTix.Core.Interfaces;

public interface IDownloadService{
   Task<bool> Download(int downloadId, string url, string path,string filename);
   IEnumerable<DownloadInfo> ProgressList();
}
