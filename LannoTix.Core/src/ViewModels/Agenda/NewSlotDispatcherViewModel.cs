/*
 * Holds one date and time and raises a change notification only when it is set to a different
 * value.
 */
using System;

namespace LannoTix.Core.ViewModels.Agenda
{
    public class NewSlotDispatcherViewModel: ViewModelBase
    {
        private DateTime _dateTime;

        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                if (_dateTime == value)
                    return;
                _dateTime = value;
                RaisePropertyChanged();
            }
        }
    }
}
