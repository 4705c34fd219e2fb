using SmartAC.common;
using Xamarin.Forms;

namespace SmartAC
{
    /// <summary>
    /// The application: start-up, navigation registrations and the values the pages share.
    /// </summary>
    public partial class App : Application
    {
        public static double ScreenHeight;
        public static double ScreenWidth;
        public static bool IsTokenExpired;
        public static string CultureCode;
        public static string AppBrandName = Constants.AppBranding.SOLVIMEX.ToString();
        public static string AppName = "SmartAC";
        public static string AppLanguages = "SmartACLanguages";
        public static string popupcondition;
        public static string emailAddress;
        public static string ForgetemailAddress;
        public static int countryId;
        public static string countryName;
        public static string username1;
        public static string Password1;
        public static string regusername;
        public static string regpassword;
        public static string termandcondtion;
        public static bool CheckRegistrationPageCondition;
        public static int nFailedAttempts;
        public static string PDFFileName;
        public static string wirelesslanguage;
        public static string LoadingDotsStr;
        public static string AlertTitleStr;
        public static string AlertMsgStr;
        public static bool IsRemoveAdapterWhenBootUp;
    }
}
