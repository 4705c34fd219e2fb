using System.Threading.Tasks;

namespace SmartAC.Interfaces.AddAcServices
{
    /// <summary>
    /// Provides mobile Wi-Fi settings .
    /// </summary>
    public interface IWifiSetting
    {
        /// <summary>
        /// To start settings actions.
        /// </summary>
        void StartActionWifiSettingsInAndroid();

        /// <summary>
        /// To check if the device is Android 10 and WiFi setting is turned off.
        /// </summary>
        /// <returns></returns>
        bool IsAndroid10_WiFiSettingOff();

        /// <summary>
        /// Get Wi-Fi SSID name
        /// </summary>
        /// <returns></returns>
        Task<string> GetWiFiSSIDName();
    }
}
