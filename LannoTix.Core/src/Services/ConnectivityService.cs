/*
 * Wraps MAUI Connectivity; IsConnected is true only for full Internet access, not constrained or
 * local-only.
 */
using LannoTix.Core.Interfaces;
using Microsoft.Maui.Networking;

namespace LannoTix.Core.Services
{
    class ConnectivityService : IConnectivityService
    {
        public IConnectivity Current => Connectivity.Current;
        public bool IsConnected => Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
    }
}
