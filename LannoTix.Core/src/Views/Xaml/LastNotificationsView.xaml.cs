/*
 * Shows notifications from the page's view model, which is initialized whenever the page appears
 * and is asked for more notifications when the list raises its load-more event. Tapping a
 * notification opens its appointment or, if it has none, its patient.
 */
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.Views.Xaml.AppointmentViews;
using LannoTix.Core.Views.Xaml.PatientViews;

namespace LannoTix.Core.Views.Xaml;

public partial class LastNotificationsView : ContentPageBase
{
    private readonly NotificationsViewModel _notificationsViewModel;
    
    public LastNotificationsView()
    {
        InitializeComponent();
        // The cast must follow InitializeComponent; a binding context of another type makes it
        // throw.
        _notificationsViewModel = (NotificationsViewModel) BindingContext;
        List.DisableSelection();
        List.LoadMoreItems += ListOnLoadMoreItems;
    }
    
    protected override async void OnAppearing()
    {
        // Initialization is awaited before base.OnAppearing and runs on every appearance.
        await _notificationsViewModel.Initialize();
        
        base.OnAppearing();
    }

    private async void ListOnLoadMoreItems()
    {
        await _notificationsViewModel.LoadMoreNotifications();
    }
    
    private async void List_OnItemTapped(object sender, ItemTappedEventArgs e)
    {
        if (e.Item is not NotificationModel notification)
        {
            return;
        }

        if (notification.AppointmentId.HasValue)
        {
            // An appointment id wins over a patient id; a missing patient id is passed as 0.
            await Navigation.PushAsync(new AppointmentTabbedView(notification.AppointmentId.Value, notification.PatientId ?? 0, true));
        }
        else if (notification.PatientId.HasValue)
        {
            // A notification with neither id opens nothing but still has its selection cleared.
            await Navigation.PushAsync(new PatientTabbedView(notification.PatientId.Value, notification.Patient?.LastName, notification.Patient?.FirstName, NotificationRedirection.Patient));
        }
        
        ((ListView)sender).SelectedItem = null;
    }
}
