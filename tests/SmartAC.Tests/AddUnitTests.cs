using System.Linq;
using SmartAC.common;
using SmartAC.Resx;
using Xunit;

namespace SmartAC.Tests
{
    public class AddUnitTests : PhoneTest
    {
        /// <summary>
        /// An adapter code as the app accepts it: two eight-character parts joined by a comma. The
        /// first part is the adapter's SSID and the second its password, the same pair passed to
        /// AddAdapter.
        /// </summary>
        const string Code = "ACab12cd,pw12pw34";
        /// <summary>
        /// The adapter's RouterSsid should end up holding this SSID once the unit is added.
        /// </summary>
        const string HomeWifi = "HomeWiFi";

        /// <summary>A user on the phone's home Wi-Fi (a router the stand-in knows), logged in, at home.</summary>
        void StartAtHome()
        {
            StartCloud();
            Cloud.AddUser("ivan01", "ivan@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            Cloud.AddRouter(HomeWifi, "homepass1");
            StartApp();
            LogInToHome("ivan01", "Passw0rd!");
        }

        /// <summary>Home "+" → Wi-Fi notice → the adapter type.</summary>
        void OpenAdapterType(string type)
        {
            // "add_ac_48" is the add image on the home page; the first Next passes the Wi-Fi
            // notice.
            Tap("add_ac_48");
            Tap("button: " + AppResources.next);
            Tap(type);
        }

        void WaitUntilLoaded()
        {
            // Polls for up to 100 waits while the loading overlay shows. It returns without
            // failing if the overlay is still there, and the next step then fails instead.
            for (var i = 0; i < 100 && Phone.Screen().Contains("... loading:"); i++)
            {
                Phone.Do("wait 0.1");
            }
        }

        /// <summary>From the adapter's connection-method page: the router's SSID (prefilled) and password, then Next.</summary>
        void SendRouterPassword(string password)
        {
            Tap("tap: " + AppResources.InputSSIDandPassword);
            Type(AppResources.InputPassword, password);
            Tap("button: " + AppResources.next);
        }

        /// <summary>Scans the adapter's code, joins it and sends the home router's details.</summary>
        void AddByScan()
        {
            OpenAdapterType("Type A");
            Tap("tap: " + AppResources.ScanDatamatrix);
            // The scan command hands the code to the app's scan page as if the camera had read it.
            Phone.Do("scan " + Code);
            Phone.WaitFor("ScanResultPage");
            // The result page loads before its Next button is used.
            WaitUntilLoaded();
            Tap("button: " + AppResources.next);
            Phone.WaitFor("AddAcByModePage");
            SendRouterPassword("homepass1");
        }

        /// <summary>Waits for the app's closing message, answers OK and waits for home.</summary>
        void Finish(string message)
        {
            // The second argument gives this step a larger wait limit than the default WaitFor.
            Phone.WaitFor(message, 90);
            Phone.Do("answer " + AppResources.Ok);
            Phone.WaitFor("=== HomePage");
        }

        [Fact]
        public void ScanningTheAdaptersCodeAddsTheUnitToHome()
        {
            StartAtHome();
            var adapter = Cloud.AddAdapter("ACab12cd", "pw12pw34");
            var firmware = Cloud.PublishFirmware("0001", "0.2.00");
            AddByScan();
            Finish(AppResources.ACaddedsuccessfullyYoucancontrolyourACfrommobilenowonwards);

            var unit = Cloud.AirConditioners[adapter.DeviceId];
            Assert.Equal("ivan01", unit.UserName);
            // The unit took the version published in the cloud while it was being added.
            Assert.Equal(firmware.Version, unit.FirmwareVersion);
            // TapAfter finds the unit's name and taps the image button after it, which powers the
            // unit on. The loop below polls for up to 50 waits for the cloud to see it on.
            TapAfter(adapter.Name, "button: image");
            for (var i = 0; i < 50 && !unit.IsOn; i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.True(unit.IsOn);
        }

        [Fact]
        public void TypedAdapterDetailsAfterTheApModeGuideAddTheUnitOverWps()
        {
            StartAtHome();
            OpenAdapterType("Type A");
            Tap("tap: " + AppResources.InputSSIDandPassword);
            Type(AppResources.InputSSID, "ACab12cd");
            Type(AppResources.InputPassword, "pw12pw34");
            Tap("button: " + AppResources.next);

            // No adapter in access-point mode yet: the app cannot join it and shows the AP-mode guide.
            Assert.Contains(AppResources.UnabletocommunicatewiththeACEnsureACisinAccessPointmode, Phone.WaitFor("*** confirm"));
            Phone.Do("answer " + AppResources.RetryCaps);
            Phone.WaitFor("ApModeGuidePage");
            // The adapter is created only after the first attempt failed, and it is created with
            // WPS so the WPS method can succeed.
            var adapter = Cloud.AddAdapter("ACab12cd", "pw12pw34", wps: true);
            Tap("button: " + AppResources.Ok);
            Tap("tap: " + AppResources.WPSmethod);
            Tap("button: " + AppResources.next);
            Finish(AppResources.ACaddedsuccessfullyYoucancontrolyourACfrommobilenowonwards);

            Assert.Equal("ivan01", Cloud.AirConditioners[adapter.DeviceId].UserName);
            // Over WPS the adapter joined the phone's home router.
            Assert.Equal(HomeWifi, adapter.RouterSsid);
            Phone.WaitFor(adapter.Name);
        }

        [Fact]
        public void AWrongRouterPasswordLeavesTheBuiltInAdapterOffTheNetworkUntilRetried()
        {
            StartAtHome();
            // The built-in adapter uses the fixed SSID and password constants, so no code is
            // scanned or typed.
            var adapter = Cloud.AddAdapter(Constants.ADAPTER_FIXED_SSID, Constants.ADAPTER_FIXED_PASSWORD);
            // A short provisioning timeout makes the failure with the wrong router password arrive
            // within the 60-second wait below.
            Cloud.ProvisioningTimeoutSeconds = 5;
            OpenAdapterType("Built-in");
            Tap("button: " + AppResources.next);
            Phone.WaitFor("AddAcByModePage");
            SendRouterPassword("wrongpass");

            var failed = Phone.WaitFor("*** confirm", 60);
            Assert.Contains(AppResources.ACProvisioningFail, failed);
            Assert.Contains(AppResources.UnabletoaddAC, failed);
            // After the failure the unit is not registered, and the adapter is still in
            // access-point mode, ready for a retry.
            Assert.False(Cloud.AirConditioners.ContainsKey(adapter.DeviceId));
            Assert.True(adapter.InApMode);

            // Retry returns to the built-in pairing page, and the flow repeats with the right
            // password.
            Phone.Do("answer " + AppResources.RetryCaps);
            Phone.WaitFor("AdapterBuiltinTypePairingPage");
            Tap("button: " + AppResources.next);
            Phone.WaitFor("AddAcByModePage");
            SendRouterPassword("homepass1");
            Finish(AppResources.ACaddedsuccessfullyYoucancontrolyourACfrommobilenowonwards);
            Assert.Equal("ivan01", Cloud.AirConditioners[adapter.DeviceId].UserName);
            Phone.WaitFor(adapter.Name);
        }

        [Fact]
        public void SettingsPointTheAdapterAtAnotherRouter()
        {
            StartAtHome();
            Cloud.AddRouter("Upstairs", "upstairs9");
            var unit = Cloud.AddAirConditioner("ivan01", "Living room");
            // The adapter is already bound to a unit the same user owns.
            var adapter = Cloud.AddAdapter("ACab12cd", "pw12pw34", unit: unit);
            OpenMenu();
            Tap("tap: " + AppResources.settings);
            Tap("tap: " + AppResources.ConfigurewificonnectiononAC);
            // The entry with an empty label is the SSID field; the password entry follows it.
            Phone.Do("type " + Item("entry ()") + " Upstairs");
            Phone.Do("type " + Item("(password)") + " upstairs9");
            Tap("button: " + AppResources.save);
            Phone.WaitFor("*** confirm", 30);
            Phone.Do("answer " + AppResources.Ok);

            // The unit is the user's already: the app says so and goes home.
            Finish(AppResources.UnabletoaddACACisalreadypresent);
            // The adapter moved to the second router, and the unit is connected and still the
            // user's.
            Assert.Equal("Upstairs", adapter.RouterSsid);
            Assert.True(unit.Connected);
            Assert.Equal("ivan01", unit.UserName);
        }

        [Fact]
        public void OnlyACodeOfTwoEightCharacterPartsIsAccepted()
        {
            StartAtHome();
            OpenAdapterType("Type A");
            Tap("tap: " + AppResources.ScanDatamatrix);
            // The three codes are refused for these reasons: the first has a third part, the
            // second has four-character parts, and the third has no comma. Each refusal shows the
            // failed-scan confirm over ChooseScanOptionPage, and OK returns to the scan page for
            // the next try.
            foreach (var wrong in new[] { Code + ",x", "AC12,pw12", "ACab12cdpw12pw34" })
            {
                Phone.WaitFor("CustomScanPage");
                Phone.Do("scan " + wrong);
                var screen = Phone.WaitFor("*** confirm");
                Assert.Contains(AppResources.UnSuccessScan, screen);
                Assert.Contains("ChooseScanOptionPage", screen);
                Phone.Do("answer " + AppResources.Ok);
            }
            Phone.WaitFor("CustomScanPage");
            // The fixed adapter constants also form a valid code, and the result page shows their
            // SSID.
            Phone.Do("scan " + Constants.ADAPTER_FIXED_SSID + "," + Constants.ADAPTER_FIXED_PASSWORD);
            Assert.Contains("(Input SSID): " + Constants.ADAPTER_FIXED_SSID, Phone.WaitFor("ScanResultPage"));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheServiceRefusesAUnitOfAnotherUserOrOneOverTheMaximum(bool overMaximum)
        {
            StartAtHome();
            // With a limit of one unit and one already owned, the next unit goes over the maximum.
            if (overMaximum)
            {
                Cloud.MaxUnitsPerUser = 1;
                Cloud.AddAirConditioner("ivan01", "Living room");
            }
            // Otherwise the adapter's unit already belongs to another user. In the over-maximum
            // case the adapter has no unit yet.
            var unit = overMaximum ? null : Cloud.AddAirConditioner("olga01", "Olga's unit");
            var adapter = Cloud.AddAdapter("ACab12cd", "pw12pw34", unit: unit);
            AddByScan();
            Finish(overMaximum ? AppResources.MAXDevice : AppResources.AcMappedToAnotherUser);
            // In both cases the cloud's record under the adapter's id does not belong to this
            // user.
            Assert.NotEqual("ivan01", Cloud.AirConditioners[adapter.DeviceId].UserName);
        }
    }
}
