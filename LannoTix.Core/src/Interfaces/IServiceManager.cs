/*
 * Single entry point for starting the app's background service.
 */
namespace LannoTix.Core.Interfaces; 

public interface IServiceManager {
    void StartBackgroundService();
}
