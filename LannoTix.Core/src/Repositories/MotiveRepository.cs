/*
 * Keeps a local database copy of motives and their asset relations in step with a web service, and
 * links stored motives to appointments. Refresh skips the server when offline or inside a shared
 * cache window. Otherwise it requests either an incremental answer, passing the latest local
 * modification date and count, or the full list. An answer with the same latest date and count as
 * the local set leaves the database alone; any other answer replaces both the motive table and the
 * motive-asset relation table. Local serves motives from a static in-memory list with asset
 * relations attached, and ResetLastRefresh or a rewrite clears that list.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;

namespace LannoTix.Core.Repositories
{
    public class MotiveRepository
    {
        /// <summary>
        /// Static with one slot, so only one public call of any instance runs at a time. It is not
        /// re-entrant, so public methods must not await each other.
        /// </summary>
        private static readonly SemaphoreSlim MotiveSemaphore = new(1);
        private readonly DbAccessor _db;
        private readonly IMotiveWebService _motiveWebService;
        private readonly IConnectivityService _connectivity;
        private static DateTime _lastRefresh;
        /// <summary>
        /// Filled by Local and shared by all instances. Every caller gets the same list and motive
        /// objects until the cache is cleared.
        /// </summary>
        private static IReadOnlyList<Motive> _cachedMotives = null;

        public MotiveRepository(DbAccessor db, IMotiveWebService motiveWebService, IConnectivityService connectivity)
        {
            _connectivity = connectivity;
            _motiveWebService = motiveWebService;
            _db = db;
        }

        /// <summary>
        /// With the cache gone and the timestamp at DateTime.MinValue, the next Refresh reloads
        /// from the database and goes past the cache window.
        /// </summary>
        public void ResetLastRefresh()
        {
            _cachedMotives = null;
            _lastRefresh = default;
        }

        public async Task<IEnumerable<Motive>> Refresh(bool force)
        {
            await MotiveSemaphore.WaitAsync();
            try
            {
                var now = MobileUnity.Resolve<IDateTimeService>().Now;
                var localMotives = await Local();


                // Offline, or a non-forced call inside the RepositoryCacheDelay window outside
                // tests, returns the local or cached motives.
                if (!_connectivity.IsConnected || (!force && (now - _lastRefresh).TotalMinutes <= AppConfigMobile.RepositoryCacheDelay && !App.IsTesting))
                    return localMotives;

                IEnumerable<Motive>? motives;
                // When local motives exist, their latest modification date and their count are
                // passed to the service; with none, the full list is requested.
                if (localMotives?.Any() == true)
                {
                    var lastModification = localMotives.Max(x => x.LastModificationDate);
                    var localCount = localMotives.Count;
                    motives = await _motiveWebService.Get(lastModification, localCount);
                }
                else
                    motives = await _motiveWebService.Get();
                // Recorded before the success check, so a failed request also starts a new cache
                // window.
                _lastRefresh = now;

                if (!_motiveWebService.IsSuccess)
                    return localMotives;

                // A null or empty answer returns an empty sequence and leaves the stored motives
                // in place.
                if (motives?.Any() != true)
                    return Enumerable.Empty<Motive>();

                // The Any check protects Max from an empty sequence. The same latest date and
                // count mean no change, so the cached local motives are returned.
                if (localMotives.Any())
                {
                    var lastModification = localMotives.Max(x => x.LastModificationDate);
                    if (lastModification == motives.Max(x => x.LastModificationDate) &&
                        localMotives.Count == motives.Count())
                        return localMotives;
                }

                // Both tables are cleared before inserting, and the relations are flattened from
                // each motive's AssetsInRelation. The cache is then dropped so the next Local call
                // rebuilds it from the database.
                await _db.DeleteAllAsync<Motive>();
                await _db.DeleteAllAsync<MotiveAssetRelation>();
                await _db.InsertAllAsync(motives!);
                await _db.InsertAllAsync(motives!.SelectMany(x => x.AssetsInRelation));
                _cachedMotives = null;
                return motives;
            }
            finally
            {
                MotiveSemaphore.Release();
            }
        }

        public async Task<List<MotiveAppointmentRelation>> FillAppointment(Appointment appointment)
        {
            await MotiveSemaphore.WaitAsync();
            try
            {
                // These motives come straight from GetAllAsync rather than Local, so this class
                // does not fill their AssetsInRelation here. ToDictionary throws on duplicate ids.
                var motives = (await _db.GetAllAsync<Motive>()).ToDictionary(x => x.Id, x => x);
                await FillAppointment(appointment, motives);
                return appointment.Motives;
            }
            finally
            {
                MotiveSemaphore.Release();
            }
        }

        public async Task FillAppointments(IEnumerable<Appointment> appointments)
        {
            await MotiveSemaphore.WaitAsync();
            try
            {
                var cm = await _db.GetAllAsync<Motive>();
                var motives = cm.ToDictionary(x => x.Id, x => x);
                foreach (var appointment in appointments)
                    await FillAppointment(appointment, motives);
            }
            finally
            {
                MotiveSemaphore.Release();
            }
        }

        private async Task FillAppointment(Appointment appointment, Dictionary<int, Motive> motives)
        {
            var id = appointment.Id;
            var relations = (await _db.GetAllAsync<MotiveAppointmentRelation>(x => x.AppointmentId == id)).ToList();
            // With no relations, appointment.Motives is left unchanged.
            if (!relations.Any())
                return;

            foreach (var relation in relations)
            {
                // Blue is used when the motive id is missing from the dictionary; Motive then
                // stays as loaded.
                var color = SlotColor.Blue;
                if (motives.TryGetValue(relation.MotiveId, out var motive))
                {
                    color = motive.SlotColor;
                    relation.Motive = motive;
                }

                relation.Color = color;
            }

            appointment.Motives = relations;
        }

        /// <summary>
        /// Only Refresh calls Local, and it does so under the semaphore, so building the cache is
        /// serialized.
        /// </summary>
        private async Task<IReadOnlyList<Motive>> Local()
        {
            if (_cachedMotives != null)
                return _cachedMotives;
            var motives = await _db.GetAllAsync<Motive>();
            var ams = await _db.GetAllAsync<MotiveAssetRelation>();
            foreach (var motive in motives)
            {
                // Scans every relation once per motive, so 20 motives and 100 relations cost 2000
                // comparisons.
                var assets = ams.Where(x => x.MotiveId == motive.Id).ToList();
                motive.AssetsInRelation = assets;
            }
            _cachedMotives = motives;
            return motives;
        }
    }
}
