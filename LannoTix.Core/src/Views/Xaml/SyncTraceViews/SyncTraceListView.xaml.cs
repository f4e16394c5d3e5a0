/*
 * Shows a list of sync traces, opens a detail page for the tapped trace, and asks the bound view
 * model to clean the list when the button is clicked.
 */
using LannoTix.Core.Models.Sync;
using LannoTix.Core.ViewModels.Sync;

namespace LannoTix.Core.Views.Xaml.SyncTraceViews;

public partial class SyncTraceListView : ContentPage
{
    public SyncTraceListView()
    {
        InitializeComponent();
        ListView.ItemSelected += async (o, args) => await ListViewOnItemSelected(o, args);
    }

    private async Task ListViewOnItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        // Clearing the selection after navigation raises ItemSelected again with a null item, and
        // returning here keeps that second event from pushing another page.
        if (e.SelectedItem is null)
            return;

        var person = e.SelectedItem as SyncTrace;
        await Navigation.PushAsync(new SyncTraceDetailView(person));
        ((ListView)sender).SelectedItem = null;
    }

    private void Button_OnClicked(object sender, EventArgs e)
    {
        ((SyncTraceListViewModel)BindingContext).Clean();
    }
}
