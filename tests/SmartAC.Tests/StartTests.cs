/*
 * Starts the app without logging in and checks that the login page shows the app assembly's
 * version and a login button.
 */
using System.Reflection;
using Xunit;

namespace SmartAC.Tests
{
    public class StartTests : PhoneTest
    {
        [Fact]
        public void AppOpensTheStartPageWithItsVersion()
        {
            StartApp();

            // Cuts the informational version at '+', so "1.2.0+abc" becomes "1.2.0", the part
            // expected on screen.
            var version = typeof(App).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion.Split('+')[0];
            var screen = Phone.WaitFor("SolvimexLoginPage");
            Assert.Contains("label: " + version, screen);
            Assert.Contains("button: " + Resx.AppResources.Login, screen);
        }
    }
}
