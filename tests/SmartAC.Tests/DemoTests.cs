using System.Linq;
using SmartAC.Resx;
using Xunit;

namespace SmartAC.Tests
{
    /// <summary>Demo mode, from the start page, with no cloud stand-in running.</summary>
    public class DemoTests : PhoneTest
    {
        void StartDemo()
        {
            StartApp();
            Tap("button: " + AppResources.Demomode);
            // The "Living Room" sample unit appearing shows that the demo home has loaded.
            Phone.WaitFor("Living Room");
        }

        [Fact]
        public void DemoShowsSampleUnitsAndAUnitsPageChangesTemperatureAndMode()
        {
            StartDemo();
            // The sample "all" group is recognised as such: it comes first, with the add button.
            Assert.Contains("row 1: " + AppResources.allACs, Phone.Screen());
            Tap("row 3: Living Room");
            Phone.WaitFor("CYRONIXOperationSettingsPage");

            Tap("row 9: 22");
            // The picked temperature shows on its row at once.
            Assert.Contains("row 9: 22 | °C", Phone.Screen());
            Tap("image button: cool_off_48");

            var screen = Phone.WaitFor("cool_on_48");
            Assert.Contains("label: Cool", screen);
            Assert.Contains("row 3: 28 | °C", screen);
        }

        [Fact]
        public void DemoHeatPumpPageChangesTemperatureAndMode()
        {
            StartDemo();
            Tap("label: ESTIA");
            Phone.WaitFor("ESTIA Villa AIO");
            Tap("ZONE 1 | 45");
            Phone.WaitFor("=== DMEstiaOperationSettingsPage");

            Tap("row 16: 40");
            // The zone's line shows the new 40 together with its Heat mode.
            Assert.Contains("ZONE 1 | 40 | Heat", Phone.Screen());
            Tap("image button: cool_on_48_ESTIA_off");
            Assert.Contains("ZONE 1 | 7 | Cool", Phone.WaitFor("| Cool"));
        }

        [Fact]
        public void DemoSchedulesAndEnergyChartShow()
        {
            StartDemo();
            Tap("image button: header_schedule_on");
            Assert.Contains("row 5: Living Room", Phone.WaitFor("=== Weekly schedule [DMSchedulerPage]"));
            Tap("toolbar: Home");
            Tap("tap: Energy Monitoring");
            var energy = Phone.WaitFor("series 1 (");
            Assert.Contains("label: Study Room", energy);
            Phone.Do("back");
            Tap("label: ESTIA");
            Phone.WaitFor("ESTIA Villa AIO");
            Tap("image button: header_schedule_on");
            Assert.Contains("ESTIA Villa WM", Phone.WaitFor("=== DMSchedulerEstiaPage"));
        }

        [Fact]
        public void DemoRefusesWhatItCannotDo()
        {
            StartDemo();
            // Each refused action must show the demo error alert, answered here with a plain "OK".
            void Refused()
            {
                Assert.Contains(AppResources.DemoAlertError, Phone.WaitFor("*** alert"));
                Phone.Do("answer OK");
            }
            Tap("image: add_ac_48");
            Refused();
            RowAction("Living Room", AppResources.ChangeNameMenuOption);
            Refused();
            Tap("tap: 0 | Message");
            Refused();
            Tap("label: ESTIA");
            // Row actions on the all-heat-pumps row are refused in the same way.
            RowAction(AppResources.allEstias, AppResources.DeleteEstiaMenuOption);
            Refused();
            Tap("menu button");
            Tap("Google Assistant");
            Refused();
        }

        [Fact]
        public void DemoExitReturnsToTheStartPageAndALoginThenWorks()
        {
            StartDemo();
            Tap("row 3: Living Room");
            Tap("image button: cool_off_48");
            Phone.WaitFor("cool_on_48");
            Phone.Do("back");
            Tap("menu button");
            Tap("button: " + AppResources.DemoExit);
            Phone.WaitFor("=== SolvimexLoginPage");
            // Leaving the demo clears the shared demo flag.
            Assert.False(common.Constants.IsDemoMode);

            // The cloud is started only now, so the demo part of this test ran without one.
            StartCloud();
            Cloud.AddUser("dora01", "dora@example.org", "Passw0rd!", 6, common.Constants.Solvimex.ToString());
            var kitchen = Cloud.AddAirConditioner("dora01", "Kitchen");
            LogInToHome("dora01", "Passw0rd!");
            var home = Phone.WaitFor("Kitchen");
            // The demo's sample units are gone after a real login.
            Assert.DoesNotContain("Living Room", home);

            // A unit's page after the demo page sends each change, a swing after the power included.
            Tap("Kitchen");
            Tap("AcPowerIconOff.png");
            // Polls for up to 100 waits until the cloud unit is on and the loading overlay is
            // gone, so the swing taps below come after the power change.
            for (var i = 0; i < 100 && !(kitchen.IsOn && !Phone.Screen().Contains("... loading")); i++)
            {
                Phone.Do("wait 0.1");
            }
            Tap("slideup_whitearrow.png");
            Tap("swing_stop_48.png");
            Tap("swing_3_48.png");
            // Polls for up to 50 waits for the two characters of the unit's state string at index
            // 8 to read "52".
            for (var i = 0; i < 50 && kitchen.State.Substring(8, 2) != "52"; i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.Equal("52", kitchen.State.Substring(8, 2));
        }
    }
}
