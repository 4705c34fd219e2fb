/*
 * Resolves a brand-specific string for each EnumBarndUrl key. GetBrandUrl reads App.AppBrandName
 * on every call and passes the key to one of two switch tables, so a brand change at runtime
 * affects the next lookup with nothing cached. Both tables return the same service roots; they
 * differ only in the content folder and the document fragments. Document entries are relative
 * paths ending in an underscore, not complete addresses.
 */
using System;

namespace SmartAC.common
{
    public class AppBrandingClass
    {
        public AppBrandingClass()
        {

        }

        /// <summary>
        /// Members take implicit values 0 to 18 in declaration order. A new member needs a case in
        /// both tables below, or it resolves to an empty string.
        /// </summary>
        public enum EnumBarndUrl
        {
            SMARTAC_ROOT_URL_DEV,
            SMARTAC_ROOT_URL_TEST_QA2,
            SMARTAC_ROOT_URL_TEST_QA,
            SMARTAC_ROOT_URL_PROD,
            SMARTAC_ROOT_URL_WAF_QA,
            SMARTAC_ROOT_URL_WAF_PROD,
            SMARTAC_CONTENT_URL_DEV,
            SMARTAC_CONTENT_URL_TEST_QA2,
            SMARTAC_CONTENT_URL_TEST_QA,
            SMARTAC_CONTENT_URL_PROD,
            TermCondition,
            EULAURL,
            COPYRIGHTURL,
            HELPURL,
            SECURITYPOLICYURL,
            PRIVACYPOLICYURL,
            HOWTOADDACURL,
            WIRELESSADAPTERMANUALURL,
            SPECIALFEATUREURL,
        }

        /// <summary>
        /// param is typed as Enum, but both tables unbox it to EnumBarndUrl. A value of any other
        /// enum type therefore throws InvalidCastException, and null throws NullReferenceException,
        /// instead of returning an empty string.
        /// </summary>
        public static string GetBrandUrl(Enum param)
        {
            // Only an exact, case-sensitive match on the SOLVIMEX name selects the first table.
            // Every other brand name, including null, falls through to the second table.
            if(App.AppBrandName == Constants.AppBranding.SOLVIMEX.ToString())
            {
                return GetSolvimexUrl(param);
            }
            else
            {
                return GetCarrierBrandUrl(param);
            }
        }


        public static string GetSolvimexUrl(Enum param)
        {
            // This unboxing cast fails for any boxed enum type other than EnumBarndUrl.
            switch ((EnumBarndUrl)param)
            {
                // Root entries have no trailing slash, while the content entries below end with
                // one.
                case EnumBarndUrl.SMARTAC_ROOT_URL_DEV:
                    return "https://mobileservice-dev.example";
                case EnumBarndUrl.SMARTAC_ROOT_URL_TEST_QA2:
                    return "https://mobileservice-qa2.example";
                case EnumBarndUrl.SMARTAC_ROOT_URL_TEST_QA:
                    return "https://mobileservice-qa.example";
                case EnumBarndUrl.SMARTAC_ROOT_URL_PROD:
                    return "https://mobileservice.example";
                case EnumBarndUrl.SMARTAC_ROOT_URL_WAF_QA:
                    return "https://mobileapiqa.accontrols.example";
                case EnumBarndUrl.SMARTAC_ROOT_URL_WAF_PROD:
                    return "https://mobileapi.accontrols.example";
                case EnumBarndUrl.SMARTAC_CONTENT_URL_DEV:
                    return "https://store-dev.example/brandfiles/";
                case EnumBarndUrl.SMARTAC_CONTENT_URL_TEST_QA2:
                    return "https://storage-qa2.example/brandfiles/";
                // This QA entry uses the brandfiles folder, like the other content roots in this
                // table.
                case EnumBarndUrl.SMARTAC_CONTENT_URL_TEST_QA:
                    return "https://storage-qa.example/brandfiles/";
                case EnumBarndUrl.SMARTAC_CONTENT_URL_PROD:
                    return "https://storage-prod.example/brandfiles/";
                case EnumBarndUrl.TermCondition:
                    // The space in this fragment is already percent-encoded as %20, so encoding
                    // the string again would turn it into %2520.
                    return "eula/CYMERO%20_Term_Condition_";
                case EnumBarndUrl.EULAURL:
                    return "eula/CYMERO_EndUser_LicenseAgreement_";
                case EnumBarndUrl.COPYRIGHTURL:
                    return "eula/CopyRight_";
                case EnumBarndUrl.HELPURL:
                    return "help/Help_";
                case EnumBarndUrl.SECURITYPOLICYURL:
                    return "eula/CYMERO_Security_Policy_";
                case EnumBarndUrl.PRIVACYPOLICYURL:
                    return "eula/CYMERO_PrivacyNotice_SolvimexACControl_AppUsers_";
                case EnumBarndUrl.HOWTOADDACURL:
                    return "help/HowToAddAC_";
                case EnumBarndUrl.WIRELESSADAPTERMANUALURL:
                    return "help/WirelessAdapterManual_";
                case EnumBarndUrl.SPECIALFEATUREURL:
                    return "help/Special_Feature_";
                // This is reached for any number cast to EnumBarndUrl that is not a named member,
                // for example (EnumBarndUrl)19.
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// This must list the same keys as GetSolvimexUrl. A key missing here returns empty for
        /// every non-SOLVIMEX brand.
        /// </summary>
        public static string GetCarrierBrandUrl(Enum param)
        {
            switch ((EnumBarndUrl)param)
            {
                // These root hosts match the other table entry for entry, so only content and
                // document values vary by brand.
                case EnumBarndUrl.SMARTAC_ROOT_URL_DEV:
                    return "https://mobileservice-dev.example";
                case EnumBarndUrl.SMARTAC_ROOT_URL_TEST_QA2:
                    return "https://mobileservice-qa2.example";
                case EnumBarndUrl.SMARTAC_ROOT_URL_TEST_QA:
                    return "https://mobileservice-qa.example";
                case EnumBarndUrl.SMARTAC_ROOT_URL_PROD:
                    return "https://mobileservice.example";
                case EnumBarndUrl.SMARTAC_ROOT_URL_WAF_QA:
                    return "https://mobileapiqa.accontrols.example";
                case EnumBarndUrl.SMARTAC_ROOT_URL_WAF_PROD:
                    return "https://mobileapi.accontrols.example";
                case EnumBarndUrl.SMARTAC_CONTENT_URL_DEV:
                    // These content roots use the mobilefiles folder where the other table uses
                    // brandfiles, on the same hosts.
                    return "https://store-dev.example/mobilefiles/";
                case EnumBarndUrl.SMARTAC_CONTENT_URL_TEST_QA2:
                    return "https://storage-qa2.example/mobilefiles/";
                case EnumBarndUrl.SMARTAC_CONTENT_URL_TEST_QA:
                    return "https://storage-qa.example/mobilefiles/";
                case EnumBarndUrl.SMARTAC_CONTENT_URL_PROD:
                    return "https://storage-prod.example/mobilefiles/";
                // Each document fragment here adds a Carrier_ prefix to the file name, while the
                // eula/ or help/ folder part matches the other table.
                case EnumBarndUrl.TermCondition:
                    return "eula/Carrier_Term_Condition_";
                case EnumBarndUrl.EULAURL:
                    return "eula/Carrier_EndUser_LicenseAgreement_";
                case EnumBarndUrl.COPYRIGHTURL:
                    return "eula/Carrier_CopyRight_";
                case EnumBarndUrl.HELPURL:
                    return "help/Carrier_Help_";
                case EnumBarndUrl.SECURITYPOLICYURL:
                    return "eula/Carrier_Security_Policy_";
                case EnumBarndUrl.PRIVACYPOLICYURL:
                    return "eula/Carrier_PrivacyNotice_SolvimexACControl_AppUsers_";
                case EnumBarndUrl.HOWTOADDACURL:
                    return "help/Carrier_HowToAddAC_";
                case EnumBarndUrl.WIRELESSADAPTERMANUALURL:
                    return "help/Carrier_WirelessAdapterManual_";
                case EnumBarndUrl.SPECIALFEATUREURL:
                    return "help/Carrier_Special_Feature_";
                default:
                    // As in the other table, undefined numeric values yield an empty string rather
                    // than an exception.
                    return string.Empty;
            }
        }
    }
}
