/*
 * Static helpers shared across the app. They cover connectivity and Wi-Fi checks, exception
 * logging and alerts, 60-second timeout tokens, weekly schedule lookups, two language mappings
 * that are inverses of each other, location colours, navigation shortcuts, email checks and the
 * consent-version check at startup. The connectivity helpers report success without querying the
 * platform while Constants.IsDemoMode is set. Both exception handlers write through the one shared
 * logger, and user-facing messages go through BasePageModel.ShowAlert. SetLanguageSelectionStatus
 * writes to Constants.LanguageSelectionStatus. The consent check reads a value from
 * Application.Current.Properties that is stored elsewhere.
 */
using System;
using System.Collections.Generic;
using SmartAC.Models;
using SmartAC.Resx;
using Xamarin.Forms;
using System.Threading.Tasks;
using SmartAC.Interfaces;
using SmartAC.common;
using SmartAC.ViewModels;
using System.Threading;
using SmartAC.Services;
using Prism.Navigation;
using Plugin.Connectivity;
using System.Text.RegularExpressions;
using System.Linq;
using Xamarin.Essentials;
using SmartAC.Interfaces.LoggingService;
using System.Globalization;
using SmartAC.Services.LoggerServices;
using SmartAC.Interfaces.LocalizationService;
using SmartAC.Models.SchedulerModels;
using SmartAC.Net;
using Newtonsoft.Json.Linq;
using SmartAC.Interfaces.AddAcServices;

namespace SmartAC.Helper
{
    /// <summary>
    /// Utility
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// A single AppCenterLogger instance is shared by both exception handlers below, so every
        /// logged exception goes to the same sink.
        /// </summary>
        private static ILogger logger = AppCenterLogger.Instance;

        /// <summary>
        /// To check the Network availability
        /// </summary>
        /// <returns>The network available.</returns>
        public static bool IsNetworkAvilable()
        {
            // In demo mode the platform connectivity query is skipped, and the device is reported
            // online even with no network.
            if (Constants.IsDemoMode)
            {
                return true;
            }

            // returns true if mobile data or wifi
            return (Xamarin.Essentials.Connectivity.NetworkAccess == NetworkAccess.Internet);
        }

        /// <summary>
        /// Opens a reachability probe to the ENV_WAF_PROD base URL on port 443 with a 5000 ms
        /// timeout, whatever build environment is active; demo mode short-circuits to true.
        /// </summary>
        public static async Task<bool> IsCloudReachable()
        {
            if (Constants.IsDemoMode)
            {
                return await Task.FromResult(true);
            }

            // returns true if the cloud server is reachable
            return await CrossConnectivity.Current.IsRemoteReachable(BaseUri.GetBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD), 443, 5000);
        }

        /// <summary>
        /// To get connecting router SSID
        /// </summary>
        /// <returns>The connecting router SS ID.</returns>
        public static async Task<string> GetConnectingRouterSSID()
        {
            // Both internet access and an active Wi-Fi profile are required, so a phone on mobile
            // data only gets an empty string. In demo mode the first test is always true and only
            // the Wi-Fi profile decides.
            if (IsNetworkAvilable() && Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
            {
                string SSID = await DependencyService.Get<IWifiSetting>().GetWiFiSSIDName();

                // The match is ordinal and case-sensitive: "Home_5G" is reported as empty, exactly
                // like having no Wi-Fi, while "home_5g" is returned unchanged.
                if (SSID.Contains("5G"))
                {
                    return string.Empty;
                }
                else
                {
                    return SSID;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// To use to display error message.
        /// </summary>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        public static void ShowAlertMessageAysnc(string title, string message)
        {
            // The title argument is not used; only the message reaches the alert, and despite the
            // name the call is synchronous.
            BasePageModel.ShowAlert(message);
        }

        public static bool IsAlphaNumeric(string strToCheck)
        {
            // Letters, digits and underscore only; because of the '*' quantifier an empty string
            // matches and returns true.
            Regex rg = new Regex(@"^[a-zA-Z0-9_]*$");
            return rg.IsMatch(strToCheck);
        }

        /// <summary>
        /// Common method to handle the exceptions when no UI alert is required
        /// </summary>
        /// <param name="ex">Failed exception</param>
        public static void HandleExceptionWithoutAlert(this Exception ex)
        {
            // Written as an extension method, so it can be called as
            // ex.HandleExceptionWithoutAlert(); a null exception is ignored, otherwise the message
            // and stack trace are logged at Exception level.
            if (ex != null)
            {
                logger.LogEvent(EventLevel.Exception, ex.Message, ex.StackTrace);
            }
        }
        /// <summary>
        /// Common method to handle the exceptions
        /// </summary>
        /// <param name="ex">Failed exception</param>
        public static void HandleException(Exception ex)
        {
            if (ex != null)
            {
                logger.LogEvent(EventLevel.Exception, ex.Message, ex.StackTrace);
                // After logging, the alert shows the localized generic text followed by a space
                // and the exception message, e.g. "<SomethingWentWrong> Timeout".
                var errorMsg = AppResources.SomethingWentWrong;
                if (ex.Message != null)
                    BasePageModel.ShowAlert(errorMsg + " " + ex.Message);
                else
                    BasePageModel.ShowAlert(errorMsg);
            }
        }

        /// <summary>
        /// Gets the timeout token.
        /// </summary>
        /// <returns>The timeout token.</returns>
        public static CancellationToken GetTimeoutToken()
        {
            // Only the token leaves this method, so callers cannot cancel earlier or extend the
            // limit; it cancels 60 seconds after creation.
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            double timeoutVal = 60;

            tokenSource.CancelAfter(TimeSpan.FromSeconds(timeoutVal));
            return tokenSource.Token;
        }

        /// <summary>
        /// Gets the timeout token source.
        /// </summary>
        /// <returns>The timeout token source.</returns>
        public static CancellationTokenSource GetTimeoutTokenSource()
        {
            // Same 60-second limit as GetTimeoutToken, but the source itself is returned, so the
            // caller can cancel earlier and must dispose it.
            CancellationTokenSource tokenSource = new CancellationTokenSource();
            double timeoutVal = 60;

            tokenSource.CancelAfter(TimeSpan.FromSeconds(timeoutVal));
            return tokenSource;
        }

        /// <summary>
        /// Getting selected day
        /// </summary>
        public static String GetSelectedDayDisplayName(string selectedDay)
        {

            // Monday is the fallback for any unrecognised name. The comparison lowercases the
            // input, so "FRIDAY" and "friday" both give AppResources.Friday; a null input throws
            // on ToLower.
            String selectedDayName = AppResources.Monday;

            if (selectedDay.ToLower().Equals("monday"))
            {
                selectedDayName = AppResources.Monday;
            }
            else if (selectedDay.ToLower().Equals("tuesday"))
            {
                selectedDayName = AppResources.Tuesday;
            }
            else if (selectedDay.ToLower().Equals("wednesday"))
            {
                selectedDayName = AppResources.Wednesday;
            }
            else if (selectedDay.ToLower().Equals("thursday"))
            {
                selectedDayName = AppResources.Thursday;
            }
            else if (selectedDay.ToLower().Equals("friday"))
            {
                selectedDayName = AppResources.Friday;
            }
            else if (selectedDay.ToLower().Equals("saturday"))
            {
                selectedDayName = AppResources.Saturday;
            }
            else if (selectedDay.ToLower().Equals("sunday"))
            {
                selectedDayName = AppResources.Sunday;
            }
            return selectedDayName;
        }

        public static DayProgram RetrieveDayInformation(ProgramSetting programSetting, string dayName)
        {
            // A null setting yields null, which FindSimilarProgramSetting does not handle, so that
            // caller needs a non-null setting.
            if (programSetting == null)
            {
                return null;
            }

            // Matching is exact and case-sensitive against the enum names. Anything that is not
            // Monday to Saturday, including "sunday" in lowercase or an unknown name, returns the
            // Sunday program.
            if (dayName == WeekDays.Monday.ToString())
            {
                return programSetting.Monday;
            }
            else if (dayName == WeekDays.Tuesday.ToString())
            {
                return programSetting.Tuesday;
            }
            else if (dayName == WeekDays.Wednesday.ToString())
            {
                return programSetting.Wednesday;
            }
            else if (dayName == WeekDays.Thursday.ToString())
            {
                return programSetting.Thursday;
            }
            else if (dayName == WeekDays.Friday.ToString())
            {
                return programSetting.Friday;
            }
            else if (dayName == WeekDays.Saturday.ToString())
            {
                return programSetting.Saturday;
            }
            else
            {
                return programSetting.Sunday;
            }
        }

        /// <summary>
        /// Returns the requested day first, followed by every other day whose P1 to P4 values all
        /// equal it. For example, if Monday and Wednesday hold identical slots, "Monday" gives
        /// ["Monday", "Wednesday"].
        /// </summary>
        public static List<string> FindSimilarProgramSetting(ProgramSetting programSetting, string dayName)
        {
            var dayInformation = RetrieveDayInformation(programSetting, dayName);
            var dayArray = new List<string>();
            dayArray.Add(dayName);

            //if the day information matches the default value, return with just the selected day
            if (dayInformation.P1 == "" && dayInformation.P2 == "" && dayInformation.P3 == "" && dayInformation.P4 == "")
            {
                return dayArray;
            }

            // Each RepeatScheduleDays name is used to read the ProgramSetting property of the same
            // name by reflection, so every enum member must match a DayProgram property. Matches
            // are added in enum declaration order.
            foreach (RepeatScheduleDays repeatDay in Enum.GetValues(typeof(RepeatScheduleDays)))
            {
                // The selected day was already added at the start, so it is skipped here to avoid
                // a duplicate entry.
                if (repeatDay.ToString() != dayName)
                {
                    var innerDayInformation = (DayProgram)programSetting.GetType().GetProperty(repeatDay.ToString())?.GetValue(programSetting, null);
                    if ((dayInformation.P1 == innerDayInformation.P1) &&
                        (dayInformation.P2 == innerDayInformation.P2) &&
                        (dayInformation.P3 == innerDayInformation.P3) &&
                        (dayInformation.P4 == innerDayInformation.P4))
                    {
                        dayArray.Add(repeatDay.ToString());
                    }
                }
            }

            return dayArray;
        }

        /// <summary>
        /// Turns the stored language key, in the form written by SetLanguageSelectionStatus, into a
        /// culture code and a localized display name. Unknown keys and null fall to the default
        /// English entry with code "en".
        /// </summary>
        public static LanguageCultureInfo GetLanguageCultureInfo(string language)
        {
            LanguageCultureInfo languageCultureInfo;
            switch (language)
            {
                case @"Chinese":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "zh", CultureName = AppResources.Chinese }; break;
                case @"Chinese_Traditional":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "zh-Hant", CultureName = AppResources.TraditionalChinese }; break;
                case @"Croatian":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "hr", CultureName = AppResources.Croatian }; break;
                case @"Czech":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "cs", CultureName = AppResources.Czech }; break;
                case @"Danish":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "da", CultureName = AppResources.Danish }; break;
                case @"Deutsch":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "de", CultureName = AppResources.Deutsch }; break;
                case @"Dutch":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "nl", CultureName = AppResources.Dutch }; break;
                case @"Finnish":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "fi", CultureName = AppResources.Finnish }; break;
                case @"French":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "fr", CultureName = AppResources.French }; break;
                case @"Greek":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "el", CultureName = AppResources.Greek }; break;
                case @"Hungarian":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "hu", CultureName = AppResources.Hungarian }; break;
                case @"Italian":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "it", CultureName = AppResources.Italian }; break;
                case @"Korean":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "ko", CultureName = AppResources.Korean }; break;
                case @"Norwegian":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "no", CultureName = AppResources.Norwegian }; break;
                case @"Polish":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "pl", CultureName = AppResources.Polish }; break;
                case @"Portuguese":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "pt", CultureName = AppResources.Portuguese }; break;
                case @"Spanish":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "es", CultureName = AppResources.Spanish }; break;
                case @"Swedish":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "sv", CultureName = AppResources.Swedish }; break;
                case @"Thai":
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "th", CultureName = AppResources.Thai }; break;
                default:
                    languageCultureInfo = new LanguageCultureInfo() { CultureCode = "en", CultureName = AppResources.English }; break;
            }
            return languageCultureInfo;
        }

        /// <summary>
        /// Sets the language selection status, this is required as the culture info contains the local language name
        /// rather then actually language selected by user.
        /// </summary>
        /// <param name="cultureCode">Culture code.</param>
        public static void SetLanguageSelectionStatus(string cultureCode)
        {
            string languageSelectionStatus;
            // This is the inverse of GetLanguageCultureInfo, and the two switches must be kept in
            // step. Codes match exactly, so "en-US" or "zh-Hans" fall to "English". The result is
            // written to the global Constants.LanguageSelectionStatus.
            switch (cultureCode)
            {
                case @"zh":
                    languageSelectionStatus = "Chinese"; break;
                case @"zh-Hant":
                    languageSelectionStatus = "Chinese_Traditional"; break;
                case @"hr":
                    languageSelectionStatus = "Croatian"; break;
                case @"cs":
                    languageSelectionStatus = "Czech"; break;
                case @"da":
                    languageSelectionStatus = "Danish"; break;
                case @"de":
                    languageSelectionStatus = "Deutsch"; break;
                case @"nl":
                    languageSelectionStatus = "Dutch"; break;
                case @"fi":
                    languageSelectionStatus = "Finnish"; break;
                case @"fr":
                    languageSelectionStatus = "French"; break;
                case @"el":
                    languageSelectionStatus = "Greek"; break;
                case @"hu":
                    languageSelectionStatus = "Hungarian"; break;
                case @"it":
                    languageSelectionStatus = "Italian"; break;
                case @"ko":
                    languageSelectionStatus = "Korean"; break;
                case @"no":
                    languageSelectionStatus = "Norwegian"; break;
                case @"pl":
                    languageSelectionStatus = "Polish"; break;
                case @"pt":
                    languageSelectionStatus = "Portuguese"; break;
                case @"es":
                    languageSelectionStatus = "Spanish"; break;
                case @"sv":
                    languageSelectionStatus = "Swedish"; break;
                case @"th":
                    languageSelectionStatus = "Thai"; break;
                default:
                    languageSelectionStatus = "English"; break;

            }

            Constants.LanguageSelectionStatus = languageSelectionStatus;
        }

        /// <summary>
        /// Color Picker for locations
        /// </summary>
        /// <returns>The color.</returns>
        public static string GenerateColor()
        {
            // Draws a 24-bit value from 0 to 0xFFFFFF, formats it as '#' plus six uppercase hex
            // digits (e.g. 0x40B3E4 gives "#40B3E4"), and redraws for as long as IsAlmostBlack
            // rejects it.
            Random random = new Random();

            string hexColor;
            do
            {
                hexColor = $"#{random.Next(0x1000000):X6}";
            } while (IsAlmostBlack(hexColor));

            return hexColor;
        }

        /// <summary>
        /// Expects the "#RRGGBB" form produced by GenerateColor and reads each channel from its
        /// two-digit pair. For example, "#202020" gives 32, 32, 32, all below 50, so it is
        /// rejected; "#FF0000" passes.
        /// </summary>
        private static bool IsAlmostBlack(string color)
        {
            // Conversion des composantes hexadécimales en valeurs décimales
            int r = int.Parse(color.Substring(1, 2), NumberStyles.HexNumber);
            int g = int.Parse(color.Substring(3, 2), NumberStyles.HexNumber);
            int b = int.Parse(color.Substring(5, 2), NumberStyles.HexNumber);

            // Vérification si les valeurs sont très proches de zéro (noir)
            return r < 50 && g < 50 && b < 50;
        }

        /// <summary>
        /// Location Color Picker
        /// </summary>
        /// <returns>The hex color.</returns>
        /// <param name="index">Index.</param>
        public static string GetHexColorByIndex(int index)
        {
            // The list is rebuilt on each call; indexes 0 to 9 map to these fixed entries.
            var hexColors = new List<string>()
            {
                "D3DE01",
                "F7774D", // orange 
                "40B3E4", //sky blue
                "06994D", // dark green
                "E96AA9", // pink
                "4977F2", // blue
                "FFA000", // yellow
                "7E57C2", // purple
                "E64A19", // tomato 
                "8D6E63"
            };

            // From index 10 upward a random colour is generated, so the same index can give
            // different colours on different calls. A negative index throws from the list indexer.
            if (index >= hexColors.Count)
            {
                return Utility.GenerateColor();
            }
            else
            {
                return hexColors[index];
            }
        }

        public static bool IsDesignTierEpcSupported(string hexString, Constants.DESIGN_TIER_EPC epc)
        {
            // Parses the hex string and passes only if every bit of the flag is set. For example,
            // "0C" = 12, and a flag value of 4 gives 12 & 4 = 4, so true; a flag value of 1 gives
            // 0, so false. Non-hex input throws FormatException.
            var tierValue = int.Parse(hexString, NumberStyles.HexNumber);
            return (tierValue & ((int)epc)) == ((int)epc);
        }

        public static async Task GoBackToHomePage(INavigationService navigationService)
        {
            // The leading '/' makes this an absolute Prism navigation that replaces the stack.
            // Only Android sends the icon, title and page-name parameters to the new page.
            if (Device.RuntimePlatform.Equals("Android"))
            {
                NavigationParameters parameters = new NavigationParameters();
                parameters.Add("Icon", "home_24");
                parameters.Add("Title", AppResources.Home);
                parameters.Add("Pagename", "HomePage");

                await navigationService.NavigateAsync("/MenuPage/NavigationPage/HomePage", parameters);
            }
            else
            {
                await navigationService.NavigateAsync("/MenuPage/NavigationPage/HomePage");
            }
        }

        /// <summary>
        /// To Pop the NavigationStack to expect page and naviagate if there is no page found
        /// </summary>
        public static void PopNavigationToPage(INavigation Navigation, INavigationService navigationService, string destination)
        {
            try
            {
                // The work is queued on the UI thread and this method returns at once, so the
                // surrounding try/catch only covers the queuing and not the awaited navigation
                // inside the lambda.
                Device.BeginInvokeOnMainThread(async () =>
                {
                    int popCount = 0;
                    if (Navigation != null && Navigation.NavigationStack.Count > 0)
                    {
                        // Walks from the top of the stack downwards, counting the pages above the
                        // first one whose full type name is "SmartAC.Views." + destination. For
                        // example, stack [Home, List, Detail, Edit] with "List" gives popCount 2.
                        for (int index = Navigation.NavigationStack.Count - 1; index >= 0; index--)
                        {
                            if (Navigation.NavigationStack[index].GetType().ToString() == "SmartAC.Views." + destination)
                            {
                                break;
                            }
                            popCount++;
                        }
                    }

                    // A count of zero means the destination is already on top, or there is no
                    // stack, and nothing happens.
                    if (popCount != 0)
                    {
                        //if popcount is equal to stackcount navigate to destination 
                        if (popCount == Navigation.NavigationStack.Count)
                        {
                            await navigationService.NavigateAsync(destination);
                        }
                        else
                        {
                            //Pop pages till destination reaches
                            for (int i = 1; i < popCount; i++)
                            {
                                // Silently removes the popCount - 1 pages just under the top, then
                                // PopAsync animates one transition. For example, with popCount 2
                                // Detail is removed and Edit is popped, leaving List on top.
                                Navigation.RemovePage(Navigation.NavigationStack[Navigation.NavigationStack.Count - 2]);
                            }

                            await Navigation.PopAsync();
                        }
                    }
                });
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// validate the emailId before making the website call
        /// </summary>
        /// <param name="emailAddress"></param>
        /// <returns></returns>
        public static bool IsEmailIdValid(string emailAddress)
        {
            try
            {
                // A null address throws on Trim and is caught below, which logs it with no alert
                // and returns false.
                var emailId = emailAddress.Trim();
                if (!string.IsNullOrEmpty(emailId))
                {
                    var isValid = ValidateEmail(emailId);
                    if (!isValid)
                    {
                        // An invalid address and an empty one each raise their own alert before
                        // false is returned, so callers should not show a second message.
                        Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.PleaseEnterCorrectEmailaddress);
                    }

                    return isValid;
                }
                else
                {
                    Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.Emailaddresscannotbeempty);
                    return false;
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }

            return false;
        }

        /// <summary>
        /// To check whether the Email id is valid or not
        /// </summary>
        /// <param name="inputEmail">Input email.</param>
        public static bool ValidateEmail(string inputEmail)
        {
            bool isValidEmail = false;

            Regex regxExpress = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
                                          @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
                                          @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");

            if (regxExpress.IsMatch(inputEmail))
            {
                isValidEmail = true;
            }

            return isValidEmail;
        }

        /// <summary>
        /// Validate ConsumerConsent which contain previous user consent
        /// </summary>
        /// <param name="navigationService"></param>
        /// <returns></returns>
        public static async Task CheckConsumerConsentAppVersion(INavigationService navigationService)
        {
            object ConsumerConsentappVersion;
            // A missing key leaves the value null, which sends the user to the consent page.
            Xamarin.Forms.Application.Current.Properties.TryGetValue(@"ConsumerConsentAppVersion", out ConsumerConsentappVersion);
            
            if (ConsumerConsentappVersion != null)
            {
                string currentApp;
                // Android compares the version number and other platforms the build number, so the
                // stored value must have been saved with the same getter on that platform or
                // consent will be requested again.
                if (Device.RuntimePlatform.Equals("Android"))
                    currentApp = DependencyService.Get<IAppVersionAndBuild>().GetVersionNumber();
                else
                    currentApp = DependencyService.Get<IAppVersionAndBuild>().GetBuildNumber();
                

                // A match is taken as consent already given and goes to an absolute home route
                // that resets the stack; any difference, including after an app update, asks for
                // consent again.
                if (currentApp == (string)ConsumerConsentappVersion)
                {
                    // the app version is the same which indicates the user has already accepted the Consumer Consent, navigate to home
                    await navigationService.NavigateAsync("/MenuPage/NavigationPage?useModalNavigation=true/HomePage");
                }
                else
                {
                    //the Consumer Consent app version is different, prompt the user to accept it again
                    await navigationService.NavigateAsync("ConsumerConsentPage");
                }
            }
            else
            {
                //the Consumer Consent app version is not present, prompt the user to accept the Consumer Consent
                await navigationService.NavigateAsync("ConsumerConsentPage");
            }
            
        }

    }
}
