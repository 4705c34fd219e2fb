using System;

namespace SmartAC.Net
{
    /// <summary>
    /// The Wi-Fi adapter's local address. The setting SMARTAC_ADAPTER_URL, when given, points the
    /// adapter calls at another host; otherwise the adapter's own address applies.
    /// </summary>
    public static class AdapterUri
    {
        public const string AdapterUrlSetting = "SMARTAC_ADAPTER_URL";
        public const string DefaultAdapterUrl = "http://192.168.1.1";

        /// <summary>
        /// The adapter root with no trailing '/'.
        /// </summary>
        public static string GetAdapterUrl()
        {
            var adapterUrl = Environment.GetEnvironmentVariable(AdapterUrlSetting);
            if (!string.IsNullOrEmpty(adapterUrl))
            {
                return adapterUrl.TrimEnd('/');
            }
            return DefaultAdapterUrl;
        }
    }
}
