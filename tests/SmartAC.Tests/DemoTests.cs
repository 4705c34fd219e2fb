using SmartAC.Resx;
using Xunit;

namespace SmartAC.Tests
{
    public class DemoTests : PhoneTest
    {
        [Fact]
        public void DemoShowsSampleUnitsChangesAModeAndExits()
        {
            StartApp();
            Tap("button: " + AppResources.Demomode);
            Tap("row 3: Living Room");
            Phone.WaitFor("CYRONIXOperationSettingsPage");

            Tap("image button: cool_off_48");

            Assert.Contains("image button: cool_on_48", Phone.WaitFor("cool_on_48"));
            Phone.Do("back");
            Tap("menu button");
            Tap("button: " + AppResources.DemoExit);
            Phone.WaitFor("=== SolvimexLoginPage");
            Assert.False(common.Constants.IsDemoMode);
        }
    }
}
