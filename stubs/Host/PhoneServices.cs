// Stand-in for the phone's side of the app's Wi-Fi, permission and app-launch interfaces: what the phone OS would do,
// against this machine (the phone is on its home Wi-Fi; permissions are granted; launching another app is printed).
using System.Threading.Tasks;
using SmartAC.Interfaces.ACServices;
using SmartAC.Interfaces.AddAcServices;
using SmartAC.Interfaces.ExternalServices;

namespace Host
{
    sealed class PhoneServices : IWifiSetting, IRemoveAdapter, ICameraPermission, ILocationPermission, IPingDNS, IOpenAppService
    {
        /// <summary>The Wi-Fi network the phone is on.</summary>
        public const string HomeWifi = "HomeWiFi";

        readonly Phone _phone;

        public PhoneServices(Phone phone) => _phone = phone;

        public void StartActionWifiSettingsInAndroid() => _phone.Print("[phone] opens the Wi-Fi settings");

        public bool IsAndroid10_WiFiSettingOff() => false;

        public Task<string> GetWiFiSSIDName() => Task.FromResult(HomeWifi);

        public void RemoveAdapter(string SSID, string Password) => _phone.Print("[phone] forgets the Wi-Fi network " + SSID);

        public Task<bool> CameraPermission() => Task.FromResult(true);

        public Task<bool> LocationPermission() => Task.FromResult(true);

        public void StartPing(bool forceIPv4, bool forceIPv6 = false) => _phone.Print("[phone] pings its name server");

        public Task<bool> Launch(string stringUri, string appId)
        {
            _phone.Print("[phone] opens the app " + appId + " (" + stringUri + ")");
            return Task.FromResult(true);
        }
    }
}
