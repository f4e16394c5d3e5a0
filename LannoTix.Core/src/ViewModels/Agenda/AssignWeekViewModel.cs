/*
 * Lets a user apply a saved week configuration to the Monday-to-Sunday week around a given date,
 * and flags bank holidays that fall in that week. Initialize must be awaited first. It stores the
 * user id, sets the week bounds, loads office physicians, copies cancellation notification
 * defaults from the physician settings, builds holiday entries, and then fetches the week types.
 * LoadWeeks can succeed only once, guarded by _isLoaded; if the first attempt fails or the device
 * is offline, the connectivity handler retries it when Internet access returns. Send posts an
 * AssignConfigurationModel built from this instance, and both network methods hold IsBusy while
 * they run.
 */
using Mobile.Core.Extensions;
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.Models.Api;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Agenda;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Dto;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Core.Extensions;
using Microsoft.Maui.Networking;

namespace LannoTix.Core.ViewModels.Agenda
{
    public class AssignWeekViewModel : PageViewModelBase
    {
        #region Properties

        /// <summary>
        /// Set only after week types load successfully; both LoadWeeks and OnConnectivityChanged
        /// check it, so a failed load stays retryable while a successful one is never repeated.
        /// </summary>
        bool _isLoaded;
        /// <summary>
        /// Loaded in Initialize; until that completes it is null and CheckBankHolidays returns
        /// without changing BankHolidays.
        /// </summary>
        OfficePhysicians _physicians;
        /// <summary>
        /// Passed to the week-type request and, when office sync is enabled, sent as the physician
        /// id in Send.
        /// </summary>
        string _userId;

        DateTime _date;
        /// <summary>
        /// Start is the StartOfWeek(Monday) result for the given date with its Kind cleared, and
        /// End is six days later; for example, a Start on Monday the 10th gives an End on Sunday
        /// the 16th.
        /// </summary>
        DateTime _start;
        DateTime _end;

        List<PickerItem<AgendaConfigApi>> _weeks;
        /// <summary>
        /// Both options start as true until the user changes them.
        /// </summary>
        bool _dontDuplicate = true;
        bool _deletePreviousSlots = true;
        PickerItem<AgendaConfigApi> _selectedWeek;

        /// <summary>
        /// One entry per holiday in the Start..End range, each marked DontAdd with Reason Holiday.
        /// </summary>
        List<AppointmentCheckDTO> _bankHolidays;

        bool _notifyQueue;
        bool _notifyAlert;
        bool _notifyOffice;

        NotificationDelay _queueDelay;
        NotificationDelay _alertDelay;

        public DateTime Date
        {
            get { return _date;}
            set
            {
                if (_date == value)
                    return;
                _date = value;
                RaisePropertyChanged();
            }
        }

        public DateTime Start
        {
            get { return _start; }
            set
            {
                if (_start == value)
                    return;
                _start = value;
                RaisePropertyChanged();
            }
        }

        public DateTime End
        {
            get { return _end; }
            set
            {
                if (_end == value)
                    return;
                _end = value;
                RaisePropertyChanged();
            }
        }

        public List<PickerItem<AgendaConfigApi>> Weeks
        {
            get { return _weeks; }
            set
            {
                if (Equals(_weeks, value))
                    return;
                _weeks = value;
                RaisePropertyChanged();
            }
        }

        public PickerItem<AgendaConfigApi> SelectedWeek
        {
            get { return _selectedWeek; }
            set
            {
                if (Equals(_selectedWeek, value))
                    return;
                _selectedWeek = value;
                RaisePropertyChanged();
            }
        }

        public bool DontDuplicate
        {
            get { return _dontDuplicate; }
            set
            {
                if (_dontDuplicate == value)
                    return;
                _dontDuplicate = value;
                RaisePropertyChanged();
            }
        }

        public bool DeletePreviousSlots
        {
            get { return _deletePreviousSlots; }
            set
            {
                if (_deletePreviousSlots == value)
                    return;
                _deletePreviousSlots = value;
                RaisePropertyChanged();
            }
        }

        public List<AppointmentCheckDTO> BankHolidays
        {
            get { return _bankHolidays; }
            set
            {
                if (Equals(_bankHolidays, value))
                    return;
                _bankHolidays = value;
                RaisePropertyChanged();
            }
        }

        public bool NotifyQueue
        {
            get { return _notifyQueue; }
            set
            {
                if (_notifyQueue == value)
                    return;
                _notifyQueue = value;
                RaisePropertyChanged();
            }
        }

        public bool NotifyAlert
        {
            get { return _notifyAlert; }
            set
            {
                if (_notifyAlert == value)
                    return;
                _notifyAlert = value;
                RaisePropertyChanged();
            }
        }

        public bool NotifyOffice
        {
            get { return _notifyOffice; }
            set
            {
                if (_notifyOffice == value)
                    return;
                _notifyOffice = value;
                RaisePropertyChanged();
            }
        }


        public NotificationDelay QueueDelay
        {
            get { return _queueDelay; }
            set
            {
                if (_queueDelay == value)
                    return;
                _queueDelay = value;
                RaisePropertyChanged();
            }
        }



        public NotificationDelay AlertDelay
        {
            get { return _alertDelay; }
            set
            {
                if (_alertDelay == value)
                    return;
                _alertDelay = value;
                RaisePropertyChanged();
            }
        }

        #endregion



        #region Life Cycle

        /// <summary>
        /// The base handler runs first; week types are reloaded only when nothing has loaded yet
        /// and Internet access is reported.
        /// </summary>
        protected override async void OnConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
        {
            base.OnConnectivityChanged(sender, e);

            if (!_isLoaded && e.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet)
                await LoadWeeks();
        }


        #endregion

        #region Methods

        /// <summary>
        /// Order matters: Start and End must be set and _physicians loaded before CheckBankHolidays
        /// reads them, and _userId must be stored before LoadWeeks sends it.
        /// </summary>
        public async Task Initialize(DateTime date, string userId)
        {
            _userId = userId;
            Date = date;

            Start = DateTime.SpecifyKind(date.StartOfWeek(DayOfWeek.Monday), DateTimeKind.Unspecified);
            End = Start.AddDays(6);

            var service = MobileUnity.Resolve<OfficeRepository>();
            _physicians = await service.Get(false);

            var parameters = UserSettings.Current.PhysicianParameters;

            NotifyAlert = parameters.CancellationNotifyAlertList;
            NotifyQueue = parameters.CancellationNotifyQueueList;
            NotifyOffice = parameters.CancellationNotifyOfficePatient;

            QueueDelay = parameters.NotifyQueueDelay;
            AlertDelay = parameters.NotifyAlertDelay;
            
            CheckBankHolidays();

            await LoadWeeks();
        }

        /// <summary>
        /// Does nothing when offline or already loaded. On success it wraps each AgendaConfigApi in
        /// a picker item labelled with its Name. On failure it shows the service message and leaves
        /// _isLoaded false.
        /// </summary>
        async Task LoadWeeks()
        {
            // safe guard
            if (!IsConnected || _isLoaded)
                return;

            try
            {
                IsBusy = true;

                IAgendaService agendaService = MobileUnity.Resolve<IAgendaService>();

                var response = await agendaService.GetWeekTypes(_userId);

                if (agendaService.IsSuccess)
                {
                    Weeks = response.Select(x => new PickerItem<AgendaConfigApi>(x, x.Name)).ToList();

                    // Preselects the first favorite, otherwise the first item; an empty response
                    // leaves SelectedWeek null.
                    SelectedWeek = Weeks.FirstOrDefault(x => x.Key.IsFavorite) ?? Weeks.FirstOrDefault();

                    _isLoaded = true;
                }
                else
                {
                    MessageBox.SetMessage(agendaService);
                }
            }
            finally
            {
                // IsBusy is cleared even when the request throws, so the view is not left in a
                // busy state.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns true only when the service reports success. Being offline returns false with a
        /// message, an operation already in progress returns false silently, and a service failure
        /// shows its message and returns false.
        /// </summary>
        public async Task<bool> Send()
        {
            if (!IsConnected)
            {
                MessageBox.SetMessage(MessageType.NoInternet, "Connectez vous à internet pour assigner votre semaine.");
                return false;
            }

            // Stops a second submission while a load or send is in progress.
            if (IsBusy)
                return false;

            try
            {
                IsBusy = true;

                var agendaService = MobileUnity.Resolve<IAgendaService>();
                var model = new AssignConfigurationModel(this);

                bool createSync = false;
                // The physician id is attached, and sync creation requested, only when office sync
                // is on and a user id was given.
                if (UserSettings.Current.SyncOffice && !string.IsNullOrEmpty(_userId))
                {
                    model.PhysicianId = _userId;
                    createSync = true;
                }

                await agendaService.AssignWeek(model, createSync);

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

        /// <summary>
        /// Public so it can be rerun after Start or End change. It replaces BankHolidays with
        /// holidays from the physician's country and zipcode in Start..End. Each date is formatted
        /// twice: as day-month-year digits and as a long weekday/day/month label.
        /// </summary>
        public void CheckBankHolidays()
        {
            var physician = _physicians?.GetCurrent();

            if (physician == null)
                return;

            BankHolidays = HolidaysHelper.NextHolidays(physician.CountryEnum, physician.Zipcode, Start, End)
                .Select(x => new AppointmentCheckDTO
            {
                DateFormat = x.Date.ToString("dd-MM-yyyy"),
                DateStr = x.Date.ToString("dddd d MMM", CultureInfoExtension.DateTimeUpperCase),
                DontAdd = true,
                Message = "jour férié \"" + x.Name + "\"",
                Reason = CheckError.Holiday,
                IsWeekAssignation = true
            }).ToList();
        }

        #endregion
    }
}
