/*
 * Shows the view model's office-sync setting and changes it in two steps: tapping the sync row
 * swaps the parameter panel for a warning, confirming flips the setting and opens a
 * synchronization view modally, and cancelling swaps back.
 */
using System;
using LannoTix.Core.Views.UserControls;
using LannoTix.Core.ViewModels.Agenda;

namespace LannoTix.Core.Views.Xaml.Agenda;

public partial class AgendaSelectPhysician
{
    private readonly AgendaViewModel _agendaViewModel;
    /// <summary>
    /// Guards the toggle handler so clicks during its awaited modal push are ignored.
    /// </summary>
    private bool _lock;

    public AgendaSelectPhysician(AgendaViewModel agendaViewModel)
    {
        _agendaViewModel = agendaViewModel;
        BindingContext = agendaViewModel;
        InitializeComponent();
        CheckBox.IsToggled = _agendaViewModel.SyncOffice;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        _agendaViewModel.ResetItems();

        // Re-reads SyncOffice on each appearance, so the switch reflects a flip made before the
        // synchronization view opened.
        CheckBox.IsToggled = _agendaViewModel.SyncOffice;
    }

    private void OfficeSync_OnTapped(object sender, EventArgs e)
    {
        ParameterPanel.IsVisible = false;
        WarningPanel.IsVisible = true;
        // Keeps the switch at the stored value; only the confirm button changes the setting.
        CheckBox.IsToggled = _agendaViewModel.SyncOffice;
    }

    private void CancelOfficeSync_OnClicked(object sender, EventArgs e)
    {
        ParameterPanel.IsVisible = true;
        WarningPanel.IsVisible = false;
    }

    private async void ToggleSync_OnClicked(object sender, EventArgs e)
    {
        if (_lock) return;
        _lock = true;

        ParameterPanel.IsVisible = true;
        WarningPanel.IsVisible = false;

        // The flag flips before the push, so the synchronization view opens with the new value
        // already set.
        _agendaViewModel.SyncOffice = !_agendaViewModel.SyncOffice;
        await Navigation.PushModalAsync(new SynchronizationView(false));

        _lock = false;
    }

    private async void PhysicianRadio_OnSelectionChanged(string text, bool isselected)
    {
        await Navigation.PopModalAsync();
    }
}
