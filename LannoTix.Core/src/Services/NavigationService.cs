/*
 * Owns the app's root page: it swaps Application.Current.MainPage and keeps the root
 * NavigationPageBase in _currentMainPage, which ShowAlert and the startup pushes use. ToHomePage
 * is the startup path. It may stop at an SMS permission screen. Otherwise it shows the home view,
 * then pushes a settings or SMS information page on top when setup is incomplete. SetMainPage
 * clears the stored root, and after that ShowAlert shows nothing.
 */
using Microsoft.Maui.Devices;
using LannoTix.Core.Helpers;
using LannoTix.Core.Models.Api.Push;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Views.Xaml;
using LannoTix.Core.Views.Xaml.HomeView;
using LannoTix.Core.Views.Xaml.SMS;
using LannoTix.Core.Views.WPF.Parameters;
using Mobile.Core.Helpers;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Views.Xaml.Parameters;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;

namespace LannoTix.Core.Services
{
    static class NavigationService
    {
        /// <summary>
        /// Set by SetMainNavigationPage and ToHomePage, and cleared by SetMainPage.
        /// </summary>
        private static NavigationPage _currentMainPage;

        
        public static void SetMainNavigationPage(Page page)
        {
            _currentMainPage = new NavigationPageBase(page);
            Application.Current.MainPage = _currentMainPage;
        }
        
        public static void SetMainPage(Page page)
        {
            _currentMainPage = null;
            Application.Current.MainPage = page;
        }

        /// <summary>
        /// When sharedFiles is non-null, the home view is built from it alone and pushData is not
        /// passed on.
        /// </summary>
        public static async Task ToHomePage(PushNotificationDataModel pushData, List<string> sharedFiles, bool ignorePermission = false, bool isNewVersion = false)
        {
            // Vérification sur Android si l'app par défaut est installée
            if (AppConfigMobile.IsSmsApp && !ignorePermission)
            {
                var service = MobileUnity.Resolve<IDeviceSmsService>();

                var hasPhoneStatePermission = service.HasReadPhoneStatePermission();
                var smsPermissionStatus = await Permissions.CheckStatusAsync<Permissions.Sms>();
                var canScheduleExactAlarms = service.CanScheduleExactAlarms();
                // ignorePermission skips this gate. If any one of SMS permission, phone state
                // permission or exact alarm scheduling is missing, the permission screen is shown
                // instead of home and _currentMainPage is left unchanged.
                if (smsPermissionStatus != PermissionStatus.Granted || !hasPhoneStatePermission || !canScheduleExactAlarms)
                {
                    Application.Current.MainPage = new PageWrapper<SmsPermissionCheckView>(new SmsPermissionCheckView(pushData));
                    return;
                }
            }
            // ----
            
            _currentMainPage = sharedFiles == null
                ? new NavigationPageBase(new HomeView(pushData))
                : new NavigationPageBase(new HomeView(sharedFiles));
            Application.Current.MainPage = _currentMainPage;

            // These pages are pushed over the home view, so backing out returns to it. An
            // unconfigured app gets the phone settings page on phones and the other settings page
            // on any other idiom. The SMS notice is considered only once configuration is done.
            if (!UserSettings.Current.HasConfiguredApplication)
            {
                if (DeviceInfo.Idiom == DeviceIdiom.Phone)
                    await _currentMainPage.Navigation.PushAsync(new ParametersView(isNewVersion));
                else
                    await _currentMainPage.Navigation.PushAsync(new WpfParametersView());
            }
            else if (!UserSettings.Current.HasSeenSmsWarning && DeviceInfo.Platform == DevicePlatform.Android && AppConfigMobile.IsNotSmsApp)
            {
                await _currentMainPage.Navigation.PushAsync(new SmsAppInformation(true));            
            }
        }

        public static async Task<bool> ShowAlert(string title, string message, string accept, string cancel)
        {
            // Without a navigation root the alert is not shown and the result is false, as if
            // cancelled.
            if (_currentMainPage == null)
                return await Task.FromResult(false);

            return await _currentMainPage.DisplayAlert(title, message, accept, cancel);
        }
        
        public static async Task ShowAlert(string title, string message, string accept)
        {
            if (_currentMainPage == null)
                return;

            await _currentMainPage.DisplayAlert(title, message, accept);
        }

        /// <summary>
        /// Asks only when the permission is not already granted. The rationale alert appears before
        /// the system prompt when the platform says one is due, and only Granted counts as true.
        /// </summary>
        public static async Task<bool> RequestPermission<T>() where T : Permissions.BasePermission, new()
        {
            if (await Permissions.CheckStatusAsync<T>() == PermissionStatus.Granted)
                return true;

            if (Permissions.ShouldShowRationale<T>())
                await ShowAlert("Autorisation", "L'application a besoin de votre autorisation pour envoyer des SMS", "OK");

            var result = await Permissions.RequestAsync<T>();
            return result == PermissionStatus.Granted;
        }


    }
}
