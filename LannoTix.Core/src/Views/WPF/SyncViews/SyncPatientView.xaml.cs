/*
 * Patient synchronisation screen whose view model comes from the BindingContext set by
 * InitializeComponent. Button taps play a tap animation, then call the view model, while Progress
 * changes animate the progress bar; OnAppearing initializes the view model.
 */
using System.ComponentModel;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Views;
using Microsoft.Maui.Controls;
using LannoTix.Core.ViewModels.Sync;

namespace LannoTix.Core.Views.WPF.SyncViews;

public partial class SyncPatientView : Grid,IWrappedView
{
    readonly SyncPatientViewModel _syncPatientViewModel;
    public SyncPatientView()
    {
        InitializeComponent();
        // This must follow InitializeComponent, because the XAML must already have assigned a
        // SyncPatientViewModel as BindingContext or the cast fails.
        _syncPatientViewModel = (SyncPatientViewModel)BindingContext;
        _syncPatientViewModel.PropertyChanged += SyncPatientViewModelOnPropertyChanged;
    }
    public string Title => "Synchronisation des patients";

    public async Task OnAppearing()
    {
        await _syncPatientViewModel.Initialize();
    }

    public Task OnDisappearing()
    {
        return Task.CompletedTask;
    }

    public Views.PagesBase.ContentPageBase ParentPage { get; set; }
    
    private async void SyncPatientViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Other property changes are ignored; each Progress change moves the bar to the new value
        // over 500 ms at linear speed.
        if (e.PropertyName == nameof(SyncPatientViewModel.Progress))
        {
            await ProgressBar.ProgressTo(_syncPatientViewModel.Progress, 500, Easing.Linear);
        }
    }

    private async void VerifyPatients_OnClick(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await _syncPatientViewModel.VerifyPatient();
    }

    private async void SendPatients_OnClick(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await _syncPatientViewModel.Send();
    }

    private async void ToggleNew_OnClicked(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        _syncPatientViewModel.ToggleNew();
    }

    private async void ToggleUpdated_OnClicked(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        _syncPatientViewModel.ToggleUpdated();
    }

    /// <summary>
    /// A picker selection change runs the same ToggleUpdated as the button, without the tap
    /// animation.
    /// </summary>
    private void Picker_OnSelectedIndexChanged(object? sender, EventArgs e)
    {
        _syncPatientViewModel.ToggleUpdated();
    }
}
