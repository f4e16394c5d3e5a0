/*
 * Lets the user grant SMS-related permissions (phone state, exact alarms, SMS, battery
 * optimization) and re-checks them through a view model read from the XAML binding context. Each
 * request button awaits its request, refreshes the view model's state, and opens system settings
 * if the request was refused. The parameterless constructor hides the Next button. The push-data
 * constructor chains to it, then shows Next and sets a modal flag. That flag decides whether the
 * lock-in-background view is pushed modally, and Next hands the push data to the home page.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels.Sync;
using LannoTix.Core.Views.MarkupExtensions;
using LannoTix.Core.Views.PagesBase;

namespace LannoTix.Core.Views.Xaml.SMS;

public partial class SmsPermissionCheckView : Grid, IWrappedView
{
    private readonly SmsPermissionCheckViewModel _checkViewModel;
    private readonly PushNotificationDataModel _pushNotificationDataModel;
    private readonly bool _shouldModal;

    public SmsPermissionCheckView()
    {
        InitializeComponent();
        // The view model is taken from the BindingContext that the XAML sets, so this cast must
        // come after InitializeComponent.
        _checkViewModel = (SmsPermissionCheckViewModel)BindingContext;

        NextButton.IsVisible = false;
    }

    /// <summary>
    /// Runs the parameterless constructor first, so the Next button it hides is shown again here.
    /// </summary>
    public SmsPermissionCheckView(PushNotificationDataModel pushNotificationDataModel) : this()
    {
        _pushNotificationDataModel = pushNotificationDataModel;
        NextButton.IsVisible = true;
        // Set only on this path, so the parameterless constructor leaves it false and later
        // navigation is not modal.
        _shouldModal = true;
    }

    public string Title => "Vérification des autorisations";

    public async Task OnAppearing()
    {
        // Permission state is recomputed on every appearance, since the user may have changed it
        // in settings meanwhile.
        await _checkViewModel.VerifyPermission();
    }

    public Task OnDisappearing()
    {
        return Task.CompletedTask;
    }

    private ContentPageBase chv;

    public ContentPageBase ParentPage
    {
        get => chv;
        set
        {
            // Skips equal values so OnPropertyChanged fires only on a real change.
            if (Equals(chv, value))
            {
                return;
            }

            chv = value;
            OnPropertyChanged();
        }
    }

    private async void PhoneStateVerificationButton_OnClicked(object sender, EventArgs e)
    {
        var res = await MobileUnity.Resolve<IDeviceSmsService>()
            .RequestPhoneStatePermission();
        await VerifyPermissions(res);
    }

    private async void RequestAlarmButton_OnClicked(object sender, EventArgs e)
    {
        var res = await MobileUnity.Resolve<IDeviceSmsService>()
            .RequestScheduleExactAlarmPermission();

        await VerifyPermissions(res);
    }

    private async void SmsVerificationButton_OnClicked(object sender, EventArgs e)
    {
        var res = await NavigationService.RequestPermission<Permissions.Sms>();
        await VerifyPermissions(res);
    }

    private async void BatteryOptmizationVerificationButton_OnClicked(object sender, EventArgs e)
    {
        var res = await MobileUnity.Resolve<IDeviceSmsService>().RequestIgnoreBatteryOptimizationsPermission();
        await VerifyPermissions(res);
    }

    /// <summary>
    /// Re-verifies before checking the result, so the view model's state is refreshed even when the
    /// request was refused.
    /// </summary>
    private async Task VerifyPermissions(bool res)
    {
        await _checkViewModel.VerifyPermission();

        if (!res)
        {
            //autorisation refusée, on renvoie l'utilisateur dans les paramètres, il faut qu'il rajoute l'autorisation manuellement
            await MobileUnity.Resolve<IDeviceApi>()
                .OpenSettings();
        }
    }

    private async void NextButton_OnClicked(object sender, EventArgs e)
    {
        // The push data is only set by the second constructor, which is also the only one that
        // shows this button.
        await NavigationService.ToHomePage(_pushNotificationDataModel, null, true, false);
    }

    private async void ExternalLinkToUnblockButton_OnClicked(object sender, EventArgs e)
    {
        string browserUrl = "https://dontkillmyapp.com/";

        // Null-conditional, so an unresolved service or an empty manufacturer name keeps the base
        // page.
        var m = MobileUnity.Resolve<IAppLocalInfo>()?.Manufacturer;

        if (!string.IsNullOrEmpty(m))
        {
            // Lowercased so matching ignores case; a name not listed here falls through and opens
            // the base page unchanged.
            switch (m.ToLower())
            {
                case "samsung":
                    browserUrl += "samsung#user-solution-title";
                    break;
                case "xiaomi":
                    browserUrl += "xiaomi#user-solution-title";
                    break;
                case "huawei":
                    browserUrl += "huawei#user-solution-title";
                    break;
                case "wiko":
                    browserUrl += "wiko#user-solution-title";
                    break;
                case "asus":
                    browserUrl += "asus#user-solution-title";
                    break;
            }
        }

        await Browser.OpenAsync(browserUrl, BrowserLaunchMode.External);
    }

    private async void AskBattery_OnClicked(object sender, EventArgs e)
    {
        // The re-check below runs as soon as this call returns.
        MobileUnity.Resolve<IDeviceApi>().DisableBatteryOptimization();
        await _checkViewModel.VerifyPermission();
    }

    private void OpenBattery_OnClicked(object sender, EventArgs e)
    {

        MobileUnity.Resolve<IDeviceApi>().SetBatterySetting();
    }

    private async void LockInBackgroundButton_OnClicked(object sender, EventArgs e)
    {
        // The tap animation finishes before any navigation starts.
        await AnimationHelper.TapButtonAnimation(sender);

        //si la page est mise en modal, on pousse la page lock in background en modal
        if (_shouldModal)
        {
            // The modal flag is passed on, so the next view knows how it was shown.
            await Navigation.PushModalAsync(new LockInBackGroundView(_shouldModal));
        }
        else
        {
            await Navigation.PushAsync(new LockInBackGroundView(_shouldModal));
        }
    }

}
