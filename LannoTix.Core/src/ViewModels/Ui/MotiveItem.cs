/*
 * Bindable row for a motive message, optionally tagged with a physician's colour, initials and id.
 * Each setter notifies only on an actual change, comparing strings ordinally. IsExpanded is view
 * state that starts false and is set by no constructor.
 */
using Mobile.Core.Views;
using LannoTix.Core.Extensions;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Enums;

namespace LannoTix.Core.ViewModels.Ui
{
    public class MotiveItem : PropertyNotification, IPhysicianNote
    {
        /// <summary>
        /// Message-only row: the physician fields stay null.
        /// </summary>
        public MotiveItem(string message)
        {
            Message = message;
        }

        /// <summary>
        /// With a null physician only Message is set. Otherwise the initials come from
        /// physician.Name through ToInitials.
        /// </summary>
        public MotiveItem(string message, OfficePhysician physician)
        {
            Message = message;

            if (physician == null) return;

            PhysicianColor = physician.PhysicianColor;
            PhysicianInitials = physician.Name.ToInitials();
            PhysicianId = physician.Id;
        }

        private string _message;
        public string Message
        {
            get => _message;
            set
            {
                // Ordinal comparison, so values that differ only in case still count as a change.
                if (string.Equals(_message, value, System.StringComparison.Ordinal)) return;
                _message = value;
                RaisePropertyChanged("Message");
            }
        }

        private string _physicianId;
        public string PhysicianId
        {
            get => _physicianId;
            set
            {
                if (string.Equals(_physicianId, value, System.StringComparison.Ordinal)) return;
                _physicianId = value;
                RaisePropertyChanged("PhysicianId");
            }
        }

        private string _physicianInitials;
        public string PhysicianInitials
        {
            get => _physicianInitials;
            set
            {
                if (string.Equals(_physicianInitials, value, System.StringComparison.Ordinal)) return;
                _physicianInitials = value;
                RaisePropertyChanged("PhysicianInitials");
            }
        }

        /// <summary>
        /// Nullable, so a row without a physician has no colour rather than a default enum value.
        /// </summary>
        private SlotColor? _physicianColor;
        public SlotColor? PhysicianColor
        {
            get => _physicianColor;
            set
            {
                if (_physicianColor == value) return;
                _physicianColor = value;
                RaisePropertyChanged("PhysicianColor");
            }
        }

        private bool _isExpanded;
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value) return;
                _isExpanded = value;
                RaisePropertyChanged(nameof(IsExpanded));
            }
        }
    }
}
