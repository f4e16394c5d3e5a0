/*
 * One selectable entry for calendar statistics, pairing an appointment status with a label and a
 * badge color. Every setter compares with the stored value and calls RaisePropertyChanged only on
 * a real change, so bindings hear about each update once. The constructor assigns through these
 * setters, so it raises notifications as well.
 */
using Microsoft.Maui.Graphics;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels;

namespace LannoTix.Core.Models.Agenda
{
    public class CalendarStatisticType : ViewModelBase
    {
        public CalendarStatisticType(AppointmentStatus appointmentStatus, string label, Color badgeColor)
        {
            AppointmentStatus = appointmentStatus;
            Label = label;
            BadgeColor = badgeColor;
        }

        public AppointmentStatus AppointmentStatus
        {
            get => _appointmentStatus;
            set
            {
                if (_appointmentStatus == value) return;

                _appointmentStatus = value;
                RaisePropertyChanged("AppointmentStatus");
            }
        }

        public string Label
        {
            get => _label;
            set
            {
                // Ordinal comparison is case-sensitive: a label that differs only in letter case
                // still counts as a change.
                if (string.Equals(_label, value, System.StringComparison.Ordinal)) return;

                _label = value;
                RaisePropertyChanged("Label");
            }
        }

        public Color BadgeColor
        {
            get => _badgeColor;
            set
            {
                if (Equals(_badgeColor, value)) return;

                _badgeColor = value;
                RaisePropertyChanged("BadgeColor");
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // IsSelected is not set by the constructor and starts false.
                if (isSelected == value)
                    return;

                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        private bool isSelected;
        private AppointmentStatus _appointmentStatus;
        private string _label;
        private Color _badgeColor;
    }
}
