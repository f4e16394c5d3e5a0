/*
 * Code-behind for a documents page, scoped to one patient or to none, that passes every action to
 * a DocumentsViewModel taken from the XAML binding context. It handles sorting, downloading,
 * selection, local and remote deletion, opening a document and creating a new one. The sort,
 * local-delete and remote-delete handlers share one flag, so only one of them runs at a time. Each
 * time the page appears, it reloads the view model.
 */
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels.Documents;
using LannoTix.Core.Views.UserControls;

namespace LannoTix.Core.Views.Xaml.Documents;

public partial class DocumentsView
{
    /// <summary>
    /// Stays 0 with the parameterless constructor; NewDocument_OnTapped treats only positive values
    /// as a patient.
    /// </summary>
    private readonly int _patientId;
    /// <summary>
    /// Cast from BindingContext after InitializeComponent, so the XAML must set a
    /// DocumentsViewModel or construction throws.
    /// </summary>
    private readonly DocumentsViewModel _documentsViewModel;
    /// <summary>
    /// While one guarded handler awaits, taps on any guarded button return at once; finally resets
    /// it even when the awaited call throws.
    /// </summary>
    private bool _lock;
    private bool _initialized;

    public DocumentsView()
    {
        InitializeComponent();
        _documentsViewModel = (DocumentsViewModel)BindingContext;
    }

    public DocumentsView(int patientId):this()
    {
        _patientId = patientId;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // Later appearances, such as returning from a pushed page, reload and also clear
        // UploadService.HasNewUpload, which the first appearance leaves untouched.
        if (_initialized)
        {
            await _documentsViewModel.Initialize(_patientId);
            UploadService.HasNewUpload = false;
            return;
        }

        _initialized = true;

        // Reads UserSettings.Current before the first load and discards the value.
        _ = UserSettings.Current;
        await _documentsViewModel.Initialize(_patientId);
    }

    private void ListView_OnItemSelected(object? sender, SelectedItemChangedEventArgs e)
    {
    }
    
    private async void OrderButton_OnClicked(object? sender, EventArgs e)
    {
        if (_lock) return;
        _lock = true;
        
        try
        {
            await AnimationHelper.TapButtonAnimation(sender);
            await Navigation.PushModalAsync(new PickerView(_documentsViewModel.SortPicker));
        }
        finally
        {
            _lock = false;
        }
    }
    
    private async void DownloadAllButton_OnClicked(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        
        await _documentsViewModel.DownloadAll();
    }

    private void FileItemView_OnSelectionChanged(object? sender, FileViewModel e)
    {
        _documentsViewModel.UpdateSelection();
    }

    private async void FileItemView_OnOpen(object? sender, FileViewModel e)
    {
        await Navigation.PushAsync(new DocumentDetailsView(e.File.Id));
    }

    private void CancelDeletion_OnClicked(object? sender, EventArgs e)
    {
        _documentsViewModel.CancelSelection();
    }

    private async void DeleteLocalButton_OnClicked(object? sender, EventArgs e)
    {
        if (_lock) return;
        _lock = true;

        try
        {
            await AnimationHelper.TapButtonAnimation(sender);

            await _documentsViewModel.DeleteLocally();
        }
        finally
        {
            _lock = false;
        }
    }

    private async void DeleteRemoteButton_OnClicked(object? sender, EventArgs e)
    {
        if (_lock) return;
        _lock = true;

        try
        {
            await AnimationHelper.TapButtonAnimation(sender);

            // Remote deletion runs only if the user picks the confirm button.
            if (await DisplayAlert("Suppression", "Vous êtes sur le point de supprimer définitivement vos fichiers de votre compte MonRdvKiné.", "Continuer", "Annuler"))
                await _documentsViewModel.DeleteRemote();
        }
        finally
        {
            _lock = false;
        }
    }

    private async void NewDocument_OnTapped(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);

        // With DocumentsView(), _patientId is 0, so the one-argument NewDocumentView constructor
        // is used.
        if (_patientId > 0)
        {
            await Navigation.PushAsync(new NewDocumentView(false, _patientId));
        }
        else
        {
            await Navigation.PushAsync(new NewDocumentView(false));
        }
    }
}
