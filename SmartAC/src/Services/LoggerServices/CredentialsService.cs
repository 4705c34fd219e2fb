/*
 * Keeps one user's login data as a Xamarin.Auth account stored under the App.AppName service, with
 * status and consumer IDs held as account properties. Each member opens a fresh AccountStore and
 * works on the first account found for that service.
 */
using System.Linq;
using Xamarin.Auth;

namespace SmartAC.Services.LoggerServices
{
    public class CredentialsService : ICredentialsService
    {
        /// <summary>
        /// Each getter returns null when no account is stored. Otherwise it reads the property key
        /// that SaveCredentials adds.
        /// </summary>
        public string UserName => AccountStore.Create().FindAccountsForService(App.AppName).FirstOrDefault()?.Username;

        public string Status => AccountStore.Create().FindAccountsForService(App.AppName).FirstOrDefault()?.Properties["Status"];

        public string ConsumerID => AccountStore.Create().FindAccountsForService(App.AppName).FirstOrDefault()?.Properties["ConsumerID"];

        public string ConsumerMasterId => AccountStore.Create().FindAccountsForService(App.AppName).FirstOrDefault()?.Properties["ConsumerMasterId"];

        public void SaveCredentials(string userName, string savedstatus, string consumerid, string consumerMasterId)
        {
            // Nothing is saved unless both consumerid and savedstatus are non-blank. userName and
            // consumerMasterId are stored as given, even if empty.
            if (!string.IsNullOrWhiteSpace(consumerid) && !string.IsNullOrWhiteSpace(savedstatus))
            {
                var account = new Account
                {
                    Username = userName
                };
                account.Properties.Add("Status", savedstatus);
                account.Properties.Add("ConsumerID", consumerid);
                account.Properties.Add("ConsumerMasterId", consumerMasterId);
                AccountStore.Create().Save(account, App.AppName);
            }
        }

        public void DeleteCredentials()
        {
            // Only the first account found for App.AppName is deleted.
            var account = AccountStore.Create().FindAccountsForService(App.AppName).FirstOrDefault();
            if (account != null)
                AccountStore.Create().Delete(account, App.AppName);
        }


        public bool DoCredentialsExist()
        {
            // Returns true as soon as any account exists for App.AppName, whatever its properties
            // hold.
            if (!AccountStore.Create().FindAccountsForService(App.AppName).Any())
            {
                return false;
            }
            return true;
        }
    }
}
