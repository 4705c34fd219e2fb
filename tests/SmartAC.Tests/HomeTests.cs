/*
 * Logs in with two units, one of them offline, and drives the home list. One test powers a unit
 * from its row and the all-units row, reading button indices from the screen text. The other adds,
 * fills, renames and deletes a group, and renames and deletes a unit, polling the cloud until each
 * change lands.
 */
using System.Linq;
using SmartAC.common;
using Xunit;

namespace SmartAC.Tests
{
    public class HomeTests : PhoneTest
    {
        [Fact]
        public void HomeListsTheUnitsAndPowersOneThroughTheHub()
        {
            StartCloud();
            Cloud.AddUser("ivan01", "ivan@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            var unit = Cloud.AddAirConditioner("ivan01", "Living room");
            // Bedroom is offline, so its row must keep its Wi-Fi-off icon through the all-units
            // switch.
            Cloud.AddAirConditioner("ivan01", "Bedroom").Connected = false;
            StartApp();
            LogInToHome("ivan01", "Passw0rd!");
            // The units' live state (set point and room temperature) comes with home's first status request.
            Phone.WaitFor("Bedroom | 24/25°C");
            var home = Phone.WaitFor("Living room | 24/25°C");

            // The power button sits in the unit's row, right after it.
            var lines = home.Split('\n').ToList();
            var row = lines.FindIndex(l => l.Contains("Living room"));
            var power = lines.Skip(row + 1).First(l => l.Contains("button: image"));
            Assert.Contains("off_40_24", power);
            // The trimmed line starts with an index in brackets: for "[14] button: ..."
            // IndexOf(']') is 3, and Substring(1, 2) gives "14".
            Phone.Do("tap " + power.Trim().Substring(1, power.Trim().IndexOf(']') - 1));

            // The tap is sent asynchronously, so the unit's power is polled for up to about 5 s.
            for (var i = 0; i < 50 && !unit.IsOn; i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.True(unit.IsOn);
            var after = Phone.WaitFor("on_40_24").Split('\n').ToList();
            // The icon line right after the row must now show on_40_24.
            Assert.Contains("on_40_24", after[after.FindIndex(l => l.Contains("Living room")) + 1]);

            // The all-units switch leaves the offline unit's icon as it is.
            TapAfter(Resx.AppResources.allACs, "button: image");
            for (var i = 0; i < 50 && unit.IsOn; i++)
            {
                Phone.Do("wait 0.1");
            }
            var all = Phone.Screen().Split('\n').ToList();
            Assert.Contains("wifi_off_40_24", all[all.FindIndex(l => l.Contains("Bedroom")) + 1]);
        }
    

        [Fact]
        public void GroupsAndUnitsAreAddedRenamedAndDeleted()
        {
            StartCloud();
            Cloud.AddUser("kate01", "kate@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            var living = Cloud.AddAirConditioner("kate01", "Living room");
            var bedroom = Cloud.AddAirConditioner("kate01", "Bedroom");
            StartApp();
            LogInToHome("kate01", "Passw0rd!");

            RowAction(Resx.AppResources.allACs, Resx.AppResources.AddgroupMenuOption);
            Tap("button: OK");
            // OK with an empty name raises an alert, which must be dismissed before typing.
            Assert.Contains("*** alert", Phone.Screen());
            Phone.Do("answer OK");
            Phone.Do("type " + Item("entry ()") + " Upstairs");
            Tap("button: OK");
            RowAction("row 2: Upstairs", "Select ACs");
            // Ticks the first unchecked unit in the list; the check below shows that this was
            // Living room.
            Phone.Do("tap " + Item("image uncheck"));
            Tap("button: CONFIRM");
            Phone.WaitFor("row 2: Upstairs");
            RowAction("Bedroom", "Change name");
            Phone.Do("type " + Item("entry (): Bedroom") + " Guest room");
            Tap("button: OK");
            Phone.WaitFor("Guest room");
            RowAction("Guest room", "Delete AC");
            Tap("button: DELETE");
            Phone.WaitFor("DeleteACPopupPage");
            Tap("button: DELETE");
            // A deleted unit loses its owner in the cloud.
            for (var i = 0; i < 50 && bedroom.UserName != null; i++)
            {
                Phone.Do("wait 0.1");
            }

            var upstairs = Cloud.Groups.Single(g => g.Name == "Upstairs");
            Assert.Equal(upstairs.GroupId, living.GroupId);
            Assert.Equal("Guest room", bedroom.Name);
            Assert.Null(bedroom.UserName);

            RowAction("row 2: Upstairs", "Change name");
            Phone.Do("type " + Item("entry (): Upstairs") + " First floor");
            Tap("button: OK");
            Phone.WaitFor("row 2: First floor");
            RowAction(Resx.AppResources.allACs, "Delete group");
            Phone.Do("tap " + Item("image uncheck"));
            Tap("button: CONFIRM");
            for (var i = 0; i < 50 && Cloud.Groups.Contains(upstairs); i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.DoesNotContain(upstairs, Cloud.Groups);
            // After its group is deleted, Living room belongs to the user's one remaining group.
            Assert.Equal(Cloud.Groups.Single(g => g.UserName == "kate01").GroupId, living.GroupId);
        }
    }
}
