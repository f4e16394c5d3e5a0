/*
 * Fetches the office's physician list and the shared physician list from a web service and caches
 * both in UserSettings. That cache is also the answer when the device is offline or a call fails.
 * Get and Refresh share a static last-refresh time, so unless forced the physician list is fetched
 * at most once a day. Get returns the list, while Refresh reports whether the set of physician ids
 * changed. All three methods take the same static semaphore, so they run one at a time, and none
 * may call another while holding it.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Local;
using System;
using System.Collections.Generic;

namespace LannoTix.Core.Repositories
{
    public class OfficeRepository
    {
        private static readonly SemaphoreSlim OfficeSemaphore = new (1);
        private readonly IOfficeWebService _officeWebService;
        private readonly IConnectivityService _connectivity;
        /// <summary>
        /// Starts at the default DateTime, so the first call after launch is always more than a day
        /// past it and fetches. Being in memory only, it is lost on restart, and the list is
        /// fetched again then.
        /// </summary>
        private static DateTime _lastRefresh = new DateTime();

        public OfficeRepository(IOfficeWebService officeWebService, IConnectivityService connectivity)
        {
            _officeWebService = officeWebService;
            _connectivity = connectivity;
        }

        public async Task<OfficePhysicians> Get(bool force)
        {
            await OfficeSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                {
                    // When offline, the cached list is returned even if it is null.
                    return UserSettings.Current.OfficePhysicians;
                }

                if (!force && UserSettings.Current.OfficePhysicians != null)
                {
                    // Math.Abs also treats a clock set back by less than a day as fresh. With a
                    // last refresh at 08:00 and now at 20:00, the gap is 0.5 days, so the cached
                    // list is returned.
                    if (Math.Abs((DateTime.Now - _lastRefresh).TotalDays) < 1)
                    {
                        return UserSettings.Current.OfficePhysicians;
                    }
                }
                
                var officePhysicians = await _officeWebService.Physicians();

                if (_officeWebService.IsSuccess)
                {
                    _lastRefresh = DateTime.Now;
                    UserSettings.Current.OfficePhysicians = officePhysicians;
                    UserSettings.Current.Save();
                    return officePhysicians;
                }

                // On a failed call the cached list, possibly stale or null, is returned, and
                // _lastRefresh stays unchanged so the next call tries again.
                return UserSettings.Current.OfficePhysicians;
            }
            finally
            {
                OfficeSemaphore.Release();
            }
        }
        
        /// <summary>
        /// There is no daily limit here: every call made while online goes to the service.
        /// </summary>
        public async Task<List<PhysicianSMSColorDTO>> GetAllShared()
        {
            await OfficeSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                {
                    return UserSettings.Current.AllSharedPhysicians;
                }

                var sharedPhysicians = await _officeWebService.AllPhysiciansShared();

                if (_officeWebService.IsSuccess)
                {
                    UserSettings.Current.AllSharedPhysicians = sharedPhysicians;
                    UserSettings.Current.Save();
                    return sharedPhysicians;
                }

                return UserSettings.Current.AllSharedPhysicians;
            }
            finally
            {
                OfficeSemaphore.Release();
            }
        }
        
        public async Task<bool> Refresh(bool force)
        {
            await OfficeSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                {
                    return false;
                }

                if (!force && UserSettings.Current.OfficePhysicians != null)
                {
                    if (Math.Abs((DateTime.Now - _lastRefresh).TotalDays) < 1)
                    {
                        return false;
                    }
                }
                
                var officePhysicians = await _officeWebService.Physicians();

                if (_officeWebService.IsSuccess)
                {
                    _lastRefresh = DateTime.Now;
                    // The previous list is kept before it is overwritten so the two can be
                    // compared below.
                    var oldPhysicians = UserSettings.Current.OfficePhysicians;
                    UserSettings.Current.OfficePhysicians = officePhysicians;
                    UserSettings.Current.Save();
                    
                    // If ids changed, we must redraw app
                    if(oldPhysicians is null) return true;
                    // A different count means the ids changed, so the set comparison is skipped.
                    if (oldPhysicians.Physicians.Count != officePhysicians.Physicians.Count) return true;
                    
                    var oldIds = oldPhysicians.Physicians.Select(x => x.Id).ToArray(); 
                    var newIds = officePhysicians.Physicians.Select(x => x.Id).ToArray(); 
                    
                    // Checks both directions. Old ids {1,2} against new {2,3} returns true because
                    // 1 is gone; the same ids in another order return false.
                    if(oldIds.Any(x=> !newIds.Contains(x)) || newIds.Any(x => !oldIds.Contains(x)))
                        return true;
                    
                    return false;
                }
                // Returning false on a failed call means nothing is redrawn, and the cached list
                // stays as it was.
                return false;
            }
            finally
            {
                OfficeSemaphore.Release();
            }
        }
    }
}
