/*
 * Backs a settings page that controls how the device phone book is synchronized with the patient
 * list. The user chooses a sync mode, chooses which patients count, and chooses whether patients
 * with no phone number are included. The constructor builds the two picker lists and selects the
 * entries that match the stored UserSettings. Each setter writes changes straight back to
 * UserSettings and saves them. SetPhoneBookSynchronization turns the chosen mode into an action:
 * None deletes all contacts, Automatic adds them all, and Manual does nothing. AddAllContacts and
 * DeleteAllContacts share one shape: check contacts permissions, skip if busy, do the phone book
 * work on a background task, then log any error after IsBusy is cleared.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Models;
using Mobile.Core.Models.Api;
using Mobile.Core.ViewModels;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Repositories;
using Microsoft.Maui.ApplicationModel;
using LannoTix.Core.Helpers;

namespace LannoTix.Core.ViewModels.Parameters;

public class PhoneBookParametersViewModel : PageViewModelBase
{
    #region Fields

    /// <summary>
    /// Shared settings instance. Every setter below writes to it, and AddAllContacts reads its
    /// filters when it runs, not when the view model is built.
    /// </summary>
    private readonly UserSettings _userSettings;

    private bool showManualActions;
    private PickerItem<PhoneBookSynchronization> _selectedPhoneBookPicker;
    private PickerItem<ContactTypeSynchronization> _selectedContactTypePicker;
    private bool _phoneBookIncludePatientsWithoutPhones;

    #endregion Fields

    #region Constructors

    public PhoneBookParametersViewModel()
    {
        _userSettings = UserSettings.Current;

        PhoneBookPickerItems = new List<PickerItem<PhoneBookSynchronization>>
             {
                 new PickerItem<PhoneBookSynchronization>(PhoneBookSynchronization.None,"Aucune"),
                 new PickerItem<PhoneBookSynchronization>(PhoneBookSynchronization.Manual,"Manuelle"),
                 new PickerItem<PhoneBookSynchronization>(PhoneBookSynchronization.Automatic,"Automatique"),
             };

        ContactTypePickerItems = new List<PickerItem<ContactTypeSynchronization>>
             {
                 new PickerItem<ContactTypeSynchronization>(ContactTypeSynchronization.All,"Tous les patients"),
                 new PickerItem<ContactTypeSynchronization>(ContactTypeSynchronization.OnlyActive,"Patients actifs")
             };

        // Assigning through the setters also sets ShowManualActions. The settings are not saved
        // again, because the key already equals the stored value. If no item matches,
        // FirstOrDefault gives null; the field is still null, so the setter returns at its
        // equality check and ShowManualActions stays false.
        SelectedPhoneBookPicker = PhoneBookPickerItems.FirstOrDefault(x => x.Key == _userSettings.PhoneBookSynchronized);
        SelectedContactTypePicker = ContactTypePickerItems.FirstOrDefault(x => x.Key == _userSettings.ContactTypeSynchronized);
        // Goes through the setter for change notification. Nothing is saved here, because the
        // setter finds that the stored value already matches.
        PhoneBookIncludePatientsWithoutPhones = _userSettings.PhoneBookIncludePatientsWithoutPhones;
    }

    #endregion Constructors

    #region Properties

    public bool ShowManualActions
    {
        get => showManualActions;
        set
        {
            if (showManualActions == value)
                return;

            showManualActions = value;
            RaisePropertyChanged(nameof(ShowManualActions));
        }
    }

    public List<PickerItem<PhoneBookSynchronization>> PhoneBookPickerItems { get; }

    public List<PickerItem<ContactTypeSynchronization>> ContactTypePickerItems { get; }

    public PickerItem<PhoneBookSynchronization> SelectedPhoneBookPicker
    {
        get => _selectedPhoneBookPicker;
        set
        {
            if (Equals(_selectedPhoneBookPicker, value))
                return;

            _selectedPhoneBookPicker = value;
            RaisePropertyChanged(nameof(SelectedPhoneBookPicker));

            // Runs before the settings comparison, so the manual buttons are also shown when the
            // selection is first restored in the constructor.
            ShowManualActions = value.Key == PhoneBookSynchronization.Manual;

            // Skips Save when the selection came from the settings themselves, as it does during
            // construction.
            if (_userSettings.PhoneBookSynchronized == value.Key)
                return;

            _userSettings.PhoneBookSynchronized = value.Key;
            _userSettings.Save();
        }
    }

    public PickerItem<ContactTypeSynchronization> SelectedContactTypePicker
    {
        get => _selectedContactTypePicker;
        set
        {
            if (Equals(_selectedContactTypePicker, value))
                return;

            _selectedContactTypePicker = value;
            RaisePropertyChanged(nameof(SelectedContactTypePicker));

            if (_userSettings.ContactTypeSynchronized == value.Key)
                return;

            _userSettings.ContactTypeSynchronized = value.Key;
            _userSettings.Save();
        }
    }

    public bool PhoneBookIncludePatientsWithoutPhones
    {
        get => _phoneBookIncludePatientsWithoutPhones;
        set
        {
            if (_phoneBookIncludePatientsWithoutPhones == value)
                return;

            _phoneBookIncludePatientsWithoutPhones = value;
            RaisePropertyChanged(nameof(PhoneBookIncludePatientsWithoutPhones));

            if (_userSettings.PhoneBookIncludePatientsWithoutPhones == value)
                return;

            _userSettings.PhoneBookIncludePatientsWithoutPhones = value;
            _userSettings.Save();
        }
    }

    #endregion Properties

    #region Methods

    /// <summary>
    /// Returns false only when VerifyPermissions fails. It returns true when it skips because the
    /// view model is busy and also when the sync fails, so a true result does not mean the contacts
    /// were written.
    /// </summary>
    public async Task<bool> AddAllContacts(bool isManual)
    {
        if (!await VerifyPermissions())
            return false;

        if (IsBusy)
            return true; // Do Not block the next synchronization
        Exception exception = null;
        try
        {
            IsBusy = true;
            await Task.Run(async () =>
            {
                var phoneBookApi = MobileUnity.Resolve<IPhoneBookApi>();
                if (phoneBookApi is null)
                    return;

                var repository = MobileUnity.Resolve<PatientRepository>();

                // Patients are narrowed in up to two steps before being handed to the phone book:
                // first by phone presence, then by recent appointments.
                IEnumerable<Patient> patients = await repository.AllWithPhones();

                if(!_userSettings.PhoneBookIncludePatientsWithoutPhones)
                {
                    // Runs only when the include setting is off. It keeps patients with at least
                    // one number; a null PhoneNumbers list counts as none.
                    patients = patients.Where(x => x.PhoneNumbers?.Any() == true);
                }

                // The active-patient filter applies only when both settings agree. In Automatic
                // mode, OnlyActive has no effect in this method.
                if (_userSettings.ContactTypeSynchronized == ContactTypeSynchronization.OnlyActive
                    && _userSettings.PhoneBookSynchronized == PhoneBookSynchronization.Manual)
                {
                    // The look-back window is at least 20 days. For example, a DelayToBeIdle of 7
                    // becomes 20, so start is today at midnight minus 20 days; a value of 45 keeps
                    // 45 days.
                    var delayToBeIdle = Math.Max(_userSettings.PhysicianParameters.DelayToBeIdle, 20);
                    var now = MobileUnity.Resolve<Mobile.Core.Interfaces.IDateTimeService>().Now;
                    var start = now.Date.AddDays(-Math.Abs(delayToBeIdle));

                    var appointments = MobileUnity.Resolve<AppointmentRepository>();
                    HashSet<int?> patientIds = await appointments.AllPatientIds(start);

                    // A patient is kept only if its Id appears among the patient ids that
                    // AllPatientIds returns for appointments from start. ToList evaluates the
                    // filter here, on the background task.
                    patients = patients
                        .Where(x => patientIds.Contains(x.Id))
                        .ToList();
                }

                phoneBookApi.AddOrUpdateContacts(patients);
            });
        }
        catch (Exception ex)
        {
            exception = ex;
            MessageBox.SetMessage(MessageType.Error, "Erreur lors de la synchonisation.", false);
        }
        finally { IsBusy = false; }
        // Logging happens after IsBusy is reset and outside the catch, so the awaited report does
        // not hold the busy flag.
        if (exception != null)
            await LogHelper.ReportErrorOrSave(exception);
        return true;
    }

    public async Task<bool> DeleteAllContacts()
    {
        if (!await VerifyPermissions())
            return false;

        if (IsBusy)
            return true; // Do Not block the next synchronization
        Exception exception = null;
        try
        {
            IsBusy = true;
            await Task.Run(() =>
            {
                var phoneBookApi = MobileUnity.Resolve<IPhoneBookApi>();
                // If Resolve gives null, nothing is deleted and the method still returns true.
                phoneBookApi?.DeleteAllContacts();
            });
        }
        catch (Exception ex)
        {
            exception = ex;
            MessageBox.SetMessage(MessageType.Error, "Erreur lors de la synchonisation.", false);
        }
        finally
        {
            IsBusy = false;
        }
        if (exception != null)
            await LogHelper.ReportErrorOrSave(exception);
        return true;
    }

    /// <summary>
    /// Acts only in Automatic mode: it clears the phone book, then re-adds contacts. The result of
    /// the delete is ignored, and the method returns the result of the add. In other modes it
    /// returns true without touching contacts.
    /// </summary>
    public async Task<bool> ResetContacts()
    {
        if (_userSettings.PhoneBookSynchronized == PhoneBookSynchronization.Automatic)
        {
            await DeleteAllContacts();
            return await AddAllContacts(false);
        }

        return true;
    }

    public async Task<bool> SetPhoneBookSynchronization()
    {
        // Uses the field directly. The returned flag comes from the delete or add call; Manual and
        // unknown values fall through to true.
        switch (_selectedPhoneBookPicker.Key)
        {
            case PhoneBookSynchronization.None:
                {
                    return await DeleteAllContacts();
                }
            case PhoneBookSynchronization.Automatic:
                {
                    return await AddAllContacts(false);
                }
            case PhoneBookSynchronization.Manual:
                break;
            default:
                break;
        }
        // PhoneBookSynchronization.Manual
        return true;
    }

    /// <summary>
    /// Checks the current status first and prompts the user only when permission is not already
    /// granted. The result is true only if the final status is Granted.
    /// </summary>
    private static async Task<bool> RequestPermission<T>() where T : Microsoft.Maui.ApplicationModel.Permissions.BasePermission, new()
    {
        var status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<T>();
        if (status == PermissionStatus.Granted)
        {
            return true;
        }

        status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<T>();

        return status == PermissionStatus.Granted;
    }

    private static async Task<bool> VerifyPermissions()
    {
        // In the SMS app this returns false before any prompt, so every sync method returns false
        // there.
        if (AppConfigMobile.IsSmsApp)
        {
            return false;
        }

        // Write permission is requested before read permission, and the check stops at the first
        // refusal.
        if (!await RequestPermission<Microsoft.Maui.ApplicationModel.Permissions.ContactsWrite>())
        {
            return false;
        }

        if (!await RequestPermission< Microsoft.Maui.ApplicationModel.Permissions.ContactsRead>())
        {
            return false;
        }
        return true;
    }

    #endregion Methods
}
