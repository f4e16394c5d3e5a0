/*
 * Download states with one distinct bit each, 1 to 16; no member is 0, so a default value matches
 * no name.
 */
namespace LannoTix.Core.Models.Local;

public enum DownloadStatus
{
	Pending = 1,
	Running = 2,
	Paused = 4,
	Successful = 8,
	Failed = 16
}
