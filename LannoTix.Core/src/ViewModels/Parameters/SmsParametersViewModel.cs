/*
 * Backs the SMS settings page: reminder trigger, custom message texts, bulk sending, SIM choice,
 * and a mapping from practitioners to SIMs. Most properties pass straight through to
 * UserSettings.Current; they save on change and raise notifications. A few properties keep their
 * own fields instead. The constructor reads the settings and builds the trigger picker. On Android
 * in the SMS app with more than one SIM, it also fills a SIM picker. Initialize must be awaited
 * after construction to build SimMapping from the shared offices, and SaveSettings writes the
 * edited mapping back. ActivateAutomaticReminders stores the reminder flag and sets it back to
 * false if SMS permission is refused.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.ViewModels;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using LannoTix.Core.Services;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Api;
using Microsoft.Maui.Devices;

namespace LannoTix.Core.ViewModels.Parameters;

public class SmsParametersViewModel : PageViewModelBase
{
    #region Fields

    /// <summary>
    /// Backing list for SimMapping. It stays null until Initialize runs on a device where
    /// CanConfigureSms is true.
    /// </summary>
    private List<SmsSimMapping> simMapping;
    private readonly UserSettings _userSettings;
    private bool _canConfigureSms;

    #endregion Fields

    #region Constructors

    public SmsParametersViewModel()
    {
        _userSettings = UserSettings.Current;
        IsAutoSmsReminderActivated = _userSettings.IsAutoSmsReminderActivated;
        Trigger = new List<PickerItem<MobileSmsTrigger>>
        {
            new PickerItem<MobileSmsTrigger>(MobileSmsTrigger.LaunchTheDayBeforeAt19, "La veille avant 19h"),
            new PickerItem<MobileSmsTrigger>(MobileSmsTrigger.LaunchTheDayBeforeFrom8, "La veille à partir de 8h"),
            new PickerItem<MobileSmsTrigger>(MobileSmsTrigger.LaunchThe2DaysBeforeAt19, "2 jours avant"),
            new PickerItem<MobileSmsTrigger>(MobileSmsTrigger.LaunchThe3DaysBeforeAt19, "3 jours avant")
        };
        // First throws InvalidOperationException if the stored trigger has no matching item in the
        // list.
        SelectedTrigger = Trigger.First(x => x.Key == _userSettings.MobileSmsTrigger);

        // True only on Android in the SMS app. It gates both the SIM detection below and all of
        // Initialize.
        CanConfigureSms = DeviceInfo.Platform == DevicePlatform.Android && AppConfigMobile.IsSmsApp;

        // When no bill reminder text is stored, the appointment reminder text is copied into it
        // through the setter, which saves it. If both texts are null, the setter sees them as
        // equal and saves nothing.
        if (string.IsNullOrEmpty(_userSettings.CustomSmsBillReminderText))
        {
            CustomSmsBillReminderText = _userSettings.CustomSmsReminderText;
        }

        if (CanConfigureSms)
        {
            // SIM selection (Android only)
            int nbSim = MobileUnity.Resolve<IDeviceSmsService>().NbSimCard();
            // With one SIM or none, HasManySim stays false and SimList stays null.
            if (nbSim > 1)
            {
                HasManySim = true;
                SimList = new List<PickerItem<int>>();
                for (int i = 0; i < nbSim; i++)
                {
                    // Keys are zero-based and labels one-based: i = 0 gives key 0 labelled "Sim
                    // 1".
                    var item = new PickerItem<int>(i, "Sim " + (i + 1));
                    SimList.Add(item);
                    // If the stored SelectedSim is outside 0 to nbSim - 1, no item is selected.
                    if (_userSettings.SelectedSim == i)
                        SelectedSim = item;
                }
            }
        }
    }

    #endregion Constructors

    #region Methods

    public async Task Initialize()
    {
        if (!CanConfigureSms)
            return;

        // Simcard per practitioner
        var repository = MobileUnity.Resolve<OfficeRepository>();
        var officeOptions = await repository.GetAllShared();

        List<PhysicianSMSColorDTO> sharedPhysicians = officeOptions;

        var settings = UserSettings.Current;

        // The stored list object is reused and changed in place; a new list is made only when none
        // is stored.
        var simMappingList = settings.SmsSimMapping ?? new List<SmsSimMapping>();

        foreach (var sharedPhysician in sharedPhysicians)
        {
            // Entries are matched by ApplicationUserId. A practitioner with no entry gets a new
            // one appended, so existing SIM choices are kept.
            var smsSimMapping = simMappingList.FirstOrDefault(x
                => x.ApplicationUserId == sharedPhysician.ApplicationUserId);
            if (smsSimMapping == null)
            {
                smsSimMapping = new SmsSimMapping { ApplicationUserId = sharedPhysician.ApplicationUserId };
                simMappingList.Add(smsSimMapping);
            }

            // The name is refreshed on every run in "LastName FirstName" order, so the sort below
            // is by last name first.
            smsSimMapping.FullName = sharedPhysician.LastName + " " + sharedPhysician.FirstName;
            // The device-wide HasManySim flag is copied onto each entry.
            smsSimMapping.HasManySim = HasManySim;
        }

        // Remove physicians mapping without office anymore
        simMappingList.RemoveAll(x => sharedPhysicians.All(y => y.ApplicationUserId != x.ApplicationUserId));

        settings.SmsSimMapping = simMappingList;
        settings.Save();

        // A sorted list for display that holds the same entry objects as the saved list. Edits
        // made through the page therefore change the stored entries as well.
        SimMapping = simMappingList.OrderBy(x => x.FullName).ToList();
    }

    /// <summary>
    /// Stores the displayed (sorted) list as the mapping. If Initialize has not filled SimMapping,
    /// null is stored.
    /// </summary>
    public void SaveSettings()
    {
        UserSettings settings = UserSettings.Current;
        settings.SmsSimMapping = SimMapping;
        settings.Save();
    }

    public List<SmsSimMapping> SimMapping
    {
        get => simMapping;
        set
        {
            if (Equals(simMapping, value))
                return;
            simMapping = value;
            RaisePropertyChanged(nameof(SimMapping));
        }
    }

    /// <summary>
    /// Computed, not stored. The HasManySim and SendOfficeReminder setters raise its change
    /// notification because it depends on them.
    /// </summary>
    public bool ShowSimSelection => HasManySim && !SendOfficeReminder && AppConfigMobile.IsSmsApp;

    public bool CanConfigureSms
    {
        get => _canConfigureSms;
        set
        {
            if (_canConfigureSms == value)
                return;

            _canConfigureSms = value;
            RaisePropertyChanged(nameof(CanConfigureSms));
        }
    }

    /// <summary>
    /// The settings pass-through properties below share one pattern: the getter reads UserSettings,
    /// and the setter compares with the current value, then saves and notifies only on a change.
    /// </summary>
    public bool IsCustomSmsReminderText
    {
        get => _userSettings.IsCustomSmsReminderText;
        set
        {
            if (IsCustomSmsReminderText == value)
                return;

            _userSettings.IsCustomSmsReminderText = value;
            _userSettings.Save();
            RaisePropertyChanged(nameof(IsCustomSmsReminderText));
        }
    }

    public string CustomSmsReminderText
    {
        get => _userSettings.CustomSmsReminderText;
        set
        {
            // The comparison is ordinal, so an edit that only changes letter case still counts as
            // a change and is saved.
            if (string.Equals(CustomSmsReminderText,value, StringComparison.Ordinal))
                return;

            _userSettings.CustomSmsReminderText = value;
            _userSettings.Save();
            RaisePropertyChanged(nameof(CustomSmsReminderText));
        }
    }

    public bool UseMorphing
    {
        get => _userSettings.UseMorphing;
        set
        {
            if (UseMorphing == value)
                return;

            _userSettings.UseMorphing = value;
            _userSettings.Save();
            RaisePropertyChanged(nameof(UseMorphing));
        }
    }

    public string MorphingTailText
    {
        get => _userSettings.MorphingTailText;
        set
        {
            if (string.Equals(MorphingTailText, value, StringComparison.Ordinal))
                return;

            _userSettings.MorphingTailText = value;
            _userSettings.Save();
            RaisePropertyChanged(nameof(MorphingTailText));
        }
    }

    public string CustomSmsBillReminderText
    {
        get => _userSettings.CustomSmsBillReminderText;
        set
        {
            if (string.Equals(CustomSmsBillReminderText, value, StringComparison.Ordinal))
                return;

            _userSettings.CustomSmsBillReminderText = value;
            _userSettings.Save();
            RaisePropertyChanged(nameof(CustomSmsBillReminderText));
        }
    }

    public bool IsCustomSmsProposalText
    {
        get => _userSettings.IsCustomSmsSuggestionText;
        set
        {
            if (IsCustomSmsProposalText == value)
                return;

            _userSettings.IsCustomSmsSuggestionText = value;
            _userSettings.Save();
            RaisePropertyChanged(nameof(IsCustomSmsProposalText));
        }
    }

    public bool IsCustomSmsBillReminderProposalText
    {
        get => _userSettings.IsCustomSmsBillReminderProposalText;
        set
        {
            if (IsCustomSmsBillReminderProposalText == value)
                return;

            _userSettings.IsCustomSmsBillReminderProposalText = value;
            _userSettings.Save();
            RaisePropertyChanged(nameof(IsCustomSmsBillReminderProposalText));
        }
    }

    public string CustomSmsProposalText
    {
        get => _userSettings.CustomSmsSuggestionText;
        set
        {
            if (string.Equals(CustomSmsProposalText, value, StringComparison.Ordinal))
                return;

            _userSettings.CustomSmsSuggestionText = value;
            _userSettings.Save();
            RaisePropertyChanged(nameof(CustomSmsProposalText));
        }
    }

    public string DefaultSmsText
    {
        get => _userSettings.DefaultSmsText;
        set
        {
            if (string.Equals(DefaultSmsText, value, StringComparison.Ordinal))
                return;

            _userSettings.DefaultSmsText = value;
            _userSettings.Save();
            RaisePropertyChanged(nameof(DefaultSmsText));
        }
    }

    public List<PickerItem<MobileSmsTrigger>> Trigger { get; }

    private PickerItem<MobileSmsTrigger> _selectedTrigger;

    public PickerItem<MobileSmsTrigger> SelectedTrigger
    {
        get => _selectedTrigger;
        set
        {
            if (Equals(_selectedTrigger, value))
                return;

            _selectedTrigger = value;
            RaisePropertyChanged(nameof(SelectedTrigger));

            // Clearing the selection updates the field and notifies, but leaves the stored trigger
            // as it was.
            if (value == null || value.Key == _userSettings.MobileSmsTrigger)
                return;

            _userSettings.MobileSmsTrigger = value.Key;
            _userSettings.Save();
        }
    }

    public IList<PickerItem<int>> SimList { get; }

    private PickerItem<int> _selectedSim;

    public PickerItem<int> SelectedSim
    {
        get => _selectedSim;
        set
        {
            if (Equals(_selectedSim, value))
                return;

            _selectedSim = value;
            RaisePropertyChanged(nameof(SelectedSim));

            // As with the trigger, null or an unchanged key skips the write to settings.
            if (value == null || value.Key == _userSettings.SelectedSim)
                return;

            _userSettings.SelectedSim = value.Key;
            _userSettings.Save();
        }
    }

    private bool _hasManySim;
    public bool HasManySim
    {
        get => _hasManySim;
        // The private setter means only the constructor sets this. It also notifies
        // ShowSimSelection, which depends on it.
        private set
        {
            if (_hasManySim == value)
                return;

            _hasManySim = value;
            RaisePropertyChanged(nameof(ShowSimSelection));
            RaisePropertyChanged(nameof(HasManySim));
        }
    }

    private bool _isAutoSmsReminderActivated;

    /// <summary>
    /// Held in a local field only; this setter does not save. ActivateAutomaticReminders is what
    /// writes the setting.
    /// </summary>
    public bool IsAutoSmsReminderActivated
    {
        get => _isAutoSmsReminderActivated;
        set
        {
            if (_isAutoSmsReminderActivated == value)
                return;

            _isAutoSmsReminderActivated = value;
            RaisePropertyChanged(nameof(IsAutoSmsReminderActivated));
        }
    }

    public bool ShowSmsReminderNotification
    {
        get => _userSettings.ShowSmsReminderNotification;
        set
        {
            // Unlike the setters above, this group raises the notification even when the value is
            // unchanged, and saves only on a change.
            if (_userSettings.ShowSmsReminderNotification != value)
            {
                _userSettings.ShowSmsReminderNotification = value;
                _userSettings.Save();
            }
            RaisePropertyChanged(nameof(ShowSmsReminderNotification));
        }
    }

    public bool SendSmsForNotConfirmed
    {
        get => _userSettings.SmsIncludeToBeConfirmed;
        set
        {
            if (_userSettings.SmsIncludeToBeConfirmed != value)
            {
                _userSettings.SmsIncludeToBeConfirmed = value;
                _userSettings.Save();
            }
            RaisePropertyChanged(nameof(SendSmsForNotConfirmed));
        }
    }

    public bool SplitSmsBulk
    {
        get => _userSettings.SplitSmsBulk;
        set
        {
            if (_userSettings.SplitSmsBulk != value)
            {
                _userSettings.SplitSmsBulk = value;
                _userSettings.Save();
            }
            RaisePropertyChanged(nameof(SplitSmsBulk));
        }
    }

    public int SmsBulkLength
    {
        get => _userSettings.SmsBulkLength;
        set
        {
            if (_userSettings.SmsBulkLength != value)
            {
                // Values below 1 are stored as 1. The change check uses the raw value: if 1 is
                // stored and 0 comes in, they differ, so 1 is written again and saved.
                _userSettings.SmsBulkLength = value <= 1 ? 1 : value;
                _userSettings.Save();
            }
            RaisePropertyChanged(nameof(SmsBulkLength));
        }
    }

    public bool SendOfficeReminder
    {
        get => _userSettings.SendOfficeReminder;
        set
        {
            if (_userSettings.SendOfficeReminder != value)
            {
                _userSettings.SendOfficeReminder = value;
                _userSettings.Save();
            }
            // Notifies ShowSimSelection too, because turning the office reminder on hides the SIM
            // choice.
            RaisePropertyChanged(nameof(ShowSimSelection));
            RaisePropertyChanged(nameof(SendOfficeReminder));
        }
    }

    public bool ExcludeHome
    {
        get => _userSettings.SmsExcludeHome;
        set
        {
            if (_userSettings.SmsExcludeHome != value)
            {
                _userSettings.SmsExcludeHome = value;
                _userSettings.Save();
            }
            RaisePropertyChanged(nameof(ExcludeHome));
        }
    }

    public int DelayBetweenSms
    {
        get => _userSettings.DelayBetweenSms;
        set
        {
            if (_userSettings.DelayBetweenSms != value)
            {
                _userSettings.DelayBetweenSms = value;
                _userSettings.Save();
            }
            RaisePropertyChanged(nameof(DelayBetweenSms));
        }
    }

    /// <summary>
    /// Saves the requested state first. Permission is asked only when enabling. A refusal sets both
    /// the stored setting and the bound property back to false and saves again.
    /// </summary>
    public async Task ActivateAutomaticReminders(bool activate)
    {
        _userSettings.IsAutoSmsReminderActivated = activate;
        _userSettings.Save();
        if (!activate)
            return;

        var permissionGranted = await SmsService.AskPermissions();
        if (!permissionGranted)
        {
            _userSettings.IsAutoSmsReminderActivated = false;
            IsAutoSmsReminderActivated = false;
            _userSettings.Save();
        }
    }

    /// <summary>
    /// IsBusy is reset in finally even if sending fails; any exception still propagates to the
    /// caller.
    /// </summary>
    public async Task Send()
    {
        try
        {
            IsBusy = true;
            await PushTokenService.SendPushToken();
        }
        finally
        {
            IsBusy = false;
        }
    }


    #endregion Methods
}
