/*
 * Appointment web calls: availability checks before creating or moving, batch and single actions,
 * a fetch of changes since a date, office SMS data and summaries, and edit or create requests that
 * return success models. The IWebServiceBase members also carry each call's status.
 */
using Mobile.Core.Models.Api;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Dto;
using LannoTix.Core.Models.Enums;
using System;
using System.Threading.Tasks;

namespace LannoTix.Core.Interfaces.WebServices
{
    public interface IAppointmentWebService : IWebServiceBase
    {
        /// <summary>
        /// CheckAppointment has two overloads. One checks an Appointment object, the other a raw
        /// start, duration and user id, and both take a recurrence count.
        /// </summary>
        Task<AppointmentCheckModel> CheckAppointment(Appointment appointment, int reccurenceCount);
        Task<AppointmentMoveCheckModel> CheckMoveAppointment(int appointmentId, DateTime date, TimeSpan time, int duration);
        Task<AppointmentCheckModel> CheckAppointment(DateTime startDateTime, double duration, int reccurenceCount, string userId);
        Task<object> Many(ManyRdvModel model);
        Task<object> AppointmentAction(int id, AppointmentShortAction action);
        Task<AppointmentApiResults> LastFrom(DateTime lastUpdatedDate);
        Task<SmsOffice> SmsForOffice(MobileSmsTrigger trigger, bool includeToBeConfirmed);
        Task<SmsOffice> SmsForOfficeByDay(DateTime date, string id, bool includeCancelledAppointments);
        Task<LannoTix.Core.Models.Api.Appointments.AppointmentsSummaries> SmsSummary(DateTime date, string id, AppointmentSummaryCriteria selectedCriteriaKey);
        Task<SuccessModel<Appointment>> Edit(EditRdvModel model);
        Task<SuccessModel<PatientSummary>> New(NewRdvModel model);
    }
}
