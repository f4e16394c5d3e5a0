/*
 * Holds six device-capability flags for a view to bind to: phone-state and SMS permissions,
 * battery-optimization state and its settings page, and exact-alarm scheduling. Each setter raises
 * a change notification only when the value actually changes. VerifyPermission fills every flag by
 * querying two services resolved from MobileUnity and the MAUI permissions API. Repeated calls
 * re-query everything but notify only for flags that changed.
 */
using Microsoft.Maui.ApplicationModel;
using Mobile.Core.Helpers;
using Mobile.Core.ViewModels;
using LannoTix.Core.Interfaces;

namespace LannoTix.Core.ViewModels.Sync;

public class SmsPermissionCheckViewModel : ViewModelBase
{
    private bool _hasReadPhoneStatePermission;
    private bool _hasSmsPermission;
    /// <summary>
    /// Backing field for the flag that VerifyPermission fills from
    /// HasRequestIgnoreBatteryOptimizations.
    /// </summary>
    private bool _hasIgnoreBatteryBatteryOptimization;
    private bool _isBatteryOptimized;
    private bool _hasBatteryParameters;
    private bool _canScheduleExactAlarms;

    public bool HasReadPhoneStatePermission
    {
        get => _hasReadPhoneStatePermission;
        set
        {
            if (_hasReadPhoneStatePermission == value)
            {
                return;
            }
            _hasReadPhoneStatePermission = value;
            RaisePropertyChanged(nameof(HasReadPhoneStatePermission));
        }
    }

    public bool HasSmsPermission
    {
        get => _hasSmsPermission;
        set
        {
            if (_hasSmsPermission == value)
            {
                return;
            }
            _hasSmsPermission = value;
            RaisePropertyChanged(nameof(HasSmsPermission));
        }
    }

    public bool HasIgnoreBatteryBatteryOptimization
    {
        get => _hasIgnoreBatteryBatteryOptimization;
        set
        {
            if (_hasIgnoreBatteryBatteryOptimization == value)
            {
                return;
            }
            _hasIgnoreBatteryBatteryOptimization = value;
            RaisePropertyChanged(nameof(HasIgnoreBatteryBatteryOptimization));
        }
    }

    public bool IsBatteryOptimized
    {
        get => _isBatteryOptimized;
        set
        {
            if (_isBatteryOptimized == value)
            {
                return;
            }
            _isBatteryOptimized = value;
            RaisePropertyChanged(nameof(IsBatteryOptimized));
        }
    }

    public bool HasBatteryParameters
    {
        get => _hasBatteryParameters;
        set
        {
            if (_hasBatteryParameters == value)
            {
                return;
            }
            _hasBatteryParameters = value;
            RaisePropertyChanged(nameof(HasBatteryParameters));
        }
    }

    public bool CanScheduleExactAlarms
    {
        get => _canScheduleExactAlarms;
        set
        {
            if (_canScheduleExactAlarms == value)
            {
                return;
            }
            _canScheduleExactAlarms = value;
            RaisePropertyChanged(nameof(CanScheduleExactAlarms));
        }
    }

    /// <summary>
    /// Only reads the current state, and nothing here asks the user for a permission. Each flag is
    /// set independently, and only the SMS check is awaited.
    /// </summary>
    public async Task VerifyPermission()
    {
        var deviceSmsService = MobileUnity.Resolve<IDeviceSmsService>();
        
        HasReadPhoneStatePermission       = deviceSmsService.HasReadPhoneStatePermission();
        HasIgnoreBatteryBatteryOptimization = deviceSmsService.HasRequestIgnoreBatteryOptimizations();
        // CheckStatusAsync returns the current status without prompting. Any status other than
        // Granted, such as Denied or Unknown, sets HasSmsPermission to false.
        var sendSmsStatus             = await Permissions.CheckStatusAsync<Permissions.Sms>();
        HasSmsPermission = sendSmsStatus == PermissionStatus.Granted;
        
        var deviceApi = MobileUnity.Resolve<Mobile.Core.Interfaces.IDeviceApi>();
        
        IsBatteryOptimized = deviceApi.IsBatteryOptimized();
        HasBatteryParameters = deviceApi.HasBatteryPage();
        // Comes from the SMS service resolved earlier, not from deviceApi.
        CanScheduleExactAlarms = deviceSmsService.CanScheduleExactAlarms();
    }
}
