/*
 * Declares the device actions that shared code can trigger without referencing platform code:
 * dialing, texting, mail, maps, links, settings pages, store rating, screen brightness, battery
 * optimization and cache clearing. Task members are asynchronous and the others return
 * synchronously.
 */
using System.Threading.Tasks;

namespace Mobile.Core.Interfaces
{
    /// <summary>
    /// Actions propres à l'appareil : appel, SMS, mail, navigateur, réglages, batterie...
    /// </summary>
    public interface IDeviceApi
    {
        void Phone(string phoneNumber);

        Task Text(string phoneNumber, string message);

        Task Mail(string recipient, string subject, string body, bool isHtml = false);

        Task Map(string title, string address);

        Task<bool> OpenSettings();

        void RateApp();

        Task OpenUrl(string url, bool insideApp = false);

        void LikeFacebookPage(string pageUrl);

        Task<bool> OpenNotificationSettings();

        string GetAssetPath();

        /// <summary>
        /// Renvoie la luminosité précédente.
        /// </summary>
        float SetBrightness(float brightness);

        bool HasBatteryPage();

        bool IsBatteryOptimized();

        bool DisableBatteryOptimization();

        void SetBatterySetting();

        /// <summary>
        /// Gives failure text through the out parameter, alongside the bool result.
        /// </summary>
        bool DeleteCache(out string error);
    }
}
