/*
 * Mirrors notifications from a web service into the local database and reads them back, newest
 * first, with their patients attached. Refresh loops over pages: each call asks for changes since
 * a cursor date, inserts ids not yet stored, replaces known ones and deletes those flagged as
 * deleted. The cursor then moves to the newest date in the page, and the loop repeats while the
 * service sets ShouldRetry and the page is not empty. A static set of local ids decides between
 * insert and replace; it is loaded on the first refresh, grows as rows are inserted, and is shared
 * by all instances until ResetLocalId clears it. A static semaphore keeps refreshes from
 * overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;

using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;

using SQLite;

namespace LannoTix.Core.Repositories
{
    public class NotificationRepository : IRepository
    {
        private static readonly SemaphoreSlim NotificationsSemaphore = new (1);
        private readonly DbAccessor _db;
        private readonly INotificationWebService _notificationWebService;
        private readonly IConnectivityService _connectivity;
        /// <summary>
        /// Null means not loaded yet. If the table is emptied while the set is kept, stored ids
        /// still count as known and those notifications go through insert-or-replace instead of
        /// plain insert.
        /// </summary>
        private static HashSet<int> LocalIds;
        
        /// <summary>
        /// The full author list. All works on a copy, so removing Physician there never changes
        /// this shared list.
        /// </summary>
        private static readonly IEnumerable<NotificationAuthor> Authors = new List<NotificationAuthor>()
        {
            NotificationAuthor.Patient,
            NotificationAuthor.Physician,
            NotificationAuthor.Server,
            NotificationAuthor.Other
        };

        public NotificationRepository(DbAccessor db, INotificationWebService notificationWebService, IConnectivityService connectivity)
        {
            _db = db;
            _notificationWebService = notificationWebService;
            _connectivity = connectivity;
        }

        public async Task<IWebServiceBase> Refresh()
        {
            await NotificationsSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                {
                    return _notificationWebService;
                }
                
                var lastModificationDate = await _db.GetLastUpdatedDate<NotificationModel>();

                bool shouldRetry = true;
                // Safety in case of database being too large
                while (shouldRetry)
                {
                    var notificationsApiResults = await _notificationWebService.LastFrom(lastModificationDate);
                    if (!_notificationWebService.IsSuccess) return _notificationWebService;

                    var notifications = notificationsApiResults.Notifications;

                    // Loaded only once; later pages and later refreshes reuse the set and keep it
                    // current.
                    if(LocalIds is null) LocalIds = await _db.GetIds<NotificationModel>();
                    
                    // DistinctBy keeps the first notification of each id in the page, so one batch
                    // never inserts the same id twice.
                    var toAdd = notifications.Where(x => !LocalIds.Contains(x.Id) && !x.IsDeleted).DistinctBy(x => x.Id).ToList();
                    var notificationsToUpdate = notifications.Where(x => LocalIds.Contains(x.Id) && !x.IsDeleted).ToList();

                    if (toAdd.Any())
                    {
                        await _db.InsertAllAsync(toAdd);
                        // The new ids are recorded so that a later page carrying the same
                        // notification sends it down the replace path.
                        LocalIds.UnionWith(toAdd.Select(x => x.Id));
                        
                    }

                    await _db.InsertOrReplaceAllAsync(notificationsToUpdate);

                    var toDelete = notifications.Where(x => x.IsDeleted).ToList();
                    if (toDelete.Any())
                        await _db.DeleteAllAsync<object>(toDelete);

                    // An empty page (nothing new) ends the loop, as for appointments.
                    if (!notifications.Any())
                        break;

                    // The service decides whether more pages remain; an empty page has already
                    // ended the loop above, so Max below always has elements.
                    shouldRetry = notificationsApiResults.ShouldRetry;
                    // For a page whose latest change is at 09:30, the next request starts from
                    // 09:30.
                    lastModificationDate = notifications.Max(x => x.LastModificationDate);
                }

                return _notificationWebService;
            }
            finally
            {
                NotificationsSemaphore.Release();
            }
        }

        public Task<int> ToReadCount()
        {
            // Counts unread notifications for the current physician, leaving out the ones the
            // physician wrote.
            var currentUserId = UserSettings.Current.OfficePhysicians.Current;

            return _db.CountAsync<NotificationModel>(x =>
                !x.IsRead && x.PhysicianId == currentUserId && x.NotificationAuthor != NotificationAuthor.Physician);
        }

        public async Task<IEnumerable<NotificationModel>> All(int take, int skip)
        {
            // A copy, so the filter can drop Physician when the user hides physician
            // notifications.
            var allAuthors = Authors.ToList();
            if (UserSettings.Current.HidePhysicianNotifications)
            {
                allAuthors.Remove(NotificationAuthor.Physician);
            }
            
            var currentUserId = UserSettings.Current.OfficePhysicians.Current;
            // Pages through the results with take and skip, ordered by CreationDate descending.
            var notifications = await _db.GetAllAsyncDesc<NotificationModel, DateTime>(x =>  allAuthors.Contains(x.NotificationAuthor) && x.PhysicianId==currentUserId, x=> x.CreationDate, take, skip);
            await InflatePatients(notifications);
            return notifications;
        }

        public async Task<IEnumerable<NotificationModel>> AllForPatient(int id, int take, int skip)
        {
            var notifications = await _db.GetAllAsyncDesc<NotificationModel, DateTime>(x => x.PatientId == id, x => x.CreationDate, take, skip);
            await InflatePatients(notifications);
            return notifications;
        }

        public async Task<IEnumerable<NotificationModel>> AllForPatient(int id)
        {
            // Without paging arguments, only the 100 newest notifications are returned.
            var notifications = await _db.GetAllAsyncDesc<NotificationModel, DateTime>(x => x.PatientId == id, x => x.CreationDate, take: 100);
            await InflatePatients(notifications);
            return notifications;
        }

        public async Task<List<NotificationModel>> AllForAppointment(int id)
        {
            var notifications = await _db.GetAllAsync<NotificationModel>(x => x.AppointmentId == id);
            // Sorted in memory, because GetAllAsync is given no ordering.
            notifications = notifications.OrderByDescending(x => x.CreationDate).ToList();
            await InflatePatients(notifications);
            return notifications;
        }

        public static void ResetLocalId()
        {
            LocalIds = null;
        }

        private async Task InflatePatients(IEnumerable<NotificationModel> notifications)
        {
            // All patients are loaded in one query and then matched in memory. A notification
            // whose patient is not stored keeps its current Patient value.
            var patientIds = notifications.Select(x => x.PatientId);
            var patients = await _db.GetAllAsync<Patient>(x => patientIds.Contains(x.Id));

            foreach (NotificationModel notificationModel in notifications)
            {
                Patient patient = patients.FirstOrDefault(x => x.Id == notificationModel.PatientId);
                if (patient != null)
                {
                    notificationModel.Patient = patient;
                }
            }
        }
    }
}
