using Newtonsoft.Json;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Enums;
using SQLite;

namespace LannoTix.Core.Models.Db
{
    /// <summary>
    /// Base configuration parameters associaed to the physician
    /// </summary>
    public class PhysicianParameters : ModelBaseApi
    {
        [JsonProperty("a")]
        public bool IsNewRdvAutomaticallyConfirmedDefault { get; set; }

        [JsonProperty("b")]
        public bool NewPatientTakeOnlyOneAppointment { get; set; }
        [JsonProperty("c")]
        public bool NewPatientsBookTwoSlots { get; set; }

        [JsonProperty("d")]
        public int AppointmentMaxInAWeekDefault { get; set; }
        [JsonProperty("e")]
        public int AppointmentMaxToTakeDefault { get; set; }
        [JsonProperty("f")]
        public string PhysicianParameterId { get; set; }


        [JsonIgnore]
        public Physician Physician { get; set; }

        /// <summary>
        /// The "as", "aw" and "ax" keys are assigned outside the alphabetical order used for the
        /// other keys, so a new key must be checked against all of them.
        /// </summary>
        [JsonProperty("as")]
        public bool InformOnlinePatient { get; set; } = true;
       
        [JsonProperty("g")]
        public int DelayToCancel { get; set; }

        [JsonProperty("h")]
        public int DelayForNewAppointment { get; set; }
        [JsonProperty("i")]
        public int DelayToBeIdle { get; set; }

        [JsonProperty("j")]
        public bool IsNewPatientAccepted { get; set; }

        [JsonProperty("k")]
        public bool IsQueueListActive { get; set; }

        /// <summary>
        /// Both initialized flags default to true; a JSON payload without those keys keeps true
        /// rather than false.
        /// </summary>
        [JsonProperty("aw")]
        public bool QueueListAutoRemove { get; set; } = true;
           
        [JsonProperty("l")]
        public bool AutoCreateSlotIfNotConfirmedByPatient { get; set; }

        [JsonProperty("m")]
        public bool IsIdlePatientToCall { get; set; }

        [JsonProperty("n")]
        public bool IsOnlineReservationBlocked { get; set; }

        [JsonProperty("o")]
        public int StartHour { get; set; }

        /// <summary>
        /// Gets or sets the hour of end of business day.
        /// </summary>
        [JsonProperty("p")]
        public int EndHour
        {
            get => _endHour;
            // EndHour is clamped against StartHour as it stands at the time of the call; when
            // deserializing, key "o" must be set before "p" or the clamp uses a stale start. For
            // example, with StartHour 9, setting 8 stores 10.
            set
            {
                // The clamp can give 24 or more when StartHour is 23; no upper limit is enforced.
                if (value <= StartHour) // end hour is always at least one hour after start hour
                {
                    _endHour = StartHour + 1;
                }
                else
                {
                    _endHour = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the agenda time slot subdivision into smaller subdivisions of number of minut
        /// </summary>
        [JsonProperty("q")]
        public int TimeSubdivision
        {
            get => _timeSubdivision;
            set
            {
                // Values from 0 to 12 are kept; anything outside falls back to 1, so 0 is accepted
                // even though it is not a usable divisor.
                if (value < 0 || value > 12)
                {
                    _timeSubdivision = 1;
                }
                else
                {
                    _timeSubdivision = value;
                }
            }
        }

        [JsonProperty("r")]
        public AgendaPeriod AgendaPeriod { get; set; }

        /// <summary>
        /// Gets or sets the default color of the agenda
        /// </summary>
        [JsonProperty("s")]
        public AgendaColor DefaultAgendaColor { get; set; }

        [JsonProperty("t")]
        public AgendaColor DefaultAssetAgendaColor { get; set; }

        [JsonProperty("u")]
        public SlotColor PhysicianColor { get; set; }

        [JsonProperty("v")]
        public bool DisplayAgendaOffice { get; set; }

        [JsonProperty("w")]
        public bool FilterNewPatientSlots { get; set; }

        [JsonProperty("x")]
        public int NewPatientFilterStartHour { get; set; }

        [JsonProperty("y")]
        public int NewPatientFilterStartMinute { get; set; }

        [JsonProperty("z")]
        public int NewPatientFilterEndHour { get; set; }

        [JsonProperty("1")]
        public int NewPatientFilterEndMinute { get; set; }

        /// <summary>
        /// Deprecated: only used for API
        /// </summary>
        [JsonProperty("2")]
        public UserTimeZone TimeZone { get; set; }


        #region SMS

        /// <summary>
        /// Gets or sets when an sms is sent, manually or automatically.
        /// </summary>
        [JsonProperty("3")]
        public SmsTrigger SmsTrigger { get; set; }

        /// <summary>
        /// Gets or sets the configuration of sms availability.
        /// </summary>
        [JsonProperty("4")]
        public SmsLaunchAuthorization SmsLaunchAuthorization { get; set; }

        [JsonProperty("5")]
        public bool SmsForNewPatient { get; set; }

        [JsonProperty("6")]
        public bool SmsForFirstAppointment { get; set; }

        [JsonProperty("7")]
        public bool SmsForBillingReminder { get; set; }

        [JsonProperty("8")]
        public bool SmsForAbsentPatient { get; set; }

        [JsonProperty("9")]
        public bool SmsToConfirmAppointment { get; set; }

        /// <summary>
        /// Whether not yet confirmed appointments (online booking) result in an auto sms
        /// </summary>
        [JsonProperty("aa")]
        public bool SmsNotYetConfirmedAppointment { get; set; }


        [JsonProperty("ab")]
        public bool PatientCanConfirmBySms { get; set; }

        [JsonProperty("ac")]
        public bool PatientCanCancelBySms { get; set; }

        /// <summary>
        /// Gets or sets whether the office name must be included into the mail.
        /// </summary>
        [JsonProperty("ad")]
        public bool IncludeOfficeNameInMail { get; set; }

        /// <summary>
        /// Gets or sets whether the mail signature must be included in emails.
        /// </summary>
        [JsonProperty("ae")]
        public bool UseMailSignature { get; set; }

        /// <summary>
        /// Mail signature
        /// </summary>
        [JsonProperty("af")]
        public string MailSignature { get; set; }

        /// <summary>
        /// Gets or sets whether sms text has been changed in settings.
        /// </summary>
        [JsonProperty("ag")]
        public bool DefineSms { get; set; }

        /// <summary>
        /// Gets or sets the text of sms.
        /// </summary>
        [JsonProperty("ah")]
        public string SmsText { get; set; }

        #endregion
        #region Office

        /// <summary>
        /// Gets or sets the message for online booking
        /// </summary>
        [JsonProperty("ai")]
        public string OnlineBookingMessage { get; set; }

        /// <summary>
        /// Gets or sets the agenda time subdivision into smaller subdivisions of number of minut for office calendar
        /// </summary>
        [JsonProperty("aj")]
        public AgendaPeriod? OfficeAgendaPeriod { get; set; }

        #endregion

        /// <summary>
        /// Gets or sets to force a motive to book an appointment
        /// </summary>
        [JsonProperty("ak")]
        public bool ForceBookWithMotive { get; set; }

        /// <summary>
        /// Gets or sets whether duration appears in agenda
        /// </summary>
        [JsonProperty("al")]
        public bool HideBookingDuration { get; set; }

        #region synchro

        [JsonProperty("am")]
        public LineHeight AgendaLineHeight { get; set; }

        [JsonProperty("an")]
        public bool SplitSlot { get; set; }

        /// <summary>
        /// Gets or sets how online booking must be confirmed
        /// </summary>
        [JsonProperty("ao")]
        public ConfirmationEnum OnlineConfirmation { get; set; }

        /// <summary>
        /// Gets or sets whether cancellation must be confirmed
        /// </summary>
        [JsonProperty("ap")]
        public bool CancellationConfirmation { get; set; }

        [JsonProperty("aq")]
        public bool AddNewSlot { get; set; }


        [JsonProperty("ar")]
        public bool HideInAgenda { get; set; }

        /// <summary>
        /// Gets or sets whether using html signature
        /// </summary>
        [JsonProperty("at")]
        public bool UseHtmlMailSignature { get; set; }

        /// <summary>
        /// Gets or sets the html email signature
        /// </summary>
        [JsonProperty("au")]
        public string HtmlMailSignature { get; set; }
        #endregion

        [JsonProperty("av")]
        public bool ShowMotiveEdge { get; set; }

        [JsonProperty("ax")]
        public QueueListReminderPeriod QueueListReminderPeriod { get; set; }

        [JsonProperty("ay")]
        public string QueueListReminderMessage { get; set; }

        [JsonProperty("az")]
        public string QueueListMessage { get; set; }

        [JsonProperty("ba")]
        public QueueAsMotive QueueAsMotive { get; set; }

        [JsonProperty("bb")]
        public bool CancellationNotifyQueueList { get; set; }

        [JsonProperty("bc")]
        public bool CancellationNotifyOfficePatient { get; set; }

        [JsonProperty("bd")]
        public bool CancellationNotifyAlertList { get; set; }

        [JsonProperty("be")]
        public NotificationDelay NotifyQueueDelay { get; set; }

        [JsonProperty("bf")]
        public NotificationDelay NotifyAlertDelay { get; set; }

        [JsonProperty("bg")]
        public string ForceActiveMessage { get; set; }

        [JsonProperty("bh")]
        public bool ShowDurationInMail { get; set; }

        [JsonProperty("bi")]
        public bool ShowDurationInPrint { get; set; }

        [JsonProperty("bj")]
        public bool HideContactButton { get; set; }

        [JsonIgnore]
        public string NewPatientFilterStart { get; set; }
        [JsonIgnore]
        public string NewPatientFilterEnd { get; set; }
        /// <summary>
        /// The backing fields start at 0, so EndHour reads 0 until it is set.
        /// </summary>
        private int _endHour;
        private int _timeSubdivision;

        /// <summary>
        /// This builds the "H:mm" strings from the four hour and minute fields; call it after
        /// loading, since they are not in JSON.
        /// </summary>
        public void InitializeNewPatientHourFilters()
        {
            // An hour of 0 counts as unset and gives the default, so midnight cannot be chosen as
            // a bound.
            if (NewPatientFilterStartHour > 0 && NewPatientFilterStartHour <= 23 &&
                NewPatientFilterStartMinute >= 0 && NewPatientFilterStartMinute <= 59)
            {
                // The minutes are padded and the hour is not, e.g. hour 9 and minute 5 give
                // "9:05".
                NewPatientFilterStart = $"{NewPatientFilterStartHour}:{NewPatientFilterStartMinute:00}";
            }
            else
            {
                NewPatientFilterStart = "8:00";
            }

            // Start and end are checked separately; an end before the start is not rejected here.
            if (NewPatientFilterEndHour > 0 && NewPatientFilterEndHour <= 23 &&
                NewPatientFilterEndMinute >= 0 && NewPatientFilterEndMinute <= 59)
            {
                NewPatientFilterEnd = $"{NewPatientFilterEndHour}:{NewPatientFilterEndMinute:00}";
            }
            else
            {
                NewPatientFilterEnd = "17:00";
            }
        }
    }
}
