using Android.Content;
using Android.Net;
using Android.OS;
using Android.Webkit;
using AndroidX.Core.Content;
using Java.IO;
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using File = System.IO.File;
using Path = System.IO.Path;
using Toast = Android.Widget.Toast;
using ToastLength = Android.Widget.ToastLength;

namespace Calnotia.SmsApp.Platforms.Android.Services;

/// <summary>
/// This class includes the different methods to manage a file.
/// </summary>
public class FileService : IFileService
{
    /// <summary>
    /// An object for thread blocking
    /// </summary>
    private static readonly object Lock = new();

    /// <summary>
    /// Security for preference encryption
    /// </summary>
    private readonly string _prefEncryptionKey = "PREF_ENCRYPTION_KEY_PLACEHOLDER";

    /// <summary>
    /// Define the documents folder path on the mobile device
    /// </summary>
    private readonly string _docFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

    /// <summary>
    /// Path of a file in the documents folder.
    /// </summary>
    /// <param name="filename">name of file</param>
    /// <returns>complete path</returns>
    public string GetFilePath(string filename)
    {
        //Create the documents folder if it's not exists
        CreateDir(_docFolder);
        // Only the documents folder is created here; a filename containing a subfolder gets no
        // directory made for it.
        return Path.Combine(_docFolder, filename);
    }



    /// <summary>
    /// Get list of all the files
    /// </summary>
    /// <param name="path">folder path</param>
    /// <returns>IEnumerable of string</returns>
    public IEnumerable<string> GetFiles(string path)
    {
        // An empty or null path lists the documents folder itself; otherwise the path is taken
        // relative to it.
        return Directory.EnumerateFiles(string.IsNullOrEmpty(path) ? _docFolder : Path.Combine(_docFolder, path));
    }

    /// <summary>
    /// Return the complete path with folder and file name
    /// </summary>
    /// <param name="folder">destination folder</param>
    /// <param name="filename">filename</param>
    /// <returns>path - like "folder/filename" -</returns>
    public string GetFilePath(string folder, string filename)
    {
        // The folder is relative to the documents folder; Path.Combine would return it unchanged
        // if it were rooted.
        var path = Path.Combine(_docFolder, folder);

        //Create the subfolder if it's not exists
        CreateDir(path);

        return Path.Combine(path, filename);
    }

    /// <summary>
    /// Move a file from a path to another
    /// </summary>
    /// <param name="from">position of the initial file</param>
    /// <param name="to">destination</param>
    public void Move(string from, string to)
    {
        // Delete, copy, then delete the source runs under the shared lock, so other writers in
        // this class never see a half-finished move.
        lock (Lock)
        {
            // File.Copy without overwrite throws when the target exists, so any old target is
            // removed first.
            if (File.Exists(to))
                File.Delete(to);

            File.Copy(from, to);

            // The source is deleted only after the copy returns, so a failed copy leaves the
            // original in place.
            File.Delete(from);
        }
    }

    /// <summary>
    /// Get size of file
    /// </summary>
    /// <param name="path">path of file</param>
    /// <returns>size of file as long</returns>
    public long GetFileSize(string path)
    {
        // Throws FileNotFoundException when the path does not exist; it never returns zero for a
        // missing file.
        return new FileInfo(path).Length;
    }

    /// <summary>
    /// Create directory
    /// </summary>
    /// <param name="folder"></param>
    private void CreateDir(string folder)
    {
        //Create the folder if it's not exists
        if (!System.IO.Directory.Exists(folder))
            System.IO.Directory.CreateDirectory(folder);
    }

    /// <summary>
    /// A file writer where the content argument is written to the file identified by path. An existing file is overwritten.
    /// </summary>
    /// <param name="filename">Path of file to write to.</param>
    /// <param name="content">File contents to write.</param>
    public void WriteOrCreate(string filename, string content)
    {
        var path = Path.Combine(_docFolder, filename);

        lock (Lock)
        {
            // The folder is created inside the lock so a concurrent delete or write cannot slip in
            // between.
            CreateDir(_docFolder);

            // WriteAllText replaces any existing content.
            File.WriteAllText(path, content);
        }

    }

    /// <summary>
    /// Write file
    /// </summary>
    /// <param name="filename">filename</param>
    /// <param name="content">content of file</param>
    public void WriteOrCreate(string filename, Stream content)
    {
        // The filename is relative to the documents folder, as with FileExists and Delete.
        var path = Path.Combine(_docFolder, filename);

        // The lock is a Monitor, so the nested FileExists and Delete calls can take it again on
        // the same thread.
        lock (Lock)
        {
            //Si le fichier existe, on le supprime !
            if (FileExists(filename))
                Delete(filename);

            using var streamWriter = File.Create(path);
            // The stream is copied from its current position, so a caller that has already read
            // from it must rewind it first.
            content.CopyTo(streamWriter);
        }
    }

    /// <summary>
    /// Read file content
    /// </summary>
    /// <param name="filename">name of file</param>
    /// <returns>content of file</returns>
    public string? ReadFileContent(string filename)
    {
        var path = Path.Combine(_docFolder, filename);

        // A missing file gives null rather than an exception; the check runs outside the lock, so
        // the file could still go before the read.
        if (!FileExists(filename))
            return null;

        lock (Lock)
        {
            return File.ReadAllText(path);
        }
    }

    /// <summary>
    /// Read file content
    /// </summary>
    /// <param name="fileName">file name</param>
    /// <returns>String</returns>
    public Task<string?> ReadFileContentAsync(string fileName)
    {
        // Runs the blocking read on the thread pool so the UI thread is never held by file I/O or
        // the lock.
        return Task.Run(() => ReadFileContent(fileName));
    }

    /// <summary>
    /// Determines whether the specified file exists.
    /// </summary>
    /// <param name="filename">The file to check.</param>
    /// <returns>true if the caller has the required permissions and path contains the name of an existing file; otherwise, false. This method also returns false if path is null, an invalid path, or a zero-length string.</returns>
    public bool FileExists(string filename)
    {
        var path = Path.Combine(_docFolder, filename);
        lock (Lock)
        {
            return File.Exists(path);
        }
    }

    /// <summary>
    /// Delete file
    /// </summary>
    /// <param name="fileName">File name</param>
    public void Delete(string fileName)
    {
        // Returns quietly when the file is absent, so deleting twice does nothing.
        if (!FileExists(fileName))
            return;

        var path = Path.Combine(_docFolder, fileName);
        lock (Lock)
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Crypt the content of the string
    /// </summary>
    /// <param name="value">unsecured string</param>
    /// <returns>secured string</returns>
    public string? CypherString(string value)
    {
        // Null and empty both map to null and are never encrypted, so an empty value cannot be
        // told apart from a missing one.
        if (string.IsNullOrEmpty(value))
        {
            return default;
        }
        return Crypto.Encrypt(value, _prefEncryptionKey);
    }




    /// <summary>
    /// Decrypt the content of the string
    /// </summary>
    /// <param name="value">secured string</param>
    /// <returns>unsecured string</returns>
    public string? DecypherString(string value)
    {
        // Same rule as CypherString: null or empty input gives null without calling Decrypt.
        if (string.IsNullOrEmpty(value))
        {
            return default;
        }
        return Crypto.Decrypt(value, _prefEncryptionKey);
    }


    /// <summary>
    /// Open a file
    /// </summary>
    /// <param name="fileName">File name</param>
    /// <param name="path">Full path of file</param>
    public void PreviewFile(string fileName, string path)
    {
        // The MIME type comes from the file name's extension, while the file itself is opened from
        // the separate path argument.
        var mimeType = MimeTypeMap.Singleton!.GetMimeTypeFromExtension(fileName.GetFileExtension());

        using var file = new Java.IO.File(path);

        try
        {
            var context = Platform.AppContext;
            // The authority must match the FileProvider declared for this package, and the path
            // must lie under one of its configured roots, or GetUriForFile throws.
            var uri = FileProvider.GetUriForFile(context, $"{context.PackageName}.fileprovider", file);

            var intent = new Intent(Intent.ActionView).SetDataAndType(uri!, mimeType);

            // NewTask is needed because the activity is started from the application context, not
            // from an activity.
            intent.SetFlags(ActivityFlags.NewTask);
            // Without this grant the viewer app cannot read the content URI.
            intent.AddFlags(ActivityFlags.GrantReadUriPermission);

            Platform.AppContext.StartActivity(intent);
        }
        catch (ActivityNotFoundException)
        {
            // The toast uses the current activity, which can be null when the app is in the
            // background; then nothing is shown.
            var context = Platform.CurrentActivity;

            if (context != null)
            {
                Toast
                    .MakeText(context, "Impossible de trouver une application pour ouvrir ce type de fichier",
                        ToastLength.Long)?.Show();
            }
        }
    }

    /// <summary>
    /// Gets a stream from the file specified by the file path.
    /// </summary>
    /// <param name="fileAccess">Read or read write mode</param>
    /// <param name="fullPath">File Path</param>
    /// <param name="cancellationToken">Cancellation Token</param>
    /// <returns>Stream object</returns>
    public async Task<Stream> OpenAsync(FileAccess fileAccess, string fullPath, CancellationToken cancellationToken)
    {
        // Moves the blocking open off the main thread before touching the file.
        await cancellationToken.SwitchOffMainThreadAsync();

        return fileAccess switch
        {
            FileAccess.Read => File.OpenRead(fullPath),
            FileAccess.ReadWrite => File.Open(fullPath, FileMode.Open, FileAccess.ReadWrite),
            _ => throw new ArgumentException($"Unrecognized FileAccess value: {fileAccess}")
        };
    }

    public string GetDownloadFolder()
    {
        // Public shared Downloads folder on external storage, not the app's private documents
        // folder.
        var downloadsDir = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads)!;

        return downloadsDir.AbsolutePath;
    }
}
