using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Linq;
using Host;
using Server;

namespace SmartAC.Tests
{
    /// <summary>
    /// Starts the app in the phone stand-in with its own empty Properties and account store, as a fresh install,
    /// against a cloud stand-in of its own; touches name items by their text, as a person reads the screen.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        static readonly Dictionary<FieldInfo, object> InitialStatics = new[] { typeof(common.Constants), typeof(App), typeof(Services.EstiaServices.EstiaServiceManager), typeof(Services.EstiaServices.EstiaMQTTManager), typeof(ViewModels.ACOperationSettingsPageViewModel) }
            .SelectMany(type => type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(field => !field.IsLiteral && !field.IsInitOnly && field.Name != nameof(App.CmsDatabase))
            .ToDictionary(field => field, field => field.GetValue(null));

        protected readonly Phone Phone = new Phone { Output = TextWriter.Null };
        protected CloudServer Cloud;
        readonly string _folder = Path.Combine(Path.GetTempPath(), "smartac-tests", Guid.NewGuid().ToString());

        protected void StartApp()
        {
            // A fresh process: the app's static state starts over.
            foreach (var field in InitialStatics)
            {
                field.Key.SetValue(null, field.Value);
            }
            // Without a cloud stand-in the cloud, push and adapter addresses point at a loopback port nothing listens on.
            if (Environment.GetEnvironmentVariable(Net.BaseUri.CloudUrlSetting) == null)
            {
                Environment.SetEnvironmentVariable(Net.BaseUri.CloudUrlSetting, "http://127.0.0.1:9");
                Environment.SetEnvironmentVariable(Net.AdapterUri.AdapterUrlSetting, "http://127.0.0.1:9");
            }
            Environment.SetEnvironmentVariable("SMARTAC_ACCOUNTSTORE", Path.Combine(_folder, "accounts.json"));
            App.CmsDatabase = new Services.CmsServices.CmsItemDatabase(Path.Combine(_folder, "cms.db3"));
            Phone.PropertiesPath = Path.Combine(_folder, "properties.json");
            Phone.Start(() => new App());
        }

        protected void StartCloud()
        {
            Cloud = CloudServer.Start();
            Cloud.Log = TextWriter.Null;
            Environment.SetEnvironmentVariable(Net.BaseUri.CloudUrlSetting, Cloud.BaseUrl);
            Environment.SetEnvironmentVariable(Net.AdapterUri.AdapterUrlSetting, Cloud.AdapterUrl);
        }

        /// <summary>The number of the first item on the screen whose line holds the text.</summary>
        protected string Item(string text, double seconds = 10)
        {
            var line = Phone.WaitFor(text, seconds).Split('\n').FirstOrDefault(l => l.Contains(text) && l.TrimStart().StartsWith("[") && !l.TrimStart().StartsWith("[-]"));
            if (line == null)
            {
                throw new InvalidOperationException("no item shows " + text + ":\n" + Phone.Screen());
            }
            return line.Trim().Substring(1, line.Trim().IndexOf(']') - 1);
        }

        protected void Tap(string text) => Phone.Do("tap " + Item(text));

        /// <summary>Opens the side menu (again, when the page closed it while it was loading).</summary>
        protected void OpenMenu()
        {
            for (var i = 0; i < 5 && !Phone.Screen().Contains("tap: " + Resx.AppResources.Logout); i++)
            {
                Tap("menu button");
                Phone.Do("wait 0.5");
            }
        }

        /// <summary>Taps the first item after the line with the text whose line holds what.</summary>
        protected void TapAfter(string text, string what)
        {
            var lines = Phone.WaitFor(text).Split('\n').ToList();
            var line = lines.Skip(lines.FindIndex(l => l.Contains(text)) + 1).First(l => l.Contains(what)).Trim();
            Phone.Do("tap " + line.Substring(1, line.IndexOf(']') - 1));
        }

        /// <summary>Opens the action sheet of a list row (its "more" image) and picks an action.</summary>
        protected void RowAction(string row, string action)
        {
            TapAfter(row, "more_vert");
            Phone.Do("answer " + action);
        }

        protected void Type(string placeholder, string text) => Phone.Do("type " + Item("(" + placeholder + ")") + " " + text);

        protected void LogIn(string userName, string password)
        {
            Tap("button: " + Resx.AppResources.Login);
            Type(Resx.AppResources.EnterUserName, userName);
            Tap("button: " + Resx.AppResources.next);
            Type(Resx.AppResources.EnterPassword, password);
            Tap("button: " + Resx.AppResources.next);
            Tap("button: " + Resx.AppResources.Login);
        }

        /// <summary>Logs in, accepts the terms when the app asks, and waits for home.</summary>
        protected void LogInToHome(string userName, string password)
        {
            LogIn(userName, password);
            var screen = Phone.WaitFor("===");
            for (var i = 0; i < 20 && !screen.Contains("ConsumerConsentPage") && !screen.Contains("=== HomePage"); i++)
            {
                Phone.Do("wait 0.2");
                screen = Phone.Screen();
            }
            if (screen.Contains("ConsumerConsentPage"))
            {
                Tap("image: uncheck");
                Tap("button: " + Resx.AppResources.next);
            }
            Phone.WaitFor("=== HomePage");
        }

        public void Dispose()
        {
            Phone.Dispose();
            Cloud?.Dispose();
            Environment.SetEnvironmentVariable(Net.BaseUri.CloudUrlSetting, null);
            Environment.SetEnvironmentVariable(Net.AdapterUri.AdapterUrlSetting, null);
        }
    }
}
