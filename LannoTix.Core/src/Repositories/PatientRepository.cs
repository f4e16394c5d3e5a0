/*
 * Reads and syncs local patient data through DbAccessor: patients, their phone numbers,
 * physician–patient relations and queue week-day filters. It also mirrors patient changes into the
 * device phone book. Read methods query the local store and attach phone numbers or search state
 * to the patients they return. Refresh runs behind a static semaphore shared by every instance,
 * skips work when offline or within ten seconds of the previous refresh (unless forced or
 * testing), then pulls changes for the office or the physician depending on UserSettings.
 * Downloaded records are split into upserts and deletions, and contacts are added or removed
 * afterwards when automatic phone-book sync and contact permissions allow.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Text;
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Api.PatientModels;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using Microsoft.Maui.ApplicationModel;

namespace LannoTix.Core.Repositories;

public class PatientRepository(DbAccessor db, IConnectivityService connectivity) : IRepository
{
    private readonly DbAccessor _db = db;
    private readonly IConnectivityService _connectivity = connectivity;

    /// <summary>
    /// Static and with a count of one, so only one Refresh runs at a time across all repository
    /// instances; Refresh releases it in its finally block.
    /// </summary>
    private static readonly SemaphoreSlim SemaphorePatient = new(1);
    /// <summary>
    /// Time of the last refresh attempt, shared by all instances. MinValue guarantees the next call
    /// is not throttled.
    /// </summary>
    private static DateTime _lastRefresh = DateTime.MinValue;

    #region Get

    public async Task<IEnumerable<Patient>> All()
    {
        var allPatients = await _db.GetAllAsync<Patient>();
        // Each patient gets SetSearch before being returned; phone numbers are not attached here.
        PopulatePatient(allPatients);
        return allPatients;
    }

    public async Task<List<Patient>> AllByNirAssure(string nir)
    {
        // A null or empty nir returns an empty list without touching the store.
        if (string.IsNullOrEmpty(nir)) return [];
        return await _db.GetAllAsync<Patient>(x => x.Nir == nir);
    }

    #endregion

    #region Phone Numbers

    public async Task<IEnumerable<Patient>> AllWithPhones()
    {
        var allPatients = await _db.GetAllAsync<Patient>();
        // Phones are grouped once by PatientId into a dictionary, so each patient costs one
        // lookup. Patients with no phones keep whatever PhoneNumbers value they already had.
        var patientPhones = (await _db.GetAllAsync<PhoneNumber>())
                           .GroupBy(x => x.PatientId)
                           .ToDictionary(x => x.Key, x => new ObservableCollection<PhoneNumber>(x));
        foreach (var patient in allPatients)
        {
            if (patientPhones.TryGetValue(patient.Id, out var phones))
                patient.PhoneNumbers = phones;
        }

        return allPatients;
    }

    public async Task FillPhonesForSearch(IEnumerable<Patient> allPatients)
    {
        var phones = await _db.GetAllAsync<PhoneNumber>();
        // Each phone is normalized with ToPhone before grouping, so search compares normalized
        // numbers; the change stays on these in-memory objects and nothing is written back here.
        phones.ForEach(x => x.Phone = x.Phone.ToPhone());

        var patientPhones = phones
                           .GroupBy(x => x.PatientId)
                           .ToDictionary(x => x.Key, x => new ObservableCollection<PhoneNumber>(x));
        foreach (var patient in allPatients)
        {
            if (patientPhones.TryGetValue(patient.Id, out var value))
                patient.PhoneNumbers = value;
        }
    }

    public async Task<IEnumerable<PhoneNumber>> AllPhones()
    {
        return await _db.GetAllAsync<PhoneNumber>();
    }

    public async Task<Dictionary<string, List<int>>> GetPhoneBook()
    {
        var phoneBook = new Dictionary<string, List<int>>();
        var allPhones = await AllPhones();
        foreach (var phone in allPhones)
        {
            var phoneNumber = phone.Phone.ToPhone();
            // Keys on the last nine characters so differently prefixed forms of a number collide.
            // For example, a normalized 10-character "0612345678" becomes "612345678"; anything
            // shorter is kept whole.
            if (phoneNumber.Length >= 9) phoneNumber = phoneNumber[^9..];

            // Several patients sharing a number accumulate in one list; a null PatientId is
            // recorded as 0.
            if (phoneBook.TryGetValue(phoneNumber, out var patientIds))
                patientIds.Add(phone.PatientId.GetValueOrDefault());
            else phoneBook.Add(phoneNumber, [phone.PatientId.GetValueOrDefault()]);
        }

        return phoneBook;
    }

    #endregion

    #region Patients and Relations

    public async Task<IEnumerable<PhysicianPatientRelation>> AllRelations() => await _db.GetAllAsync<PhysicianPatientRelation>();

    public async Task<IEnumerable<PhysicianPatientRelation>> AllRelations(int patientId) => await _db.GetAllAsync<PhysicianPatientRelation>(x => x.PatientId == patientId);

    /// <summary>
    /// Non-forced refresh, so the ten-second throttle applies.
    /// </summary>
    public Task<IWebServiceBase> Refresh() => Refresh(false);

    /// <summary>Ends the ten second quiet period: the next refresh downloads (the local store was wiped).</summary>
    public static void ResetLastRefresh() => _lastRefresh = DateTime.MinValue;

    public async Task<IWebServiceBase> Refresh(bool force)
    {
        await SemaphorePatient.WaitAsync();
        try
        {
            // When offline, the web service is returned without being called, and the local store
            // is left unchanged.
            if (!_connectivity.IsConnected) return MobileUnity.Resolve<IPatientWebService>();
            // The throttle compares against the previous attempt: a call 7 seconds after the last
            // one returns immediately, one 10 seconds after proceeds. Testing mode or force
            // bypasses it.
            if (MobileUnity.Resolve<IDateTimeService>().Now - _lastRefresh < new TimeSpan(0, 0, 10) && !App.IsTesting && !force)
                return MobileUnity.Resolve<IPatientWebService>();

            if (UserSettings.Current.SyncOffice) return await RefreshOfficePatients();

            return await RefreshPhysicianPatients();
        }
        finally
        {
            // Set in finally, so offline, throttled and failed calls also restart the ten-second
            // window.
            _lastRefresh = MobileUnity.Resolve<IDateTimeService>().Now;
            SemaphorePatient.Release();
        }
    }

    private async Task<IPatientWebService> RefreshPhysicianPatients()
    {
        var patientLastUpdatedDate = await _db.GetLastUpdatedDate<Patient>();
        var physicianPatientRelationLastUpdatedDate = await _db.GetLastUpdatedDate<PhysicianPatientRelation>();
        // The newer of the two local dates is used as the single since-date for the physician
        // query.
        var lastUpdate = patientLastUpdatedDate > physicianPatientRelationLastUpdatedDate ? patientLastUpdatedDate : physicianPatientRelationLastUpdatedDate;
        var patientWebService = MobileUnity.Resolve<IPatientWebService>();
        var otherPhysicianRelations = await patientWebService.LastRelations(lastUpdate);
        // On failure the service is returned so the caller can inspect it, and nothing local
        // changes.
        if (!patientWebService.IsSuccess) return patientWebService; // offline mode;

        // A relation is upserted only when neither it nor its patient is flagged deleted; a null
        // patient counts as not deleted. The two filters are complements, so every relation lands
        // in exactly one array.
        var relationToUpdate = otherPhysicianRelations.Where(x => !x.IsDeleted && x.Patient?.IsDeleted != true).ToArray();
        var relationToDelete = otherPhysicianRelations.Where(x => x.IsDeleted || x.Patient?.IsDeleted == true).ToArray();
        if (relationToUpdate.Length != 0)
        {
            // A default date is treated as a first sync and uses plain inserts; otherwise
            // insert-or-replace overwrites existing rows.
            if (lastUpdate == default)
                await InsertPatients(relationToUpdate);
            else
                await InsertOrUpdatePatients(relationToUpdate);

            await AddContacts(relationToUpdate.Select(x => x.Patient));
        }

        if (relationToDelete.Length != 0)
        {
            // Deletion order is patients, then the week-day filters for each patient/physician
            // pair, then the relations themselves, then phone-book contacts.
            await _db.DeleteAllAsync<Patient>(relationToDelete.Select(x => x.Patient));
            await DeleteFilters(relationToDelete);
            await _db.DeleteAllAsync(relationToDelete);
            await DeleteContacts(relationToDelete.Select(x => x.Patient));
        }

        return patientWebService;
    }

    private async Task<IPatientWebService> RefreshOfficePatients()
    {
        var patientLastUpdatedDate = await _db.GetLastUpdatedDate<Patient>();
        var relationLastUpdatedDate = await _db.GetLastUpdatedDate<PhysicianPatientRelation>();
        var patientWebService = MobileUnity.Resolve<IPatientWebService>();
        // The two dates are sent separately because relations and patients are saved
        // independently, each against its own date.
        var officePatients = await patientWebService.LastOfficeRelations(patientLastUpdatedDate, relationLastUpdatedDate);
        if (!patientWebService.IsSuccess) return patientWebService; // offline mode
        
        // Relations are saved before patients, each choosing insert or insert-or-replace by its
        // own last-updated date.
        await SaveRelations(officePatients.PhysiciansInRelation, relationLastUpdatedDate);
        await SavePatients(officePatients.Patients, patientLastUpdatedDate);

        return patientWebService;
    }

    private async Task SaveRelations(IReadOnlyCollection<PhysicianPatientRelation> relations, DateTime relationLastUpdatedDate)
    {
        var relationToUpdate = relations.Where(x => !x.IsDeleted).ToArray();
        var relationToDelete = relations.Where(x => x.IsDeleted).ToArray();

        if (relationToUpdate.Length != 0)
        {
            if (relationLastUpdatedDate == default)
            {
                await _db.InsertAllAsync(relationToUpdate);
                // Queue filters nested in each relation are written with the same insert mode as
                // the relations.
                var filters = relationToUpdate.SelectMany(x => x.QueueFilters);
                if (filters is not null && filters.Any())
                    await _db.InsertAllAsync(filters);
            }
            else
            {
                await _db.InsertOrReplaceAllAsync(relationToUpdate);
                var filters = relationToUpdate.SelectMany(x => x.QueueFilters);
                if (filters is not null && filters.Any())
                    await _db.InsertOrReplaceAllAsync(filters);
            }
        }

        if (relationToDelete.Length == 0) return;
        // Deleted relations also remove their patients and those pairs' filters from the local
        // store.
        await _db.DeleteAllAsync<Patient>(relationToDelete.Select(x => x.Patient));
        await DeleteFilters(relationToDelete);
        await _db.DeleteAllAsync(relationToDelete);
    }

    private async Task SavePatients(IReadOnlyCollection<Patient> patients, DateTime patientLastUpdatedDate)
    {
        var patientsToUpdate = patients.Where(x => !x.IsDeleted).ToArray();
        var patientsToDelete = patients.Where(x => x.IsDeleted).ToArray();

        if (patientsToUpdate.Length != 0)
        {
            if (patientLastUpdatedDate == default)
                await InsertPatients(patientsToUpdate);
            else
                await InsertOrUpdatePatients(patientsToUpdate);

            await AddContacts(patientsToUpdate);
        }

        // Patients flagged deleted are removed locally and then from the phone book.
        if (patientsToDelete.Length == 0) return;
        await _db.DeleteAllAsync(patientsToDelete);
        await DeleteContacts(patientsToDelete);
    }

    public async Task<PhysicianPatientRelation?> One(int patientId)
    {
        // Returns a result only when both the relation and its patient exist locally; otherwise it
        // returns null.
        var physicianRelation = await _db.GetItemAsync<PhysicianPatientRelation?>(x => x.PatientId == patientId);
        if (physicianRelation == null) return null;
        var patient = await OnePatient(patientId);
        if (patient == null) return null;
        physicianRelation.Patient = patient;
        return physicianRelation;
    }
    
    public async Task<Patient?> OnePatient(int patientId)
    {
        var patient = await _db.GetItemAsync<Patient?>(x => x.Id == patientId);
        if (patient == null) return null;
        var phoneNumbers = await _db.GetAllAsync<PhoneNumber>(x => x.PatientId == patientId);
        // PhoneNumbers is replaced with the stored numbers before SetSearch, so search state
        // reflects them.
        patient.PhoneNumbers = new ObservableCollection<PhoneNumber>(phoneNumbers);
        patient.SetSearch();
        return patient;
    }
    
    public async Task<bool> HasChildren(int patientId) => await _db.CountAsync<Patient>(x => x.ParentId == patientId) > 0;

    public async Task<List<PatientQueueModel>> GetQueueList()
    {
        // Only relations flagged IsOnQueue are loaded, ordered newest QueueDate first, so each
        // patient's list stays in descending queue order.
        var relations = await _db.GetAllAsync<PhysicianPatientRelation>(x => x.IsOnQueue);
        var queues = relations.OrderByDescending(x => x.QueueDate)
                              .GroupBy(x => x.PatientId)
                              .ToDictionary(x => x.Key, x => x.ToList());
        var patientIds = queues.Select(x => x.Key).ToList();
        // Patients not found in the store produce no queue entry even when they have queued
        // relations.
        var patients = await _db.GetAllAsync<Patient?>(x => patientIds.Contains(x.Id));
        var queueList = new List<PatientQueueModel>();
        var filtersByPatient = await GetQueueFiltersByPatient();
        var userSettings = UserSettings.Current;
        var physicians = userSettings.OfficePhysicians?.Physicians;
        foreach (var patient in patients)
        {
            if (!queues.TryGetValue(patient.Id, out var officeQueues)) continue;

            // MaxCreationDate treats a missing QueueDate as DateTime.MinValue; MaxConfirmationDate
            // is null when no relation has a confirmation.
            var patientQueueModel = new PatientQueueModel
                                    {
                                        PatientId = patient.Id,
                                        Patient = patient,
                                        Relations = officeQueues,
                                        MaxCreationDate = officeQueues.Max(y => y.QueueDate.GetValueOrDefault()),
                                        MaxConfirmationDate = officeQueues.Where(y => y.LastQueueConfirmation.HasValue)
                                                                          .Max(y => y.LastQueueConfirmation),
                                        Motives = officeQueues.Select(x => x.QueueMotive)
                                                              .Where(x => !string.IsNullOrEmpty(x))
                                                              .Distinct()
                                                              .ToList(),
                                        IsAtHome = officeQueues.Any(x => x.IsAtHome),
                                        IsUrgent = officeQueues.Any(x => x.IsUrgent),
                                        ShowPhysicians = userSettings.SyncOffice
                                    };
            // Physician details are attached to each relation only in office mode, where the
            // office physician list is available.
            if (userSettings.SyncOffice)
            {
                foreach (var physicianPatientRelation in officeQueues)
                {
                    physicianPatientRelation.SetPhysicianInfo(physicians);
                }
            }
            queueList.Add(patientQueueModel);
            // Patients without queue filters keep QueueFilters unset and are still added to the
            // list.
            if (!filtersByPatient.TryGetValue(patient.Id, out var filters)) continue;
            foreach (var relation in officeQueues)
            {
                patientQueueModel.QueueFilters = filters.Where(x => x.PhysicianId == relation.PhysicianId).Distinct().ToList();
            }
        }

        return queueList;
    }

    private async Task<Dictionary<int?, WeekDayFilter[]>> GetQueueFiltersByPatient()
    {
        var filters = await _db.GetAllAsync<WeekDayFilter>(x => x.FilterType == FilterType.PatientQueue);
        // Filters are grouped by their PatientId so the queue loop can pick each patient's filters
        // by key.
        return filters.GroupBy(x => x.PatientId).ToDictionary(x => x.Key, x => x.ToArray());
    }

    #endregion

    #region Helpers

    private async Task InsertOrUpdatePatients(IEnumerable<PhysicianPatientRelation> relation)
    {
        // Existing filters for each pair are deleted before reinserting, so filters dropped on the
        // server do not linger; insert-or-replace alone only overwrites matching rows.
        await DeleteFilters(relation);
        await _db.InsertOrReplaceAllAsync(relation);
        var filters = relation.SelectMany(x => x.QueueFilters).ToList();
        if (filters.Any()) await _db.InsertOrReplaceAllAsync(filters);
        var patients = relation.Select(x => x.Patient);
        await InsertOrUpdatePatients(patients);
    }

    private async Task InsertOrUpdatePatients(IEnumerable<Patient> patients)
    {
        await _db.InsertOrReplaceAllAsync(patients);
        // Phones are deleted and then reinserted for the same reason, so numbers removed remotely
        // disappear locally.
        await DeletePhones(patients);
        var phones = patients.SelectMany(x => x.PhoneNumbers);
        await _db.InsertOrReplaceAllAsync(phones);
    }

    private async Task DeleteFilters(IEnumerable<PhysicianPatientRelation> relations)
    {
        // Issues one parameterized DELETE per relation, keyed on its PatientId and PhysicianId.
        var WeekDayFilterTable = DbAccessor.GetTableName<WeekDayFilter>();
        foreach (var item in relations)
        {
            await _db.ExecuteAsync(
                    $"DELETE FROM {WeekDayFilterTable} " +
                    "WHERE PatientId = ? AND PhysicianId = ?",
                    item.PatientId, item.PhysicianId);
        }
    }

    private async Task InsertPatients(IEnumerable<PhysicianPatientRelation> relation)
    {
        await _db.InsertAllAsync(relation);
        var filters = relation.SelectMany(x => x.QueueFilters);
        if (filters is not null && filters.Any()) await _db.InsertAllAsync(filters);
        var patients = relation.Select(x => x.Patient);
        await InsertPatients(patients);
    }

    private async Task InsertPatients(IEnumerable<Patient> patients)
    {
        await _db.InsertAllAsync(patients);
        // Phones from every patient are flattened into one batch insert.
        var phones = patients.SelectMany(x => x.PhoneNumbers);
        await _db.InsertAllAsync(phones);
    }

    private async Task DeletePhones(IEnumerable<Patient> patients)
    {
        // Starts the IN list with -1 so it is never empty. For example, patients 5 and 8 give "-1,
        // 5, 8", and no patients gives "-1".
        var patientIds = patients.Aggregate(new StringBuilder("-1"), (s, p) => s.Append($", {p.Id}"));
        var tableName = DbAccessor.GetTableName<PhoneNumber>();
        await _db.ExecuteAsync($"DELETE FROM {tableName} WHERE PatientId IN ({patientIds})");
    }

    private void PopulatePatient(IEnumerable<Patient> patients)
    {
        // A null sequence is ignored.
        if (patients == null) return;
        foreach (var patient in patients)
            patient.SetSearch();
    }

    #region Contacts

    public async Task AddContacts(IEnumerable<Patient>? patients)
    {
        // Contacts are touched only in automatic phone-book mode and when both contact permissions
        // are already granted.
        if (UserSettings.Current.PhoneBookSynchronized != PhoneBookSynchronization.Automatic) return;
        if (!await HasPermissions()) return;
        Exception? exception = null;
        try
        {
            // Runs the phone-book work on the thread pool. Any exception is captured and reported
            // after the catch block, because reporting is awaited.
            await Task.Run(() =>
                           {
                               var phoneBookApi = MobileUnity.Resolve<IPhoneBookApi>();
                               if (phoneBookApi == null) return;
                               if (!UserSettings.Current.PhoneBookIncludePatientsWithoutPhones)
                               {
                                   // Unless settings include patients without phones, only
                                   // patients with at least one number are sent.
                                   patients = patients.Where(x => x.PhoneNumbers?.Any() ?? false);
                               }
                               phoneBookApi.AddOrUpdateContacts(patients);
                           });
        }
        catch (Exception ex)
        {
            exception = ex;
        }

        // Errors are reported or saved instead of propagating, so a phone-book failure does not
        // fail the refresh that called it.
        if (exception != null)
            await exception.ReportErrorOrSave();
    }

    public async Task DeleteContacts(IEnumerable<Patient?> patients)
    {
        if (UserSettings.Current.PhoneBookSynchronized != PhoneBookSynchronization.Automatic) return;
        if (!await HasPermissions()) return;
        Exception? exception = null;
        try
        {
            await Task.Run(() =>
                           {
                               var phoneBookApi = MobileUnity.Resolve<IPhoneBookApi>();
                               if (phoneBookApi == null) return;
                               // Deletion does not apply the without-phones filter, so every
                               // passed patient is sent.
                               phoneBookApi.DeleteContacts(patients);
                           });
        }
        catch (Exception ex)
        {
            exception = ex;
        }

        if (exception != null)
            await exception.ReportErrorOrSave();
    }

    private static async Task<bool> HasPermissions()
    {
        // The SMS app never touches contacts. Otherwise both write and read permission must
        // already be Granted; this only checks status and never requests permission.
        if (AppConfigMobile.IsSmsApp) return false;
        if (await Permissions.CheckStatusAsync<Permissions.ContactsWrite>() != PermissionStatus.Granted) return false;
        var status = await Permissions.CheckStatusAsync<Permissions.ContactsRead>();
        return status == PermissionStatus.Granted;
    }

    #endregion

    #endregion
}
