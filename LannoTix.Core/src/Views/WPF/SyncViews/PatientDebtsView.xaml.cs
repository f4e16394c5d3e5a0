/*
 * Shows the patients still to be billed and hands all work to the view model that the XAML sets as
 * binding context. Only the first appearance initializes it. The picker refilters the list, and
 * the buttons refresh data or upload files.
 */
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.ViewModels.Sync;

namespace LannoTix.Core.Views.WPF.SyncViews;

public partial class PatientDebtsView : IWrappedView
{
    private readonly PatientDebtsViewModel _patientDebtsViewModel;
    private bool _isInitialized;
    private ContentPageBase? _parentPage;
    public string Title => "Patients à facturer";

    public PatientDebtsView()
    {
        InitializeComponent();
        // The binding context must be a PatientDebtsViewModel, or this cast throws.
        _patientDebtsViewModel = (PatientDebtsViewModel)BindingContext;
    }

    public async Task OnAppearing()
    {
        if (_isInitialized)
            return;

        // The flag is set before the await, so an OnAppearing call made while initialization runs
        // returns early.
        _isInitialized = true;
        await _patientDebtsViewModel.Initialize();
    }

    public Task OnDisappearing()
    {
        return Task.CompletedTask;
    }

    #region Parent Page

    public ContentPageBase? ParentPage
    {
        get => _parentPage;
        set
        {
            // Assigning the same page again raises no change notification.
            if (Equals(_parentPage, value)) return;
            _parentPage = value;
            OnPropertyChanged();
        }
    }

    #endregion

    private void Picker_OnSelectedIndexChanged(object? sender, EventArgs e)
    {
        _patientDebtsViewModel?.FilterPatientDebts();
    }

    private async void RefreshButton_OnClicked(object? sender, EventArgs e)
    {
        await _patientDebtsViewModel.Refresh();
    }

    private async void UploadDataFilesButton_OnClicked(object? sender, EventArgs e)
    {
        await _patientDebtsViewModel.UploadViewModel.Upload();
    }
}
