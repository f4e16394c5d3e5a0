/*
 * Home page code-behind that shows a landing image and logo and sends each tapped item to its
 * section. Every handler first awaits the tap animation on the sender, then pushes the target page
 * onto the navigation stack. Logout is the exception: it replaces the main page with the login
 * view after the view model logs out. Each time the page appears, the upload service is told to
 * restart its uploads.
 */
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Materials;
using LannoTix.Core.Extensions;
using LannoTix.Core.Helpers;
using LannoTix.Core.Interfaces.Sync;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels;

using LannoTix.Core.Views.WPF.Parameters;
using LannoTix.Core.Views.Xaml.Agenda;
using LannoTix.Core.Views.Xaml.Login;
using LannoTix.Core.Views.Xaml.PatientsView;
using LannoTix.Core.Views.Xaml.Videos;
using LannoTix.Core.Views.WPF.SyncViews;

using SkiaSharp;
using System;
using System.Diagnostics.CodeAnalysis;
using Mobile.Core.Helpers;
using LannoTix.Core.Views.Utils;

namespace LannoTix.Core.Views.WPF.HomeView;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WpfHomeView : ContentPage
{
    private static readonly string BackgroundResource = "landing.jpg";
    private static readonly string LogoResource = "logo.png";

    public WpfHomeView()
    {
        // Header cachée
        NavigationPage.SetHasNavigationBar(this, false);
        // Must run before the image sources are set, because BackgroundImage and LogoImage are
        // created from the XAML here.
        InitializeComponent();
        
        BackgroundImage.Source = LocalImageSource.FromFile(BackgroundResource);
        LogoImage.Source = LocalImageSource.FromFile(LogoResource);
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Runs on every appearance, including returns from pushed pages, not only on first
        // display.
        MobileUnity.Resolve<IUploadDataFilesService>()
            .RestartUpload();
    }

    private async void NavigateToPatientSync(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await Navigation.PushAsync(new SyncView());
    }
    
    private async void NavigateToVideos_OnTapped(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        var videoListView = new VideoListView();
        await Navigation.PushAsync(videoListView);
    } 
    
    private async void NavigateToAgenda_OnTapped(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        var view = new AgendaViewV2();
        await Navigation.PushAsync(view);
    }
    
    private async void NavigateToParameters_OnTapped(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        var view = new WpfParametersView();
        await Navigation.PushAsync(view);
    }
    
    private async void Logout_OnTapped(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);

        // Awaited before the page swap, so the login page is set only after logout completes.
        await HomeViewModel.Logout();
        
        // Replaces the main page through NavigationService instead of pushing onto this page's
        // navigation stack.
        NavigationService.SetMainPage(new LoginView());
    }
    
    private async void NavigateToPatients_OnTapped(object? sender, EventArgs e)
    {
        await AnimationHelper.TapButtonAnimation(sender);
        await Navigation.PushAsync(new PatientsTabbedView());
    }
    
}
