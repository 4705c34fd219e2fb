using System.Threading.Tasks;

namespace SmartAC.Interfaces.AddAcServices
{
    /// <summary>
    /// Interface to wrap cross platform AC adapter connection.
    /// Used to 'register' platform specific implementations.
    /// </summary>
    public interface IConnectAdapter
    {
        /// <summary>
        /// Provides whether connection established or not with AC adapter.
        /// </summary>
        /// <param name="SSID"></param>
        /// <param name="Password"></param>
        /// <returns></returns>
        Task<bool> GetAdapterConnection(string SSID, string Password);

        /// <summary>
        /// Provides whether reset net working binding to default mobile network or not.
        /// </summary>
        /// <returns></returns>
        bool ResetNeworkBinding();

        /// <summary>
        /// To show app permission settings
        /// </summary>
        void StartAppPermissionSettingsInAndroid();

        /// <summary>
        /// Function to open WiFi setting screen
        /// </summary>
        void NavigateToWiFiSettings();
    }
}
