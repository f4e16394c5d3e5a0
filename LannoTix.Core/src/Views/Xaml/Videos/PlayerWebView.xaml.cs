/*
 * Plays a video by putting its URL into an HTML5 video tag shown in a WebView. The navigation bar
 * is hidden on every platform. Outside WinUI the screen stays awake while the page is visible.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using LannoTix.Core.Helpers;

namespace LannoTix.Core.Views.Xaml.Videos;

public partial class PlayerWebView
{
    public PlayerWebView(string url, string title)
    {
        Title = title;
        NavigationPage.SetHasNavigationBar(this, false);

        InitializeComponent();

         // The url is placed verbatim in the single-quoted src, and the source is declared as MP4.
         // The autoplay attribute starts playback on load, and controls adds the browser's player
         // bar.
         var htmlContent = $@"
                <!DOCTYPE html>
                <html>
                <body>
                    <video autoplay width='100%' height='100%' controls>
                        <source src='{url}' type='video/mp4'>
                        Your browser does not support the video tag.
                    </video>
                </body>
                </html>";

        // An HtmlWebViewSource renders the string directly instead of navigating to a page.
        WebView.Source = new HtmlWebViewSource { Html = htmlContent };
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();

        if (DeviceInfo.Platform != DevicePlatform.WinUI)
        {
            DeviceDisplay.KeepScreenOn = true;
        }
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();

        if (DeviceInfo.Platform != DevicePlatform.WinUI)
        {
            DeviceDisplay.KeepScreenOn = false;
        }
    }

    private async void CloseButton_OnClicked(object sender, EventArgs e)
    {
        // The animation is awaited first so the tap feedback finishes before the page is popped.
        await AnimationHelper.TapButtonAnimation(sender);

        await Navigation.PopAsync();
    }
}
