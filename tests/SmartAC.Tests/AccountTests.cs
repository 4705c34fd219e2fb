using System.Linq;
using SmartAC.common;
using SmartAC.Resx;
using Xunit;

namespace SmartAC.Tests
{
    public class AccountTests : PhoneTest
    {
        void AcceptTermsIfAsked()
        {
            var screen = Phone.WaitFor("===");
            for (var i = 0; i < 20 && !screen.Contains("ConsumerConsentPage") && !screen.Contains("=== HomePage"); i++)
            {
                Phone.Do("wait 0.2");
                screen = Phone.Screen();
            }
            if (screen.Contains("ConsumerConsentPage"))
            {
                Tap("image: uncheck");
                Tap("button: " + AppResources.next);
            }
        }

        [Fact]
        public void LogInAcceptsTheTermsAndOpensHome()
        {
            StartCloud();
            Cloud.AddUser("carol1", "carol@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            StartApp();

            LogIn("carol1", "Passw0rd!");
            AcceptTermsIfAsked();

            Assert.Contains("row 1: " + AppResources.allACs, Phone.WaitFor("=== HomePage"));
        }

        [Fact]
        public void RegistrationRefusesAShortUserNameAndRegistersTheUser()
        {
            StartCloud();
            StartApp();
            Tap("button: " + AppResources.Register);
            Type(AppResources.EnterEmailAddress, "dave@example.org");
            Type("Confirm email address", "dave@example.org");
            Tap("button: " + AppResources.next);

            Phone.Do("row " + (Cloud.Countries.FindIndex(c => c.Name == "Germany") + 1));
            Tap("button: " + AppResources.next);
            Type(AppResources.EnterUserName, "dave");
            Tap("button: " + AppResources.next);
            Assert.Contains(AppResources.UsernameErrorLength, Phone.Screen());
            Phone.Do("answer " + AppResources.Ok);
            Type(AppResources.EnterUserName, "dave01");
            Tap("button: " + AppResources.next);
            Type(AppResources.EnterPassword, "Passw0rd!");
            Tap("button: " + AppResources.next);
            Tap("image: uncheck");
            Tap("button: " + AppResources.next);
            Phone.WaitFor("MainRegistrationPage");
            Tap("button: Submit");

            Phone.WaitFor("SubmitInformationPopupPage");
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
                Tap("button: ");
                return popup;
            }).ToList();

            Assert.All(popups.Take(3), popup => Assert.Contains("The user name or password is incorrect", popup));
            Phone.WaitFor("ForgotPasswordPage");
        }
    }
}
