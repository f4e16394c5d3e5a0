/*
 * Drives the card-reading screen for billing. A CPS-reading subview runs first, and when it
 * succeeds the view model's card initialisation starts. The view watches the view model's state
 * changes to pop the page or focus the password field. Button handlers play a tap animation and
 * then either call the view model or push follow-up pages for billing prescriptions or patient
 * views. Every handler relies on _readVitaleViewModel, which is taken from BindingContext.
 */
using System.ComponentModel;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Billing;
using LannoTix.Core.Library;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels.Billing;
using LannoTix.Core.ViewModels.Patients;
using LannoTix.Core.ViewModels.Prescriptions;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.Xaml.PatientsView;
using LannoTix.Core.Views.Xaml.PrescriptionViews;
using Newtonsoft.Json;

namespace LannoTix.Core.Views.Xaml.Billing;

public partial class ReadVitaleView : ContentView, IContentPage
{
    /// <summary>
    /// Filled only in OnBindingContextChanged; null until a binding context is assigned.
    /// </summary>
    private ReadVitaleViewModel _readVitaleViewModel;
    private PageBase page;
    
    public ReadVitaleView()
    {
        InitializeComponent();
        // Setting this in the constructor means a successful CPS read always calls back into this
        // view, even before a view model exists.
        ReadCpsView.SuccessAction = ReadCpsSuccessAction;
    }

    private Task ReadCpsSuccessAction()
    {
        // With no view model bound yet, a completed task is returned so the CPS subview still has
        // something to await.
        if (_readVitaleViewModel is null) return Task.CompletedTask;
        
        return _readVitaleViewModel.InitializeVitaleCard();
    }

    public string Title => "Lecture de la carte vitale";

    public PageBase Page
    {
        get { return page; }
        set
        {
            // Skips PropertyChanged when the same page is assigned again.
            if (Equals(page, value))
            {
                return;
            }
            page = value;
            OnPropertyChanged();
        }
    }

    protected override void OnBindingContextChanged()
    {
        // A binding context of another type makes this cast throw; a null context passes through
        // and leaves the field null.
        _readVitaleViewModel = (ReadVitaleViewModel)BindingContext;

        if (_readVitaleViewModel is not null)
            _readVitaleViewModel.PropertyChanged += ReadVitaleViewModelOnPropertyChanged;
        
        base.OnBindingContextChanged();
    }

    private void ReadVitaleViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only VitaleState changes are handled. Entering LoadingVitale pops the current page, with
        // the pop run on the main thread. Returning to ReadCPS while CpsState is EnterPassword
        // moves focus to the password entry.
        if (e.PropertyName == nameof(_readVitaleViewModel.VitaleState))
        {
            if (_readVitaleViewModel.VitaleState == ReadVitaleState.LoadingVitale)
            {
                if (Page is not null)
                    App.InvokeInMainThread(async () =>await Page.Navigation.PopAsync());
            }
            else if( _readVitaleViewModel.VitaleState == ReadVitaleState.ReadCPS && _readVitaleViewModel.CpsState == ReadCpsState.EnterPassword)
            {
                ReadCpsView.FocusPassword();
            }
        }
    }

    public async Task OnAppearing()
    {
        // Nothing runs without a view model. Otherwise the CPS subview is prepared first, then the
        // card is initialised.
        if (_readVitaleViewModel is not null)
        {
            await ReadCpsView.OnAppearing();
            await _readVitaleViewModel.InitializeVitaleCard();
        }
    }

    async void BeneficiaireButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        // The tapped element's BindingContext must be a BeneficiaireViewModel, or this cast
        // throws.
        var beneficiaire = (BeneficiaireViewModel)(sender as VisualElement).BindingContext;
        
        _readVitaleViewModel.SetBeneficiaire(beneficiaire);
    }
    
    async void AdriManualButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await _readVitaleViewModel.GetAdriInfo(true);
    }

    async void AdriYesButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await _readVitaleViewModel.UpdateAdriInfo();
    }
    
    async void ReadVitaleAgain_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await _readVitaleViewModel.ReadVitale();
    }

    async void SelectBeneficiaryButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        // Only switches the view model to the beneficiary-selection state; no other call is made.
        _readVitaleViewModel.SetVitaleState(ReadVitaleState.Bs03SelectBeneficiary);
    }

    async void Bs02NextButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        _readVitaleViewModel.Next();
    }

    async void PopButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        if (Page is not null)
        {
            await Page.ShellBackToRoot();
        }
    }

    async void NextButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        // Passes the single SelectedBeneficiaire and InfoPS to the billing page.
        await Navigation
            .PushAsync(new PageContainer<PrescriptionsToBillView>(
                new PrescriptionsToBillViewModel(_readVitaleViewModel.SelectedBeneficiaire,
                    _readVitaleViewModel.InfoPS)));
    }

    async void CreatePatientButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        // Called with 0 here, and with an existing patient's Id in PatientCallBack. A null result
        // stops before any navigation.
        var patient = await _readVitaleViewModel.CreateNewPatient(0);
        if(patient is  null) return;
        var patientsView = new PatientBeneficiaireView(patient);
    
        await this.Navigation.PushModalAsync(patientsView);
    }

    async void SearchPatientButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        
        var patientsView = new PatientsListView(PatientCallBack);
        patientsView.SetViewModel(new PatientsViewModel());
        
        await this.Navigation.PushModalAsync(patientsView);
    }

    /// <summary>
    /// Called by the patient list with the chosen patient. The list modal is closed first, so the
    /// beneficiary view is pushed in its place rather than on top of it.
    /// </summary>
    private async Task PatientCallBack(Patient patient)
    {
        //close the search window view
        await this.Navigation.PopModalAsync();

        var patientVm = await _readVitaleViewModel.CreateNewPatient(patient.Id);
        if(patientVm is  null) return;
        var patientsView = new PatientBeneficiaireView(patientVm);
    
        await this.Navigation.PushModalAsync(patientsView);
    }
    
    async void UnchainPatientButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        // The sender must be an AwesomeButtonV6 bound to a PatientBeneficiaireViewModel; otherwise
        // the as-casts give null and reading vm.Patient throws.
        var vm = (sender as AwesomeButtonV6).BindingContext as PatientBeneficiaireViewModel;

        await _readVitaleViewModel.DissociatePatient(vm.Patient.Id);
    }
    
    async void PatientBillingButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        var vm = (sender as AwesomeButtonV6).BindingContext as PatientBeneficiaireViewModel;

        var patientsView = new PatientBeneficiaireView(vm);
    
        await this.Navigation.PushModalAsync(patientsView);
    }

    async void BillButton_OnClicked(object sender, EventArgs e)
    {
        // Unlike the other handlers, no tap animation is played, and the handler returns when
        // CanGoToBilling is false.
        if(_readVitaleViewModel.CanGoToBilling() is false) return;
        
        // Passes every beneficiary with IsSelected set. For example, with three beneficiaries of
        // which two are selected, the list holds two.
        await Navigation
            .PushAsync(new PageContainer<PrescriptionsToBillView>(
                new PrescriptionsToBillViewModel(
                    _readVitaleViewModel.Beneficiaires.Where(x => x.IsSelected).ToList(),
                    _readVitaleViewModel.InfoPS)));
    }
}
