/*
 * Base for page view models that exposes whether the device has internet access. Under tests it
 * reads the connectivity service once. Otherwise, unless the static Disabled flag is set, it
 * subscribes to platform connectivity changes and reads the current access. With Disabled set,
 * IsConnected stays false.
 */
using Microsoft.Maui.Networking;
using Mobile.Core.Helpers;
using LannoTix.Core.Interfaces;

namespace LannoTix.Core.ViewModels
{
    public class PageViewModelBase : ViewModelBase
    {
        public static bool Disabled { get; set; }
        protected PageViewModelBase()
        {
            if (App.IsTesting)
            {
                IsConnected = MobileUnity.Resolve<IConnectivityService>().IsConnected;
                return;
            }
            if(!Disabled)
            {
                Connectivity.Current.ConnectivityChanged += OnConnectivityChanged;
                IsConnected = Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
            }
        }
        protected virtual void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            IsConnected = e.NetworkAccess == NetworkAccess.Internet;
        }
        private bool _isConnected;
        public bool IsConnected
        {
            get => _isConnected;
            private set => Set(value, RaisePropertyChanged, ref _isConnected);
        }
    }
}
