using System;
using SmartAC.common;

namespace SmartAC.Net
{
    /// <summary>
    /// The cloud service and content roots. The setting SMARTAC_CLOUD_URL, when given, points both at
    /// another host (the content root is its "content/" folder); otherwise the brand's roots apply.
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
