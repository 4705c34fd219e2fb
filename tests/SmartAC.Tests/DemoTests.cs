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
            Phone.WaitFor("Living Room");
        }

        /// <summary>Opens the action sheet of a list row (its "more" image) and picks an action.</summary>
        void RowAction(string row, string action)
        {
            var lines = Phone.WaitFor(row).Split('\n').ToList();
            var more = lines.Skip(lines.FindIndex(l => l.Contains(row)) + 1).First(l => l.Contains("more_vert"));
            Phone.Do("tap " + more.Trim().Substring(1, more.Trim().IndexOf(']') - 1));
            Phone.Do("answer " + action);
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
            Tap("menu button");
            Tap("button: " + AppResources.DemoExit);
            Phone.WaitFor("=== SolvimexLoginPage");
            Assert.False(common.Constants.IsDemoMode);

            StartCloud();
            Cloud.AddUser("dora01", "dora@example.org", "Passw0rd!", 6, common.Constants.Solvimex.ToString());
            Cloud.AddAirConditioner("dora01", "Kitchen");
            LogInToHome("dora01", "Passw0rd!");
            var home = Phone.WaitFor("Kitchen");
            Assert.DoesNotContain("Living Room", home);
        }
    }
}
