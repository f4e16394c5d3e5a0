/*
 * Shows the upload list by binding the page directly to an UploadService resolved from the
 * container, and refreshes that service each time the page appears. Button handlers play a tap
 * animation, then open a new-document page for the optional patient, go back, clear the list or
 * retry uploads.
 */
using System;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.Helpers;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels.Documents;
using Mobile.Core.Helpers;

namespace LannoTix.Core.Views.Xaml.Documents;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CurrentUploadsView : ContentPage
{
    /// <summary>
    /// Null when the page is not tied to a patient; passed unchanged to NewDocumentView.
    /// </summary>
    private readonly int? _patientId;
    private readonly UploadService _uploadService;

    public CurrentUploadsView(int? patientId = null)
    {
        _patientId = patientId;
        InitializeComponent();

        _uploadService = MobileUnity.Resolve<UploadService>();
        BindingContext = _uploadService;
    }
    
    protected override async void OnAppearing()
    {
        // Awaited first, so base.OnAppearing runs only after the service has initialized.
        await _uploadService.Initialize();
        
        base.OnAppearing();
    }

    private async void NewDocument_OnTapped(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await Navigation.PushAsync(new NewDocumentView(true, _patientId));
    }
    
    private async void BackButton_OnClicked(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await Navigation.PopAsync();
    }

    private async void Retry_OnClicked(object? sender, EventArgs e)
    {
        // The tapped element's binding context must be an UploadFileViewModel, or the cast throws.
        var viewModel = (UploadFileViewModel)((VisualElement)sender!).BindingContext;
        await _uploadService.Retry(viewModel);
    }

    private async void CleanButton_OnClicked(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        _uploadService.Clean();
    }
    
    private async void RetryAll_OnClicked(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        // Calling Retry without an argument retries every upload.
        await _uploadService.Retry();
    }
}
