/*
 * Wraps the appointment endpoints under /api/Appointment: incremental sync, booking and move
 * checks, batch creation, quick actions, SMS lists and summaries, edits and new bookings. Every
 * method builds a URL or JSON body and awaits one request on Client. It then calls
 * SetRestServiceResult before returning the response. Query values whose text could depend on
 * culture are built with FormattableString.Invariant, and string ids are escaped, with null sent
 * as empty. LastFrom also reads UserSettings.Current.SyncOffice to widen the sync to the office.
 */
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Dto;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using Mobile.Core.Interfaces;
using Mobile.Core.Models.Api;
using System;
using System.Threading.Tasks;

namespace LannoTix.Core.WebServices
{
    public class AppointmentWebService : WebServiceBase, IAppointmentWebService
    {
        private const string AppointmentEndPoint = "/api/Appointment";

        public AppointmentWebService(IRestService restService) : base(restService)
        {
        }

        /// <summary>
        /// One page of changes from lastUpdatedDate; ShouldRetry asks for the next one.
        /// </summary>
        public async Task<AppointmentApiResults> LastFrom(DateTime lastUpdatedDate)
        {
            // The u format writes a culture-independent sortable form ending in Z, but it prints
            // the value as given, without converting it to UTC.
            var url = $"{AppointmentEndPoint}?lmd={lastUpdatedDate:u}";

            // The setting is read on every call, so toggling it changes the scope of the very next
            // page requested.
            if (UserSettings.Current.SyncOffice)
                url += "&isOffice=true";

            var result = await Client.Get<AppointmentApiResults>(url);
            SetRestServiceResult();
            return result;
        }

        public async Task<AppointmentCheckModel> CheckAppointment(Appointment appointment, int reccurenceCount)
        {
            // The whole appointment goes in the JSON body, and only the recurrence count travels
            // in the query.
            var result = await Client.PostJson<AppointmentCheckModel>($"{AppointmentEndPoint}/Check?reccurenceCount={reccurenceCount}", appointment);
            SetRestServiceResult();
            return result;
        }

        public async Task<AppointmentCheckModel> CheckAppointment(DateTime startDateTime, double duration, int reccurenceCount, string userId)
        {
            // Invariant: the app runs in fr-FR, where 30.5 would print as "30,5".
            var url = FormattableString.Invariant($"{AppointmentEndPoint}/Check?start={startDateTime:yyyy-MM-ddTHH:mm:ss}&duration={duration}&reccurenceCount={reccurenceCount}&userId={Uri.EscapeDataString(userId ?? string.Empty)}");
            var result = await Client.Get<AppointmentCheckModel>(url);
            SetRestServiceResult();
            return result;
        }

        public async Task<AppointmentMoveCheckModel> CheckMoveAppointment(int appointmentId, DateTime date, TimeSpan time, int duration)
        {
            // time uses hh, the hours part of the TimeSpan, with an escaped colon, so nine hours
            // five minutes gives 09:05. duration is an int here, unlike the double in the other
            // check.
            var url = FormattableString.Invariant($"{AppointmentEndPoint}/CheckMove?id={appointmentId}&date={date:yyyy-MM-dd}&time={time:hh\\:mm}&duration={duration}");
            var result = await Client.Get<AppointmentMoveCheckModel>(url);
            SetRestServiceResult();
            return result;
        }

        public async Task<object> Many(ManyRdvModel model)
        {
            // The batch model is posted as JSON, and the untyped response is handed back
            // unchanged.
            var result = await Client.PostJson<object>($"{AppointmentEndPoint}/Many", model);
            SetRestServiceResult();
            return result;
        }

        public async Task<object> AppointmentAction(int id, AppointmentShortAction action)
        {
            // The action goes as its enum number, and the PUT carries no body.
            var result = await Client.PutJson<object>($"{AppointmentEndPoint}/Action?id={id}&action={(int)action}", null);
            SetRestServiceResult();
            return result;
        }

        public async Task<SmsOffice> SmsForOffice(MobileSmsTrigger trigger, bool includeToBeConfirmed)
        {
            var model = new SmsOfficeModel { Trigger = trigger, IncludeToBeConfirmed = includeToBeConfirmed };
            var result = await Client.PostJson<SmsOffice>($"{AppointmentEndPoint}/SmsForOffice", model);
            SetRestServiceResult();
            return result;
        }

        /// <summary>
        /// An empty id means the signed-in physician.
        /// </summary>
        public async Task<SmsOffice> SmsForOfficeByDay(DateTime date, string id, bool includeCancelledAppointments)
        {
            // The bool prints as True or False whatever the culture.
            var url = FormattableString.Invariant($"{AppointmentEndPoint}/SmsForOfficeByDay?date={date:yyyy-MM-dd}&id={Uri.EscapeDataString(id ?? string.Empty)}&includeCancelledAppointments={includeCancelledAppointments}");
            var result = await Client.Get<SmsOffice>(url);
            SetRestServiceResult();
            return result;
        }

        /// <summary>
        /// An id of "-1" asks for the whole office, an empty one for the signed-in physician.
        /// </summary>
        public async Task<AppointmentsSummaries> SmsSummary(DateTime date, string id, AppointmentSummaryCriteria selectedCriteriaKey)
        {
            // The criteria goes as its enum number; escaping leaves the office value -1 unchanged,
            // since the minus sign needs no encoding.
            var url = FormattableString.Invariant($"{AppointmentEndPoint}/SmsSummary?date={date:yyyy-MM-dd}&id={Uri.EscapeDataString(id ?? string.Empty)}&criteria={(int)selectedCriteriaKey}");
            var result = await Client.Get<AppointmentsSummaries>(url);
            SetRestServiceResult();
            return result;
        }

        public async Task<SuccessModel<Appointment>> Edit(EditRdvModel model)
        {
            // Edit is a PUT on the base endpoint and returns the saved appointment inside a
            // SuccessModel.
            var result = await Client.PutJson<SuccessModel<Appointment>>(AppointmentEndPoint, model);
            SetRestServiceResult();
            return result;
        }

        public async Task<SuccessModel<PatientSummary>> New(NewRdvModel model)
        {
            // New is a POST on the same base endpoint, and its SuccessModel carries a patient
            // summary rather than the appointment.
            var result = await Client.PostJson<SuccessModel<PatientSummary>>(AppointmentEndPoint, model);
            SetRestServiceResult();
            return result;
        }
    }
}
