/*
 * When the appointment edit page appears, it hands the page and its view model to a shared
 * appearing handler.
 */
using Microsoft.Maui.Controls;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.Views.Binding;
using LannoTix.Core.Views.Popup;
using LannoTix.Core.Views.Xaml.AppointmentViews;
using LannoTix.Core.Views.Xaml.Popup;

namespace LannoTix.Core.Views.Xaml.AppointmentViews;

public partial class AppointmentEdit
{
    protected override void OnAppearing()
    {
        // The as cast passes null instead of throwing when BindingContext is unset or not an
        // AppointmentEditViewModel.
        AppearingBehaviour.Event(
            this,
            BindingContext as AppointmentEditViewModel
        );
    }
}
