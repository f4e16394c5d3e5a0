/*
 * Shows a patient's details page and routes its buttons to mail, maps and other patient pages. A
 * PatientViewModel arrives through SetViewModel, which stores the patient id. Only when the view
 * was built with load set does it also become the BindingContext, and the same flag lets
 * OnAppearing run the model's Initialize. Handlers read the patient either from _patientId or from
 * the BindingContext, so both must be set before those buttons are tapped.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.ViewModels.Patients;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Views.AwesomeV6;
using System;

namespace LannoTix.Core.Views.Xaml.PatientViews;

public partial class PatientDetailsView
{
    /// <summary>
    /// Stays 0 until SetViewModel runs; the edit, appointment and new-document handlers pass it as
    /// is.
    /// </summary>
    int  _patientId;
    /// <summary>
    /// Set only by the bool constructor, so the parameterless one leaves it false and then
    /// SetViewModel never binds and OnAppearing never initializes.
    /// </summary>
    readonly bool _load;
    private PatientViewModel _patientViewModel;

    public PatientDetailsView()
    {
        InitializeComponent();

        IconImageSource = new AwesomeFontImage(AwesomeCharV6.FA_User);

        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            SummaryButton.WidthRequest = ButtonWidthRequest;
            EmailButton.WidthRequest = ButtonWidthRequest;
            AddressButton.WidthRequest = ButtonWidthRequest;
        }
    }

    public PatientDetailsView(bool load):this()
    {
    	_load = load;
    }

    protected override async void OnAppearing()
    {
	    // Initialize is awaited first, so base.OnAppearing runs after loading; nothing loads if
	    // SetViewModel was never called.
	    if (_load && _patientViewModel != null)
	    {
		    await _patientViewModel.Initialize();
	    }
	    base.OnAppearing();
    }

    #region Event handlers

    async void EmailButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);

        // Each step is null-conditional, so a missing context, relation or patient gives null and,
        // like an empty address, opens no mail.
        var emailAddress=((PatientViewModel)BindingContext)?.Relation?.Patient?.MailAddress;
        if (!string.IsNullOrEmpty(emailAddress))
        {
            MobileUnity.Resolve<IDeviceApi>().Mail(emailAddress, string.Empty, string.Empty, false);
        }
    }

    async void SummaryButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        var patientViewModel = (PatientViewModel)BindingContext;
        await Navigation.PushAsync(new PatientMailSummaryView(patientViewModel.PatientId,patientViewModel.PatientName));
    }

    
    void AddressButton_OnClicked(object sender, EventArgs e)
    {
        var patient = ((PatientViewModel)BindingContext)?.Relation?.Patient;
        if (patient==null)
        {
            return;
        }

        // Parts are joined with single spaces, e.g. Address 'Main 5', Zipcode '1000', City 'Town'
        // gives 'Main 5 1000 Town'; a null part leaves an empty slot. The same text goes to both
        // Map arguments.
        var patientAddress = $"{patient.Address} {patient.Zipcode} {patient.City}";
        MobileUnity.Resolve<IDeviceApi>().Map(patientAddress,patientAddress);
    }
    
    public void SetViewModel(PatientViewModel patientViewModel)
    {
	    _patientViewModel = patientViewModel;

	    if (_load)
	    {
            BindingContext = _patientViewModel;
	    }
        
        // The id is copied even when load is false, so the id-based handlers still get it without
        // binding.
        _patientId = patientViewModel.PatientId;
    }

    async void Modify_OnClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new PatientEditView(_patientId));
    }

    async void NewAppointment_OnClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new AppointmentViews.NewAppointment(_patientId, false));
    }

    async void ViewDocumentsButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        var patientViewModel = (PatientViewModel)BindingContext;
        await Navigation.PushAsync(new Documents.DocumentsView(patientViewModel.PatientId));
    }

    async void TakePhotoActionButton_OnClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new Documents.NewDocumentView(false, _patientId, null, Documents.NewDocumentAction.TakePhoto));
    }

    async void PickPhotoActionButton_OnClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new Documents.NewDocumentView(false, _patientId, null, Documents.NewDocumentAction.PickPhoto));
    }

    async void PickFileActionButton_OnClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new Documents.NewDocumentView(false, _patientId, null, Documents.NewDocumentAction.Document));
    }

    async void ViewNotesButton_OnClicked(object sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        var patientViewModel = (PatientViewModel)BindingContext;
        await Navigation.PushAsync(new Notes.NotesListView(patientViewModel.PatientId));
    }

    async void NewNoteButton_OnClicked(object sender, EventArgs e)
    {
        var patientViewModel = (PatientViewModel)BindingContext;
        await Navigation.PushAsync(new Notes.CreateOrUpdateNoteView(patientViewModel.PatientId));
    }


    async void PhonePanel_OnLoadAppointments(object sender, EventArgs e)
    {
        // The direct cast expects BindingContext to hold a PatientViewModel.
        var viewModel = (PatientViewModel)BindingContext;
        await viewModel.LoadAppointmentsAsync();
    }
    #endregion

}
