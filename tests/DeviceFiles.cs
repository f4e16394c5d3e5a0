/*
 * Backs IFileService with one folder on disk. Names resolve under root through GetFilePath, which
 * creates the folder on each call, so the folder never has to exist beforehand; Move and
 * GetFileSize take full paths instead. Encryption, preview and stream opening throw
 * NotSupportedException.
 */
using Mobile.Core.Interfaces;

namespace TestFiles
{
    /// <summary>
    /// The device's private files, as the Android app keeps them (one folder, plain files): the
    /// IFileService the test projects that open the app's local store register.
    /// </summary>
    internal sealed class DeviceFiles(string root) : IFileService
    {
        public string GetFilePath(string filename) => Path.Combine(Directory.CreateDirectory(root).FullName, filename);
        /// <summary>
        /// Only root is created here; the folder inside it must already exist before a file is
        /// written there.
        /// </summary>
        public string GetFilePath(string folder, string filename) => Path.Combine(GetFilePath(folder), filename);
        /// <summary>
        /// A null path lists the root folder itself.
        /// </summary>
        public IEnumerable<string> GetFiles(string path) => Directory.GetFiles(GetFilePath(path ?? string.Empty));
        /// <summary>
        /// Overwrites an existing target.
        /// </summary>
        public void Move(string from, string to) => File.Move(from, to, true);
        public long GetFileSize(string path) => new FileInfo(path).Length;
        public void WriteOrCreate(string filename, string content) => File.WriteAllText(GetFilePath(filename), content);
        public string ReadFileContent(string filename) => File.ReadAllText(GetFilePath(filename));
        public Task<string> ReadFileContentAsync(string fileName) => File.ReadAllTextAsync(GetFilePath(fileName));
        public bool FileExists(string filename) => File.Exists(GetFilePath(filename));
        public void Delete(string fileName) => File.Delete(GetFilePath(fileName));
        public string CypherString(string value) => throw new NotSupportedException();
        public string DecypherString(string value) => throw new NotSupportedException();
        public void PreviewFile(string fileName, string path) => throw new NotSupportedException();
        public Task<Stream> OpenAsync(FileAccess fileAccess, string fullPath, CancellationToken cancellationToken) => throw new NotSupportedException();
    }
}
