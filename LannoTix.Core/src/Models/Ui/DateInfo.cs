/*
 * Holds one calendar day for binding in the UI. Each settable property compares the new value with
 * its backing field first and raises a change notification through ViewModelBase only when the
 * value really changes, so assigning the same value twice notifies bindings once.
 */
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels;

namespace LannoTix.Core.Models.Ui;

/// <summary>
/// Calendar day cell; DateTime is fixed at construction and the other fields are bindable.
/// </summary>
public class DateInfo : ViewModelBase
{
    private bool _isFromViewModel;
    private int _stats;
    private AppointmentStatus _appointmentStatus;
    private bool _isSelected;
    private bool _isHoliday;

    /// <summary>
    /// When the default false is passed, the property setter returns early because the field
    /// already starts false, so construction raises nothing in that case.
    /// </summary>
    public DateInfo(DateTime dateTime, bool isFromViewModel = false)
    {
        this.DateTime = dateTime;
        this.IsFromViewModel = isFromViewModel;
    }
    public bool IsFromViewModel
    {
        get => _isFromViewModel;
        set
        {
            if (_isFromViewModel == value) return;

            _isFromViewModel = value;
            RaisePropertyChanged(() => this.IsFromViewModel);
        }
    }

    /// <summary>
    /// Get-only, so showing a different day needs a new DateInfo instance.
    /// </summary>
    public DateTime DateTime { get; }

    public int Stats
    {
        get => _stats;
        set
        {
            if (_stats == value) return;

            _stats = value;
            RaisePropertyChanged(() => this.Stats);
        }
    }

    public AppointmentStatus AppointmentStatus
    {
        get => _appointmentStatus;
        set
        {
            if (_appointmentStatus == value) return;

            _appointmentStatus = value;
            RaisePropertyChanged(() => this.AppointmentStatus);
        }
    }

    /// <summary>
    /// ToString prints this flag, so the debug text always shows the current selection.
    /// </summary>
    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (_isSelected == value) return;

            _isSelected = value;
            RaisePropertyChanged(() => this.IsSelected);
        }
    }

    public bool IsHoliday
    {
        get => _isHoliday;
        set
        {
            if (_isHoliday == value) return;

            _isHoliday = value;
            RaisePropertyChanged(() => this.IsHoliday);
        }
    }

    public override string ToString()
    {
        // Format for debugging, e.g. "lun. 3 06 Selected : True" depending on the culture.
        return $"{DateTime:ddd d MM} Selected : {IsSelected}";
    }
}
