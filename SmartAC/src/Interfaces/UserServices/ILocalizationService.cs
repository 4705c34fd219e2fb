/*
 * Offers culture lookup for the current language or a given language code, plus setting the locale
 * and changing it by code.
 */
using System.Globalization;

namespace SmartAC.Interfaces.UserServices
{
    /// <summary>
    ///  Localization service to get the language string from the resource files.
    /// </summary>
    public interface ILocalizationService
    {
        CultureInfo GetCurrentCultureInfo();
        CultureInfo GetCurrentCultureInfo(string sLanguageCode);
        void SetLocale();
        void ChangeLocale(string sLanguageCode);
    }
}
