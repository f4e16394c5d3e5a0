/*
 * Wraps a file name and path with a caller-supplied stream factory and an optional cleanup
 * callback. Each GetStream call invokes the factory, so callers get a stream per call and must
 * dispose it, as DataArray does. Once disposed, name, path and stream access throw
 * ObjectDisposedException. The callback runs at most once, through Dispose or the finalizer.
 */
using System;
using System.IO;

namespace LannoTix.Core.Models.Local
{
    public class FileData : IDisposable
    {
        private string _fileName;
        private string _filePath;
        private bool _isDisposed;
        private readonly Action<bool> _dispose;
        private readonly Func<Stream> _streamGetter;

        #region ctor

        public FileData()
        {
        }

        /// <summary>
        /// streamGetter is what GetStream calls; dispose is optional and receives true from Dispose
        /// and false from the finalizer.
        /// </summary>
        public FileData(string filePath, string fileName, Func<Stream> streamGetter, Action<bool> dispose = null)
        {
            _filePath = filePath;
            _fileName = fileName;
            _dispose = dispose;
            _streamGetter = streamGetter;
        }
        #endregion
        #region prop
        /// <summary>
        /// Reads the whole stream into a buffer sized from stream.Length, so the stream must report
        /// its length. The stream is closed afterwards, and access after disposal throws through
        /// GetStream.
        /// </summary>
        public byte[] DataArray
        {
            get
            {
                using (var stream = this.GetStream())
                {
                    var buffer = new byte[stream.Length];
                    // A single Read may return fewer bytes than asked for; ReadAtLeast reads until the
                    // buffer is full or the stream ends.
                    stream.ReadAtLeast(buffer, buffer.Length, throwOnEndOfStream: false);
                    return buffer;
                }
            }
        }

        
        public string FileName
        {
            get
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(null);
                }
                return _fileName;
            }
            set
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(null);
                }
                _fileName = value;
            }
        }

        public string FilePath
        {
            get
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(null);
                }
                return _filePath;
            }
            set
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(null);
                }
                _filePath = value;
            }
        }
        #endregion
        #region api
        public Stream GetStream()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(null);
            }
            return _streamGetter.Invoke();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Sets the flag before running the callback, so a second call, or the finalizer after
        /// Dispose, returns early and never runs the callback twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            _dispose?.Invoke(disposing);
        }

        ~FileData()
        {
            this.Dispose(false);
        }
        #endregion
    }
}
