/*
 * Wraps MAUI connectivity by exposing the IConnectivity instance and a plain connected boolean.
 */
using Microsoft.Maui.Networking;

namespace LannoTix.Core.Interfaces;

public interface IConnectivityService
{
    IConnectivity Current { get; }
    bool IsConnected { get; }
} 
