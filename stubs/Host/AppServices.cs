// Stand-in for the phone's implementations of the app's platform interfaces (SmartAC/src/Interfaces).
using System;
using System.Globalization;
using System.Reflection;
using SmartAC.Interfaces.LocalizationService;
using SmartAC.Interfaces.StringResourcesService;
using SmartAC.Interfaces.UserServices;
using Xamarin.Forms;

namespace Host
{
    static class AppServices
    {
        public static void Register(Phone phone)
        {
            DependencyService.RegisterSingleton<ILocalizationService>(new LocalizationService(phone));
            DependencyService.RegisterSingleton<IAppVersionAndBuild>(new AppVersionAndBuild(typeof(IAppVersionAndBuild).Assembly));
            DependencyService.RegisterSingleton<IStringResourcesService>(new StringResources());
            var phoneServices = new PhoneServices(phone);
            DependencyService.RegisterSingleton<SmartAC.Interfaces.AddAcServices.IWifiSetting>(phoneServices);
            DependencyService.RegisterSingleton<SmartAC.Interfaces.AddAcServices.IRemoveAdapter>(phoneServices);
            DependencyService.RegisterSingleton<SmartAC.Interfaces.AddAcServices.IConnectAdapter>(phoneServices);
            DependencyService.RegisterSingleton<SmartAC.Interfaces.AddAcServices.ICameraPermission>(phoneServices);
            DependencyService.RegisterSingleton<SmartAC.Interfaces.AddAcServices.ILocationPermission>(phoneServices);
            DependencyService.RegisterSingleton<SmartAC.Interfaces.ACServices.IPingDNS>(phoneServices);
            DependencyService.RegisterSingleton<SmartAC.Interfaces.ExternalServices.IOpenAppService>(phoneServices);
            DependencyService.RegisterSingleton<SmartAC.Helper.IHandleBackButton>(phoneServices);
        }
    }

    sealed class LocalizationService : ILocalizationService
    {
        readonly Phone _phone;

        public LocalizationService(Phone phone)
        {
            _phone = phone;
        }

        /// <summary>
        /// The culture comes from Phone.Language, which the host sets, not from any setting of a
        /// device.
        /// </summary>
        public CultureInfo GetCurrentCultureInfo() => new CultureInfo(_phone.Language);

        public CultureInfo GetCurrentCultureInfo(string sLanguageCode)
        {
            try
            {
                return string.IsNullOrEmpty(sLanguageCode) ? GetCurrentCultureInfo() : new CultureInfo(sLanguageCode);
            }
            catch (CultureNotFoundException)
            {
                return GetCurrentCultureInfo();
            }
        }

        public void SetLocale() => Apply(GetCurrentCultureInfo());

        public void ChangeLocale(string sLanguageCode) => Apply(GetCurrentCultureInfo(sLanguageCode));

        static void Apply(CultureInfo culture)
        {
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
        }
    }

    sealed class AppVersionAndBuild : IAppVersionAndBuild
    {
        readonly Assembly _app;

        public AppVersionAndBuild(Assembly app)
        {
            _app = app;
        }

        public string GetVersionNumber()
        {
            var informational = _app.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
            return string.IsNullOrEmpty(informational) ? _app.GetName().Version.ToString(3) : informational.Split('+')[0];
        }

        public string GetBuildNumber() => Math.Max(_app.GetName().Version.Revision, 0).ToString(CultureInfo.InvariantCulture);
    }

    sealed class StringResources : IStringResourcesService
    {
        /// <summary>
        /// These are fixed English strings whatever culture ChangeLocale has applied.
        /// </summary>
        public string Step1Message => "Step 1: Plug the wireless adapter into the air conditioner and switch the air conditioner on.";

        public string SolvimexHomeACControl => "Solvimex Home AC Control";

        public string CopyRightsReserved => $"Copyright © {DateTime.Now.Year}. All rights reserved.";

        public string ACRegistraionFlow => "The wireless adapter is set up. Connect your phone to your home Wi-Fi network again, then tap OK to finish adding the air conditioner.";

        public string SolvimexACspecialfeature => "Solvimex AC Special Features";

        public string Solvimex => "Solvimex";
    }
}
