using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Models.Local;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;

// The app has one local store at a time (DbAccessor.Current): tests that open one run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LannoTix.Core.Tests
{
    /// <summary>
    /// The app as after a login on the Android stand-in: services registered by App, then the
    /// user's settings and local store opened, in a folder of its own. Each test opens the store of
    /// its own user.
    /// </summary>
    internal static class LocalStore
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "lannotix-core-tests-" + Environment.ProcessId);

        public static async Task Open(string user)
        {
            AndroidStandIn.Essentials.Install();
            App.IsTesting = true;
            MobileUnity.RegisterInstance<IFileService>(new Files(Root));
            App.RegisterServices();
            UserSettings.Logout();
            UserSettings.Initialize(user);
            await DbAccessor.Current.InitializeDb(user);
            App.RegisterServicesAfterLocals();
        }

        public static Task Add(params object[] items) => DbAccessor.Current.InsertAllAsync(items);

        /// <summary>The device's private files, as the Android app keeps them (one folder, plain files).</summary>
        private sealed class Files(string root) : IFileService
        {
            public string GetFilePath(string filename) => Path.Combine(Directory.CreateDirectory(root).FullName, filename);
            public string GetFilePath(string folder, string filename) => Path.Combine(GetFilePath(folder), filename);
            public IEnumerable<string> GetFiles(string path) => Directory.GetFiles(GetFilePath(path ?? string.Empty));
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
}
