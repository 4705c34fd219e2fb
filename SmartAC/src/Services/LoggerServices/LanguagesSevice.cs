/*
 * Stores the chosen language code as a Xamarin.Auth account under the App.AppLanguages service,
 * kept apart from the login account, and reads it back with an English fallback.
 */
using System.Linq;
using Xamarin.Auth;

namespace SmartAC.Services.LoggerServices
{
    public class LanguagesSevice : ILanguagesSevice
    {
        public string languageCultureCode
        {
            get
            {
                // With no saved account the code is "en", for example before any SaveLanguageCode
                // call or after DeleteLangSelection.
                var account = AccountStore.Create().FindAccountsForService(App.AppLanguages).FirstOrDefault();
                if (account == null)
                    return "en";
                return account.Properties["languageCultureCode"];
            }
        }


        public void SaveLanguageCode(string langCultureCode)
        {
            // Blank or null codes are ignored, so any earlier selection stays in place. The
            // account carries no username, only the code property.
            if (!string.IsNullOrWhiteSpace(langCultureCode))
            {
                var account = new Account();
                account.Properties.Add("languageCultureCode", langCultureCode);
                AccountStore.Create().Save(account, App.AppLanguages);
            }
        }

        public void DeleteLangSelection()
        {
            var account = AccountStore.Create().FindAccountsForService(App.AppLanguages).FirstOrDefault();
            if (account != null)
                AccountStore.Create().Delete(account, App.AppLanguages);
        }


        public bool DoExist()
        {
            if (!AccountStore.Create().FindAccountsForService(App.AppLanguages).Any())
            {
                return false;
            }
            return true;
        }
    }
}
