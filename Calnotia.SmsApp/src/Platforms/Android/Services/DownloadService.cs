using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Local;

namespace Calnotia.SmsApp.Platforms.Android.Services;

/// <summary>
/// Downloads a document's file for the documents pages: the signed-in user's token is sent, the
/// file is written under a temporary name then moved to its final path. ProgressList reports each
/// download by its id, with the status values of Android's download manager (DownloadStatus), and
/// DownloadProgressNotifier tells the documents pages when it ends.
/// </summary>
public class DownloadService : IDownloadService
{
    private static readonly HttpClient Client = new();

    private readonly ConcurrentDictionary<int, DownloadInfo> _downloads = new();

    public async Task<bool> Download(int downloadId, string url, string path, string filename)
    {
        var info = new DownloadInfo { DownloadId = downloadId, TempPath = path + ".download", FinalPath = path, DownloadStatus = DownloadStatus.Pending };
        _downloads[downloadId] = info;
        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", UserSettings.Current?.IdentityToken);
            using var response = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
            response.EnsureSuccessStatusCode();
            info.TotalToDownload = response.Content.Headers.ContentLength ?? 0;
            info.DownloadStatus = DownloadStatus.Running;
            await using (var input = await response.Content.ReadAsStreamAsync())
            await using (var output = File.Create(info.TempPath))
            {
                var buffer = new byte[81920];
                int read;
                while ((read = await input.ReadAsync(buffer)) > 0)
                {
                    await output.WriteAsync(buffer.AsMemory(0, read));
                    info.ByteDownloaded += read;
                }
            }

            File.Move(info.TempPath, path, true);
            info.DownloadStatus = DownloadStatus.Successful;
            return true;
        }
        catch (Exception exception) when (exception is HttpRequestException or IOException or TaskCanceledException)
        {
            info.DownloadStatus = DownloadStatus.Failed;
            info.Message = exception.Message;
            return false;
        }
        finally
        {
            DownloadProgressNotifier.RaiseDownloadProgressEvent(downloadId, info);
        }
    }

    public IEnumerable<DownloadInfo> ProgressList() => _downloads.Values.ToList();
}
