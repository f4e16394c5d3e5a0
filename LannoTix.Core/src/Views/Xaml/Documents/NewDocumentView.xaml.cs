/*
 * Code-behind for the page that creates a new document, forwarding button taps and an optional
 * start action to the NewDocumentViewModel taken from the XAML binding context. On first
 * appearance it runs the requested photo, gallery or file step, then initializes the view model
 * with the patient id and shared files. One shared _tapLock flag keeps the button handlers from
 * overlapping. After a successful send, PopPage either pops back or opens the uploads list and
 * removes every NewDocumentView from the navigation stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Resources;
using LannoTix.Core.ViewModels.Documents;
using LannoTix.Core.Views.UserControls;
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;

namespace LannoTix.Core.Views.Xaml.Documents;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class NewDocumentView
{
    readonly bool _isFromUpload;
    private readonly NewDocumentViewModel _newDocumentViewModel;
    private readonly int? _patientId;
    /// <summary>
    /// Set on the first OnAppearing so later appearances of the page do not rerun the start action
    /// or initialization.
    /// </summary>
    bool _isInitialized;
    /// <summary>
    /// Shared by all button handlers; while it is true further taps are ignored, so only one action
    /// runs at a time.
    /// </summary>
    bool _tapLock;
    List<string> _sharedFiles;
    private readonly NewDocumentAction _action;
    
    public NewDocumentView(bool isFromUpload, int? patientId = null, List<string> sharedFiles = null, NewDocumentAction action = NewDocumentAction.None)
    {
        _sharedFiles = sharedFiles;
        _patientId = patientId;
        _action = action;
        _isFromUpload = isFromUpload;
        InitializeComponent();
        // The view model comes from the BindingContext built by the XAML, so this cast must follow
        // InitializeComponent.
        _newDocumentViewModel = (NewDocumentViewModel)BindingContext;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        if (_isInitialized)
            return;
        _isInitialized = true;
        // The chosen start action is awaited to completion before Initialize is called.
        switch (_action)
        {
            case NewDocumentAction.TakePhoto:
                await _newDocumentViewModel.TakePhoto();
                break;
            case NewDocumentAction.PickPhoto:
                await _newDocumentViewModel.PickPhoto();
                break;
            case NewDocumentAction.Document:
                await _newDocumentViewModel.PickFile();
                break;
            default:
                // Any enum value not listed throws here; None just falls through to
                // initialization.
                throw new ArgumentOutOfRangeException();
            case NewDocumentAction.None:
                break;
        }
        await _newDocumentViewModel.Initialize(_patientId, _sharedFiles);
    }
    
    

    private async void TakePhoto_OnClicked(object sender, EventArgs e)
    {
        if (_tapLock)
            return;
        _tapLock = true;
        await AnimationHelper.TapButtonAnimation(sender);
        await _newDocumentViewModel.TakePhoto();
        _tapLock = false;
    }

    private async void PickPhoto_OnClicked(object sender, EventArgs e)
    {
        if (_tapLock)
            return;
        _tapLock = true;
        await AnimationHelper.TapButtonAnimation(sender);
        await _newDocumentViewModel.PickPhoto();
        _tapLock = false;
    }

    private async void PickFile_OnClicked(object sender, EventArgs e)
    {
        if (_tapLock)
            return;
        _tapLock = true;
        await AnimationHelper.TapButtonAnimation(sender);
        await _newDocumentViewModel.PickFile();
        _tapLock = false;
    }

    private async void SendButton_OnClicked(object sender, EventArgs e)
    {
        if (_tapLock)
            return;
        _tapLock = true;
        try
        {
            await AnimationHelper.TapButtonAnimation(sender);
            // A false result leaves the user on this page without navigating, and the finally
            // block still releases the lock.
            if (!await _newDocumentViewModel.Send())
                return;
            await PopPage();
        }
        finally
        {
            _tapLock = false;
        }
    }
    
    private async void SendLaterButton_OnClicked(object sender, EventArgs e)
    {
        if (_tapLock)
            return;
        _tapLock = true;
        try
        {
            await AnimationHelper.TapButtonAnimation(sender);
            if (!await _newDocumentViewModel.SendLater())
                return;
            await PopPage();
        }
        finally
        {
            _tapLock = false;
        }
    }

    private async Task PopPage()
    {
        if (_isFromUpload)
        {
            await Navigation.PopAsync();
        }
        else
        {
            // Passes the selected patient's id, or null when no patient is selected.
            await Navigation.PushAsync(new CurrentUploadsView(_newDocumentViewModel.SelectPatient.SelectedPatient?.Id));

            // Reverse().ToList() copies the stack first because RemovePage changes NavigationStack
            // during the loop; this removes the current page and any earlier NewDocumentView,
            // leaving CurrentUploadsView on top.
            foreach (var page in Navigation.NavigationStack.Reverse().ToList())
            {
                if (page is NewDocumentView)
                {
                    Navigation.RemovePage(page);
                }
            }
        }
        
    }
}
