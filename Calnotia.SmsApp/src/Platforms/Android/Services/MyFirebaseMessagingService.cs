/*
 * Handles Firebase Cloud Messaging callbacks. A new registration token is saved and sent through
 * PushTokenService. An incoming message is shown in the message box of the top-most view model of
 * the main navigation stack, then announced with a sound chosen by its channel.
 */
using Android.App;
using Android.Media;
using Firebase.Messaging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels;
using Application = Microsoft.Maui.Controls.Application;
using Uri = Android.Net.Uri;

namespace Calnotia.SmsApp.Platforms.Android.Services;

/// <summary>
/// Service for Firebase messaging
/// </summary>
[Service(Name = "Calnotia.SmsApp.Services.MyFirebaseMessagingService", Exported = true)]
[IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
class MyFirebaseMessagingService : FirebaseMessagingService
{
    // May run in a process started only for this callback, so services and GlobalSettings are set
    // up first when no settings exist yet.
    public override async void OnNewToken(string p0)
    {
        base.OnNewToken(p0);

        if (GlobalSettings.Current == null)
        {
            MainActivity.RegisterServices();
            GlobalSettings.Initialize(true);
        }

        await PushTokenService.SaveAndSendToken(p0).ConfigureAwait(false);
    }

    public override void OnMessageReceived(RemoteMessage? remoteMessage)
    {
        base.OnMessageReceived(remoteMessage);

        // The message data is wrapped here, but when no NavigationPage or no matching view model
        // is found below, the message is dropped and no sound plays.
        var pushData = new PushNotificationDataModel(remoteMessage!.Data);

        var mainPage = Application.Current?.MainPage;

        if (mainPage == null)
            return;

        if (mainPage is not NavigationPage navigationPage)
            return;

        // Returns early when no page in the stack has a ViewModelBase binding context.
        if (navigationPage.Navigation.NavigationStack.LastOrDefault(x => x.BindingContext is ViewModelBase)?.BindingContext is not ViewModelBase
            currentViewModel)
            return;

        // The view model used belongs to the last matching page in the stack, the one nearest the
        // top.
        currentViewModel.MessageBox.SetMessage(pushData);
        PlaySound(pushData);
    }

    private static void PlaySound(PushNotificationDataModel pushData)
    {
        var resourceId = ChannelSound(pushData);

        // The player is released once playback completes.
        var playtone =  MediaPlayer.Create(Platform.AppContext, Uri.Parse($@"android.resource://{Platform.AppContext.PackageName}/{resourceId}"));
        
        playtone!.Completion += (_, _) => playtone.Release();
        playtone.Start();
    }

    // Falls back to the default raw sound when the message has no channel id, or when no entry in
    // MainActivity.ChannelInfos has that id.
    private static int ChannelSound(PushNotificationDataModel pushData)
    {
        if (string.IsNullOrEmpty(pushData.ChannelId))
            return Resource.Raw.ocasyssmssound;

        return MainActivity.ChannelInfos.FirstOrDefault(x => x.Id == pushData.ChannelId)?.ResourceId ??
               Resource.Raw.ocasyssmssound;
    }
}
