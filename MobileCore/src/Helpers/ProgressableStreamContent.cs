/*
 * Streams a request body in 64 KB blocks while reporting percent progress and a final upload state
 * to an IProgessable. HttpClient calls SerializeToStreamAsync to copy the wrapped stream into the
 * request, and TryComputeLength to get the size. This content disposes the wrapped stream, so the
 * caller hands over ownership of it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Enums;

namespace Mobile.Core.Helpers
{
    /// <summary>
    /// Contenu HTTP qui envoie un flux par blocs en donnant l'avancement (0-100) à l'objet suivi,
    /// et qui s'arrête quand son CancellationToken est annulé.
    /// </summary>
    public class ProgressableStreamContent : HttpContent
    {
        private const int BufferSize = 64 * 1024;

        private readonly Stream _content;
        private readonly IProgessable _progessable;

        public ProgressableStreamContent(Stream content, IProgessable progessable)
        {
            _content = content;
            _progessable = progessable;
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            var cancellationToken = _progessable.CancellationToken;
            var buffer = new byte[BufferSize];
            // A stream that can't seek has no known size, so total stays 0 and only 0 and 100 are
            // reported.
            var total = _content.CanSeek ? _content.Length : 0;
            long sent = 0;

            try
            {
                _progessable.SetProgress(0);
                int read;
                while ((read = await _content.ReadAsync(buffer, 0, buffer.Length, cancellationToken)) > 0)
                {
                    await stream.WriteAsync(buffer, 0, read, cancellationToken);
                    sent += read;
                    // The percentage is computed in long arithmetic before the cast: 65536 of
                    // 204800 bytes gives 6553600 / 204800 = 32 percent.
                    if (total > 0)
                        _progessable.SetProgress((int)(sent * 100 / total));
                }

                _progessable.SetProgress(100);
                _progessable.SetDownloadState(UploadStatus.Uploaded);
            }
            catch (Exception)
            {
                // Cancellation surfaces as OperationCanceledException from the read or the write.
                // It is reported as Error like any other failure and then rethrown.
                _progessable.SetDownloadState(UploadStatus.Error);
                throw;
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            length = _content.CanSeek ? _content.Length : -1;
            return _content.CanSeek;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _content.Dispose();
            base.Dispose(disposing);
        }
    }
}
