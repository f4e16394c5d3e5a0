/*
 * Returns quotation info, fetching it from the web service at most about once every 20 hours.
 * Otherwise, or when offline, it returns the copy held in QuotationInfoExtensions.Current.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LannoTix.Core.Interfaces;
using Calnotia.Billing.Models;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Local;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;

namespace LannoTix.Core.Repositories
{
    internal class QuotationsRepository
    {
        /// <summary>
        /// Static, so calls from every instance are serialized and two refreshes cannot overlap.
        /// </summary>
        private static readonly SemaphoreSlim QuotationSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Starts at DateTime.MinValue, so the first online call always fetches.
        /// </summary>
        private static DateTime _lastRefresh;
        private readonly IQuotationsWebService _quotationsWebService;
        private readonly IConnectivityService _connectivity;

        public QuotationsRepository(IQuotationsWebService quotationsWebService, IConnectivityService connectivity)
        {
            _connectivity = connectivity;
            _quotationsWebService = quotationsWebService;
        }

        public async Task<QuotationInfo> Get(bool force)
        {
            await QuotationSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                    return QuotationInfoExtensions.Current;

                var now = MobileUnity.Resolve<IDateTimeService>().Now;
                // Example: last refresh at 10:00 and now 05:00 the next day is 19 hours, so the
                // cache is used. At 07:00 it is 21 hours, so it refetches. Force or App.IsTesting
                // skip the check.
                if (!force && ((now - _lastRefresh).TotalHours <= 20 && !App.IsTesting))
                    return QuotationInfoExtensions.Current;
                    
                var result = await _quotationsWebService.Get();
                // Set before the success check, so a failed fetch also restarts the 20-hour window
                // unless forced.
                _lastRefresh = now;
                if (_quotationsWebService.IsSuccess)
                {
                    QuotationInfoExtensions.Current = result;
                    result.Save();
                    return result;
                }
                return QuotationInfoExtensions.Current;
            }
            finally
            {
                // Released in finally, so an exception from the web call cannot leave later
                // callers waiting.
                QuotationSemaphore.Release();
            }
        }
    }
}
