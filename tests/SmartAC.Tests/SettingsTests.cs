/*
 * Tests of the settings pages and of the home screen's message and group-power features. Each test
 * starts the cloud, usually adds a user with number 6, logs in, and works the screen by tapping
 * labels built from AppResources. It then asserts on the text returned by WaitFor, on cloud state,
 * or on Application.Current.Properties read through Phone.Invoke. Several tests dispose or quit
 * the phone and call StartApp again to check that a choice outlives a restart. The last two tests
 * run before any login and check the notices the cloud pushes at start.
 */
using System.Linq;
using SmartAC.common;
using SmartAC.Resx;
using Xunit;

namespace SmartAC.Tests
{
    public class SettingsTests : PhoneTest
    {
        /// <summary>
        /// Settings is only reached through the menu, so each settings test calls this after
        /// logging in.
        /// </summary>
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
            // Waits for the current zone, Amsterdam, to show, then checks that the same screen
            // lists the user's name.
            Assert.Contains("User information | mike01", Phone.WaitFor("Amsterdam"));

            Tap("tap: " + AppResources.ACTimeZone);
            Tap("tap: " + AppResources.timeZone);
            Tap("tap: (UTC+02:00) Athens");
            // Picking a zone brings up a prompt. Accepting it returns the app to DateandTimePage.
            Phone.Do("answer OK");
            Phone.WaitFor("DateandTimePage");

            Assert.Contains("tap: " + AppResources.timeZone + " | (UTC+02:00) Athens", Phone.WaitFor("| (UTC+02:00) Athens"));
            // The cloud stores the Windows time zone id, so the shown "(UTC+02:00) Athens" arrives
            // as "GTB Standard Time".
            Assert.Equal("GTB Standard Time", Cloud.UserTimeZones["mike01"]);

            // Restarted, the app shows the saved zone.
            Phone.Dispose();
            StartApp();
            Phone.WaitFor("=== HomePage");
            OpenSettings();
            Phone.WaitFor("(UTC+02:00) Athens");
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

            // The tab label begins with the unread count: 2 for the two number-6 messages, while
            // the number-7 message is left out.
            Tap("tap: 2 | Message");
            var list = Phone.WaitFor("Summer offer");
            Assert.DoesNotContain("Not for this country", list);
            Tap("tap: Spring service tips");
            Phone.WaitFor("MessagesWebPage");

            // The page blocks the phone's back button; the navigation bar's arrow still leads back, and Home to the menu's home with one unread.
            Phone.Do("back");
            Phone.Do("arrow");
            Phone.WaitFor("=== MessagesPage");
            Tap("toolbar: Home");
            Assert.Contains("menu button", Phone.WaitFor("tap: 1 | Message"));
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

            // Toggles the switch found while it still reads off, which turns the lock on.
            Phone.Do("toggle " + Item("switch: off"));
            Phone.Do("back");

            Assert.Contains("tap: " + AppResources.Childlock + " | " + AppResources.On, Phone.WaitFor(AppResources.Childlock + " | " + AppResources.On));
            // The lock's state is kept in Application.Current.Properties under "ChildLockStatus",
            // read here through Phone.Invoke.
            Assert.Equal(true, Phone.Invoke(() => Xamarin.Forms.Application.Current.Properties["ChildLockStatus"]));

            // Restarted, both pages read the stored lock.
            Phone.Dispose();
            StartApp();
            Phone.WaitFor("=== HomePage");
            OpenSettings();
            Tap("tap: " + AppResources.Childlock + " | " + AppResources.On);
            // The lock page must already show "switch: on", with no toggle made after the restart.
            Phone.WaitFor("switch: on");
        }
            [Fact]
        public void ChosenLanguageChangesHomesTextsAndIsKept()
        {
            StartCloud();
            Cloud.AddUser("rita01", "rita@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            StartApp();
            LogInToHome("rita01", "Passw0rd!");
            OpenSettings();
            Tap("tap: " + AppResources.Languages);

            Tap(AppResources.Deutsch);
            // Choosing German asks for confirmation, answered with the localized Ok.
            Phone.Do("answer " + AppResources.Ok);

            // The home title and the first row both turn German once the choice is confirmed.
            Assert.Contains("label: Startseite", Phone.WaitFor("row 1: Alle Klimageräte"));
            Assert.Equal("de", Phone.Invoke(() => System.Globalization.CultureInfo.CurrentUICulture.Name));
            // Besides switching CurrentUICulture, the app stores the code "de" under
            // "LanguageCultureCode".
            Assert.Equal("de", Phone.Invoke(() => Xamarin.Forms.Application.Current.Properties["LanguageCultureCode"]));
            OpenSettings();
            Assert.Contains("tap: " + AppResources.Languages + " | " + AppResources.Deutsch, Phone.WaitFor(AppResources.Languages + " | " + AppResources.Deutsch));
        }

        [Fact]
        public void GroupPowerAsksForConfirmationOnlyWhenSwitchedOn()
        {
            StartCloud();
            Cloud.AddUser("sam001", "sam@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            var unit = Cloud.AddAirConditioner("sam001", "Living room");
            StartApp();
            LogInToHome("sam001", "Passw0rd!");
            Phone.WaitFor("Living room");
            Tap("button: image off_40");
            // Tapping the off icon with confirmation still off must switch the unit on without a
            // prompt. The loop waits up to five seconds for the cloud's unit to report IsOn.
            for (var i = 0; i < 50 && !unit.IsOn; i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.True(unit.IsOn);

            OpenSettings();
            Tap("tap: " + AppResources.Confirmationpopup);
            // Turns the confirmation switch on. The two backs below return to the home screen.
            Phone.Do("toggle " + Item("switch: off"));
            Phone.Do("back");
            Phone.Do("back");
            Tap("button: image on_40");

            Assert.Contains(AppResources.GroupSettings, Phone.WaitFor("*** confirm"));
            // Cancelling must leave the unit as it was. The one-second wait gives a wrongly sent
            // command time to reach the cloud before IsOn is checked.
            Phone.Do("answer " + AppResources.CancelCaps);
            Phone.Do("wait 1");
            Assert.True(unit.IsOn);
            Assert.Equal(true, Phone.Invoke(() => Xamarin.Forms.Application.Current.Properties["ConfirmationStatus"]));
        }

        [Fact]
        public void MaintenanceNoticeAtStartOffersOnlyTheExit()
        {
            StartCloud();
            // Both a maintenance and an information item exist, and only the maintenance one may
            // appear in the popup.
            Cloud.AddPushItem("maintenance", "Service down tonight", "The service is down from 22:00.");
            Cloud.AddPushItem("information", "Not shown", "A maintenance notice comes first.");
            StartApp();

            var popup = Phone.WaitFor("Service down tonight");
            Assert.Contains("button: Exit App", popup);
            Assert.DoesNotContain("checkbox", popup);
            Assert.DoesNotContain("Not shown", popup);
        }

        [Fact]
        public void InformationNoticeContinuesAndATickedOneIsNotShownAgain()
        {
            StartCloud();
            Cloud.AddPushItem("information", "New features", "Schedules now repeat weekly.");
            StartApp();
            Phone.WaitFor("New features");
            // Ticking the checkbox before Continue must keep this notice from showing on the next
            // start.
            Phone.Do("toggle " + Item("checkbox: off"));
            Tap("button: Continue");
            Assert.DoesNotContain("New features", Phone.Screen());

            Phone.Do("quit");
            StartApp();
            // A fixed wait is used here because the check is for text that must not appear, so
            // there is nothing to wait for.
            Phone.Do("wait 2");

            Assert.DoesNotContain("New features", Phone.Screen());
        }
    }
}
