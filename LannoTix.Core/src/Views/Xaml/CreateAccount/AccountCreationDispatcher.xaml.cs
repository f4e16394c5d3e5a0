/*
 * Presents a choice between physician and patient account creation and animates its controls in
 * one after another the first time the page appears. Both account buttons play a tap animation and
 * send a tracker event before acting. The physician button pushes the physician creation page,
 * while the patient button opens an external web page. The back button returns to the login view.
 */
using Microsoft.Maui.Devices;
using LannoTix.Core.Helpers;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.Services;
using LannoTix.Core.Views.Xaml.Login;

namespace LannoTix.Core.Views.Xaml.CreateAccount;

public partial class AccountCreationDispatcher
{
    private readonly List<View> _viewsToAnimate;
    private bool _isInitialized;

    public AccountCreationDispatcher()
    {
        InitializeComponent();

        _viewsToAnimate =
        [
            Message,
            Message2,
            CreatePhysicianAccountButton,
            CreatePatientAccountButton,
            BackButton
        ];

        // On Windows the message and the button group get width caps, so wide windows don't
        // stretch them.
        if (DeviceInfo.Platform == DevicePlatform.WinUI)
        {
            Message.MaximumWidthRequest = 600;
            Buttons.MaximumWidthRequest = 400;
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // The flag keeps the entrance animation to the first appearance, so it doesn't replay when
        // the page shows again.
        if (!_isInitialized)
        {
            await AnimationHelper.DominoIn(_viewsToAnimate);
        }
        
        _isInitialized = true;
    }

    private async void CreatePhysicianAccountButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        MobileUnity.Resolve<ITracker>().Send("App", "Create physician Account", "Create physician account start");
        await Navigation.PushAsync(new PhysicianAccountCreation());
        // This page is removed after the push, so going back from the physician page skips this
        // chooser.
        Navigation.RemovePage(this);
    }

    private async void CreatePatientAccountButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        MobileUnity.Resolve<ITracker>().Send("App", "Redirect patient account creation", "Redirect patient account creation");
        await MobileUnity.Resolve<IDeviceApi>().OpenUrl("https://patient-portal.example/u/0/Utilisateur/Senregistrer", true);
    }

    private void BackButton_Clicked(object sender, EventArgs e)
    {
        // Replacing the main page discards the current navigation stack instead of popping this
        // page.
        NavigationService.SetMainPage(new LoginView());
    }
}
