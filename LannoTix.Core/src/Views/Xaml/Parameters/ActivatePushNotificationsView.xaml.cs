/*
 * Shows a prompt to turn on push notifications and, once permission is granted, replaces its
 * hosting page with a NotificationsParametersView page. The hosting page calls OnAppearing and
 * OnDisappearing, which attach and detach a handler on App.OnActivated, so permission is rechecked
 * each time the app is reactivated while the view is visible. The fromPopup flag decides whether
 * Back pops a modal or a normal page, and it is passed on to the next view.
 */
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using Mobile.Core.Views.Attributes;
using Mobile.Core.Views.AwesomeV6;
using Mobile.Core.Views.Extensions;
using LannoTix.Core.Interfaces;
using LannoTix.Core.Interfaces.Views;
using LannoTix.Core.Views.PagesBase;
using LannoTix.Core.Models.Local;
using LannoTix.Core.Views.MarkupExtensions;

namespace LannoTix.Core.Views.Xaml.Parameters
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivatePushNotificationsView : Grid, IWrappedView
    {
        private readonly bool _fromPopup;
        /// <summary>
        /// Set just before the button handler pushes the next page, so that a later OnActivated
        /// call does not push a second copy.
        /// </summary>
        private bool isNavigating;

        public ActivatePushNotificationsView() : this(false)
        {
        }

        public ActivatePushNotificationsView(bool fromPopup)
        {
            _fromPopup = fromPopup;
            InitializeComponent();
        }

        public string Title => "Notifications";

        public Task OnDisappearing()
        {
            App.OnActivated -= AppOnOnActivated;

            return Task.CompletedTask;
        }

        private ContentPageBase _parentPage;

        public ContentPageBase ParentPage
        {
            get => _parentPage;
            set
            {
                if (Equals(_parentPage, value)) return;
                _parentPage = value;
                OnPropertyChanged();
                // Runs on every new value when shown as a modal, so ParentPage must not then be set to null.
                if (_fromPopup) _parentPage.AddPopModalToolbarItem();
            }
        }

        public Task OnAppearing()
        {
            App.OnActivated += AppOnOnActivated;

            var current = UserSettings.Current;
            // Sets and persists this settings flag every time the view appears.
            current.HasPopNotificationsParameters = true;
            current.Save();

            return Task.CompletedTask;
        }

        private async void AppOnOnActivated(object sender, System.EventArgs e)
        {
            await PushNotificationPageIfAuthorized();
        }

        private async void Back_OnClicked(object sender, System.EventArgs e)
        {
            if (_fromPopup)
            {
                await Navigation.PopModalAsync();
            }
            else
            {
                await Navigation.PopAsync();
            }
        }

        private async void ActivateButton_OnClicked(object sender, System.EventArgs e)
        {
            // If permission is already granted, this navigates and nothing more is needed.
            if (await PushNotificationPageIfAuthorized()) return;
            
            var deviceApi = MobileUnity.Resolve<IDeviceApi>();
            // When this settings flag is set, the permission request is skipped and the system
            // settings screen is opened instead.
            if(UserSettings.Current.HasRequestNotificationsOnIos)
            {
                await deviceApi.OpenNotificationSettings();
                return;
            }

            var isAllow = await MobileUnity.Resolve<IDeviceSmsService>().RequestNotifications();
            if (!isAllow)
            {
                await deviceApi.OpenNotificationSettings();
                return;
            }

            isNavigating = true;
            await Navigation.PushAsync(new PageWrapper<NotificationsParametersView>(new NotificationsParametersView(_fromPopup)));
            // Removing the hosting page after the push means Back from the new page does not
            // return to this prompt; it needs ParentPage to have been set.
            Navigation.RemovePage(ParentPage);
        }

        private async Task<bool> PushNotificationPageIfAuthorized()
        {
            // Returns false without checking permission, so the caller treats it as not handled.
            if (isNavigating) return false;

            var deviceSmsService = MobileUnity.Resolve<IDeviceSmsService>();
            var isAllow = await deviceSmsService.HasNotificationPermission();
            if (!isAllow) return false;
            
            await Navigation.PushAsync(new PageWrapper<NotificationsParametersView>(new NotificationsParametersView(_fromPopup)));
            Navigation.RemovePage(ParentPage);
            return true;
        }
    }
}
