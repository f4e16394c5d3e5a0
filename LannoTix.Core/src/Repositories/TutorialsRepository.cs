/*
 * Returns the tutorial video tree, fetching it from the web service at most about once a day.
 * Successful results are saved into UserSettings.Current.Videos, and that saved copy is returned
 * offline, on failure, or while still fresh.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;

namespace LannoTix.Core.Repositories
{
    public class TutorialsRepository
    {
        private readonly ITutorialsWebService _tutorialsWebService;
        private readonly IConnectivityService _connectivity;
        private static readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1);
        private static DateTime _lastRefresh;
        
        public TutorialsRepository(ITutorialsWebService tutorialsWebService, IConnectivityService connectivity)
        {
            _tutorialsWebService = tutorialsWebService;
            _connectivity = connectivity;
        }

        public async Task<Node<DocumentationTitleApi>> Get(bool force)
        {
            await Semaphore.WaitAsync();
            try
            {
                // Offline, the saved tree is returned even if it is null.
                if (!_connectivity.IsConnected)
                    return UserSettings.Current.Videos;
                
                // A null saved tree always triggers a fetch. Math.Abs also treats a refresh time
                // up to a day in the future, after a clock change, as fresh.
                if (!force && UserSettings.Current.Videos != null 
                           && Math.Abs((DateTime.Now - _lastRefresh).TotalDays) < 1)
                    return UserSettings.Current.Videos;
                
                var result = await _tutorialsWebService.All();
                if (_tutorialsWebService.IsSuccess)
                {
                    // Updated only after a successful fetch, so a failed call is retried on the
                    // next request.
                    _lastRefresh = DateTime.Now;
                    UserSettings.Current.Videos = result;
                    UserSettings.Current.Save();
                    return result;
                }
                return UserSettings.Current.Videos;
            }
            finally
            {
                Semaphore.Release();
            }
        }
    }
}
