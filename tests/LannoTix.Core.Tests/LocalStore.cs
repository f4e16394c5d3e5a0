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
            MobileUnity.RegisterInstance<IFileService>(new TestFiles.DeviceFiles(Root));
            App.RegisterServices();
            UserSettings.Logout();
            UserSettings.Initialize(user);
            await DbAccessor.Current.InitializeDb(user);
            App.RegisterServicesAfterLocals();
        }

        public static Task Add(params object[] items) => DbAccessor.Current.InsertAllAsync(items);
    }
}
