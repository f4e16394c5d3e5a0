/*
 * Tracks one download: its id, temporary and final paths, status, total and downloaded byte
 * counts, and a message.
 */
namespace LannoTix.Core.Models.Local
{
    public class DownloadInfo
    {
        public int DownloadId { get; set; }

        public string TempPath { get; set; }

        public string FinalPath { get; set; }

        public DownloadStatus DownloadStatus { get; set; }

        public long TotalToDownload { get; set; }

        public long ByteDownloaded { get; set; }

        public string Message { get; set; }
    }
}
