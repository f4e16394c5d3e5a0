/*
 * A MAUI menu page for SMS features in which each tapped item pushes another page onto the
 * navigation stack.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Views.Xaml.SMS;

public partial class SmsView : ContentPage
{
    public SmsView()
    {
        InitializeComponent();   
        // The automatic reminder item is shown only on Android and is hidden on every other
        // platform.
        SmsReminder.IsVisible = DeviceInfo.Platform == DevicePlatform.Android;
   }

    private async void SmsAutoReminder_OnTapped(object? sender, EventArgs e)
    {
        // The reminders page opens only when IsSmsApp is set; otherwise the information page opens
        // instead.
        if (AppConfigMobile.IsSmsApp)
            await Navigation.PushAsync(new SendRemindersView());
        else await Navigation.PushAsync(new SmsAppInformation(false));
    }

    private async void SmsSummary_OnTapped(object? sender, EventArgs e)
        => await Navigation.PushAsync(new SmsSummariesView());
    /// <summary>
    /// SmsByDayView serves both the by-day and manual reminder items, told apart by the SmsType
    /// passed in.
    /// </summary>
    private async void SmsByDay_OnTapped(object? sender, EventArgs e)
        => await Navigation.PushAsync(new SmsByDayView(SmsType.ByDay));

    private async void SmsReminderManual_OnTapped(object? sender, EventArgs e)
        => await Navigation.PushAsync(new SmsByDayView(SmsType.Reminder));
}
