/*
 * Bindable holder for one appointment together with the appointment before it and a sequence of
 * the ones after it. Each setter raises a change notification through PropertyNotification only
 * when the new value differs from the stored one.
 */
using Mobile.Core.Views;
using LannoTix.Core.Models.Db;
using System.Collections.Generic;

namespace LannoTix.Core.Models.Agenda
{
    public class AppointmentInfoViewModel : PropertyNotification
    {
        private Appointment _appointment;
        private Appointment _previous;
        private IEnumerable<Appointment> _next;

        public Appointment Appointment
        {
            get => _appointment;
            set
            {
                // The static Equals copes with null on either side and uses Appointment's own
                // Equals.
                if (Equals(_appointment, value)) return;

                _appointment = value;
                RaisePropertyChanged("Appointment");
            }
        }

        public Appointment PreviousAppointment
        {
            get => _previous;
            set
            {
                if (Equals(_previous, value)) return;

                _previous = value;
                RaisePropertyChanged("PreviousAppointment");
            }
        }

        public IEnumerable<Appointment> NextAppointment
        {
            get => _next;
            set
            {
                // For collection types that don't override Equals this compares references, so
                // assigning a new collection with the same items still notifies.
                if (Equals(_next, value)) return;

                _next = value;
                RaisePropertyChanged("NextAppointment");
            }
        }
    }
}
