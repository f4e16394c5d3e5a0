/*
 * Code-behind for a page that edits one document's info. The constructor takes the view model from
 * the XAML binding context and listens for its property changes. Each time the page appears, the
 * view model loads the document. Replacing the view model's FileViewModel sets the file icon. The
 * back button pops the page, and the update button pops it only after a successful update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Documents;

namespace LannoTix.Core.Views.Xaml.Documents;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UpdateDocumentInfoView
{
    private readonly int _documentId;
    private bool _tapLock;
    private readonly UpdateDocumentInfoViewModel _updateDocumentInfoViewModel;

    public UpdateDocumentInfoView(int documentId)
    {
        _documentId = documentId;
        InitializeComponent();
        // InitializeComponent must run first, because the XAML sets the BindingContext that this
        // cast reads.
        _updateDocumentInfoViewModel = (UpdateDocumentInfoViewModel)BindingContext;
        _updateDocumentInfoViewModel.PropertyChanged += DocumentDetailsViewModelOnPropertyChanged;
    }
    
    private void DocumentDetailsViewModelOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // The icon is refreshed only when the whole FileViewModel is replaced, not when its inner
        // values change.
        if(e.PropertyName == "FileViewModel")
            SetInfoIcon();
    }
    
    protected override async void OnAppearing()
    {
        await _updateDocumentInfoViewModel.Initialize(_documentId);
        base.OnAppearing();     
    }
    
    private void SetInfoIcon()
    {
        try
        {
            // A file type with no entry in FileIcons throws KeyNotFoundException, which falls
            // through to the "Unknow" icon.
            AwesomeLabelV6.Icon = Dictionaries.FileIcons[_updateDocumentInfoViewModel.FileViewModel.File.FileType];
        }
        catch (KeyNotFoundException)
        {
            AwesomeLabelV6.Icon = Dictionaries.FileIcons[FileType.Unknow];
        }
    }
    
    private async void Back_OnClicked(object? sender, EventArgs e)
    {
        // The tap lock drops repeated taps until both the animation and the pop have finished.
        if (_tapLock)
            return;
        
        _tapLock = true;
        await AnimationHelper.TapButtonAnimation(sender);
        await Navigation.PopAsync();
        _tapLock = false;
    }

    private async void UpdateButton_OnClicked(object? sender, EventArgs e)
    {
        // The page stays open when Update returns false.
        if (await _updateDocumentInfoViewModel.Update())
        {
            await Navigation.PopAsync();
        }
        
    }
}
