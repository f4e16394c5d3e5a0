/*
 * Page that reads its view model from the binding context set during component setup, sends list
 * selections to appointment navigation, and initializes the view model whenever it appears.
 */
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.Views.PagesBase;

namespace LannoTix.Core.Views.Xaml.AppointmentViews;

public partial class AppointmentToDoView : ContentPageBase
{
    private readonly AppointmentToDoViewModel _appointmentToDoViewModel;

    public AppointmentToDoView()
	{
        InitializeComponent();
        // Must follow InitializeComponent, which sets the BindingContext; the cast throws if that
        // context is not an AppointmentToDoViewModel.
        _appointmentToDoViewModel = (AppointmentToDoViewModel)BindingContext;
        List.InnerListView.ItemSelected += async (s, e) =>
        {
            await NavigateToAppointment(s, e);
        };
    }

    protected override async void OnAppearing()
    {
        await _appointmentToDoViewModel.Initialize();
        base.OnAppearing();
    }
}
