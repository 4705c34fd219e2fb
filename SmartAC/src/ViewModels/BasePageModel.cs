/*
 * Collects static helpers that view models call for user feedback and input checks. Toast, alert
 * and loading overlays go through Acr.UserDialogs, alongside email, whitespace and password
 * checks. The dialog helpers catch any exception and pass it to
 * Utility.HandleExceptionWithoutAlert instead of throwing. ShowAlert uses one static field, shared
 * by all callers, to suppress a repeated message while it is still pending.
 */
using System;
using System.Text.RegularExpressions;
using Acr.UserDialogs;
using Prism.Mvvm;
using SmartAC.Helper;

namespace SmartAC.ViewModels
{
    public class BasePageModel : BindableBase
    {
        public BasePageModel()
        {

        }        

        /// <summary>
        /// Holds the text of the alert currently pending or shown; it is reset to empty once the
        /// user dismisses that alert.
        /// </summary>
        static string DisplayedMessage = string.Empty;

        public static void ShowToast(string message, int seconds = 0)
        {
            try
            {
                // Zero means the library's default toast duration is used. Any other value becomes
                // a whole-second TimeSpan, e.g. 3 gives 00:00:03.
                if (seconds != 0)
                {
                    UserDialogs.Instance.Toast(message, new TimeSpan(0, 0, seconds));
                }
                else
                {
                    UserDialogs.Instance.Toast(message);
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Show Popup with given message
        /// </summary>
        /// <param name="message"></param>
        public static void ShowAlert(string message)
        {
            try
            {
                // An identical message requested while the same text is still displayed is
                // dropped, so two calls with "X" in a row show one alert; a different message is
                // still shown. A null message throws on Equals and is handled by the catch.
                if (!message.Equals(DisplayedMessage))
                {
                    DisplayedMessage = message;
                    // The alert is shown on the UI thread, so callers may be on background work.
                    // The method returns before the user dismisses the dialog.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        await UserDialogs.Instance.AlertAsync(message, SmartAC.Resx.AppResources.Alert, SmartAC.Resx.AppResources.Ok);

                        DisplayedMessage = string.Empty;
                    });
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// hide full page progressbar
        /// </summary>
        public static void HideProgressbar()
        {
            try
            {
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Shows full Page progress bar
        /// </summary>
        /// <param name="message"></param>
        public static void ShowProgressbar(string message)
        {
            try
            {
                UserDialogs.Instance.ShowLoading(message);
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Check string is email format
        /// </summary>
        public static bool IsValidEmail(string inputEmail)
        {
            Regex rg = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" +
                    @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" +
                    @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
            if (rg.IsMatch(inputEmail))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Remove the white spaces
        /// </summary>
        /// <returns>The white spaces.</returns>
        /// <param name="inputString">Input string.</param>
        public static string RemoveWhiteSpaces(string inputString)
        {
            // Only the ordinary space character is removed; tabs and line breaks stay, e.g. "a
            // b\tc" becomes "ab\tc".
            string temp = inputString.Replace(" ", "");
            return temp;
        }


        /// <summary>
        /// Check input string is valid password format or not
        /// </summary>
        public static int IsPasswordValid(string password)
        {
            string _password = password;

            Regex hasNumber = new Regex(@"[0-9]+");
            // This pattern is not anchored, so it matches any input with at least six characters;
            // a 25-character password also passes this check.
            Regex charLength = new Regex(@".{6,20}");
            Regex lowerCase = new Regex(@"[a-z]+");

            int errorCode;
            // Checks run in a fixed order and the first failure decides the code: -1 null or
            // empty, 6 contains a space, 1 no lowercase letter, 3 fewer than six characters, 4 no
            // digit, 0 valid. For example, "abc12" returns 3, "abcdef" returns 4 and "abc123"
            // returns 0.
            if (string.IsNullOrEmpty(_password))
            {
                errorCode = -1;
            }
            else if (_password.Contains(" "))
            {
                errorCode = 6;
            }
            else
            {
                if (!(lowerCase.IsMatch(_password)))
                {
                    errorCode = 1;
                }
                else if (!(charLength.IsMatch(_password)))
                {
                    errorCode = 3;
                }
                else if (!(hasNumber.IsMatch(_password)))
                {
                    errorCode = 4;
                }
                else
                {
                    errorCode = 0;
                }
            }

            return errorCode;

        }


    }
}
