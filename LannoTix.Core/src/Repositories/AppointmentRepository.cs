/*
 * Keeps a local database of appointments in step with a web service and answers agenda, patient
 * and statistics queries from that database. Refresh pulls changes page by page from a last-sync
 * timestamp stored in user settings, inserts new rows, updates known ones along with their asset,
 * motive and prescription rows, and deletes those flagged as deleted. A static semaphore lets only
 * one refresh run at a time. A static set of known ids, shared by every instance, decides between
 * insert and update, and ResetLocalId clears it so the next refresh reloads it from the database.
 * Query methods filter by status lists, some of them built from user settings.
 */
using System.Linq.Expressions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Agenda;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Models.Ui;

namespace LannoTix.Core.Repositories;

/// <summary>
/// Gestion simplifée des données relatives aux rendez-vous.
/// </summary>
public class AppointmentRepository(DbAccessor db,IAppointmentWebService appointmentWebService,IConnectivityService connectivity) : IRepository
{
    /// <summary>
    /// Master list of statuses shown in the agenda; the two status builders below copy it with
    /// ToList before removing entries, so this static list is never changed.
    /// </summary>
    private static readonly IEnumerable<AppointmentStatus> StatusesToGet =new List<AppointmentStatus>
    {
        AppointmentStatus.Available,
        AppointmentStatus.ToBeConfirmed,
        AppointmentStatus.Confirmed,
        AppointmentStatus.NotConfirmed,
        AppointmentStatus.ToBeCancelled,
        AppointmentStatus.Present,
        AppointmentStatus.Absent,
        AppointmentStatus.InWaitingRoow,
        AppointmentStatus.Cancelled,
        AppointmentStatus.Present,
        AppointmentStatus.InWaitingRoow
    };

    /// <summary>
    /// Count of one, so Refresh calls run one after another and never interleave their reads and
    /// writes of LocalAppointmentIds and the sync timestamp.
    /// </summary>
    private static readonly SemaphoreSlim AppointmentSemaphore = new SemaphoreSlim(1);
    
    /// <summary>
    /// Statuses for the current day. Available slots are always left out here, and Cancelled and
    /// NotConfirmed are also dropped when the user hides cancelled appointments.
    /// </summary>
    private static IEnumerable<AppointmentStatus> GetStatusesForCurrentDays()
    {
        List<AppointmentStatus> statuses = StatusesToGet.ToList();
        statuses.Remove(AppointmentStatus.Available);
        if (UserSettings.Current.HideCancelledAppointments)
        {
            statuses.Remove(AppointmentStatus.Cancelled);
            statuses.Remove(AppointmentStatus.NotConfirmed);
        }
        
        return statuses;
    }
    
    /// <summary>
    /// Statuses for the agenda over a range. Unlike the current day, Available slots stay unless
    /// the user hides them.
    /// </summary>
    private static IEnumerable<AppointmentStatus> GetStatusesForComingDays()
    {
        List<AppointmentStatus> statuses = StatusesToGet.ToList();
        if (UserSettings.Current.HideAvailableAppointments)
        {
            statuses.Remove(AppointmentStatus.Available);
        }
        
        if (UserSettings.Current.HideCancelledAppointments)
        {
            statuses.Remove(AppointmentStatus.Cancelled);
            statuses.Remove(AppointmentStatus.NotConfirmed);
        }
        
        return statuses;
    }

    /// <summary>
    /// Ids of appointments known to be in the local database. Null means not loaded yet: Refresh
    /// then reads them from the database, or InsertAppointments creates the set from the rows it
    /// inserts.
    /// </summary>
    private static HashSet<int>? LocalAppointmentIds;

    /// <summary>
    /// Returns the web service so the caller can read its success state. Offline, it returns at
    /// once without any request.
    /// </summary>
    public async Task<IWebServiceBase> Refresh()
    {
        await AppointmentSemaphore.WaitAsync();
        try
        {
            if (!connectivity.IsConnected)
            {
                return appointmentWebService;
            }
            
            UserSettings userSettings = UserSettings.Current;
            GlobalSettings settings = GlobalSettings.Current;

            // With no saved timestamp, the request starts from DateTime's default value and the
            // run counts as a first launch.
            DateTime lastSync = userSettings.LastAppointmentSync ?? default;
            bool isFirstLaunch = userSettings.LastAppointmentSync is null;

            bool shouldContinue = true;
            while (shouldContinue)
            {
                settings.AddStep($"Appointments request {lastSync:d MMM H:mm:ss}");
                // Each call returns the changes modified since lastSync. ShouldRetry on the result
                // tells the loop to ask for another page.
                AppointmentApiResults apiResult = await appointmentWebService.LastFrom(lastSync);
                settings.AddStep("Appointment request ok");

                if (!appointmentWebService.IsSuccess)
                {
                    return appointmentWebService;
                }

                List<Appointment> appointments = apiResult.Appointments;
                // Deleted rows are handled later by DeleteAppointments, and DistinctBy keeps only
                // the first copy of an id sent twice in one page.
                List<Appointment> appointmentToUpdate = appointments.Where(x => !x.IsDeleted).DistinctBy(x => x.Id).ToList();

                if (appointmentToUpdate.Any())
                {
                    // On first launch every received appointment is inserted without checking for
                    // existing ids.
                    if (isFirstLaunch)
                    {
                        settings.AddMessage("Appointment new sync");
                        await InsertAppointments(appointmentToUpdate);
                    }
                    else
                    {
                        settings.AddMessage("Appointment refresh");

                        if (LocalAppointmentIds is null)
                        {
                            LocalAppointmentIds = await db.GetIds<Appointment>();
                            settings.AddStep("Appointment Ids ok");
                        }

                        // The new rows must be taken out before RemoveAll below, which shrinks
                        // appointmentToUpdate to ids already stored. For example, with local ids
                        // {1,2} and received {2,3}, 3 is inserted and 2 is updated.
                        List<Appointment> appointmentToAdd = appointmentToUpdate.Where(x => !LocalAppointmentIds.Contains(x.Id)).DistinctBy(x => x.Id).ToList();
                        appointmentToUpdate.RemoveAll(x => !LocalAppointmentIds.Contains(x.Id));

                        if (appointmentToAdd.Any())
                        {
                            await InsertAppointments(appointmentToAdd);
                            settings.AddStep("Appointment added");
                        }

                        if (appointmentToUpdate.Any())
                        {
                            await db.UpdateAllAsync(appointmentToUpdate);
                            // UpdateAllAsync writes only the appointment rows, so their asset,
                            // motive and prescription rows are replaced here.
                            await UpdateMotivesAndAssetsRelations(appointmentToUpdate);
                            settings.AddStep("Appointment updated");
                        }
                    }
                }

                // Runs before the empty check, but DeleteAppointments returns early when lastSync
                // is still the default value.
                await DeleteAppointments(lastSync, appointments);
                
                // An empty page ends the sync without moving the timestamp, so a first launch that
                // gets nothing stays a first launch.
                if (!appointments.Any())
                {
                    return appointmentWebService;
                }

                // The next request starts from the newest modification date in this page. It is
                // saved after each page, so an interrupted run resumes from the last page it
                // completed.
                lastSync = appointments.Max(x => x.LastModificationDate);

                userSettings.LastAppointmentSync = lastSync;
                userSettings.Save();

                isFirstLaunch = false;
                shouldContinue = apiResult.ShouldRetry;
            }

            return appointmentWebService;
        }
        finally
        {
            // Released in finally so that early returns and exceptions do not leave the semaphore
            // held.
            AppointmentSemaphore.Release();
        }
    }

    /// <summary>
    /// Writes the appointments and then their child rows, and records the new ids so later pages
    /// treat them as updates.
    /// </summary>
    private async Task InsertAppointments(List<Appointment> appointmentToAdd)
    {
        await db.InsertAllAsync(appointmentToAdd);
        await db.InsertAllAsync(appointmentToAdd.SelectMany(x => x.Assets));
        await db.InsertAllAsync(appointmentToAdd.SelectMany(x => x.Motives));
        await db.InsertAllAsync(appointmentToAdd.SelectMany(x => x.Prescriptions));
        UpdateAppointmentIds(appointmentToAdd);
    }

    private static void UpdateAppointmentIds(List<Appointment> appointmentToUpdate)
    {
        if (LocalAppointmentIds is null)
        {
            LocalAppointmentIds = new HashSet<int>(appointmentToUpdate.Select(x => x.Id));
        }
        else
        {
            LocalAppointmentIds.UnionWith(appointmentToUpdate.Select(x => x.Id));
        }
    }

    private async Task DeleteAppointments(DateTime lastUpdatedDate, IEnumerable<Appointment> appointments)
    {
        // A default date means this is the first sync, so no deletion is applied.
        if (lastUpdatedDate == default)
        {
            return;
        }
        
        IEnumerable<Appointment> appointmentToDelete = appointments.Where(x => x.IsDeleted);

        if (!appointmentToDelete.Any())
        {
            return;
        }
        
        // Child relation rows are removed before the appointments themselves, and the ids are then
        // dropped from the known set if it is loaded.
        await DeleteMotiveAndAssetRelation(appointmentToDelete);
        await db.DeleteAllAsync(appointmentToDelete);
        LocalAppointmentIds?.ExceptWith(appointmentToDelete.Select(x => x.Id));
    }
    
    /// <summary>
    /// Replaces the child rows: it deletes all existing motive, asset and prescription rows for
    /// each appointment, then inserts those carried by the received objects.
    /// </summary>
    private async Task UpdateMotivesAndAssetsRelations(IEnumerable<Appointment> appointments)
    {
        await DeleteMotiveAndAssetRelation(appointments);
        await db.InsertAllAsync(appointments.SelectMany(x => x.Assets));
        await db.InsertAllAsync(appointments.SelectMany(x => x.Motives));
        await db.InsertAllAsync(appointments.SelectMany(x => x.Prescriptions));
    }
    
    /// <summary>
    /// Runs three parameterised DELETE statements per appointment, one per relation table, with the
    /// appointment id bound to the placeholder.
    /// </summary>
    private async Task DeleteMotiveAndAssetRelation(IEnumerable<Appointment> appointments)
    {
        string motiveAppointmentRelationTable = DbAccessor.GetTableName<MotiveAppointmentRelation>();
        string appointmentAssetRelationTable = DbAccessor.GetTableName<AppointmentAssetRelation>();
        string appointmentPrescriptionTable = DbAccessor.GetTableName<AppointmentPrescription>();

        foreach (Appointment appointment in appointments)
        {
            await db.ExecuteAsync($"DELETE FROM {motiveAppointmentRelationTable} Where {nameof(MotiveAppointmentRelation.AppointmentId)}=?", appointment.Id);
            await db.ExecuteAsync($"DELETE FROM {appointmentAssetRelationTable} Where {nameof(AppointmentAssetRelation.AppointmentId)}=?", appointment.Id);
            await db.ExecuteAsync($"DELETE FROM {appointmentPrescriptionTable} Where {nameof(AppointmentPrescription.AppointmentId)}=?", appointment.Id);
        }
    }

    /// <summary>
    /// Patient queries leave out Available slots and sort newest first.
    /// </summary>
    public async Task<List<Appointment>> AllForPatient(int patientId)
    {
        return (await db.GetAllAsync<Appointment>(x => x.Status != AppointmentStatus.Available && x.PatientId == patientId)).OrderByDescending(x => x.StartDateTime).ToList();
    }

    public async Task<List<Appointment>> AllToComeForPatient(int patientId)
    {
        DateTime now = MobileUnity.Resolve<IDateTimeService>().Now;
        
        return (await db.GetAllAsync<Appointment>(x => x.Status != AppointmentStatus.Available && x.PatientId == patientId && x.StartDateTime > now)).OrderByDescending(x => x.StartDateTime).ToList();
    }
    
    public async Task<bool> PatientHasAppointmentsToCome(int patientId)
    {
        DateTime now = MobileUnity.Resolve<IDateTimeService>().Now;
        
        return await db.CountAsync<Appointment>(x => x.Status != AppointmentStatus.Available && x.PatientId == patientId && x.StartDateTime > now) > 0;
    }
    
    /// <summary>
    /// Counts only non-empty descriptions, while AllNotesForPatient below accepts any non-null one.
    /// </summary>
    public async Task<int> NoteCount(int patientId)
    {
        return await db.CountAsync<Appointment>(x =>x.Status != AppointmentStatus.Available && x.PatientId == patientId && !string.IsNullOrEmpty(x.Description));
    }
    
    public async Task<List<Appointment>> AllNotesForPatient(int patientId)
    {
        return (await db.GetAllAsync<Appointment>(x =>x.Status != AppointmentStatus.Available && x.PatientId == patientId && x.Description != null)).OrderByDescending(x => x.StartDateTime).ToList();
    }
    
    /// <summary>
    /// Overlap test, so an appointment that only partly falls in the period is included: with from
    /// 9:30 and to 11:00, one from 9:00 to 10:00 matches, but one from 8:00 to 9:30 does not,
    /// because its end is not after from.
    /// </summary>
    public async Task<List<Appointment>> AllInPeriod(DateTime @from, DateTime to)
    {
        return (await db.GetAllAsync<Appointment>(x => x.StartDateTime < to && x.EndDateTime > from && AppointmentStatusExtension.StatusesAppointmentTaken.Contains(x.Status))).OrderBy(x => x.StartDateTime).ToList();
    }

    public async Task<List<Appointment>> All(DateTime from,DateTime to,string userId,bool showHidden = false)
    {
        from = from.Date;
        // Both bounds are whole days. For example, to = 5 March 14:00 gives 6 March 00:00 as the
        // exclusive upper bound, so all of 5 March is included.
        DateTime tomorrowDate = to.Date.AddDays(1);
        IEnumerable<AppointmentStatus> statuses = GetStatusesForComingDays();
        // The two filters differ only in the HideInAgenda test, which showHidden removes.
        Expression<Func<Appointment, bool>> filter = showHidden
            ? x => x.StartDateTime >= from && x.StartDateTime < tomorrowDate && statuses.Contains(x.Status) && x.PhysicianId == userId
            : x => x.StartDateTime >= from && x.StartDateTime < tomorrowDate && statuses.Contains(x.Status) && !x.HideInAgenda && x.PhysicianId == userId;
        return
            (await db.GetAllAsync<Appointment>(filter))
            .OrderBy(x => x.StartDateTime).ToList();
    }

    public async Task<HashSet<int?>> AllPatientIds(DateTime from)
    {
        return await db.GetPatientIds(x => x.StartDateTime >= from);
    }
    
    public async Task<AppointmentInfoViewModel?> Info(int id)
    {
        // Returns null for an unknown id. An appointment with no patient gets a model holding only
        // itself.
        if (await db.GetItemAsync<Appointment>(x => x.Id == id) is not { } appointment)
        {
            return null;
        }

        AppointmentInfoViewModel model = new AppointmentInfoViewModel
        {
            Appointment = appointment
        };

        if (appointment.PatientId is not { } patientId)
        {
            return model;
        }

        // The latest appointment of the same patient that starts before this one, with any status.
        model.PreviousAppointment =
            await db.GetLastItemAsync<Appointment, DateTime>(x => x.PatientId == patientId && x.StartDateTime < appointment.StartDateTime,
                x => x.StartDateTime);
        
        // Later appointments with a taken status, ordered by start time, with 3 passed to the
        // query. NextAppointment stays unset when none are found.
        IEnumerable<Appointment> appointments = await db.GetAllAsync<Appointment, DateTime>(
            x => x.PatientId == patientId && x.StartDateTime > appointment.StartDateTime && AppointmentStatusExtension.StatusesAppointmentTaken.Contains(x.Status),
            x => x.StartDateTime, 3);
        
        if (appointments.Any())
        {
            model.NextAppointment = appointments;
        }
        
        return model;
    }

    public async Task<IEnumerable<Appointment>> NextAvailable()
    {
        DateTime start = MobileUnity.Resolve<IDateTimeService>().Now;
        return await db.GetAllAsync<Appointment, DateTime>(x => x.StartDateTime >= start && x.Status == AppointmentStatus.Available, x => x.StartDateTime);
    }

    /// <summary>
    /// Future appointments of the current physician that await confirmation or cancellation.
    /// OnHoldCount uses the same filter, so both must change together.
    /// </summary>
    public async Task<List<Appointment>> OnHold()
    {
        string currentUserId = UserSettings.Current.OfficePhysicians.Current;
        DateTime now = MobileUnity.Resolve<IDateTimeService>().Now;
        return (await db.GetAllAsync<Appointment>(x => x.StartDateTime >= now && x.PhysicianId == currentUserId &&(x.Status == AppointmentStatus.ToBeCancelled || x.Status == AppointmentStatus.ToBeConfirmed)))
            .OrderBy(x => x.StartDateTime).ToList();
    }
    
    public Task<int> OnHoldCount()
    {
        string currentUserId = UserSettings.Current.OfficePhysicians.Current;
        DateTime now = MobileUnity.Resolve<IDateTimeService>().Now;
        return db.CountAsync<Appointment>(x => x.StartDateTime >= now && x.PhysicianId == currentUserId &&(x.Status == AppointmentStatus.ToBeCancelled || x.Status == AppointmentStatus.ToBeConfirmed));
    }

    /// <summary>
    /// Covers today from midnight to the next midnight for all physicians, using the current-day
    /// status list.
    /// </summary>
    public async Task<List<Appointment>> GetAppointmentsForCurrentDay()
    {
        DateTime nowDate = MobileUnity.Resolve<IDateTimeService>().Now.Date;
        DateTime tomorrowDate = MobileUnity.Resolve<IDateTimeService>().Now.Date.AddDays(1);
        IEnumerable<AppointmentStatus> statuses = GetStatusesForCurrentDays();
        return
            (await db.GetAllAsync<Appointment>(x => x.StartDateTime >= nowDate && x.StartDateTime < tomorrowDate && statuses.Contains(x.Status)))
            .OrderBy(x => x.StartDateTime).ToList();
    }

    public async Task<Appointment?> One(int appointmentId)
    {
        return await db.GetItemAsync<Appointment>(x => x.Id == appointmentId);
    }

    /// <summary>
    /// Counts appointments of one status per day of the month. For 14 Feb 2024, start is 1 Feb and
    /// end is 1 Mar 00:00, and the results are grouped by day number 1 to 29.
    /// </summary>
    public async Task<IEnumerable<DayStatistic>> MonthStatistics(DateTime date, CalendarStatisticType calendarStatisticType,string userId)
    {
        int month = date.Month;
        DateTime start = new DateTime(date.Year, month, 1);
        DateTime end = new DateTime(date.Year, month, DateTime.DaysInMonth(date.Year, month)).AddDays(1);
        return
            (await db.GetAllAsync<Appointment>(x => x.StartDateTime >= start && x.StartDateTime <= end && x.Status == calendarStatisticType.AppointmentStatus && x.PhysicianId == userId))
                .GroupBy(x => x.StartDateTime.Day).Select(x => new DayStatistic
                {
                    Stat = x.Count(),
                    Day = x.Key
                }).ToList();
    }

    /// <summary>
    /// Same counting as MonthStatistics over any date range, grouped by full date so that ranges
    /// spanning several months stay apart.
    /// </summary>
    public async Task<IEnumerable<DayStatistic>> Statistics(DateTime start, DateTime end,AppointmentStatus appointmentStatus, string userId)
    {
        start = start.Date;
        end = end.Date.AddDays(1);
        return
            (await db.GetAllAsync<Appointment>(x => x.StartDateTime >= start && x.StartDateTime <= end && x.Status == appointmentStatus && x.PhysicianId == userId))
            .GroupBy(x => x.StartDateTime.Date).Select(x => new DayStatistic
            {
                Stat = x.Count(),
                Date = x.Key
            }).ToList();
    }

    /// <summary>
    /// Forces the next Refresh to reload the known ids from the database.
    /// </summary>
    public static void ResetLocalId()
    {
        LocalAppointmentIds = null;
    }
}
