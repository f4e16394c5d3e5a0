/*
 * Code-behind for the settings page. The constructor takes its view model from the binding context
 * set up by the XAML, and shows a warning when the page opens for a new version. Each time the
 * page appears, it initializes the view model and saves the application as configured in the
 * persisted user settings. The tap handlers push settings subpages wrapped in PageWrapper, while a
 * hidden counter on the version label toggles developer mode.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Local;
using LannoTix.Core.ViewModels.Parameters;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.Parameters;

public partial class ParametersView : ContentPage
{
    readonly ParametersViewModel _parametersViewModel;

    public ParametersView(bool isNewVersion = false)
    {
        InitializeComponent();
        NewVersionWarning.IsVisible = isNewVersion;
        // The cast relies on InitializeComponent having set BindingContext, so it must come after
        // that call.
        _parametersViewModel = (ParametersViewModel) BindingContext;
        // The contact item is marked as new only while the injected clock reads earlier than a
        // fixed cutoff.
        if (MobileUnity.Resolve<IDateTimeService>().Now < new DateTime(2023, 7, 31))
        {
            ContactMenuItem.IsNew = true;
        }
    }

    protected override async void OnAppearing()
    {
        await _parametersViewModel.Initialize();
        // The configured flag is saved only after Initialize finishes, and base.OnAppearing runs
        // last.
        UserSettings.Current.HasConfiguredApplication = true;
        UserSettings.Current.Save();
        base.OnAppearing();
    }

    async void ResyncButton_OnClicked(object sender, EventArgs e)
    {
        await Navigation.PushModalAsync(new SynchronizationView(false));
    }

    async void ValidateButton_OnClicked(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }

    async void AgendaItem_OnTapped(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new PageWrapper<AgendaParametersView>());
    }

    async void SmsItem_OnTapped(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new PageWrapper<SmsParametersView>());
    }

    async void PhoneBookItem_OnTapped(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new PageWrapper<PhoneBookParametersView>());
    }

    async void NotificationsItem_OnTapped(object sender, EventArgs e)
    {
        // Without notification permission, the user is sent to the activation prompt instead of
        // the notification settings.
        if (await MobileUnity.Resolve<IDeviceSmsService>().HasNotificationPermission())
        {
            await Navigation.PushAsync(new PageWrapper<NotificationsParametersView>());
        }
        else
        {
            await Navigation.PushAsync(new PageWrapper<ActivatePushNotificationsView>(new ActivatePushNotificationsView(false)));
        }
    }

    async void PermissionItem_OnTapped(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new PageWrapper<SMS.SmsPermissionCheckView>());
    }

    /// <summary>
    /// The counter is never reset while the page lives.
    /// </summary>
    int VersionTapCount = 0;

    void VersionTapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        VersionTapCount++;

        // Taps 5, 10, 15 and so on each flip the setting. For example, ten taps enable it and then
        // disable it again.
        if (VersionTapCount % 5 == 0)
        {
            UserSettings.Current.IsDevelopper = !UserSettings.Current.IsDevelopper;
            UserSettings.Current.Save();
            VersionLabel.Text = UserSettings.Current.IsDevelopper ? "Mode développeur activé" : "Mode développeur désactivé";
        }
    }

    async void DeleteCacheButton_OnClicked(object sender, EventArgs e)
    {
        // The tap animation finishes before the action runs.
        await sender.TapButtonAnimation();

        _parametersViewModel.DeleteCachedData();
    }

    async void CopyButton_OnClicked(object sender, EventArgs e)
    {
        await sender.TapButtonAnimation();

        await _parametersViewModel.Copy();
    }
}
