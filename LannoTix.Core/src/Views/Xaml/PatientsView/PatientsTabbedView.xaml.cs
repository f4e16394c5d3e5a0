/*
 * Tabbed patients page that creates one PatientsViewModel and shares it with the list tab and the
 * toolbar refresh item, then initializes it each time the page appears. On iOS it copies the
 * selected tab's title onto the page, and a toolbar button opens a new patient edit page.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using LannoTix.Core.ViewModels.Patients;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.Xaml.PatientViews;

namespace LannoTix.Core.Views.Xaml.PatientsView;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PatientsTabbedView : CustomTabbedPage
{
    private readonly PatientsViewModel _patientsViewModel;

    public PatientsTabbedView()
    {
        _patientsViewModel = new PatientsViewModel();
        BindingContext = _patientsViewModel;
        
        InitializeComponent();
        // PatientsListView exists only after InitializeComponent, so the shared view model is
        // handed to it here.
        PatientsListView.SetViewModel(_patientsViewModel);

        AddToolBar();
        
        CurrentPageChanged += PatientsTabbedView_CurrentPageChanged;
        
        Mobile.Core.Helpers.MobileUnity.Resolve<Mobile.Core.Interfaces.ITracker>().Send("App", "Patients list");
    }

    private async void PatientsTabbedView_CurrentPageChanged(object sender, EventArgs e)
    {
        if (DeviceInfo.Platform != DevicePlatform.iOS)
        {
            return;
        }

        // Waits 200 ms, then sets the title on the main thread; other platforms keep the page's
        // own title.
        await Task.Delay(200);
        App.InvokeOnMainThread(() => { Title = CurrentPage.Title; });
    }

    private void AddToolBar()
    {
        var addPatientToolbar = new AwesomeToolbarItemV6(Mobile.Core.Views.AwesomeV6.AwesomeCharV6.User_plus)
        {
            Text = "Nouveau",
            Order = ToolbarItemOrder.Primary
        };
        addPatientToolbar.Clicked += AddPatientOnClicked;
    
        ToolbarItems.Add(addPatientToolbar);
        ToolbarItems.Add(new ToolbarRefresh(_patientsViewModel));
    }

    private async void AddPatientOnClicked(object sender, EventArgs eventArgs)
    {
        await Navigation.PushAsync(new PatientEditView());
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Runs on every appearance, including returning from the pushed edit page.
        await _patientsViewModel.Initialize();
    }
}
