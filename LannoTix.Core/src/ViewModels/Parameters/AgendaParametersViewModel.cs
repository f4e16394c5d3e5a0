/*
 * Exposes the agenda display preferences held in the shared UserSettings.Current instance as
 * bindable properties. Each setter writes into that one settings object, calls Save, and then
 * raises a change notification. Picker-backed properties convert between stored integer keys and
 * PickerItem entries: day counts need an exact key match and otherwise fall back to the first
 * option, while line height and step snap to the nearest key. The start and end hours are clamped
 * to 0–23 one at a time. Verify applies the rules that span fields, which the setters don't check,
 * and then saves.
 */
using Microsoft.Maui.Storage;
using LannoTix.Core.Models.Local;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LannoTix.Core.ViewModels.Parameters;

public class AgendaParametersViewModel : PageViewModelBase
{
    /// <summary>
    /// Keys are day counts. Both AgendaDayCount getters resolve the stored integer against this
    /// list.
    /// </summary>
    public List<Mobile.Core.Models.PickerItem<int>> AgendaDaySelection { get; } = new List<Mobile.Core.Models.PickerItem<int>>
    {
        new Mobile.Core.Models.PickerItem<int>(1, "un jour"),
        new Mobile.Core.Models.PickerItem<int>(3, "3 jours"),
        new Mobile.Core.Models.PickerItem<int>(5, "semaine de travail"),
        new Mobile.Core.Models.PickerItem<int>(6, "semaine de 6 jours"),
        new Mobile.Core.Models.PickerItem<int>(7, "semaine"),
    };

    /// <summary>
    /// This is the shared settings instance captured at construction. Every setter mutates it and
    /// persists with Save, so other readers of UserSettings.Current see changes immediately.
    /// </summary>
    private readonly UserSettings _userSettings;
    /// <summary>
    /// AgendaLineHeight resolves against this field, not against LineHeights. Replacing LineHeights
    /// later doesn't change which option the stored height snaps to.
    /// </summary>
    private readonly List<Mobile.Core.Models.PickerItem<int>> _lineHeights;
    public AgendaParametersViewModel()
    {
        _userSettings = UserSettings.Current;
        _lineHeights = new List<Mobile.Core.Models.PickerItem<int>>
        {
            new Mobile.Core.Models.PickerItem<int>(20, "Très petite"),
            new Mobile.Core.Models.PickerItem<int>(30, "Petite"),
            new Mobile.Core.Models.PickerItem<int>(40, "Normale"),
            new Mobile.Core.Models.PickerItem<int>(60, "Moyenne"),
            new Mobile.Core.Models.PickerItem<int>(80, "Grande"),
        };
        // LineHeights starts out referencing the same list instance as _lineHeights.
        LineHeights = _lineHeights;
        // This assignment goes through the setter, so AgendaStep and AgendaSteps both raise
        // notifications during construction.
        AgendaSteps = new List<Mobile.Core.Models.PickerItem<int>>
        {
            new Mobile.Core.Models.PickerItem<int>(2, "2 créneaux de 30 min"),
            new Mobile.Core.Models.PickerItem<int>(3, "3 créneaux de 20 min"),
            new Mobile.Core.Models.PickerItem<int>(4, "4 créneaux de 15 min"),
            new Mobile.Core.Models.PickerItem<int>(6, "6 créneaux de 10 min"),
            new Mobile.Core.Models.PickerItem<int>(10, "10 créneaux de 6 min"),
            new Mobile.Core.Models.PickerItem<int>(12, "12 créneaux de 5 min"),
        };
    }

    private List<Mobile.Core.Models.PickerItem<int>> _lineHeight;
    public List<Mobile.Core.Models.PickerItem<int>> LineHeights {
        get { return _lineHeight; }
        set
        {
            // List<T> doesn't override Equals, so this is a reference check. A different list with
            // identical items still replaces the old one and notifies.
            if (Equals(_lineHeight, value))
                return;

            _lineHeight = value;
            RaisePropertyChanged(nameof(LineHeights));
        }
    }

    private List<Mobile.Core.Models.PickerItem<int>> _agendaSteps;
    public List<Mobile.Core.Models.PickerItem<int>> AgendaSteps
    {
        get => _agendaSteps;
        set
        {
            if (Equals(_agendaSteps, value))
                return;

            _agendaSteps = value;
            // The AgendaStep getter resolves from AgendaSteps, so the selected step must be
            // re-read whenever the list is replaced.
            RaisePropertyChanged(nameof(AgendaStep));
            RaisePropertyChanged(nameof(AgendaSteps));
        }
    }

    public bool HideAvailableAppointments
    {
        get { return _userSettings.HideAvailableAppointments; }
        set
        {
            // This compares against the stored setting, so assigning the current value neither
            // saves nor notifies.
            if (HideAvailableAppointments == value)
                return;

            _userSettings.HideAvailableAppointments = value;
            _userSettings.Save();

            RaisePropertyChanged(nameof(HideAvailableAppointments));
        }
    }

    public bool HideCancelledAppointments
    {
        get { return _userSettings.HideCancelledAppointments; }
        set
        {
            if (HideCancelledAppointments == value)
                return;

            _userSettings.HideCancelledAppointments = value;
            _userSettings.Save();

            RaisePropertyChanged(nameof(HideCancelledAppointments));
        }
    }

    public bool HidePhysicianNotifications
    {
        get { return _userSettings.HidePhysicianNotifications; }
        set
        {
            if (HidePhysicianNotifications == value)
                return;

            _userSettings.HidePhysicianNotifications = value;
            _userSettings.Save();

            RaisePropertyChanged(nameof(HidePhysicianNotifications));
        }
    }

    public Mobile.Core.Models.PickerItem<int> AgendaDayCountPortrait
    {
        get {
            // If the stored count matches no key, the first option is shown. For example, a stored
            // 4 returns "un jour" (key 1), and the stored value itself is left at 4.
            return AgendaDaySelection.FirstOrDefault(x => x.Key == _userSettings.AgendaDayCountPortrait) ?? AgendaDaySelection.First();
        }
        set
        {
            if (Equals(AgendaDayCountPortrait, value))
                return;

            // The value must be non-null because Key is read directly. Only the key is stored, not
            // the item.
            _userSettings.AgendaDayCountPortrait = value.Key;
            _userSettings.Save();
            RaisePropertyChanged(nameof(AgendaDayCountPortrait));
        }
    }

    public Mobile.Core.Models.PickerItem<int> AgendaDayCountLandscape
    {
        get
        {
            return AgendaDaySelection.FirstOrDefault(x => x.Key == _userSettings.AgendaDayCountLandscape) ?? AgendaDaySelection.First();
        }
        set
        {
            if (Equals(AgendaDayCountLandscape, value))
                return;

            _userSettings.AgendaDayCountLandscape = value.Key;
            _userSettings.Save();
            RaisePropertyChanged(nameof(AgendaDayCountLandscape));
        }
    }

    public int AgendaStartHour
    {
        get
        {
            return _userSettings.AgendaStartHour;
        }
        set
        {
            if (AgendaStartHour == value)
                return;

            // The raw value is clamped to 0–23 before storing: 25 becomes 23 and -3 becomes 0. The
            // check above compares the unclamped value, so setting 25 while 23 is stored still
            // saves and notifies.
            if (value < 0)
                _userSettings.AgendaStartHour = 0;
            else if (value >= 24)
                _userSettings.AgendaStartHour = 23;
            else
                _userSettings.AgendaStartHour = value;

            _userSettings.Save();

            RaisePropertyChanged(nameof(AgendaStartHour));
        }
    }

    public int AgendaEndHour
    {
        get { return _userSettings.AgendaEndHour; }
        set
        {
            if (AgendaEndHour == value)
                return;

            if (value < 0)
                _userSettings.AgendaEndHour = 0;
            else if (value >= 24)
                _userSettings.AgendaEndHour = 23;
            else
                _userSettings.AgendaEndHour = value;

            _userSettings.Save();

            RaisePropertyChanged(nameof(AgendaEndHour));
        }
    }

    public Mobile.Core.Models.PickerItem<int> AgendaLineHeight
    {
        get
        {
            // Picks the option whose key is closest to the stored height. For a stored 35, the
            // distances are 15, 5, 5, 25, 45; OrderBy is stable, so 30 ("Petite") wins the tie
            // over 40. A stored 100 maps to 80.
            return _lineHeights.OrderBy(x => Math.Abs(x.Key - _userSettings.AgendaLineHeight)).FirstOrDefault();
        }
        set
        {
            if (Equals(AgendaLineHeight, value))
                return;

            // A null value skips saving but still notifies, so a bound picker re-reads and shows
            // the stored selection again.
            if (value != null)
            {
                _userSettings.AgendaLineHeight = value.Key;
                _userSettings.Save();
            }
            RaisePropertyChanged(nameof(AgendaLineHeight));
        }
    }


    public Mobile.Core.Models.PickerItem<int> AgendaStep
    {
        get
        {
            // Uses the same nearest-key rule as AgendaLineHeight, but against the replaceable
            // AgendaSteps list. A stored 8 gives distances 6, 5, 4, 2, 2, 4, so 6 wins the tie
            // over 10. An empty list yields null.
            return AgendaSteps.OrderBy(x => Math.Abs(x.Key - _userSettings.AgendaStep)).FirstOrDefault();
        }
        set
        {
            if (Equals(AgendaStep, value))
                return;

            if (value != null)
            {
                _userSettings.AgendaStep = value.Key;
                _userSettings.Save();
            }
            RaisePropertyChanged(nameof(AgendaStep));
        }
    }

    /// <summary>
    /// If start is after end, end becomes start plus one, capped at 23. Start 14 and end 9 gives
    /// end 15; start 23 and end 10 gives end 23. Day counts below 1 become 1. Save runs every time,
    /// and no property change is raised for these corrections.
    /// </summary>
    public void Verify()
    {
        if (_userSettings.AgendaStartHour > _userSettings.AgendaEndHour)
        {
            _userSettings.AgendaEndHour = Math.Min(_userSettings.AgendaStartHour + 1, 23);
        }

        if (_userSettings.AgendaDayCountPortrait < 1)
            _userSettings.AgendaDayCountPortrait = 1;
        if (_userSettings.AgendaDayCountLandscape < 1)
            _userSettings.AgendaDayCountLandscape = 1;

        _userSettings.Save();
    }
}
