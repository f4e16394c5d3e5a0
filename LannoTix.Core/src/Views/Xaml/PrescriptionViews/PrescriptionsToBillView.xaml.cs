/*
 * Shows prescriptions to bill, taking its view model from the binding context whenever that
 * changes. OnAppearing has the view model initialize, passing false on the first call and true
 * afterwards. Taps push an editor for a new prescription, seeded with the view model's patients,
 * or for an existing prescription by its id, and a button runs the view model's Format.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Interfaces.Billing;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Prescriptions;
using LannoTix.Core.Views.Xaml.PrescriptionViews;

namespace LannoTix.Core.Views.Xaml.PrescriptionViews;

public partial class PrescriptionsToBillView : ContentView, IContentPage
{
    private PrescriptionsToBillViewModel _prescriptionsToBillViewModel;
    private PagesBase.PageBase _page;
    public PrescriptionsToBillView()
    {
        InitializeComponent();
    }

    public string Title => "Ordonnances";

    public PagesBase.PageBase Page
    {
        get => _page;
        set
        {
            // Skips repeated assignments so no change notification fires.
            if (Equals(_page, value)) return;
            _page = value;
            OnPropertyChanged();
        }
    }

    private bool _firstLoad = true;

    protected override void OnBindingContextChanged()
    {
        // A hard cast throws if the context is another type, while null passes through and
        // OnAppearing then skips initialization.
        _prescriptionsToBillViewModel = (PrescriptionsToBillViewModel)BindingContext;
        base.OnBindingContextChanged();
    }

    public async Task OnAppearing()
    {
        if (_prescriptionsToBillViewModel is null) return;
        await _prescriptionsToBillViewModel.Initialize(_firstLoad == false);
        // Cleared only after Initialize completes, so a thrown exception makes the next appearance
        // count as the first again.
        _firstLoad = false;
    }

    private async void NewPrescription_OnTapped(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        // A null beneficiary collection yields an empty list rather than null.
        var patients = _prescriptionsToBillViewModel.PatientBeneficiaries?.Select(x => x.Patient)?.ToList() ?? [];

        await Navigation.PushAsync(new PrescriptionEditView(patients));
    }

    private async void PrescriptionItem_OnModifyEvent(object? sender, PrescriptionBooking e)
    {
        await Navigation.PushAsync(new PrescriptionEditView(e.Prescription.Id));
    }
    
    private async void Button_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        _prescriptionsToBillViewModel.Format();
    }
}
