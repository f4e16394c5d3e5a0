/*
 * Shows a modal patient picker whose view model, taken from the XAML binding context, is
 * initialized on each appearance and refiltered on each search change; a chosen patient closes the
 * popup and is passed to the caller's callback.
 */
using System;
using LannoTix.Core.Extensions;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Patients;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Threading.Tasks;
using LannoTix.Core.Views.UserControls;


namespace LannoTix.Core.Views.Xaml.PatientsView;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectPatientPopupView : PopupPage
{
    private readonly PatientsViewModel _patientsViewModel;
    private readonly Func<Patient, Task> _callBack;

    public SelectPatientPopupView(Func<Patient,Task> callBack)
    {
        _callBack = callBack;
        InitializeComponent();
        
        // BindingContext is only available after InitializeComponent; the cast throws if it is not
        // a PatientsViewModel.
        _patientsViewModel = (PatientsViewModel)BindingContext;

        PatientList.ItemSelected += PatientSelectedCallBack;

    }

    protected override async void OnAppearing()
    {
        if (this.IsModal())
        {
            BackButton.IsVisible = true;
        }
        
        await _patientsViewModel.Initialize();
        base.OnAppearing();
    }
    private async void PatientSelectedCallBack(object sender, SelectedItemChangedEventArgs e)
    {
        // A cleared selection also raises this event, with a null item.
        if (e.SelectedItem is null) return;
        var patient = e.SelectedItem as Patient;
        await Navigation.PopModalAsync();
        // The popup is popped first, then the callback runs on the main thread.
        App.InvokeOnMainThread( async () =>
        {
            await _callBack.Invoke(patient);
        } );
    }
    private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        await _patientsViewModel.Filter();
    }
    private async void Button_OnClicked(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }
}
