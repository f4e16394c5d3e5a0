/*
 * Code-behind for a page that takes its view model from the binding context the XAML sets,
 * refreshes that view model's stats when the page appears or an input changes, and on send gets
 * phone-state and SMS permissions before sending and closing the page.
 */
using LannoTix.Core.ViewModels.Sms;
using LannoTix.Core.Views.PagesBase;

namespace LannoTix.Core.Views.Xaml.SMS;

public partial class SmsAllView : ContentPageBase
{
    private readonly SmsAllViewModel _smsAllViewModel;
    
    public SmsAllView()
    {
        InitializeComponent();

        // InitializeComponent must have set BindingContext to an SmsAllViewModel, or the cast
        // fails.
        _smsAllViewModel = (SmsAllViewModel)BindingContext;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await _smsAllViewModel.RefreshStats();
    }

    private async void RefresfStats_OnToggled(object? sender, ToggledEventArgs e)
    {
        await _smsAllViewModel.RefreshStats();
    }

    private async void InputView_OnTextChanged(object? sender, TextChangedEventArgs e)
    {
        // The field is still null while InitializeComponent runs, so change events raised during
        // XAML loading skip the refresh.
        if (_smsAllViewModel != null)
            await _smsAllViewModel.RefreshStats();
    }

    private async void Send_OnClicked(object? sender, EventArgs e)
    {
        await Helpers.AnimationHelper.TapButtonAnimation(sender!);

        // Asks again after each refusal until it is granted; choosing "Annuler" returns without
        // sending.
        while (!await Mobile.Core.Helpers.MobileUnity.Resolve<Interfaces.IDeviceSmsService>().RequestPhoneStatePermission())
        {
            if (!await DisplayAlert("Rappel SMS impossible", "Vous devez autoriser l'application afin d'envoyer des SMS. Vous pouvez également le faire depuis les paramètres du téléphone", "Réessayer", "Annuler"))
                return;
        }
        
        if (!await Services.NavigationService.RequestPermission<Microsoft.Maui.ApplicationModel.Permissions.Sms>())
        {
            await DisplayAlert("SMS non envoyés", "Vous devez autoriser l'application afin d'envoyer des SMS.", "Ok");
            return;
        }

        // A false result keeps the page open; only a successful send closes it.
        if (!await _smsAllViewModel.Send())
            return;
               
        await Navigation.PopAsync();
    }
    
    private async void NullableDatePicker_OnDateChanged(object? sender, DateTime? e)
    {
        if (_smsAllViewModel != null)
            await _smsAllViewModel.RefreshStats();
    }

    private async void Picker_OnSelectedIndexChanged(object? sender, EventArgs e)
    {
        if (_smsAllViewModel != null)
            await _smsAllViewModel.RefreshStats();
    }
}
