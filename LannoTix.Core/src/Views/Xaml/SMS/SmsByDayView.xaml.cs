/*
 * Code-behind for a page that lists one day's appointments for SMS sending, using the view model
 * that the XAML sets as BindingContext. The page initializes the view model once with the SMS type
 * on its first appearance. While it is visible, a five-second timer refreshes dates. Date, picker
 * and refresh changes reload appointments, and taps select items or send messages.
 */
#nullable disable
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels;
using LannoTix.Core.ViewModels.Sms;

namespace LannoTix.Core.Views.Xaml.SMS;

public partial class SmsByDayView
{
    SmsByDayViewModel _smsByDayViewModel;
    bool _isInitialized;
    readonly System.Timers.Timer _timer;
    private readonly SmsType _type;

    public SmsByDayView(SmsType type)
    {
        _type = type;
        InitializeComponent();
        // The cast needs InitializeComponent to have set BindingContext first.
        _smsByDayViewModel = (SmsByDayViewModel)BindingContext;

        _timer = new System.Timers.Timer();
        // Elapsed runs on a thread-pool thread, so RefreshDates is not called on the UI thread.
        _timer.Elapsed += (s, a) => _smsByDayViewModel.RefreshDates();
        _timer.Interval = 5000;
    }

    protected override async void OnAppearing()
    {
        if(!_isInitialized)
        {
            // The flag is set before the await, so a later appearance can't start a second
            // initialization.
            _isInitialized = true;
            await _smsByDayViewModel.Initialize(_type);
        }

        _timer.Start();

        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        _timer.Stop();

        base.OnDisappearing();
    }

    async void FrameDatePicker_OnDateSelected(object sender, EventArgs e)
    {
        // Picker events can fire inside InitializeComponent, before the view model field is
        // assigned.
        if(_smsByDayViewModel is null)
            return;
        
        await _smsByDayViewModel.UpdateAppointments();
    }

    async void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
    {
        if(_smsByDayViewModel is null)
            return;
        
        await _smsByDayViewModel.UpdateAppointments();
    }

    async void TapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        var appointmentVm =
            (sender as VisualElement)?.BindingContext as SelectionViewModel<Models.Db.Appointment>;
        
        // The SMS app only toggles selection; otherwise one tap selects the appointment and sends
        // its SMS at once.
        if(AppConfigMobile.IsSmsApp)
            appointmentVm.IsSelected = !appointmentVm.IsSelected;
        else
        {
            appointmentVm.IsSelected = true;
            await _smsByDayViewModel.SendSms(appointmentVm, null);
        }
    }

    void SelectAll_OnCheckedChanged(object sender, CheckedChangedEventArgs e)
    {
        _smsByDayViewModel.CheckAllItems(e.Value);
    }

    void SelectAllTapGestureRecognizer_OnTapped(object sender, EventArgs e)
    {
        SelectAll.IsChecked = !SelectAll.IsChecked;
        _smsByDayViewModel.CheckAllItems(SelectAll.IsChecked);
    }

    async void SendAllButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        
        await _smsByDayViewModel.SendAll();
    }

    async void Refresh_OnToggled(object sender, ToggledEventArgs e)
    {
        await _smsByDayViewModel.UpdateAppointments();
    }
}
