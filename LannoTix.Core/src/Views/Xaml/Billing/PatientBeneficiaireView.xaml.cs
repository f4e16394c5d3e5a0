/*
 * Popup page that binds a patient beneficiary view model, loads it when the page appears, and lets
 * the user step the birth-date century down or up by 100 before validating. The century buttons'
 * enabled state is recomputed after each click and whenever the view model reports a
 * BirthDateCentury change.
 */
using System.ComponentModel;
using LannoTix.Core.Helpers;
using LannoTix.Core.ViewModels.Billing;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.Billing;

public partial class PatientBeneficiaireView : PopupPage
{
    private readonly PatientBeneficiaireViewModel _patientBeneficiaireViewModel;

    internal PatientBeneficiaireView(PatientBeneficiaireViewModel patientBeneficiaireViewModel)
    {
        InitializeComponent();

        BindingContext = _patientBeneficiaireViewModel = patientBeneficiaireViewModel;
        // Only a change named BirthDateCentury triggers a button refresh; other property changes
        // are ignored.
        _patientBeneficiaireViewModel.PropertyChanged += PatientBeneficiaireViewModelOnPropertyChanged;
    }


    private void PatientBeneficiaireViewModelOnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(BeneficiaireViewModel.BirthDateCentury))
        {
            DisableCenturyButton();
        }
    }

    protected override async void OnAppearing()
    {
        // The view model finishes initializing before base.OnAppearing runs.
        await _patientBeneficiaireViewModel.Initialize();
        base.OnAppearing();
    }

    private async void DecreaseBirthdateCenturyButton_OnClicked(object? sender, EventArgs e)
    {
        _patientBeneficiaireViewModel.BeneficiaireViewModel.BirthDateCentury -= 100;
        await AnimationHelper.TapButtonAnimation(sender);
        DisableCenturyButton();
    }

    private async void IncreaseBirthdateCenturyButton_OnClicked(object? sender, EventArgs e)
    {
        _patientBeneficiaireViewModel.BeneficiaireViewModel.BirthDateCentury += 100;
        await AnimationHelper.TapButtonAnimation(sender);
        DisableCenturyButton();
    }

    private void DisableCenturyButton()
    {
        // The buttons are never both enabled: at 1900 only Increase is enabled, and at 2000 or
        // above only Decrease is.
        if (_patientBeneficiaireViewModel.BeneficiaireViewModel.BirthDateCentury < 2000)
        {
            DecreaseBirthdateCenturyButton.IsEnabled = false;
            IncreaseBirthdateCenturyButton.IsEnabled = true;
        }
        else
        {
            DecreaseBirthdateCenturyButton.IsEnabled = true;
            IncreaseBirthdateCenturyButton.IsEnabled = false;
        }
    }

    private async void ValidateButton_OnClicked(object? sender, EventArgs e)
    {
        // If the update returns false, the popup stays open so the user can correct the input.
        if (await _patientBeneficiaireViewModel.UpdatePatientBillingInfo())
        {
            await Navigation.PopModalAsync();
        }
    }
}
