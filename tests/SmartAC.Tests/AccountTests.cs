using System.IO;
using System.Linq;
using SmartAC.common;
using SmartAC.Resx;
using Xunit;

namespace SmartAC.Tests
{
    public class AccountTests : PhoneTest
    {
        /// <summary>Opens a page from the side menu; an alert the page shows on opening is answered.</summary>
        void OpenFromMenu(string title)
        {
            OpenMenu();
            Tap("tap: " + title);
            // The screen is read once, right after the tap, so only an alert already showing by
            // then is answered; an alert that appears later stays open for the caller.
            if (Phone.Screen().Contains("*** alert"))
            {
                Phone.Do("answer " + AppResources.Ok);
            }
        }

        [Fact]
        public void LogInAcceptsTheTermsAndOpensHome()
        {
            StartCloud();
            Cloud.AddUser("carol1", "carol@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            StartApp();

            LogInToHome("carol1", "Passw0rd!");

            // Row 1 holding the "all ACs" group shows that the home page was reached.
            Assert.Contains("row 1: " + AppResources.allACs, Phone.Screen());
        }

        [Fact]
        public void RegistrationRefusesAShortUserNameAndRegistersTheUser()
        {
            StartCloud();
            StartApp();
            Tap("button: " + AppResources.Register);
            Type(AppResources.EnterEmailAddress, "dave@example.org");
            // Next stays covered, so a tap stays on the page, until both addresses match.
            Type("Confirm email address", "dave@example.com");
            Tap("button: " + AppResources.next);
            Assert.Contains("[RegistrationFormPage]", Phone.Screen());
            Type("Confirm email address", "dave@example.org");
            Tap("button: " + AppResources.next);

            // List rows are numbered from 1, so Germany's zero-based index in Cloud.Countries plus
            // one selects its row.
            Phone.Do("row " + (Cloud.Countries.FindIndex(c => c.Name == "Germany") + 1));
            Tap("button: " + AppResources.next);
            Type(AppResources.EnterUserName, "dave");
            Tap("button: " + AppResources.next);
            // The four-character "dave" brings up the length error alert, which must be answered
            // before the name can be retyped; the six-character "dave01" is accepted.
            Assert.Contains(AppResources.UsernameErrorLength, Phone.Screen());
            Phone.Do("answer " + AppResources.Ok);
            Type(AppResources.EnterUserName, "dave01");
            Tap("button: " + AppResources.next);
            Type(AppResources.EnterPassword, "Passw0rd!");
            Tap("button: " + AppResources.next);
            Phone.WaitFor("[TermAndConditionPage]");
            Tap("button: " + AppResources.next);
            // Next does nothing until the terms box is ticked, and "image: uncheck" is the
            // unticked box.
            Assert.Contains("[TermAndConditionPage]", Phone.Screen());
            Tap("image: uncheck");
            Tap("button: " + AppResources.next);
            Phone.WaitFor("MainRegistrationPage");
            Tap("button: Submit");

            Phone.WaitFor("SubmitInformationPopupPage");
            // The cloud holds the registered user with the address typed on the first page and the
            // country chosen from the list.
            Assert.Equal("dave@example.org", Cloud.Users["dave01"].EmailId);
            Assert.Equal(6, Cloud.Users["dave01"].CountryId);
        }

        [Fact]
        public void RepeatedWrongPasswordsOfferTheForgotPasswordPage()
        {
            StartCloud();
            Cloud.AddUser("erin01", "erin@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            StartApp();

            Tap("button: " + AppResources.Login);
            // The first failure starts the count for the name; three more reach the limit.
            var popups = Enumerable.Range(0, 4).Select(_ =>
            {
                Type(AppResources.EnterUserName, "erin01");
                Tap("button: " + AppResources.next);
                Type(AppResources.EnterPassword, "Wrong0ne!");
                Tap("button: " + AppResources.next);
                Tap("button: " + AppResources.Login);
                var popup = Phone.WaitFor("SubmitInformationPopupPage");
                // The popup's button has empty text; tapping it closes the popup before the next
                // round.
                Tap("button: ");
                return popup;
            }).ToList();

            // ToList runs all four rounds at once. Without it, the lambda would run only when
            // Assert.All enumerates, and only three times because of Take(3). Only the first three
            // popups must show the wrong-credentials text; after the fourth the app moves to
            // ForgotPasswordPage.
            Assert.All(popups.Take(3), popup => Assert.Contains("The user name or password is incorrect", popup));
            Phone.WaitFor("ForgotPasswordPage");
        }
    

        [Fact]
        public void ChangedPasswordIsTheOneThatLogsInAfterLogout()
        {
            StartCloud();
            Cloud.AddUser("frank1", "frank@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            Cloud.AddAirConditioner("frank1", "Hall");
            StartApp();
            LogInToHome("frank1", "Passw0rd!");

            OpenFromMenu(AppResources.settings);
            Tap("tap: " + AppResources.ChangePassword);
            Type(AppResources.EnterNewPassword, "Newpass1!");
            Type(AppResources.EnterConfirmNewPassword, "Newpass1!");
            Tap("button: " + AppResources.ChangePassword);
            // A changed password is confirmed by an alert, which must be answered before the menu
            // can be reached.
            Phone.WaitFor("*** alert");
            Phone.Do("answer " + AppResources.Ok);
            OpenFromMenu(AppResources.Logout);
            // Logout asks for confirmation before it returns to the login page.
            Phone.Do("answer " + AppResources.ConfirmCaps);
            Phone.WaitFor("=== SolvimexLoginPage");
            var hub = new StringWriter();
            // The log is attached only after logout, so it holds only the new session's traffic.
            // TextWriter.Synchronized serializes writes to it with the reads of hub.ToString()
            // below.
            Cloud.Log = TextWriter.Synchronized(hub);
            LogInToHome("frank1", "Newpass1!");
            // The new session asks the units for their state again.
            for (var i = 0; i < 50 && !hub.ToString().Contains("CMD_GET_STATUS"); i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.Contains("CMD_GET_STATUS", hub.ToString());

            // The cloud stores the new password, and the login above succeeded with it.
            Assert.Equal("Newpass1!", Cloud.Users["frank1"].Password);
        }

        [Fact]
        public void DeletingTheAccountRemovesItAndLogsOut()
        {
            StartCloud();
            Cloud.AddUser("gina01", "gina@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            StartApp();
            LogInToHome("gina01", "Passw0rd!");

            OpenFromMenu(AppResources.settings);
            Tap("tap: " + AppResources.UserInformation);
            // The country label shows that the user-information page has loaded before Delete is
            // tapped.
            Phone.WaitFor("label: Germany");
            Tap("button: " + AppResources.DeleteUser);
            Type(AppResources.EnterEmail, "gina@example.org");
            Type(AppResources.EnterPassword, "Passw0rd!");
            Tap("button: " + AppResources.DeleteUser);
            // Deletion needs the confirmation box ticked before Delete goes ahead.
            Tap("image: uncheck");
            Tap("button: " + AppResources.Delete);
            Phone.WaitFor("*** alert");
            Phone.Do("answer " + AppResources.Ok);

            Phone.WaitFor("=== SolvimexLoginPage");
            // The account is gone from the cloud, and the app has returned to the login page.
            Assert.False(Cloud.Users.ContainsKey("gina01"));
        }

        [Fact]
        public void ExpiredTokenReturnsToTheStartPage()
        {
            StartCloud();
            Cloud.AddUser("hank01", "hank@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            // A two-second token lifetime lets the session expire during the 2.5-second wait
            // below.
            Cloud.TokenLifetimeSeconds = 2;
            var hall = Cloud.AddAirConditioner("hank01", "Hall");
            // The group and the unit's GroupId are changed under Cloud.Sync, the same lock taken
            // below when the tokens are cleared.
            lock (Cloud.Sync)
            {
                var upstairs = new Server.AcGroup { GroupId = System.Guid.NewGuid().ToString(), Name = "Upstairs", UserName = "hank01" };
                Cloud.Groups.Add(upstairs);
                hall.GroupId = upstairs.GroupId;
            }
            StartApp();
            LogInToHome("hank01", "Passw0rd!");
            Phone.Do("wait 2.5");

            // The first request made with the expired token sends the app back to the login page.
            OpenFromMenu(AppResources.Home);

            Phone.WaitFor("=== SolvimexLoginPage");

            // A group rename that finds the session ended closes its loading overlay too.
            Cloud.TokenLifetimeSeconds = 3600;
            LogInToHome("hank01", "Passw0rd!");
            lock (Cloud.Sync)
            {
                // Clearing every token ends the session in the cloud at once, without waiting for
                // it to expire.
                Cloud.Tokens.Clear();
            }
            RowAction("Upstairs", "Change name");
            Phone.Do("type " + Item("entry (): Upstairs") + " First floor");
            Tap("button: OK");
            // WaitFor returns the login screen's text, and the rename's loading overlay must be
            // gone from it.
            Assert.DoesNotContain("... loading", Phone.WaitFor("=== SolvimexLoginPage"));
        }
    

        [Fact]
        public void ForgotPasswordSendsANewOneToTheUsersEmail()
        {
            StartCloud();
            Cloud.AddUser("jane01", "jane@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            StartApp();

            Tap("button: " + AppResources.ForgotPassword);
            Type(AppResources.UserName, "jane01");
            Type(AppResources.EmailAddress, "jane@example.org");
            Tap("button: " + AppResources.ResetPassword);

            Phone.WaitFor("=== SolvimexLoginPage");
            // Exactly one mail was sent, to the user's stored address.
            Assert.Equal("jane@example.org", Cloud.SentMails.Single().To);
            // The mail contains the password the cloud now stores for the user, so the reset
            // replaced it.
            Assert.Contains(Cloud.Users["jane01"].Password, Cloud.SentMails.Single().Text);
        }
    }
}
