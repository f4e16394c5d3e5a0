/*
 * Pulls physician parameters newer than the stored copy and saves them into UserSettings. A static
 * semaphore keeps refreshes from overlapping. When offline or on failure, the stored copy is left
 * as it is and the web service is returned so the caller can inspect it.
 */
using System.Threading;
using System.Threading.Tasks;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Local;

namespace LannoTix.Core.Repositories
{
    public class ParametersRepository : IRepository
    {
        private static readonly SemaphoreSlim RefreshSemaphore = new (1);
        private readonly IParametersWebService _parametersWebService;
        private readonly IConnectivityService _connectivity;

        public ParametersRepository(IParametersWebService parametersWebService, IConnectivityService connectivity)
        {
            _parametersWebService = parametersWebService;
            _connectivity = connectivity;
        }
        
        public async Task<IWebServiceBase> Refresh()
        {
            await RefreshSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                {
                    return _parametersWebService;
                }
                
                // With no stored parameters, the default DateTime is sent as the date.
                var date = (UserSettings.Current.PhysicianParameters?.LastModificationDate).GetValueOrDefault();

                var parameters = await _parametersWebService.GetIfNewer(date);

                if (!_parametersWebService.IsSuccess) return _parametersWebService;
             
                // Saved at once, so the next refresh sends this copy's LastModificationDate.
                UserSettings.Current.PhysicianParameters = parameters;
                UserSettings.Current.Save();
                
                return _parametersWebService;
            }
            finally
            {
                RefreshSemaphore.Release();
            }
        }
    }
}
