/*
 * Holds the form state for creating one agenda slot and sends it to the agenda service. Every
 * property raises a change notification only when its value actually changes. Initialize must run
 * first: it fills the date, time, default duration, motive list, bookable assets and the
 * cancellation-notification choices, then clears the busy flag. AddSlot then snapshots the view
 * model into a NewSlotModel and posts it. It reports success as a boolean and shows any failure
 * message through MessageBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api.Agenda;
using LannoTix.Core.Repositories;
using Mobile.Core.Helpers;
using Mobile.Core.Models.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Local;

namespace LannoTix.Core.ViewModels.Agenda
{
    /// <summary>
    /// The view binds to this state before the slot is posted; UserId has a private setter, so only
    /// InitializeProperties can assign it.
    /// </summary>
    public class NewSlotViewModel : PageViewModelBase
    {
        private string _userId;
        private DateTime _date;
        private TimeSpan _time;
        private int _duration;
        private bool _isAtHome;
        private bool _isBlocked;
        private bool _notifyQueue;
        private bool _notifyAlert;
        private bool _notifyOffice;
        private Interfaces.NotificationDelay _queueDelay;
        private Interfaces.NotificationDelay _alertDelay;
        private List<ColorLabelViewModel> _motives;
        private List<ColorLabelViewModel> _assets;

        protected string UserId
        {
            get => _userId;
            private set
            {
                if (string.Equals(_userId, value, StringComparison.Ordinal))
                {
                    return;
                }

                _userId = value;
                RaisePropertyChanged();
            }
        }

        public DateTime Date
        {
            get => _date;
            set
            {
                if (DateTime.Equals(_date, value))
                {
                    return;
                }

                _date = value;
                RaisePropertyChanged();
            }
        }

        public TimeSpan Time
        {
            get => _time;
            set
            {
                if (TimeSpan.Equals(_time, value))
                {
                    return;
                }

                _time = value;
                RaisePropertyChanged();
            }
        }

        public int Duration
        {
            get => _duration;
            set
            {
                if (_duration == value)
                {
                    return;
                }

                _duration = value;
                RaisePropertyChanged();
            }
        }

        public bool IsAtHome
        {
            get => _isAtHome;
            set
            {
                if (_isAtHome == value)
                {
                    return;
                }

                _isAtHome = value;
                RaisePropertyChanged();
            }
        }

        public bool IsBlocked
        {
            get => _isBlocked;
            set
            {
                if (_isBlocked == value)
                {
                    return;
                }

                _isBlocked = value;
                RaisePropertyChanged();
            }
        }

        public bool NotifyQueue
        {
            get => _notifyQueue;
            set
            {
                if (_notifyQueue == value)
                {
                    return;
                }

                _notifyQueue = value;
                RaisePropertyChanged();
            }
        }

        public bool NotifyAlert
        {
            get => _notifyAlert;
            set
            {
                if (_notifyAlert == value)
                {
                    return;
                }

                _notifyAlert = value;
                RaisePropertyChanged();
            }
        }

        public bool NotifyOffice
        {
            get => _notifyOffice;
            set
            {
                if (_notifyOffice == value)
                {
                    return;
                }

                _notifyOffice = value;
                RaisePropertyChanged();
            }
        }

        public Interfaces.NotificationDelay QueueDelay
        {
            get => _queueDelay;
            set
            {
                if (_queueDelay == value)
                {
                    return;
                }

                _queueDelay = value;
                RaisePropertyChanged();
            }
        }

        public Interfaces.NotificationDelay AlertDelay
        {
            get => _alertDelay;
            set
            {
                if (_alertDelay == value)
                {
                    return;
                }

                _alertDelay = value;
                RaisePropertyChanged();
            }
        }

        public List<ColorLabelViewModel> Motives
        {
            get => _motives;
            set
            {
                if (Equals(_motives, value))
                {
                    return;
                }

                _motives = value;
                RaisePropertyChanged();
            }
        }

        public List<ColorLabelViewModel> Assets
        {
            get => _assets;
            set
            {
                if (Equals(_assets, value))
                {
                    return;
                }

                _assets = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Wraps InitializeProperties so that IsBusy is cleared even if loading motives or assets
        /// throws; the exception itself still reaches the caller.
        /// </summary>
        public async Task Initialize(DateTime date, string userId)
        {
            try
            {
                await InitializeProperties(date, userId);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The order matters: Duration must be set before the asset lookup, because that call
        /// receives Duration to know how long each asset must be free. The notification flags and
        /// delays are defaults copied from the current user's physician parameters, and the user
        /// can still change them.
        /// </summary>
        protected async Task InitializeProperties(DateTime date, string userId)
        {
            UserId = userId;
            IsBusy = true;
            Date = date;
            // Keeps only hour and minute, dropping seconds and the date part; for example,
            // 14:37:52 becomes a Time of 14:37:00.
            Time = new TimeSpan(0, date.Hour, date.Minute, 0);
            // Every new slot starts at 30 minutes, whatever the previous value was.
            Duration = 30;
            await RefreshMotives();
            Assets = await AppointmentHelper.GetAllAssetsBooking(date, Duration);
            var parameters = UserSettings.Current.PhysicianParameters;
            NotifyAlert = parameters.CancellationNotifyAlertList;
            NotifyQueue = parameters.CancellationNotifyQueueList;
            NotifyOffice = parameters.CancellationNotifyOfficePatient;
            QueueDelay = parameters.NotifyQueueDelay;
            AlertDelay = parameters.NotifyAlertDelay;
        }

        /// <summary>
        /// Null entries from the repository are skipped, and each remaining motive is wrapped for
        /// display and sorted alphabetically by its Text.
        /// </summary>
        private async Task RefreshMotives()
        {
            var motives = await MobileUnity.Resolve<MotiveRepository>().Refresh(true);
            Motives = motives
                .Where(x => x != null)
                .Select(x => new ColorLabelViewModel(x))
                .OrderBy(x => x.Text)
                .ToList();
        }

        /// <summary>
        /// Returns true only when the service reports success. The connectivity check comes first
        /// and shows a danger message. A call made while another operation is busy returns false
        /// silently; because it returns before the try block, it never clears the other operation's
        /// busy flag.
        /// </summary>
        public async Task<bool> AddSlot()
        {
            if (!IsConnected)
            {
                MessageBox.SetMessage(MessageType.Danger, "Connectez vous à internet pour assigner votre semaine.", false);
                return false;
            }

            if (IsBusy)
            {
                return false;
            }

            // The model is built from the current property values before the request starts, so
            // later edits to the form do not change what is sent.
            var model = new NewSlotModel(this);

            try
            {
                IsBusy = true;
                var agendaService = MobileUnity.Resolve<IAgendaService>();
                var syncOffices = false;

                // The physician id is attached, and office sync requested, only when sync is
                // enabled in settings and a user id was given; an empty or null UserId sends the
                // slot without either.
                if (UserSettings.Current.SyncOffice
                    && !string.IsNullOrEmpty(UserId))
                {
                    syncOffices = true;
                    model.PhysicianId = UserId;
                }

                await agendaService.NewSlot(model, syncOffices);

                // The outcome is read from the service's IsSuccess state after the await, not from
                // a return value; on failure the service itself is handed to MessageBox to show
                // its message.
                if (agendaService.IsSuccess)
                {
                    return true;
                }

                MessageBox.SetMessage(agendaService);
                return false;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
