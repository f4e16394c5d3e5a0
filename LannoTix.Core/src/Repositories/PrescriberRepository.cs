/*
 * Keeps a local SQLite copy of prescribers in step with a web service and reads it back. Refresh
 * runs behind a static one-slot semaphore shared by all instances. It asks the service for records
 * changed since the newest local update date, stores the live ones and deletes those flagged as
 * deleted. A static last-refresh time throttles non-forced refreshes across instances. All and One
 * read only the local database and never trigger a refresh.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace LannoTix.Core.Repositories
{
    /// <summary>
    /// Prescriber repository.
    /// </summary>
    public class PrescriberRepository : ICachedRepository
    {
        /// <summary>
        /// Refresh request semaphore.
        /// </summary>
        private static readonly SemaphoreSlim PrescriberSemaphore = new SemaphoreSlim(1);

        /// <summary>
        /// Datetime of last refresh.
        /// </summary>
        private static DateTime _lastRefresh;

        /// <summary>
        /// Database access service.
        /// </summary>
        private readonly DbAccessor _db;

        /// <summary>
        /// Connectivity service.
        /// </summary>
        private readonly LannoTix.Core.Interfaces.IConnectivityService _connectivity;

        /// <summary>
        /// Service that fetches changed prescribers; Refresh hands it back so callers can check
        /// whether the fetch succeeded.
        /// </summary>
        private readonly IPrescriberWebService _prescriberWebService;

        /// <summary>
        /// Initializes a new instance of the <see cref="PrescriberRepository"/> class.
        /// </summary>
        /// <param name="db">Database accessor.</param>
        public PrescriberRepository(DbAccessor db, IPrescriberWebService prescriberWebService, LannoTix.Core.Interfaces.IConnectivityService connectivity)
        {
            _connectivity = connectivity;
            _prescriberWebService = prescriberWebService;
            _db = db;
        }

        /// <summary>
        /// Fetch prescriber by updated date.
        /// </summary>
        /// <returns>Awaited task.</returns>
        public async Task<IWebServiceBase> Refresh(bool force)
        {
            // Lets only one refresh run at a time across all instances; the finally block releases
            // the slot on every return path, including the early ones.
            await PrescriberSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                {
                    return _prescriberWebService;
                }

                var date = MobileUnity.Resolve<IDateTimeService>().Now;
                if (!force)
                {
                    // With a delay setting of 5, a call made 3 minutes after the last refresh
                    // returns without contacting the service, unless the app is under test.
                    if ((date - _lastRefresh).TotalMinutes <= AppConfigMobile.RepositoryCacheDelay && !App.IsTesting)
                    {
                        return _prescriberWebService;
                    }
                }

                var lastUpdateDate = await _db.GetLastUpdatedDate<Prescriber>();
                var prescribers = await _prescriberWebService.LastFrom(lastUpdateDate);
                // The time is recorded before success is checked, so a failed fetch also starts a
                // new throttle window.
                _lastRefresh = date;
                if (!_prescriberWebService.IsSuccess)
                {
                    return _prescriberWebService;
                }
                // ToList fixes each split once, so the insert and delete steps work on stable
                // lists.
                IEnumerable<Prescriber> toUpdate = prescribers.Where(x => !x.IsDeleted).ToList();
                IEnumerable<Prescriber> toDelete = prescribers.Where(x => x.IsDeleted).ToList();
                try
                {
                    await _db.InsertAllAsync(toUpdate);
                }
                catch (SQLite.SQLiteException)
                {
                    // If the plain insert raises an SQLite error, the whole batch is written again
                    // with insert-or-replace, so rows already stored are overwritten.
                    await _db.InsertOrReplaceAllAsync(toUpdate);
                }

                if (toDelete.Any())
                {
                    await _db.DeleteAllAsync(toDelete);
                }
                return _prescriberWebService;
            }
            finally
            {
                PrescriberSemaphore.Release();
            }
        }

        /// <summary>
        /// Get all prescriber from database.
        /// </summary>
        /// <returns>All prescriber.</returns>
        public async Task<IReadOnlyList<Prescriber>> All()
        {
            return await _db.GetAllAsync<Prescriber>();
        }

        /// <summary>
        /// Find one prescriber by his identifier.
        /// </summary>
        /// <param name="id">Prescriber identifier.</param>
        /// <returns>Prescriber instance.</returns>
        public async Task<Prescriber> One(int id)
        {
            return await _db.GetItemAsync<Prescriber>(x => x.Id == id);
        }
    }
}
