/*
 * Modal page bound to the new-appointment view model it is given; the add button dismisses it and
 * then applies the new slot, while cancel only dismisses it.
 */
using LannoTix.Core.ViewModels.Appointments;

namespace LannoTix.Core.Views.Xaml.AppointmentViews;

public partial class NewSlotModalView
{
    private readonly NewAppointmentViewModel _newAppointmentViewModel;

    public NewSlotModalView(NewAppointmentViewModel vm)
    {
        _newAppointmentViewModel = vm;
        BindingContext = vm;
        
        InitializeComponent();
    }

    private async void AddNewSlotButton_OnClicked(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
        // Runs only after the modal pop has completed.
        _newAppointmentViewModel.UpdateNewSlot();
    }

    private async void CancelNewSlotButton_OnClicked(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }
}
