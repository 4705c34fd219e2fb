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
            Cloud.AddAirConditioner("ivan01", "Bedroom");
            StartApp();
            LogInToHome("ivan01", "Passw0rd!");
            var home = Phone.WaitFor("Living room");
            Assert.Contains("Bedroom", home);

            // The power button sits in the unit's row, right after it.
            var lines = home.Split('\n').ToList();
            var row = lines.FindIndex(l => l.Contains("Living room"));
            var power = lines.Skip(row + 1).First(l => l.Contains("button: image"));
            Assert.Contains("off_40_24", power);
            Phone.Do("tap " + power.Trim().Substring(1, power.Trim().IndexOf(']') - 1));

            for (var i = 0; i < 50 && !unit.IsOn; i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.True(unit.IsOn);
            var after = Phone.WaitFor("on_40_24").Split('\n').ToList();
            Assert.Contains("on_40_24", after[after.FindIndex(l => l.Contains("Living room")) + 1]);
        }
    }
}
