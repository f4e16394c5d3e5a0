/*
 * Lists patients and lets the user pick one, in one of two modes chosen by whether a callback is
 * passed to the constructor. Without a callback, picking a patient opens that patient's tabbed
 * view. With a callback, the page titles itself for picking, hands the chosen patient to the
 * callback and loads its view model each time it appears. SetViewModel has to be called before the
 * page appears or the search text changes, since both use the view model it stores.
 */
using LannoTix.Core.Extensions;
using CommunityToolkit.Maui.Core.Platform;
using Mobile.Core.Views.AwesomeV6;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.ViewModels.Patients;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.Views.Xaml.PatientViews;

namespace LannoTix.Core.Views.Xaml.PatientsView;

public partial class PatientsListView : ContentPageBase
{
    private PatientsViewModel _patientsViewModel;
    private readonly Func<Patient, Task> _callBack;
    /// <summary>
    /// Set only in callback mode, where it makes OnAppearing run the view model's Initialize.
    /// </summary>
    private readonly bool _shouldInitialize;

    public PatientsListView()
        : this(null)
    {
    }

    public PatientsListView(Func<Patient, Task> callBack)
    {
        IconImageSource = new AwesomeFontImage(AwesomeCharV6.ArrowLeft);
        _callBack = callBack;
        InitializeComponent();
        if (callBack is null)
        {
            PatientList.SelectionChanged += async (s, e) => await PatientCollectionSelected(s, e);
        }
        else
        {
            Title = "Sélectionnez un patient";
            PatientList.SelectionChanged += PatientCollectionSelectedCallBack;
            _shouldInitialize = true;
        }
    }

    public void SetViewModel(PatientsViewModel patientsViewModel)
    {
        BindingContext = patientsViewModel;
        _patientsViewModel = patientsViewModel;
    }

    protected override async void OnAppearing()
    {
        // The back button is shown only when the page was pushed modally, which matches
        // Button_OnClicked popping a modal page.
        if (this.IsModal())
            BackButton.IsVisible = true;

        if (_shouldInitialize)
        {
            await _patientsViewModel.Initialize();
        }

        base.OnAppearing();
    }

    private async Task PatientCollectionSelected(object sender, SelectionChangedEventArgs e)
    {
        // Clearing SelectedItem below raises SelectionChanged again with an empty selection, and
        // this return ends that second call.
        if (e.CurrentSelection?.Any() != true)
        {
            return;
        }

        var patient = e.CurrentSelection.FirstOrDefault() as Patient;
        await Navigation.PushAsync(new PatientTabbedView(patient!.Id, patient.LastName, patient.FirstName, NotificationRedirection.Patient));
        ((CollectionView)sender).SelectedItem = null;
    }

    private async void PatientCollectionSelectedCallBack(object sender, SelectionChangedEventArgs e)
    {
        if (e.CurrentSelection?.Any() != true)
        {
            return;
        }

        var patient = e.CurrentSelection.FirstOrDefault() as Patient;
        await Task.Delay(100);
        App.InvokeOnMainThread(async () => await _callBack.Invoke(patient));
        ((CollectionView)sender).SelectedItem = null;
    }

    private async void SearchBar_OnTextChanged(object sender, TextChangedEventArgs e)
    {
        await _patientsViewModel.Filter();
    }

    private async void Button_OnClicked(object sender, EventArgs e)
    {
        await Navigation.PopModalAsync();
    }

    private async void SearchBar_OnSearchButtonPressed(object sender, EventArgs e)
    {
        await SearchBar.HideKeyboardAsync();
    }
}
