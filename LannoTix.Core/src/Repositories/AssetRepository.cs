/*
 * Keeps a local database copy of assets in step with a web service and attaches the stored assets
 * to appointments. Refresh uses connectivity, a shared cache window and a force flag to decide
 * whether to call the service. It then replaces the stored assets only when the server's latest
 * modification date or row count differs from the local set. The fill methods load the stored
 * assets into an Id-keyed dictionary and link each appointment's asset relations to them. One
 * static semaphore serializes every public call across all instances, and the refresh timestamp is
 * shared the same way.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;

namespace LannoTix.Core.Repositories
{
    public class AssetRepository
    {
        /// <summary>
        /// The semaphore is static with one slot, so only one public method of any AssetRepository
        /// instance runs at a time. It is not re-entrant, so a public method that awaited another
        /// public method of this class would deadlock.
        /// </summary>
        private static readonly SemaphoreSlim AssetSemaphore = new(1);
        private readonly DbAccessor _db;
        private readonly IAssetWebService _assetWebService;
        private readonly IConnectivityService _connectivity;
        /// <summary>
        /// Static, so every instance sees the same last refresh time.
        /// </summary>
        private static DateTime _lastRefresh;

        public AssetRepository(DbAccessor db, IAssetWebService assetWebService, IConnectivityService connectivity)
        {
            _connectivity = connectivity;
            _assetWebService = assetWebService;
            _db = db;
        }

        /// <summary>
        /// Sets the timestamp back to DateTime.MinValue, so the next Refresh is outside the cache
        /// window and calls the server even when not forced.
        /// </summary>
        public void ResetLastRefresh()
        {
            _lastRefresh = default;
        }

        public async Task<IEnumerable<Asset>> Refresh(bool force)
        {
            await AssetSemaphore.WaitAsync();
            try
            {
                var now = MobileUnity.Resolve<IDateTimeService>().Now;
                var localAssets = await Local();


                // Local data are returned when offline, or when the call is not forced, still
                // inside the cache window and not under test. For example, with a delay of 5 and a
                // last refresh 3 minutes ago, a non-forced call skips the server.
                if (!_connectivity.IsConnected || (!force && (now - _lastRefresh).TotalMinutes <= AppConfigMobile.RepositoryCacheDelay && !App.IsTesting))
                    return localAssets;

                var assets = await _assetWebService.Get();
                // The timestamp is set before the success check, so a failed call also restarts
                // the cache window. Non-forced calls inside that window then return local data
                // without retrying.
                _lastRefresh = now;

                if (!_assetWebService.IsSuccess)
                    return localAssets;

                // An empty server list is returned as empty, while the stored assets stay in the
                // database.
                if (!assets.Any())
                    return Enumerable.Empty<Asset>();

                // Max throws on an empty sequence, hence the Any check. A matching latest date and
                // a matching count are taken as no change, and the database is not rewritten.
                if (localAssets.Any())
                {
                    var lastModification = localAssets.Max(x => x.LastModificationDate);
                    if (lastModification == assets.Max(x => x.LastModificationDate) &&
                        localAssets.Count() == assets.Count())
                        return localAssets;
                }

                // The stored set is replaced wholesale with the server list, and the caller
                // receives that same list.
                await _db.DeleteAllAsync<Asset>();
                await _db.InsertAllAsync(assets);
                return assets;
            }
            finally
            {
                AssetSemaphore.Release();
            }
        }

        public async Task<List<AppointmentAssetRelation>> FillAppointment(Appointment appointment)
        {
            await AssetSemaphore.WaitAsync();
            try
            {
                // ToDictionary throws if two stored assets share an Id.
                var assets = (await _db.GetAllAsync<Asset>()).ToDictionary(x => x.Id, x => x);
                await FillAppointment(appointment, assets);
                return appointment.Assets;
            }
            finally
            {
                AssetSemaphore.Release();
            }
        }

        public async Task FillAssetIds(IEnumerable<Appointment> appointments)
        {
            await AssetSemaphore.WaitAsync();
            try
            {
                foreach (var appointment in appointments)
                    await FillAssetIds(appointment);
            }
            finally
            {
                AssetSemaphore.Release();
            }
        }

        /// <summary>
        /// Attaches the raw relations without resolving Asset, Color or DisplayPriority. It runs
        /// inside the public method's semaphore hold.
        /// </summary>
        private async Task FillAssetIds(Appointment appointment)
        {
            var id = appointment.Id;
            var relations = (await _db.GetAllAsync<AppointmentAssetRelation>(x => x.AppointmentId == id)).ToList();
            // With no relations, appointment.Assets is left as it was rather than cleared.
            if (!relations.Any())
                return;

            appointment.Assets = relations;
        }

        public async Task FillAppointments(IEnumerable<Appointment> appointments)
        {
            await AssetSemaphore.WaitAsync();
            try
            {
                var assets = (await _db.GetAllAsync<Asset>()).ToDictionary(x => x.Id, x => x);
                foreach (var appointment in appointments)
                    await FillAppointment(appointment, assets);
            }
            finally
            {
                AssetSemaphore.Release();
            }
        }

        private async Task FillAppointment(Appointment appointment, Dictionary<int, Asset> assets)
        {
            var id = appointment.Id;
            var relations = (await _db.GetAllAsync<AppointmentAssetRelation>(x => x.AppointmentId == id)).ToList();
            if (!relations.Any())
                return;

            foreach (var relation in relations)
            {
                // Blue is kept when a relation points to an asset id missing from the dictionary.
                // In that case Asset and DisplayPriority stay as loaded.
                var color = SlotColor.Blue;
                if (assets.TryGetValue(relation.AssetId, out var asset))
                {
                    color = asset.SlotColor;
                    relation.DisplayPriority = asset.DisplayPriority;
                    relation.Asset = asset;
                }

                relation.Color = color;
            }

            appointment.Assets = relations;
        }

        private async Task<IEnumerable<Asset>> Local()
        {
            return await _db.GetAllAsync<Asset>();
        }
    }
}
