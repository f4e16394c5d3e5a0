/*
 * Shows a settings page with a menu of parameter sections, where each tapped menu item loads its
 * matching view through SetView along with the tapped element. On first appearance it marks the
 * application as configured and opens the agenda section. Resync opens synchronization modally and
 * validate leaves the page.
 */
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Views.Xaml;
using LannoTix.Core.Views.Xaml.Parameters;
using Mobile.Core.Helpers;
using Microsoft.Maui.Devices;

namespace LannoTix.Core.Views.WPF.Parameters;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WpfParametersView : SplitView
{
    /// <summary>
    /// Set on the first OnAppearing so the agenda view is loaded only once, not each time the page
    /// reappears.
    /// </summary>
    private bool _isInitialized;
    
    public WpfParametersView()
    {
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        // Pour éviter les redirections vers les paramètres.
        UserSettings.Current.HasConfiguredApplication = true;
        UserSettings.Current.Save();

        if (_isInitialized is false)
        {
            _isInitialized = true;
            
            await this.SetView<AgendaParametersView>(AgendaMenuItem);
        }

        base.OnAppearing();
    }
    
    private async void AgendaItem_OnTapped(object sender, EventArgs e)
    {
        await this.SetView<AgendaParametersView>(sender as View);
    }
    
    private async void SynchronizationItem_OnTapped(object? sender, EventArgs e)
    {
        await this.SetView<SyncParametersView>(sender as View);
    }
    
    private async void SmsItem_OnTapped(object? sender, EventArgs e)
    {
        await this.SetView<SmsParametersView>(sender as View);
    }

    private async void NotificationsItem_OnTapped(object? sender, EventArgs e)
    {
        // Android opens notification settings directly; other platforms check permission first and
        // otherwise show the activation view.
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            await this.SetView<NotificationsParametersView>(sender as View);
        }
        else
        {
            if (await MobileUnity.Resolve<IDeviceSmsService>().HasNotificationPermission())
            {
                await this.SetView<NotificationsParametersView>(sender as View);
            }
            else
            {
                // This overload takes a ready-made instance because this view needs a constructor
                // argument.
                await this.SetView<ActivatePushNotificationsView>(new ActivatePushNotificationsView(false), sender as View);
            }
        }
    }

    private async void ResyncButton_OnClicked(object? sender, EventArgs e)
    {
        await Navigation.PushModalAsync(new SynchronizationView(false));
    }

    private async void ValidateButton_OnClicked(object? sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }
}
