/*
 * Builds a tabbed appointment page around one view model created from the appointment and patient
 * ids and shares it with the details tab, the binding context and the refresh toolbar button. It
 * also sends a tracking event. On each appearance the view model is initialized, and the
 * cache-only flag is passed only on the first of these.
 */
using Microsoft.Maui.Controls.Xaml;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.Views.PagesBase;

namespace LannoTix.Core.Views.Xaml.AppointmentViews;

public partial class AppointmentTabbedView : CustomTabbedPage
{
    private readonly AppointmentViewModel _appointmentViewModel;

    private bool _onlyFromCache;
    
    public AppointmentTabbedView(int appointmentId, int patientId, bool onlyFromCache = false)
    {
        _onlyFromCache = onlyFromCache;
        _appointmentViewModel = new(appointmentId, patientId);
        BindingContext = _appointmentViewModel;
        
        InitializeComponent();
        AppointmentDetailsView.SetViewModel(_appointmentViewModel);
        
        ToolbarItems.Add(new ToolbarRefresh(_appointmentViewModel));
        
        MobileUnity.Resolve<ITracker>().Send("App", "Appointment details");
    }
    
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        await _appointmentViewModel.Initialize(_onlyFromCache);
        
        // Reset after the first load, so every later appearance passes false.
        _onlyFromCache = false;
    }
}
