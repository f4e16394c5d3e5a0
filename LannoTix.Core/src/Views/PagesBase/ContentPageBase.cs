/*
 * Base page that applies the theme background and status bar colors. It also opens an appointment
 * view from a list selection, lets the view model run OnLeave when the page disappears, and can
 * add a toolbar button that closes the top modal.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.ViewModels;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.AppointmentViews;

namespace LannoTix.Core.Views.PagesBase;

public class ContentPageBase : ContentPage
{
    protected ContentPageBase()
    {
        BackgroundColor = Theme.BackgroundColor;
        Behaviors.Add(new StatusBarBehavior {StatusBarColor = Theme.BarBackgroundColor, StatusBarStyle = StatusBarStyle.LightContent});
    }

    protected async Task NavigateToAppointment(object sender, SelectedItemChangedEventArgs e)
    {
        if (e.SelectedItem == null)
        {
            return;
        }
        var selectedAppointment = e.SelectedItem as Models.Db.Appointment;
        
        //La selection est remis a null pour deselectionner la cellule sur androïde 
        (sender as ListView).SelectedItem = null;
        
        // A missing PatientId is passed as 0.
        await Navigation.PushAsync(new AppointmentTabbedView(selectedAppointment.Id, selectedAppointment.PatientId ?? 0, true));
    }
    
    protected override async void OnDisappearing()
    {
        if (BindingContext is ViewModelBase vm)
        {
            // base.OnDisappearing runs only after OnLeave completes.
            await vm.OnLeave();
        }

        base.OnDisappearing();
    }

    public void AddPopModalToolbarItem()
    {
        var closeButton = new AwesomeToolbarItemV6(AwesomeCharV6.TimesCircle);
        closeButton.Clicked += ToolbarOnClicked;
        ToolbarItems.Add(closeButton);
    }

    private async void ToolbarOnClicked(object sender, EventArgs e)
    {
        // Pops only when a modal is open, so clicking with an empty modal stack does nothing.
        if (Navigation.ModalStack.Any())
        {
            await Navigation.PopModalAsync();
        }
    }
}
