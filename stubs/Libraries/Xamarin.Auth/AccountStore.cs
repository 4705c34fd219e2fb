// Stand-in for Xamarin.Auth.AccountStore: accounts per service in a JSON file, kept across restarts like a phone's keychain.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Xamarin.Auth
{
    public abstract class AccountStore
    {
        /// <summary>
        /// The file comes from SMARTAC_ACCOUNTSTORE, else &lt;temp&gt;/SmartAC/accounts.json.
        /// </summary>
        public const string PathSetting = "SMARTAC_ACCOUNTSTORE";

        /// <summary>
        /// The library's Create returns the platform's secure store, such as the iOS keychain,
        /// while this one returns a plain JSON file store.
        /// </summary>
        public static AccountStore Create()
        {
            var path = Environment.GetEnvironmentVariable(PathSetting);
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Path.GetTempPath(), "SmartAC", "accounts.json");
            }
            return new FileAccountStore(path);
        }

        public abstract IEnumerable<Account> FindAccountsForService(string serviceId);

        public abstract void Save(Account account, string serviceId);

        public abstract void Delete(Account account, string serviceId);
    }

    /// <summary>
    /// One account per (service, user name): Save replaces the account of the same user name and
    /// puts the saved one first. Every call reads and writes the whole file.
    /// </summary>
    internal class FileAccountStore : AccountStore
    {
        private static readonly object FileLock = new object();
        private readonly string _path;

        public FileAccountStore(string path)
        {
            _path = path;
        }

        public override IEnumerable<Account> FindAccountsForService(string serviceId)
        {
            lock (FileLock)
            {
                return Load().TryGetValue(serviceId ?? "", out var accounts) ? accounts : new List<Account>();
            }
        }

        public override void Save(Account account, string serviceId)
        {
            lock (FileLock)
            {
                var all = Load();
                if (!all.TryGetValue(serviceId ?? "", out var accounts))
                {
                    all[serviceId ?? ""] = accounts = new List<Account>();
                }
                accounts.RemoveAll(a => a.Username == account.Username);
                var copy = new Account { Username = account.Username };
                foreach (var property in account.Properties)
                {
                    copy.Properties[property.Key] = property.Value;
                }
                accounts.Insert(0, copy);
                Store(all);
            }
        }

        public override void Delete(Account account, string serviceId)
        {
            lock (FileLock)
            {
                var all = Load();
                if (all.TryGetValue(serviceId ?? "", out var accounts) && accounts.RemoveAll(a => a.Username == account.Username) > 0)
                {
                    Store(all);
                }
            }
        }

        private Dictionary<string, List<Account>> Load()
        {
            if (!File.Exists(_path))
            {
                return new Dictionary<string, List<Account>>();
            }
            return JsonConvert.DeserializeObject<Dictionary<string, List<Account>>>(File.ReadAllText(_path))
                ?? new Dictionary<string, List<Account>>();
        }

        private void Store(Dictionary<string, List<Account>> all)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            var temp = _path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(all, Formatting.Indented));
            if (File.Exists(_path))
            {
                File.Delete(_path);
            }
            File.Move(temp, _path);
        }
    }
}
