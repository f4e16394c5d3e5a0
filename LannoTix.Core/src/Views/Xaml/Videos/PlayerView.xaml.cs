/*
 * Plays a video from a URL in a CommunityToolkit MediaElement and keeps the device screen awake
 * while the page is shown. The constructor wires the source, title and failure logging. Appearing
 * and disappearing switch the screen lock, and unloading disconnects the player's handler.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using LannoTix.Core.Helpers;
using Microsoft.Maui.Devices;

namespace LannoTix.Core.Views.Xaml.Videos
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlayerView
    {
        public PlayerView(string url, string title)
        {
            Title = title;
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                NavigationPage.SetHasNavigationBar(this, false);
            }

            // The MediaElement field is created from the XAML here, so every MediaElement line
            // must stay after this call.
            InitializeComponent();

            // A relative or malformed url makes the Uri constructor throw, so the page is never
            // built.
            MediaElement.Source = new Uri(url);
            MediaElement.MetadataTitle = title;

            // The handler only logs the failure through LogHelper and shows nothing to the user.
            MediaElement.MediaFailed += MediaElementOnMediaFailed;
        }

        private async void MediaElementOnMediaFailed(object sender, CommunityToolkit.Maui.Core.Primitives.MediaFailedEventArgs e)
        {
            await LogHelper.ReportErrorOrSave(new Exception("MediaElementException "+e.ErrorMessage));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // On every platform except WinUI, the screen-on flag is set here and cleared in
            // OnDisappearing.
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
            await AnimationHelper.TapButtonAnimation(sender);

            await Navigation.PopAsync();
        }

        private void ContentPage_Unloaded(object sender, EventArgs e)
        {
            // When the page leaves the visual tree, this detaches the native player. The null
            // check covers a handler that is already gone.
            MediaElement.Handler?.DisconnectHandler();
        }
    }
}
