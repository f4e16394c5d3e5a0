/*
 * Shows an SMS information page: opening it records the SMS warning as seen, the warning flag
 * decides whether the warning panel and home button show, and its buttons open an external page or
 * go back.
 */
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Local;
using Mobile.Core.Models.Local;
using Mobile.Core.MonRdv;

namespace LannoTix.Core.Views.Xaml.SMS;

public partial class SmsAppInformation
{
    public SmsAppInformation(bool warning)
    {
        // Saved before InitializeComponent, so the flag is already stored even if building the
        // page throws.
        UserSettings.Current.HasSeenSmsWarning = true;
        UserSettings.Current.Save();
        
        InitializeComponent();

        if (!warning)
        {
            WarningPanel.IsVisible = false;
            HomeButton.IsVisible = false;
        }

        LogoImage.Source = LocalImageSource.FromFile("MonRdvKine-SMS.png");
    }

    private async void Button_OnClicked(object? sender, EventArgs e)
    {
        // The tap animation is awaited so it finishes before the browser opens.
        await AnimationHelper.TapButtonAnimation(sender);

        await Browser.OpenAsync("https://appointments.example/Applications");
    }


    private async void HomeButton_OnClicked(object? sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }
}
