/*
 * Contract for saving, reading, deleting and checking a language culture code.
 */
namespace SmartAC.Services.LoggerServices
{
    public interface ILanguagesSevice
    {
        void SaveLanguageCode(string langCultureCode);

        string languageCultureCode { get; }

        void DeleteLangSelection();

        bool DoExist();
    }
}
