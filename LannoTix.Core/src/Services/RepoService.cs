/*
 * Restores the last user's session: loads global settings, requires auto-login, opens that user's
 * database and then loads their settings, returning false at the first step that fails.
 */
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Models.Local;
using System.Threading.Tasks;

namespace LannoTix.Core.Services
{
    public static class RepoService
    {
        public static async Task<bool> Initialize()
        {
            var initialized = GlobalSettings.Initialize(false);
            if (!initialized)
                return false;
            
            var globalSettings = GlobalSettings.Current;

            if (!globalSettings.AutoLogin())
                return false;
            
            await DbAccessor.Current.InitializeDb(globalSettings.LastUsername);
            return UserSettings.Initialize(globalSettings.LastUsername);
        }
    }
}
