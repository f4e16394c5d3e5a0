/*
 * Runs a MAUI page for moving one appointment. It keeps the appointment id from construction and
 * loads the view model with it each time the page appears. It re-checks appointments when the
 * date, time or entry text changes, or when the view model reports "Time". Validate closes the
 * page only when the view model accepts the move.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.AppointmentViews;
using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Mobile.Core.Views.AwesomeV6;
namespace LannoTix.Core.Views.Xaml.AppointmentViews;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MoveAppointmentView : ContentPage
{
    private readonly int _appointmentId;
    private readonly MoveAppointmentViewModel _moveAppointmentViewModel;

    public MoveAppointmentView(int appointmentId)
    {
        _appointmentId = appointmentId;

        InitializeComponent();

        // InitializeComponent creates the BindingContext, so this cast must come after it; any
        // other context type makes the cast throw.
        this._moveAppointmentViewModel = (MoveAppointmentViewModel)BindingContext;
        _moveAppointmentViewModel.PropertyChanged += MoveAppointmentViewModelOnPropertyChanged;
    }

    private async void MoveAppointmentViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // Matches a literal property name, so renaming the view model's Time property silently
        // stops this re-check.
        if(e.PropertyName == "Time")
        {
            await _moveAppointmentViewModel.CheckAppointments();
        }
    }

    protected override async void OnAppearing()
    {
        // Awaited before base.OnAppearing, and repeated on every appearance, not just the first.
        await _moveAppointmentViewModel.Initialize(_appointmentId);
        base.OnAppearing();
    }

    private async void CheckMoveAppointments(object sender, EventArgs e)
    {
        // XAML handlers can fire during InitializeComponent, before the field is assigned, hence
        // the null check.
        if (this._moveAppointmentViewModel != null)
        {
            await _moveAppointmentViewModel.CheckAppointments();
        }
    }

    private async void ValidateButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        
        // Returning false keeps the page open.
        if (await this._moveAppointmentViewModel.Validate())
        {
            await this.Navigation.PopAsync();
        }
    }

    private async void FrameDatePicker_OnDateSelected(object sender, EventArgs e)
    {
        if (this._moveAppointmentViewModel != null)
        {
            await _moveAppointmentViewModel.CheckAppointments();
        }
    }

    private async void FrameTimePicker_OnTimeChanged(object sender, EventArgs e)
    {
        if (this._moveAppointmentViewModel != null)
        {
            await _moveAppointmentViewModel.CheckAppointments();
        }
    }

    private async void FrameEntry_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        // The check runs whether or not the text parses as an integer.
        int.TryParse(((Entry)sender).Text, out _);

        if (this._moveAppointmentViewModel != null)
        {
            await _moveAppointmentViewModel.CheckAppointments();
        }
    }
}
