/*
 * Groups appointments for one date as a bindable view model, raising PropertyChanged only when a
 * value actually changes. Reset clears the group. After the Appointments list and Count are
 * filled, SetDescription derives the count text, start hours and HasSelected from the selection.
 * UpdateUi re-raises those three notifications without changing them.
 */
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels;

namespace LannoTix.Core.Models.Ui;

public class AppointmentGroup : ViewModelBase
{
    private bool _hasSelected;
    private string _countDescription;
    private DateTime _date;
    private int _count;
    private string _startHours;
    private List<Appointment> _appointments;

    public AppointmentGroup()
    {
        Reset();
    }

    public DateTime Date
    {
        get => _date;
        set
        {
            if (DateTime.Equals(_date, value)) return;

            _date = value;
            RaisePropertyChanged(() => this.Date);
        }
    }

    public int Count
    {
        get => _count;
        set
        {
            if (_count == value) return;

            _count = value;
            RaisePropertyChanged(() => this.Count);
        }
    }

    public string CountDescription
    {
        get => _countDescription;
        private set
        {
            if (value == _countDescription) return;

            _countDescription = value;
            RaisePropertyChanged(() => this.CountDescription);

        }
    }

    public string StartHours
    {
        get => _startHours;
        set
        {
            if (string.Equals(_startHours, value, StringComparison.Ordinal)) return;

            _startHours = value;
            RaisePropertyChanged(() => this.StartHours);
        }
    }

    public bool HasSelected
    {
        get => _hasSelected;
        private set
        {
            if (value == _hasSelected) return;

            _hasSelected = value;
            RaisePropertyChanged(() => this.HasSelected);
        }
    }

    public List<Appointment> Appointments
    {
        get => _appointments;
        private set
        {
            if (Equals(_appointments, value)) return;

            _appointments = value;
            RaisePropertyChanged(() => this.Appointments);
        }
    }

    /// <summary>
    /// Replaces the list with a new instance, so its change notification always fires, and zeroes
    /// Count and StartHours; Date, HasSelected and CountDescription keep their values.
    /// </summary>
    public void Reset()
    {
        Count = 0;
        StartHours = string.Empty;
        Appointments = new List<Appointment>();
    }

    public void UpdateUi()
    {
        this.RaisePropertyChanged(() => this.CountDescription);
        this.RaisePropertyChanged(() => this.StartHours);
        this.RaisePropertyChanged(() => this.HasSelected);
    }

    /// <summary>
    /// Where is deferred, so Any, Count and Select each re-enumerate the current selection. With
    /// nothing selected, the text uses Count, not the list size, and any Count of 1 or less,
    /// including 0, reads as a single free slot; a Count of 3 reads "3 créneaux libres". StartHours
    /// joins each time with a trailing space, e.g. 09:00 and 09:30 give "09:00 09:30 ".
    /// </summary>
    public void SetDescription()
    {
        var selected = Appointments.Where(x => x.IsSelected);
        if (!selected.Any())
        {
            this.HasSelected = false;
            this.CountDescription = Count > 1 ? $"{Count} créneaux libres" : "1 créneau libre";
            // Aggregate without a seed throws on an empty sequence, so this branch needs at least
            // one appointment.
            this.StartHours = Appointments.Select(x => x.StartDateTime.ToString("HH:mm ")).Aggregate((a, e) => a + e);
        }
        else
        {
            this.HasSelected = true;
            var count = selected.Count();
            this.CountDescription = $"{count} rendez-vous";
            this.StartHours = selected.Select(x => x.StartDateTime.ToString("HH:mm ")).Aggregate((a, e) => a + e);
        }
    }
    private bool _remove;

    public bool ShouldRemove
    {
        get => _remove;
        set
        {
            if (_remove == value) return;
            _remove = value;
            this.RaisePropertyChanged(() => this.ShouldRemove);
        }
    }
}
