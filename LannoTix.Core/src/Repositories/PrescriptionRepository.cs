/*
 * Keeps a local SQLite copy of prescriptions in step with a web service, and builds booking and
 * billing views from that copy. Refresh passes the date from GetLastUpdatedDate to LastFrom,
 * stores the live items it gets back and deletes the ones flagged as deleted. A static semaphore
 * makes Refresh and FillAppointment wait for each other across every instance. The query methods
 * read a patient's prescriptions and filter them by blocked state and end date. Each result is
 * wrapped in a PrescriptionBooking, and the billing query also attaches unbilled appointment
 * links, prescribers and Sunday or holiday flags.
 */
using CommunityToolkit.Mvvm.Input;
using Mobile.Core.Helpers;
using Mobile.Core.Http;
using Mobile.Core.Interfaces;
using Mobile.Core.Statics;
using LannoTix.Core.DataAccessLayer;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Db;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Interfaces.Api;

namespace LannoTix.Core.Repositories
{
    public class PrescriptionRepository : ICachedRepository
    {
        /// <summary>
        /// It is static with a count of one, so all repository instances share a single lock, and
        /// each holder releases it in a finally block.
        /// </summary>
        private static readonly System.Threading.SemaphoreSlim PrescriptionSemaphore = new(1);
        /// <summary>
        /// Starts at DateTime.MinValue, so the first unforced Refresh sees a gap far above any
        /// cache delay and goes on to the service.
        /// </summary>
        private static DateTime _lastRefresh = default(DateTime);

        private readonly DbAccessor _db;

        private readonly IConnectivityService _connectivity;
        private readonly IPrescriptionWebService _prescriptionWebService;

        public PrescriptionRepository(DbAccessor db, IPrescriptionWebService prescriptionWebService, IConnectivityService connectivity)
        {
            _connectivity = connectivity;
            _prescriptionWebService = prescriptionWebService;
            _db = db;
        }

        /// <summary>
        /// Returns the web service object itself so callers can read IsSuccess. Offline calls and
        /// cached calls return before touching the database.
        /// </summary>
        public async Task<IWebServiceBase> Refresh(bool force)
        {
            await PrescriptionSemaphore.WaitAsync();
            try
            {
                if (!_connectivity.IsConnected)
                {
                    return _prescriptionWebService;
                }

                var now = MobileUnity.Resolve<IDateTimeService>().Now;
                if (!force)
                {
                    // Unforced calls stop here when now is at most RepositoryCacheDelay minutes
                    // after _lastRefresh, unless App.IsTesting is set. With a delay of 5, a
                    // 4.5-minute gap returns early and a 6-minute gap continues.
                    if ((now - _lastRefresh).TotalMinutes <= AppConfigMobile.RepositoryCacheDelay && !App.IsTesting)
                    {
                        return _prescriptionWebService;
                    }
                }

                var date = await _db.GetLastUpdatedDate<Prescription>();
                var listItems = await _prescriptionWebService.LastFrom(date);

                // On a failed call nothing is written, and the caller sees the failure on the
                // returned service.
                if (!_prescriptionWebService.IsSuccess)
                {
                    return _prescriptionWebService;
                }

                // Items are split by IsDeleted: live ones are written below and flagged ones are
                // removed from the local store.
                var toUpdate = listItems.Where(x => !x.IsDeleted).ToList();
                var toDelete = listItems.Where(x => x.IsDeleted).ToList();

                // If the plain insert throws a SQLiteException, for example a key clash with an
                // item already stored, the same list is written again as insert-or-replace.
                try
                {
                    await _db.InsertAllAsync(toUpdate);
                }
                catch (SQLite.SQLiteException)
                {
                    await _db.InsertOrReplaceAllAsync(toUpdate);
                }

                // The delete call is skipped when no item is flagged.
                if (toDelete.Any())
                {
                    await _db.DeleteAllAsync<Prescription>(toDelete);
                }

                return _prescriptionWebService;
            }
            finally
            {
	            PrescriptionSemaphore.Release();
            }
        }

        public async Task<Prescription> One(int id)
        {
            return await _db.GetItemAsync<Prescription>(x => x.Id == id);
        }

        /// <summary>
        /// Retrieve all prescriptions available for booking
        /// </summary>
        public async Task<List<PrescriptionBooking>> AllForAppointment(Appointment appointment)
        {
            var prescriptionBooking = new List<PrescriptionBooking>();
            // A null appointment or a missing PatientId yields an empty list rather than an error.
            if (appointment?.PatientId == null)
            {
                return prescriptionBooking;
            }

            var now = MobileUnity.Resolve<IDateTimeService>().Now;

            var appointmentPrescriptions = await _db.GetAllAsync<AppointmentPrescription>(x => x.AppointmentId == appointment.Id);
            var ids = appointmentPrescriptions.Select(x => x.PrescriptionId).ToArray();

            // A prescription already linked to this appointment is kept even if it is blocked or
            // has ended. Any other prescription needs to be unblocked, with End null or after now.
            // Every booking receives the appointment's full link list.
            prescriptionBooking = (await _db.GetAllAsync<Prescription>(x => x.PatientId == appointment.PatientId))
                .Where(x => ids.Contains(x.Id) || (!x.IsBlocked && (x.End == null || x.End > now)))
                .Select(x => new PrescriptionBooking(x, appointmentPrescriptions))
                .ToList();

            return prescriptionBooking;
        }

        /// <summary>
        /// Retrieve all prescriptions available for booking
        /// </summary>
        public async Task<List<PrescriptionBooking>> AllForPatient(int patientId)
        {
            var now = MobileUnity.Resolve<IDateTimeService>().Now;

            // Same availability rule as AllForAppointment, without the exception for prescriptions
            // already linked.
            var prescriptions = (await _db.GetAllAsync<Prescription>(x => x.PatientId == patientId))
                .Where(x => !x.IsBlocked && (x.End == null || x.End > now))
                .Select(x => new PrescriptionBooking(x))
                .ToList();

            return prescriptions;
        }

        public async Task<List<PrescriptionBooking>> AllForPatientWithAppointmentsToBill(int patientId)
        {
            var now = MobileUnity.Resolve<IDateTimeService>().Now;
            var prescriberRepository = MobileUnity.Resolve<PrescriberRepository>();

            // Unlike AllForPatient, End is not checked here, so ended prescriptions stay in the
            // list as long as they are not blocked.
            var prescriptions = (await _db.GetAllAsync<Prescription>(x => x.PatientId == patientId))
                .Where(x => !x.IsBlocked)
                .Select(x => new PrescriptionBooking(x))
                .ToList();
            var officePhysicians = await MobileUnity.Resolve<OfficeRepository>().Get(false);
            // With no current office physician, holidays below fall back to an empty sequence and
            // only Sundays are flagged.
            var currentOfficePhysician = officePhysicians?.GetCurrent();

            foreach (var prescriptionBooking in prescriptions)
            {
                // Runs one query per prescription and loads only the links that have no
                // PrescriptionBillId.
                var appointmentPrescriptions = (await _db.GetAllAsync<AppointmentPrescription>(x => x.PrescriptionId == prescriptionBooking.Id && x.PrescriptionBillId == null))
                    .Where(x => x.PrescriptionBillId == null)
                    .ToList();
                // The booking holds this same list object, so the RemoveAll further down also
                // changes what the booking exposes.
                prescriptionBooking.AppointmentPrescriptions = appointmentPrescriptions;
                prescriptionBooking.Count = appointmentPrescriptions.Count;
                prescriptionBooking.BilledCount = appointmentPrescriptions.Count(x => x.PrescriptionBillId != null);
                prescriptionBooking.ToBillCount = prescriptionBooking.Count - prescriptionBooking.BilledCount;
                // A booking is preselected only when it has something left to bill.
                prescriptionBooking.IsSelected = prescriptionBooking.ToBillCount > 0;

                if (prescriptionBooking.Prescription.PrescriberId != null)
                {
                    prescriptionBooking.Prescription.Prescriber = await prescriberRepository.One(prescriptionBooking.Prescription.PrescriberId.Value);
                }

                if (appointmentPrescriptions.Any())
                {
                    var appointmentIds = appointmentPrescriptions.Select(x => x.AppointmentId).ToList();
                    // The cutoff is midnight at the start of tomorrow. For now at 14:30, every
                    // appointment up to that midnight is loaded, so all of today counts and later
                    // appointments are left out.
                    var nowDate = now.Date.AddDays(1);
                    var appointments = (await _db.GetAllAsync<Appointment>(x => appointmentIds.Contains(x.Id) && x.StartDateTime <= nowDate)).ToDictionary(x => x.Id, x => x);

                    if (appointments.Any())
                    {
                        var firstDate = appointments.Min(x => x.Value.StartDateTime);
                        // Holidays are looked up for the physician's country and zipcode from the
                        // earliest loaded appointment up to now.
                        var holidays = currentOfficePhysician != null ? HolidaysHelper.NextHolidays(currentOfficePhysician.CountryEnum, currentOfficePhysician.Zipcode, firstDate, now) : Enumerable.Empty<Models.Holiday>();

                        foreach (var appointmentPrescription in appointmentPrescriptions)
                        {
                            // Links whose appointment falls after the cutoff, or is not found, are
                            // skipped and keep a null Appointment.
                            if (appointments.TryGetValue(appointmentPrescription.AppointmentId, out var appointment))
                            { 
                                appointmentPrescription.Appointment = appointment;
								// A link is selected only when it is unbilled and its appointment
								// status is one of the confirmed statuses.
								appointmentPrescription.IsSelected = appointmentPrescription.PrescriptionBillId == null && LannoTix.Core.Helpers.AppointmentStatusExtension.AppointmentConfirmedStatuses.Contains(appointment.Status);
								appointmentPrescription.FillInfoLabels();
                                // A link counts as Sunday work if the appointment falls on a
                                // Sunday or its date matches a holiday date.
                                appointmentPrescription.IsOnSunday = appointment.StartDateTime.DayOfWeek == DayOfWeek.Sunday || holidays.Any(x => x.Date == appointment.StartDateTime.Date);
                            }
                         } 
                    }

                    prescriptionBooking.UpdateToBillCount();
                    // This runs after UpdateToBillCount, so that call still sees the links that
                    // have no loaded appointment.
                    appointmentPrescriptions.RemoveAll(x => x.Appointment == null);
                }
            }

            return prescriptions;
        }

        public async Task FillAppointment(Appointment appointment)
        {
            // Takes the shared lock so the reads below do not interleave with a Refresh that is
            // writing.
            await PrescriptionSemaphore.WaitAsync();
	        try
	        {
		        var prescriptionRelations = await _db.GetAllAsync<AppointmentPrescription>(x => x.AppointmentId == appointment.Id);
				// With no links, appointment.Prescriptions is left as it was.
				if (!prescriptionRelations.Any())
				{
					return;
				}

				var prescriptions = await _db.GetAllAsync<Prescription>(x => x.PatientId == appointment.PatientId);

				foreach (var prescriptionRelation in prescriptionRelations)
				{
					// This is null when the linked prescription does not belong to the
					// appointment's patient or is not stored.
					prescriptionRelation.Prescription = prescriptions.FirstOrDefault(x => x.Id == prescriptionRelation.PrescriptionId);
					prescriptionRelation.FillInfoLabels();
				}

				appointment.Prescriptions = prescriptionRelations;
			}
	        finally
	        {
		        PrescriptionSemaphore.Release();
	        }
        }
    }
}
