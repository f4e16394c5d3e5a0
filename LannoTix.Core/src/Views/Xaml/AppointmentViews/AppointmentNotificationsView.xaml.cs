/*
 * Code-behind for the notifications page: it sets the page's icon to a font-based image and clears
 * the list's selection whenever the list handler runs.
 */
using Microsoft.Maui.Controls.Xaml;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Appointments;
using LannoTix.Core.Views.PagesBase;

namespace LannoTix.Core.Views.Xaml.AppointmentViews;

public partial class AppointmentNotificationsView : ContentPage
{
    public AppointmentNotificationsView()
    {
        InitializeComponent();
        IconImageSource = new AwesomeFontImage(AwesomeCharV6.fas_excl2)
        {
        };
    }
    
    private void List_OnItemTapped(object sender, SelectedItemChangedEventArgs selectedItemChangedEventArgs)
    {
        // Clearing the selection leaves no row highlighted after a tap.
        List.InnerListView.SelectedItem = null;
    }
}
