/*
 * Extends RdvModelBase with the fields for booking a single new appointment: physician parameters,
 * a start hour, a duration, a date and slot strings, serialized under keys ab to ag. The
 * constructor seeds today's date, a duration of 30 and a confirmed state, each through its
 * notifying setter, so each of these properties raises its change notification during
 * construction.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Views;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels;
using Newtonsoft.Json;
using SkiaSharp;

namespace LannoTix.Core.Models.Api.Appointments
{
    public class NewRdvModel : RdvModelBase
    {
        private bool _newSlot;
        private DateTime _date;
        private PhysicianParameters physicianParameters;
        private string startHour;
        private int duration;
        private string[] slots;

        public NewRdvModel()
        {
            // Resolves IDateTimeService from MobileUnity at construction. The service must
            // therefore be registered before any NewRdvModel exists, including one built during
            // deserialization. .Date drops the time of day.
            Date = MobileUnity.Resolve<IDateTimeService>().NowUnspecified.Date;
            Duration = 30;
            // Passing through the base setter also forces CanPatientConfirm to false, because
            // confirming clears that option.
            IsRdvConfirmed = true;
        }

        [JsonProperty(PropertyName = "ab")]
        public PhysicianParameters PhysicianParameters
        {
            get { return physicianParameters; }
            set
            {
                if (Equals(physicianParameters, value))
                {
                    return;
                }

                physicianParameters = value;
                RaisePropertyChanged("PhysicianParameters");
            }
        }


        [JsonProperty(PropertyName = "ac")]
        public bool NewSlot
        {
            get => _newSlot;
            set
            {
                if (value == _newSlot)
                    return;

                _newSlot = value;
                RaisePropertyChanged("NewSlot");
            }
        }


        [JsonProperty(PropertyName = "ad")]
        public string StartHour
        {
            get { return startHour; }
            set
            {
                if (string.Equals(startHour, value, StringComparison.Ordinal))
                {
                    return;
                }

                startHour = value;
                RaisePropertyChanged("StartHour");
            }
        }

        [JsonProperty(PropertyName = "ae")]
        public int Duration
        {
            get { return duration; }
            set
            {
                if (duration == value)
                {
                    return;
                }

                duration = value;
                RaisePropertyChanged("Duration");
            }
        }

        [JsonProperty(PropertyName = "af")]
        public DateTime Date
        {
            get => _date;
            set
            {
                // DateTime equality compares ticks only. A value with identical ticks but a
                // different Kind counts as unchanged and is not stored.
                if (DateTime.Equals(_date, value))
                    return;

                if (value.Equals(_date))
                    return;
                _date = value;
                RaisePropertyChanged("Date");
            }
        }

        [JsonProperty(PropertyName = "ag")]
        public string[] Slots
        {
            get { return slots; }
            set
            {
                // Arrays compare by reference. Only assigning a different array raises a change;
                // editing entries in place does not.
                if (Equals(slots, value))
                {
                    return;
                }

                slots = value;
                RaisePropertyChanged("Slots");
            }
        }
    }
}
