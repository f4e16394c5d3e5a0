/*
 * Page that shows one document's details. The constructor keeps the document id, takes the view
 * model from the binding context and listens for its property changes. Each time the page appears,
 * the view model is initialized with that id. A new FileViewModel triggers an icon refresh. Button
 * handlers send the user to editing, downloading, viewing, or local or remote deletion.
 */
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Documents;

namespace LannoTix.Core.Views.Xaml.Documents;

public partial class DocumentDetailsView : ContentPage
{
    private readonly int _documentId;
    private readonly DocumentDetailsViewModel _documentDetailsViewModel;

    public DocumentDetailsView(int documentId)
    {
        _documentId = documentId;
        InitializeComponent();
        // The cast reads BindingContext only after InitializeComponent has run; a context of
        // another type throws InvalidCastException here.
        _documentDetailsViewModel = (DocumentDetailsViewModel)BindingContext;
        _documentDetailsViewModel.PropertyChanged += DocumentDetailsViewModelOnPropertyChanged;
    }

    private void DocumentDetailsViewModelOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(DocumentDetailsViewModel.FileViewModel))
        {
            SetInfoIcon();
        }
    }

    private void SetInfoIcon()
    {
        try
        {
            // A file type missing from the dictionary raises KeyNotFoundException, and the catch
            // then shows the Unknow icon instead.
            AwesomeLabelV6.Icon = Dictionaries.FileIcons[_documentDetailsViewModel.FileViewModel.File.FileType];
        }
        catch (KeyNotFoundException )
        {
            AwesomeLabelV6.Icon = Dictionaries.FileIcons[FileType.Unknow];
        }
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // This runs on every appearance, so coming back from the edit page reloads the document
        // with the same id.
        await _documentDetailsViewModel.Initialize(_documentId);
    }

    private async void Edit_OnClicked(object sender, System.EventArgs e)
    {
        await Navigation.PushAsync(new UpdateDocumentInfoView(_documentId));
    }

    private async void Download_OnClicked(object sender, System.EventArgs e)
    {
        await _documentDetailsViewModel.FileViewModel.Download();
    }

    private async void Visualize_OnClicked(object sender, System.EventArgs e)
    {
        await _documentDetailsViewModel.FileViewModel.VisualizeOrDownload();
    }

    private async void Delete_OnClicked(object sender, System.EventArgs e)
    {
        string localDeleteAction = "uniquement sur cet appareil";

        string remoteDeleteAction =  "définitivement du compte";
        var action = await DisplayActionSheet("Supprimer le fichier...", "Annuler", null, localDeleteAction,
            remoteDeleteAction);

        // The result is compared with the same strings passed to the sheet; Annuler or a dismissal
        // matches neither, so nothing is deleted.
        if (action == localDeleteAction)
        {
            await _documentDetailsViewModel.DeleteLocally();
        }
        else if (action == remoteDeleteAction)
        {
            var deleted = await _documentDetailsViewModel.DeleteRemote();
            if (deleted)
            {
                // Only a successful remote delete closes the page; a local delete leaves it open.
                await Navigation.PopAsync(); 
            }
        }
       
    }

    private async void IconTapGestureRecognizer_OnTapped(object sender, System.EventArgs e)
    {
        // The tap animation finishes before the file is opened.
        await AnimationHelper.TapButtonAnimation(sender);
        await _documentDetailsViewModel.FileViewModel.VisualizeOrDownload();
    }
}
