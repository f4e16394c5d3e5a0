/*
 * Offers the user a newer app version. On appearing, it initializes its view model, and if that
 * returns false and the page was not forced, it goes straight to the home page with the push data
 * and shared files it was given. The home button takes the same route. The update button opens a
 * download page chosen by the app type reported by the resolved IAppLocalInfo.
 */
using LannoTix.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.Services;
using LannoTix.Core.ViewModels;
using LannoTix.Core.Views.PagesBase;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;

namespace LannoTix.Core.Views.Xaml;

public partial class NewVersionView : ContentPage
{
    private readonly NewVersionViewModel _newVersionViewModel;
    private readonly PushNotificationDataModel _pushData;
    private List<string>? _sharedFiles;
    private readonly bool _force;

    public NewVersionView(PushNotificationDataModel pushData, List<string>? sharedFiles, bool force = false)
    {
        _force = force;
        _sharedFiles = sharedFiles;
        _pushData = pushData;
        InitializeComponent();
        // The view model comes from the BindingContext that InitializeComponent sets, so this cast
        // must run after that call.
        _newVersionViewModel = (NewVersionViewModel)BindingContext;
    }

    protected override async void OnAppearing()
    {
        // When forced, the page stays even if Initialize returns false.
        if (await _newVersionViewModel.Initialize() == false && _force == false)
        {
            await NavigationService.ToHomePage(_pushData, _sharedFiles);
        }

        base.OnAppearing();
    }

    private async void HomeButton_OnClicked(object? sender, EventArgs e)
    {
        await NavigationService.ToHomePage(_pushData, _sharedFiles);
    }

    private async void UpdateButton_OnClicked(object? sender, EventArgs e)
    {
        IAppLocalInfo appLocalInfo = MobileUnity.Resolve<IAppLocalInfo>();
        IDeviceApi deviceApi = MobileUnity.Resolve<IDeviceApi>();

        switch (appLocalInfo.AppType)
        {
            case AppType.PhysicianIos:
            case AppType.PhysicianAndroid:
                await deviceApi.OpenUrl("https://appointments.example/Applications/AgendaPraticien#download");
                break;
            case AppType.PhysicianAndroidSms:
                await deviceApi.OpenUrl("https://appointments.example/Applications/RappelsSms#download");
                break;
            case AppType.None:
                break;
            default:
                // Any app type not listed above throws; None does nothing.
                throw new ArgumentOutOfRangeException();
        }
    }
}
