/*
 * Copies sign-in, time zone, popup and language values between the Xamarin.Forms
 * Application.Current.Properties store and static fields on Constants. Each load method reads its
 * keys with TryGetValue and writes to Constants only when a value exists, so a missing key leaves
 * the earlier Constants value in place. SetLanguageCultureCode is the only method here that adds a
 * key, and ClearApplicationLocalPropertiesData removes the sign-in, time zone and connection keys.
 * Keys are matched exactly as spelled, so any writer must use the same text, such as
 * "TimeZoneoffSet".
 */
using Acr.UserDialogs;
using Prism;
using Prism.Unity;
using SmartAC.Helper;
using SmartAC.Models;
using SmartAC.Resx;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SmartAC.common
{
    /// <summary>
    /// Every member is static, so callers use the class without creating an instance.
    /// </summary>
    public class Preferences
    {
        public Preferences()
        {

        }

        /// <summary>
        /// Nothing is loaded unless both UserName and ConsumerID exist; when they do, a missing
        /// ConsumerMasterID or CountryId becomes null through the ?. calls.
        /// </summary>
        public static void StoreUserDetails()
        {
            _ = Application.Current.Properties.TryGetValue("UserName", out object userName);
            _ = Application.Current.Properties.TryGetValue("ConsumerMasterID", out object consumerMasterId);
            _ = Application.Current.Properties.TryGetValue("ConsumerID", out object consumerID);
            _ = Application.Current.Properties.TryGetValue("CountryId", out object countryID);
            _ = Application.Current.Properties.TryGetValue("ExpirationTime", out object tokenTime);
            _ = Application.Current.Properties.TryGetValue("AccessToken", out object accessTokenEncryS);
            if (userName != null && consumerID != null)
            {
                Constants.userName = userName?.ToString();
                Constants.consumerId = consumerID?.ToString();
                Constants.consumerMasterId = consumerMasterId?.ToString();
                Constants.countryId = countryID?.ToString();
                if (tokenTime != null)
                {
                    // DateTime.Parse reads the text with the current culture and throws
                    // FormatException on text it cannot read, and nothing here catches it.
                    Constants.ExpirationTime = DateTime.Parse(tokenTime.ToString());
                }
                else
                {
                    Constants.ExpirationTime = null;
                }
                if (accessTokenEncryS != null)
                {
                    // The stored token must be a byte array or the cast throws
                    // InvalidCastException; without an AccessToken key, Constants.accessToken
                    // keeps its earlier value.
                    Constants.accessToken = SecurityHelper.DecryptData((byte[])accessTokenEncryS);
                }
            }
        }

        public static void ConfirmationPopUpStatus()
        {
            _ = Application.Current.Properties.TryGetValue("ConfirmationStatus", out object status);
            if (status != null)
            {
                // The cast needs a stored bool, and any other type throws InvalidCastException.
                Constants.Status_ConfirmationPopUp = (bool)status;
            }
        }

        /// <summary>
        /// Same pattern as ConfirmationPopUpStatus, reading the ChildLockStatus key into
        /// Constants.Status_ChildLockPopUp and the status string the child lock pages read.
        /// </summary>
        public static void ChildLockPopUpStatus()
        {
            _ = Application.Current.Properties.TryGetValue("ChildLockStatus", out object status);
            if (status != null)
            {
                Constants.Status_ChildLockPopUp = (bool)status;
                Constants.checkStatus = Constants.Status_ChildLockPopUp ? "On" : "Off";
            }
        }

        public static void LanguageCultureCode()
        {
            //Find whether key exists?
            _ = Application.Current.Properties.TryGetValue("LanguageCultureCode", out object cultureCode);
            // With no stored code, Constants.LanguageCodeMain keeps its current value.
            if (cultureCode != null)
            {
                Constants.LanguageCodeMain = cultureCode != null ? cultureCode.ToString() : null;
            }
        }

        public static void SetLanguageCultureCode(string cultureCode)
        {
            //delete the key
            if (Application.Current.Properties.ContainsKey("LanguageCultureCode"))
            {
                // Removing first is needed because Properties.Add throws ArgumentException when
                // the key already exists.
                _ = Application.Current.Properties.Remove("LanguageCultureCode");
            }

            //add local properties.
            Application.Current.Properties.Add("LanguageCultureCode", cultureCode);
            // Updating Constants as well lets the new code take effect without reloading it from
            // Properties.
            Constants.LanguageCodeMain = cultureCode;
        }

        public static void StoreUserSettingDetails()
        {
            _ = Application.Current.Properties.TryGetValue("TimeZoneName", out object timeZoneName);
            _ = Application.Current.Properties.TryGetValue("TimeZoneID", out object timeZoneID);
            _ = Application.Current.Properties.TryGetValue("TimeZoneoffSet", out object timeZoneOffset);
            _ = Application.Current.Properties.TryGetValue("TimeZoneDisplayName", out object timeZoneDispName);
            // Copies the time zone name and display name to Constants, each only when its key
            // exists; an absent key keeps the previous value.
            if (timeZoneName != null)
            {
                Constants.timeZoneName = timeZoneName != null ? timeZoneName.ToString() : null;
            }
            if (timeZoneDispName != null)
            {
                Constants.timeZoneDisplayName = timeZoneDispName != null ? timeZoneDispName.ToString() : null;
            }
        }

        /// <summary>
        /// Removes each key only when it is present, so calling this with nothing stored does no
        /// harm. PrismApplicationBase.Current is the static Application.Current reached through the
        /// derived type, so this clears the same store the other methods read. Language,
        /// confirmation and child lock keys are left in place.
        /// </summary>
        public static void ClearApplicationLocalPropertiesData()
        {
            //Find whether key exists?
            if (PrismApplicationBase.Current.Properties.ContainsKey("UserName"))
            {
                _ = PrismApplicationBase.Current.Properties.Remove("UserName");

            }
            if (PrismApplicationBase.Current.Properties.ContainsKey("ConsumerID"))
            {
                _ = PrismApplicationBase.Current.Properties.Remove("ConsumerID");
            }
            if (PrismApplicationBase.Current.Properties.ContainsKey("ConsumerMasterID"))
            {
                _ = PrismApplicationBase.Current.Properties.Remove("ConsumerMasterID");
            }
            if (PrismApplicationBase.Current.Properties.ContainsKey("CountryId"))
            {
                _ = PrismApplicationBase.Current.Properties.Remove("CountryId");
            }
            if (PrismApplicationBase.Current.Properties.ContainsKey("ExpirationTime"))
            {
                _ = PrismApplicationBase.Current.Properties.Remove("ExpirationTime");
            }
            if (PrismApplicationBase.Current.Properties.ContainsKey("AccessToken"))
            {
                _ = PrismApplicationBase.Current.Properties.Remove("AccessToken");
            }

            // Only these four Constants fields are reset, to empty strings rather than null; the
            // master ID, country, token and expiry in Constants keep their values.
            Constants.timeZoneName = string.Empty;
            Constants.timeZoneDisplayName = string.Empty;
            Constants.consumerId = string.Empty;
            Constants.userName = string.Empty;


            if (PrismApplicationBase.Current.Properties.ContainsKey("TimeZoneName"))
            {
                _ = PrismApplicationBase.Current.Properties.Remove("TimeZoneName");

            }


            if (PrismApplicationBase.Current.Properties.ContainsKey("TimeZoneID"))
            {
                _ = PrismApplicationBase.Current.Properties.Remove("TimeZoneID");

            }


            if (PrismApplicationBase.Current.Properties.ContainsKey("TimeZoneoffSet"))
            {
                _ = PrismApplicationBase.Current.Properties.Remove("TimeZoneoffSet");

            }

            if (PrismApplicationBase.Current.Properties.ContainsKey("TimeZoneDisplayName"))
            {
                _ = PrismApplicationBase.Current.Properties.Remove("TimeZoneDisplayName");
            }

            // Host, device and access key entries are removed as well, though no method in this
            // class stores them.
            if (PrismApplicationBase.Current.Properties.ContainsKey("HostName"))
            {
                _ = PrismApplicationBase.Current.Properties.Remove("HostName");
            }

            if (PrismApplicationBase.Current.Properties.ContainsKey("DeviceID"))
            {
                _ = PrismApplicationBase.Current.Properties.Remove("DeviceID");
            }

            if (PrismApplicationBase.Current.Properties.ContainsKey("SharedAceeskey"))
            {
                _ = PrismApplicationBase.Current.Properties.Remove("SharedAceeskey");
            }
        }
    }

}
