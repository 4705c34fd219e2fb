// Stand-in for the phone's side of the app's Wi-Fi, permission and app-launch interfaces: what the phone OS would do,
// against this machine (the phone is on its home Wi-Fi; joining an adapter's Wi-Fi asks the adapter stand-in at the
// adapter address, whose access point checks the name and key; permissions are granted; launching another app is printed;
// the app closing itself closes it on the phone).
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SmartAC.Interfaces.ACServices;
using SmartAC.Interfaces.AddAcServices;
using SmartAC.Interfaces.ExternalServices;

namespace Host
{
    sealed class PhoneServices : IWifiSetting, IRemoveAdapter, IConnectAdapter, ICameraPermission, ILocationPermission, IPingDNS, IOpenAppService, SmartAC.Helper.IHandleBackButton
    {
        /// <summary>The Wi-Fi network the phone is on.</summary>
        public const string HomeWifi = "HomeWiFi";

        static readonly HttpClient Radio = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly Phone _phone;
        string _network = HomeWifi;

        public PhoneServices(Phone phone) => _phone = phone;

        public void StartActionWifiSettingsInAndroid() => _phone.Print("[phone] opens the Wi-Fi settings");

        public bool IsAndroid10_WiFiSettingOff() => false;

        public Task<string> GetWiFiSSIDName() => Task.FromResult(_network);

        public void RemoveAdapter(string SSID, string Password)
        {
            _phone.Print("[phone] forgets the Wi-Fi network " + SSID);
            if (_network == SSID)
            {
                _network = HomeWifi;
            }
        }

        public async Task<bool> GetAdapterConnection(string SSID, string Password)
        {
            try
            {
                var body = new StringContent(JsonConvert.SerializeObject(new { ssid = SSID, password = Password }), Encoding.UTF8, "application/json");
                using (var reply = await Radio.PostAsync(SmartAC.Net.AdapterUri.GetAdapterUrl() + "/wifi/join", body))
                {
                    if (reply.IsSuccessStatusCode)
                    {
                        _network = SSID;
                        _phone.Print("[phone] joins the Wi-Fi network " + SSID);
                        return true;
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
            }
            _phone.Print("[phone] cannot join the Wi-Fi network " + SSID);
            return false;
        }

        public bool ResetNeworkBinding() => true;

        public void StartAppPermissionSettingsInAndroid() => _phone.Print("[phone] opens the app's permission settings");

        public void NavigateToWiFiSettings() => _phone.Print("[phone] opens the Wi-Fi settings");

        public Task<bool> CameraPermission() => Task.FromResult(true);

        public Task<bool> LocationPermission() => Task.FromResult(true);

        public void StartPing(bool forceIPv4, bool forceIPv6 = false) => _phone.Print("[phone] pings its name server");

        public Task<bool> Launch(string stringUri, string appId)
        {
            _phone.Print("[phone] opens the app " + appId + " (" + stringUri + ")");
            return Task.FromResult(true);
        }

        public void CloseApp() => _phone.CloseApp();
    }
}
