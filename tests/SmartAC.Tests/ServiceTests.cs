/*
 * Two xUnit tests of the service cards, run through the Phone and Cloud helpers inherited from
 * PhoneTest. Each test starts the cloud, seeds a user and service items, then starts the app and
 * logs in. The number passed to AddUser and AddServiceItem works as a country: cards only reach
 * users with the same number. The tests then check what the phone printed or shows, and wait on
 * the printed output or on the cloud's log before asserting.
 */
using System.IO;
using System.Linq;
using SmartAC.common;
using Xunit;

namespace SmartAC.Tests
{
    public class ServiceTests : PhoneTest
    {
        [Fact]
        public void ServiceCardsLaunchAnotherAppAndOpenAWebPageToShare()
        {
            StartCloud();
            Cloud.AddUser("tina01", "tina@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            // The returned item is kept because its Id builds the page URL checked further down.
            // The extra "remotehelp" argument on the next line makes that card open another app
            // instead of a page.
            var page = Cloud.AddServiceItem(6, "Heating check");
            Cloud.AddServiceItem(6, "Remote help", "remotehelp");
            // This item uses number 7 against the user's 6, so it must be absent from the list.
            Cloud.AddServiceItem(7, "Other country");
            StartApp();
            LogInToHome("tina01", "Passw0rd!");

            Tap("button: image service_24_off");
            var list = Phone.WaitFor("Remote help");
            Assert.Contains("Heating check", list);
            Assert.DoesNotContain("Other country", list);
            Tap("Remote help");
            Assert.Contains("[phone] opens the app remotehelp (remotehelp://)", Phone.Printed);

            Tap("Heating check");
            Phone.WaitFor("=== Heating check");
            var url = Cloud.BaseUrl + "/content/services/" + page.Id + ".html";
            // Polls up to 50 times at 0.1 s (about five seconds) for the page's load line, which
            // can arrive after the title. The Assert below fails if it never does.
            for (var i = 0; i < 50 && !Phone.Printed.Contains("[web] " + url + " -> 200 text/html"); i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.Contains("[web] " + url + " -> 200 text/html", Phone.Printed);
            Tap("image button: more_vert_new");
            // Sharing counts as done when any printed line holds both "share" and the page URL.
            Assert.Contains(Phone.Printed, line => line.Contains("share") && line.Contains(url));
        }

        [Fact]
        public void ServiceButtonStaysHiddenInACountryWithoutCards()
        {
            StartCloud();
            var log = new StringWriter();
            // Routing the cloud's log into a StringWriter lets the test wait for the service-item
            // request itself instead of guessing the timing.
            Cloud.Log = log;
            Cloud.AddUser("uwe001", "uwe@example.org", "Passw0rd!", 7, Constants.Solvimex.ToString());
            Cloud.AddServiceItem(6, "Heating check");
            StartApp();
            LogInToHome("uwe001", "Passw0rd!");

            for (var i = 0; i < 50 && !log.ToString().Contains("GetServiceItems 200"); i++)
            {
                Phone.Do("wait 0.1");
            }
            // The extra half second after the 200 response gives the screen time to update.
            // Without it, an absent button could just mean it is not drawn yet.
            Phone.Do("wait 0.5");
            Assert.Contains("GetServiceItems 200", log.ToString());
            Assert.DoesNotContain("service_24_off", Phone.Screen());
        }
    }
}
