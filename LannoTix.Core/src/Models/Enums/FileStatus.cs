/*
 * File download states from 0 (NotDownloaded) to 3 (DownloadFailed).
 */
namespace LannoTix.Core.Models.Enums;

public enum FileStatus
{
    NotDownloaded,
    Downloading,
    Downloaded,
    DownloadFailed,   
}
