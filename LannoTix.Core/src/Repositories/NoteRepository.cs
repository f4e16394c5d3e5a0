/*
 * Keeps a local table of notes in step with a notes web service and answers read queries against
 * that table. Refresh asks the service for notes changed since the newest modification date
 * already stored, then splits the reply: live notes are written and notes flagged as deleted are
 * removed. A static semaphore shared by every instance keeps two refreshes from interleaving.
 * Refresh returns the web service object so callers can read its success state, and when offline
 * it returns at once without touching the database. The query methods filter the stored notes by
 * patient, by the current physician from UserSettings, or by a date window.
 */
using System.Linq.Expressions;

using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Local;

using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Table;

namespace LannoTix.Core.Repositories;

public class NoteRepository : IRepository
{
    /// <summary>
    /// Static, so the lock spans all repository instances; with a count of one it lets only one
    /// Refresh run at a time.
    /// </summary>
    private static readonly SemaphoreSlim NotesSemaphore = new (1);
    private readonly DbAccessor _db;
    private readonly INoteWebService _noteWebService;
    private readonly IConnectivityService _connectivity;
    
    public NoteRepository(
        DbAccessor db, 
        INoteWebService noteWebService,
        IConnectivityService connectivity)
    {
        _db = db;
        _noteWebService = noteWebService;
        _connectivity = connectivity;
    }

    public async Task<IWebServiceBase> Refresh()
    {
        await NotesSemaphore.WaitAsync();
        try
        {
            if (!_connectivity.IsConnected)
            {
                return _noteWebService;
            }
            // The newest stored modification date is the starting point passed to LastFrom, so
            // each refresh builds on what the previous one stored.
            var lastKnownModificationDate = await _db.GetLastUpdatedDate<TableNote>();

            var notes = await _noteWebService.LastFrom(lastKnownModificationDate);
            // On failure nothing is written, and the caller reads the error state from the
            // returned service.
            if (!_noteWebService.IsSuccess) return _noteWebService;
            
            var toUpdate = notes.Where(x => !x.IsDeleted).Select(x => new TableNote(x)).ToList();
            var toDelete = notes.Where(x => x.IsDeleted).Select(x => new TableNote(x)).ToList();

            try
            {
                // A plain insert is tried first; if it throws an SQLiteException, for example
                // because a note already exists, the whole batch is written again with
                // insert-or-replace.
                await _db.InsertAllAsync(toUpdate);
            }
            catch (SQLite.SQLiteException)
            {
                await _db.InsertOrReplaceAllAsync(toUpdate);
            }
                    
            // Skipped when no note is flagged as deleted, so no empty delete call reaches the
            // database.
            if (toDelete.Any())
                await _db.DeleteAllAsync<TableNote>(toDelete);
         
            return _noteWebService;
        }
        finally
        {
            NotesSemaphore.Release();
        }
    }

    public async Task<IList<TableNote>> AllForAgendaPeriod(DateTime startDate, DateTime endDateIncluded, string userId)
    {
        // Moving the end forward one day keeps notes later on the last day: for a period ending at
        // day D 00:00, the filter accepts dates up to day D+1 00:00 inclusive.
        endDateIncluded = endDateIncluded.AddDays(1);

        return (await _db.GetAllAsync<TableNote>(x => x.IsVisibleInAgenda && x.Date >= startDate && x.Date <= endDateIncluded && x.PhysicianId == userId))
            .ToArray();
    }

    public async Task<IList<TableNote>> AllForPatient(int patientId)
    {
        return (await _db.GetAllAsync<TableNote>(x => x.PatientId == patientId)).ToArray();
    }

    public async Task<int> CountForPatient(int patientId)
    {
        return (await _db.CountAsync<TableNote>(x => x.PatientId == patientId));
    }

    public async Task<IList<TableNote>> AllForMe()
    {
        var currentUserId = UserSettings.Current.OfficePhysicians.Current;
        // Notes with no patient are the physician's own; AllForPatients below takes the complement
        // for the same physician.
        return (await _db.GetAllAsync<TableNote>(x => x.PatientId == null && x.PhysicianId==currentUserId)).ToArray();
    }

    public async Task<IList<TableNote>> AllForPatients()
    {
        var currentUserId = UserSettings.Current.OfficePhysicians.Current;
        return (await _db.GetAllAsync<TableNote>(x => x.PatientId != null && x.PhysicianId==currentUserId)).ToArray();
    }

    public async Task<TableNote> One(int noteId)
    {
        return await _db.GetItemAsync<TableNote>(x => x.Id == noteId);
    }

    public async Task<IList<TableNote>> TodayOnHome()
    {
        var currentUserId = UserSettings.Current.OfficePhysicians.Current;
        // The window runs from today's midnight up to, but not including, the next midnight.
        var now = MobileUnity.Resolve<IDateTimeService>().Now.Date;
        var end = now.AddDays(1);

        return (await _db.GetAllAsync<TableNote>(x => x.IsVisibleInHome && x.Date >= now && x.Date < end && x.PhysicianId==currentUserId))
            .ToArray();
    }
}
