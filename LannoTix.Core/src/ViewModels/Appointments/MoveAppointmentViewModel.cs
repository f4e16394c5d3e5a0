/*
 * Lets the user move one stored appointment to a new day, start time and duration, and send that
 * move to the appointment web service. Initialize must run first: it stores the id, loads the
 * appointment from the local repository and fills the editable Date, Time and Duration from it.
 * CheckAppointments uses the same id and those values to ask the service which later appointments
 * a series move would touch. It keeps the returned list, and Validate forwards that list as
 * MoveCheck with the edit request. Both server calls resolve the web service from MobileUnity on
 * each call rather than holding it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LannoTix.Core.Extensions;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.WebServices;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Appointments;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Dto;
using LannoTix.Core.Repositories;
using Mobile.Core.Helpers;

namespace LannoTix.Core.ViewModels.Appointments;

public class MoveAppointmentViewModel : PageViewModelBase
{
    private readonly AppointmentRepository _appointmentRepository = MobileUnity.Resolve<AppointmentRepository>();
    /// <summary>
    /// Set by Initialize and reused by CheckAppointments, so a check before initialization sends 0.
    /// </summary>
    private int _id;

    private Appointment _appointment;
    public Appointment Appointment
    {
        get => _appointment;
        set
        {
            // HourFormat and DateFormat are computed from Appointment, so they are raised here
            // too; otherwise bound labels would keep the old appointment's text.
            if (object.Equals(_appointment, value))
                return;
            _appointment = value;
            this.RaisePropertyChanged("HourFormat");
            this.RaisePropertyChanged("DateFormat");
            this.RaisePropertyChanged("Appointment");
        }
    }

    private DateTime _date;
    public DateTime Date
    {
        get => _date;
        set
        {
            if (DateTime.Equals(_date, value))
                return;
            _date = value;
            this.RaisePropertyChanged("Date");
        }
    }

    private TimeSpan _time;
    public TimeSpan Time
    {
        get => _time;
        set
        {
            if (TimeSpan.Equals(_time, value))
                return;
            _time = value;
            this.RaisePropertyChanged("Time");
        }
    }

    private int _duration;

    public int Duration
    {
        get => _duration;
        set
        {
            if (_duration == value)
                return;
            _duration = value;
            this.RaisePropertyChanged("Duration");
        }
    }

    private bool _swapeMove = true;
    public bool SwapeMove
    {
        get => _swapeMove;
        set
        {
            if (_swapeMove == value)
                return;
            _swapeMove = value;
            this.RaisePropertyChanged("SwapeMove");
        }
    }

    private bool _moveEveryNextAppointmentsAtDate;
    public bool MoveEveryNextAppointmentsAtDate
    {
        get => _moveEveryNextAppointmentsAtDate;
        set
        {
            if (_moveEveryNextAppointmentsAtDate == value)
                return;
            _moveEveryNextAppointmentsAtDate = value;
            this.RaisePropertyChanged("MoveEveryNextAppointmentsAtDate");
        }
    }

    private IList<AppointmentMoveCheckDTO> _appointmentCheckDtos;
    public IList<AppointmentMoveCheckDTO> AppointmentCheckDtos
    {
        get => _appointmentCheckDtos;
        set
        {
            if (object.Equals(_appointmentCheckDtos, value))
                return;
            _appointmentCheckDtos = value;
            this.RaisePropertyChanged("AppointmentCheckDtos");
        }
    }

    private string _checkMessage;
    public string CheckMessage
    {
        get => _checkMessage;
        set
        {
            if (string.Equals(_checkMessage, value, System.StringComparison.Ordinal))
                return;
            _checkMessage = value;
            this.RaisePropertyChanged("CheckMessage");
        }
    }

    /// <summary>
    /// Uses 24-hour hours without padding, e.g. 9:05 to 10:30 shows "9:05 - 10:30".
    /// </summary>
    public string HourFormat => Appointment != null ? (string)$"{Appointment.StartDateTime:H:mm} - {Appointment.EndDateTime:H:mm}" : null;
    public string DateFormat => Appointment?.StartDateTime.ToString("dddd d MMMM", CultureInfoExtension.DateTimeUpperCase);

    /// <summary>
    /// Kept for private appointments; only non-private ones get the weekday and subject version in
    /// Initialize.
    /// </summary>
    private string _moveText = "Déplacer tous les prochains rendez-vous";
    public string MoveText
    {
        get => _moveText;
        set
        {
            if (string.Equals(_moveText, value, StringComparison.Ordinal))
                return;
            _moveText = value;
            this.RaisePropertyChanged("MoveText");
        }
    }
    private bool _isStatusAvailable;
    public bool IsStatusAvailable
    {
        get => _isStatusAvailable;
        set
        {
            if (_isStatusAvailable == value)
                return;
            _isStatusAvailable = value;
            this.RaisePropertyChanged("IsStatusAvailable");
        }
    }

    public async Task Initialize(int id)
    {
        _id = id;
        try
        {
            IsRefreshing = true;
            // IsRefreshing is cleared in finally, so a failing repository call does not leave the
            // page refreshing.
            Appointment = await _appointmentRepository.One(id);
            if (Appointment != null)
            {
                IsStatusAvailable = Appointment.Status is AppointmentStatus.Available;
                var dateTime = Appointment.StartDateTime;
                if (!Appointment.IsPrivate)
                {
                    MoveText = $"Déplacer tous les prochains rendez-vous du {dateTime:dddd} avec {Appointment.Subject}";
                }
                Date = dateTime;
                // Rebuilt from hour, minute and second only, so any milliseconds of the start are
                // dropped.
                Time = new TimeSpan(dateTime.Hour, dateTime.Minute, dateTime.Second);
                // Whole minutes between start and end, truncated, e.g. 10:00 to 11:30 gives 90; an
                // end before the start gives a negative value that Validate rejects.
                Duration = (int)(Appointment.EndDateTime - dateTime).TotalMinutes;
            }
            else
            {
                // With no appointment found, the page behaves as for an available slot.
                IsStatusAvailable = true;
            }
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    public async Task CheckAppointments()
    {
        // Cleared first so an old error does not stay visible after a skipped or successful check.
        CheckMessage = null;
        // The check is skipped offline, when only this appointment moves, or when Duration is
        // under one minute; AppointmentCheckDtos then keeps its earlier value.
        if (!MobileUnity.Resolve<IConnectivityService>().IsConnected || !MoveEveryNextAppointmentsAtDate || Duration < 1)
            return;
        var appointmentApi = MobileUnity.Resolve<IAppointmentWebService>();
        var appointmentMoveCheckModel = await appointmentApi.CheckMoveAppointment(_id, Date, Time, Duration);
        if (appointmentApi.IsSuccess)
        {
            // A null Results gives a null list, which Validate then sends as MoveCheck.
            AppointmentCheckDtos = appointmentMoveCheckModel.Results?.ToList();
        }
        else
        {
            // On failure the earlier AppointmentCheckDtos are left unchanged.
            CheckMessage = "L'application n'a pas pu vérifier les rendez-vous.";
        }
    }
    public async Task<bool> Validate()
    {
        // A second tap while a send is running returns false before the try, so the finally below
        // does not run for it.
        if (IsBusy)
        {
            return false;
        }
        try
        {
            // Every return from here on passes through the finally, which releases
            // ValidationSemaphore and clears IsBusy.
            if (!await VerificationAndLock() || Appointment == null)
            {
                return false;
            }
            if (Duration <= 0)
            {
                MessageBox.SetMessage(Mobile.Core.Models.Api.MessageType.Fail, "La durée doit être positive", false);
                return false;
            }
            // Hour is built without zero padding, e.g. 14:30 gives "14:30" but 9:05 gives "9:5".
            EditRdvModel editRdvModel = new EditRdvModel(Appointment)
            {
                Action = AppointmentAction.Move,
                Duration = Duration,
                SwapeMove = SwapeMove,
                MoveEveryNextAppointmentsAtDate = MoveEveryNextAppointmentsAtDate,
                Day = Date,
                Hour = (Time.Hours + ":" + Time.Minutes),
                MoveCheck = AppointmentCheckDtos
            };
            editRdvModel.ConsolidateBeforeSending();
            IAppointmentWebService apiService = MobileUnity.Resolve<IAppointmentWebService>();
            await apiService.Edit(editRdvModel);
            // The bool result comes from SetMessageAndReturn, based on the service state after
            // Edit.
            return this.SetMessageAndReturn(apiService);
        }
        finally
        {
            ValidationSemaphore.Release();
            IsBusy = false;
        }
    }
}
