/*
 * Binds one user's SIM choice for sending SMS and raises change notifications for the UI. SimNb is
 * the stored value: 0 means the first SIM, 1 the second, and -1 neither. Sim1 and Sim2 are boolean
 * views derived from SimNb for radio-style binding. Only ApplicationUserId, FullName and SimNb are
 * serialized.
 */
using LannoTix.Core.ViewModels;
using Newtonsoft.Json;
using System;

namespace LannoTix.Core.Models
{
    public class SmsSimMapping : ViewModelBase
    {
        private string _applicationUserId;
        private string _fullName;
        private int _simNb;
        private bool _hasManySim;

        [JsonProperty(PropertyName = "aid")]
        public string ApplicationUserId
        {
            get { return _applicationUserId; }
            set
            {
                // Ordinal comparison, and no notification when the value is unchanged.
                if (string.Equals(_applicationUserId, value, StringComparison.Ordinal)) return;
                _applicationUserId = value;
                RaisePropertyChanged(nameof(ApplicationUserId));
            }
        }

        [JsonProperty(PropertyName = "n")]
        public string FullName
        {
            get { return _fullName; }
            set
            {
                if (string.Equals(_fullName, value, StringComparison.Ordinal)) return;
                _fullName = value;
                RaisePropertyChanged(nameof(FullName));
            }
        }

        [JsonProperty(PropertyName = "nb")]
        public int SimNb
        {
            get { return _simNb; }
            set
            {
                if (_simNb == value) return;
                // Sim1 and Sim2 are computed from SimNb, so their bindings must be told to refresh
                // too.
                _simNb = value; RaisePropertyChanged(nameof(Sim1)); RaisePropertyChanged(nameof(Sim2)); RaisePropertyChanged(nameof(SimNb));
            }
        }

        [JsonIgnore]
        public bool HasManySim
        {
            get { return _hasManySim; }
            set
            {
                if (_hasManySim == value) return;
                _hasManySim = value;
                RaisePropertyChanged(nameof(HasManySim));
            }
        }

        [JsonIgnore]
        public bool Sim1 { get => SimNb == 0; set { if (Sim1 == value) return; if (value) SimNb = 0; else SimNb = -1; RaisePropertyChanged(nameof(Sim2)); RaisePropertyChanged(nameof(Sim1)); } }

        [JsonIgnore]
        public bool Sim2 { get => SimNb == 1; set { if (Sim2 == value) return; if (value) SimNb = 1; else SimNb = -1; RaisePropertyChanged(nameof(Sim1)); RaisePropertyChanged(nameof(Sim2)); } }
    }
}
