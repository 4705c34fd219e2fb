using System;
using SmartAC.common;

namespace SmartAC.Net
{
    /// <summary>
    /// The cloud service and content roots. The setting SMARTAC_CLOUD_URL, when given, points both at
    /// another host (the content root is its "content/" folder), and the push-notice servers too;
    /// otherwise the brand's roots apply.
    /// </summary>
    public static class BaseUri
    {
        public const string CloudUrlSetting = "SMARTAC_CLOUD_URL";

        public static string GetBaseUrl(string environment)
        {
            var cloudUrl = Environment.GetEnvironmentVariable(CloudUrlSetting);
            if (!string.IsNullOrEmpty(cloudUrl))
            {
                return cloudUrl.TrimEnd('/');
            }
            return AppBrandingClass.GetBrandUrl(AppBrandingClass.EnumBarndUrl.SMARTAC_ROOT_URL_WAF_PROD);
        }

        /// <summary>
        /// A push-notice server root: the setting's host when given, else the server named.
        /// </summary>
        public static string GetPushBaseUrl(string pushUrl)
        {
            var cloudUrl = Environment.GetEnvironmentVariable(CloudUrlSetting);
            return string.IsNullOrEmpty(cloudUrl) ? pushUrl : cloudUrl.TrimEnd('/');
        }

        public static string GetContentBaseUrl(string environment)
        {
            var cloudUrl = Environment.GetEnvironmentVariable(CloudUrlSetting);
            if (!string.IsNullOrEmpty(cloudUrl))
            {
                return cloudUrl.TrimEnd('/') + "/content/";
            }
            return AppBrandingClass.GetBrandUrl(AppBrandingClass.EnumBarndUrl.SMARTAC_CONTENT_URL_PROD);
        }
    }
}
