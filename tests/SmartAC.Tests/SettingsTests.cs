using System.Linq;
using SmartAC.common;
using SmartAC.Resx;
using Xunit;

namespace SmartAC.Tests
{
    public class SettingsTests : PhoneTest
    {
        void OpenSettings()
        {
            OpenMenu();
            Tap("tap: " + AppResources.settings);
        }

        [Fact]
        public void ChosenTimeZoneIsSavedAndShown()
        {
            StartCloud();
            Cloud.AddUser("mike01", "mike@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            StartApp();
            LogInToHome("mike01", "Passw0rd!");
            OpenSettings();
            Assert.Contains("User information | mike01", Phone.WaitFor("Amsterdam"));

            Tap("tap: " + AppResources.ACTimeZone);
            Tap("tap: " + AppResources.timeZone);
            Tap("tap: (UTC+02:00) Athens");
            Phone.Do("answer OK");
            Phone.WaitFor("DateandTimePage");

            Assert.Contains("tap: " + AppResources.timeZone + " | (UTC+02:00) Athens", Phone.WaitFor("| (UTC+02:00) Athens"));
            Assert.Equal("GTB Standard Time", Cloud.UserTimeZones["mike01"]);
        }

        [Fact]
        public void MessagesAreListedUnderTheirTabsAndReadOnesLeaveTheCount()
        {
            StartCloud();
            Cloud.AddUser("nina01", "nina@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            Cloud.AddMessage(6, "News", "Spring service tips");
            Cloud.AddMessage(6, "Promotion", "Summer offer");
            Cloud.AddMessage(7, "News", "Not for this country");
            StartApp();
            LogInToHome("nina01", "Passw0rd!");

            Tap("tap: 2 | Message");
            var list = Phone.WaitFor("Summer offer");
            Assert.DoesNotContain("Not for this country", list);
            Tap("tap: Spring service tips");
            Phone.WaitFor("MessagesWebPage");

            Assert.Equal(1, App.CmsDatabase.CountUnreadItemsAsync().Result);
        }
    

        [Fact]
        public void ChildLockSwitchesOnAndIsKept()
        {
            StartCloud();
            Cloud.AddUser("paul01", "paul@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            StartApp();
            LogInToHome("paul01", "Passw0rd!");
            OpenSettings();
            Tap("tap: " + AppResources.Childlock);

            Phone.Do("toggle " + Item("switch: off"));
            Phone.Do("back");

            Assert.Contains("tap: " + AppResources.Childlock + " | " + AppResources.On, Phone.WaitFor(AppResources.Childlock + " | " + AppResources.On));
            Assert.Equal(true, Phone.Invoke(() => Xamarin.Forms.Application.Current.Properties["ChildLockStatus"]));
        }
    }
}
