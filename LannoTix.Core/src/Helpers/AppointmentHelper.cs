using LannoTix.Core.Models.Db;
using LannoTix.Core.Repositories;
using LannoTix.Core.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Collections;
using Mobile.Core.Helpers;

namespace LannoTix.Core.Helpers
{
    static class AppointmentHelper
    {
        /// <summary>
        /// Appointment.SetOfficeNames for each appointment of the list; a null list is ignored.
        /// </summary>
        public static void SetOfficeNames(this IEnumerable<Appointment> appointments)
        {
            if (appointments == null)
                return;

            foreach (var appointment in appointments)
            {
                appointment.SetOfficeNames();
            }
        }

        /// <summary>
        /// All Assets of the department or all assets accross department filtered by department if the setting is activated.
        /// Status is colored.
        /// Text is sorted aplphabetically.
        /// </summary>
        /// <param name="appointment"></param>
        /// <returns></returns>
        public async static Task<List<ColorLabelViewModel>> GetAllAssetsBooking(this Appointment appointment)
        {

            // The assets must be loaded onto the appointment first, because they are passed on
            // below as the current selection.
            await MobileUnity.Resolve<AssetRepository>().FillAppointment(appointment);
            var appointments = await MobileUnity.Resolve<AppointmentRepository>().AllInPeriod(appointment.StartDateTime, appointment.EndDateTime);
            // The appointment itself falls in its own period and would otherwise count as a
            // conflict with its own assets.
            appointments.RemoveAll(x => x.Id == appointment.Id);
            return await FillColorLabelViewModels(appointments, false, appointment.Assets);
        }
        /// <summary>
        /// All Assets of the department or all assets accross department (if the setting is activated) but it does not fill the SelectedAsset status.
        /// Status is colored.
        /// Text is sorted aplphabetically.
        /// </summary>
        /// <param name="force"></param>
        /// <returns></returns>
        public async static Task<List<ColorLabelViewModel>> GetAllAssetsBooking(bool force)
        {
            // Null entries from the repository are dropped, and no conflict or selection flags are
            // set here.
            return (await MobileUnity.Resolve<AssetRepository>().Refresh(force)).Where(x => x!=null).Select(x=>new ColorLabelViewModel(x)).OrderBy(x=>x.Text).ToList();
        }

        /// <summary>
        /// All Assets of the department or all assets accross department (if the setting is activated) between startDateTime and endDateTime
        /// asset status do not fill the SelectedAsset status.
        /// Status are colored.
        /// Text is sorted aplphabetically.
        /// </summary>
        ///<param name="duration">in minutes</param>
        /// <returns></returns>
        public async static Task<List<ColorLabelViewModel>> GetAllAssetsBooking(DateTime date, int duration)
        {
            // The duration is in minutes, e.g. 9:00 with 90 gives an end time of 10:30.
            DateTime endDateTime = date.AddMinutes(duration);
            List<Appointment> otherAppointments = await MobileUnity.Resolve<AppointmentRepository>().AllInPeriod(date, endDateTime);
            return await FillColorLabelViewModels(otherAppointments, true);
        }


        public async static Task<List<ColorLabelViewModel>> GetAssetsBookingForAppointment(Appointment appointment)
        {
            //All appointments is converted to an appointment (we have the same logic than GetAllAssetsBooking with bool type)
            List<Appointment> otherAppointments = await MobileUnity.Resolve<AppointmentRepository>().AllInPeriod(appointment.StartDateTime, appointment.EndDateTime);
            // Drop the appointment being checked so it does not conflict with itself.
            otherAppointments.RemoveAll(x => x.Id == appointment.Id);

            await MobileUnity.Resolve<AssetRepository>().FillAppointments(otherAppointments);
            // Only the appointment's own assets are listed; if it has none loaded the result is
            // null, not an empty list.
            return appointment.Assets?.Where(x => x != null).Select(x =>
            {
                // Here assets are matched on AssetId against the relation's AssetId, whereas the
                // method below matches against the asset's Id.
                var appointmentsTakingAssets = otherAppointments.Where(y => y.Assets?.Any(z => z.AssetId == x.AssetId)??false).ToArray();
                return new ColorLabelViewModel(x.Asset)
                {
                    BookingConflicts = appointmentsTakingAssets.Any(),
                    IsConflictedConfirmed = appointmentsTakingAssets.Any(y => AppointmentStatusExtension.AppointmentConfirmedStatuses.Contains(y.Status)),
                    ConflictsCount = appointmentsTakingAssets.Count(y => AppointmentStatusExtension.StatusesAppointmentTaken.Contains(y.Status))
                };
            }).OrderBy(x => x.Text).ToList();
        }
        /// <summary>
        /// Status are colored and 'take away by a client with an appointment' status are not.
        /// Text is sorted aplphabetically.
        /// </summary>
        /// <param name="otherAppointments"></param>
        /// <param name="forceRefresh"></param>
        /// <param name="currentAssets"></param>
        /// <returns></returns>
        private async static Task<List<ColorLabelViewModel>> FillColorLabelViewModels(List<Appointment> otherAppointments, bool forceRefresh, List<AppointmentAssetRelation>? currentAssets = null)
        {
            AssetRepository assetRepository = MobileUnity.Resolve<AssetRepository>();
            await assetRepository.FillAppointments(otherAppointments);
            // The assets of the other appointments are loaded first, since conflict detection
            // reads their Assets lists.
            return (await assetRepository.Refresh(forceRefresh)).Where(x => x != null).Select(x =>
            {
                var appointmentsTakingAssets = otherAppointments.Where(y => y.Assets?.Any(z => z.AssetId == x.Id) ?? false).ToArray();
                return new ColorLabelViewModel(x)
                {
                    IsSelected = currentAssets?.Any(y=>y.AssetId == x.Id) ?? false,
                    BookingConflicts = appointmentsTakingAssets.Any(),
                    IsConflictedConfirmed = appointmentsTakingAssets.Any(y => AppointmentStatusExtension.AppointmentConfirmedStatuses.Contains(y.Status)),
                    ConflictsCount = appointmentsTakingAssets.Count(y => AppointmentStatusExtension.StatusesAppointmentTaken.Contains(y.Status))
                };
            }).OrderBy(x => x.Text).ToList();
        }

    }

    class AppointmentStatusExtension
    {
        /// <summary>
        /// Statuses that occupy an asset; the confirmed set below is a subset of it, leaving out
        /// only ToBeConfirmed.
        /// </summary>
        public static readonly IEnumerable<AppointmentStatus> StatusesAppointmentTaken = new List<AppointmentStatus>() 
        {
            AppointmentStatus.ToBeConfirmed,
            AppointmentStatus.Confirmed,
            AppointmentStatus.Present,
            AppointmentStatus.InWaitingRoow
        };

        public static readonly IEnumerable<AppointmentStatus> AppointmentConfirmedStatuses = new List<AppointmentStatus>()
        {
            AppointmentStatus.Confirmed,
            AppointmentStatus.Present,
            AppointmentStatus.InWaitingRoow
        };
    }
}
