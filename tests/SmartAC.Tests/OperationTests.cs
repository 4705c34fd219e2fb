/*
 * Drives air-conditioner operation against simulated units and reads results from each unit's
 * state string, two hex characters per field. Until waits both for the field change and for the
 * page to stop loading, so taps never overlap a send still running. TapInPanel reopens the folded
 * lower panel before tapping. The tests cover group and all-unit power behind the confirmation
 * pop-up, each operation control, the timer, unsupported modes, the adapter's LED and firmware,
 * and, without the phone, how mode masks and group masks select the features.
 */
using System;
using System.Collections.Generic;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Resx;
using SmartAC.Services.ACServices;
using Server;
using Xunit;

namespace SmartAC.Tests
{
    /// <summary>Group and all-units power from home, the operation page and the Wi-Fi adapter page.</summary>
    public class OperationTests : PhoneTest
    {
        /// <summary>Field i (two hex characters) of the unit's state.</summary>
        static string Field(SimulatedAc unit, int i) => unit.State.Substring(2 * i, 2);

        /// <summary>Waits for the unit to show the change and for the page to finish sending ("Sending..." gone), as a user
        /// waits before the next touch.</summary>
        void Until(Func<bool> done)
        {
            // Up to 150 tries at 0.1 s, about 15 s; the loop ends only once done holds and no "...
            // loading" text is on screen.
            for (var i = 0; i < 150 && !(done() && !Phone.Screen().Contains("... loading")); i++)
            {
                Phone.Do("wait 0.1");
            }
            // The screen text is the failure message, to show what the page was doing.
            Assert.True(done(), Phone.Screen());
        }

        /// <summary>Taps a control of the page's lower panel, opening the panel again where the page has folded it.</summary>
        void TapInPanel(string control)
        {
            // Up to 100 tries; each time the slide-up arrow shows, it is tapped to unfold the
            // panel, and after the last try the control is tapped anyway.
            for (var i = 0; i < 100 && !Phone.Screen().Contains(control); i++)
            {
                if (Phone.Screen().Contains("slideup_whitearrow.png"))
                {
                    Tap("slideup_whitearrow.png");
                }
                Phone.Do("wait 0.1");
            }
            Tap(control);
        }

        (SimulatedAc, SimulatedAc) StartWithTwoUnits(string user)
        {
            StartCloud();
            Cloud.AddUser(user, user + "@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            var living = Cloud.AddAirConditioner(user, "Living room");
            var bedroom = Cloud.AddAirConditioner(user, "Bedroom");
            StartApp();
            LogInToHome(user, "Passw0rd!");
            return (living, bedroom);
        }

        [Fact]
        public void GroupAndAllUnitsArePoweredFromHomeAfterTheConfirmation()
        {
            StartCloud();
            Cloud.AddUser("gina01", "gina@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            var living = Cloud.AddAirConditioner("gina01", "Living room");
            var bedroom = Cloud.AddAirConditioner("gina01", "Bedroom");
            var study = Cloud.AddAirConditioner("gina01", "Study");
            lock (Cloud.Sync)
            {
                // The group is set up under Cloud.Sync, giving Bedroom and Study the same group
                // id.
                Cloud.Groups.Add(new AcGroup { GroupId = "upstairs", Name = "Upstairs", UserName = "gina01" });
                bedroom.GroupId = study.GroupId = "upstairs";
            }
            StartApp();
            LogInToHome("gina01", "Passw0rd!");
            OpenMenu();
            Tap("tap: " + AppResources.settings);
            Tap("tap: Confirmation pop-up");
            // The confirmation pop-up starts off, so its switch is turned on before going back to
            // home.
            Phone.Do("toggle " + Item("switch: off"));
            Phone.Do("back");
            OpenMenu();
            Tap("tap: Home");

            // The first off_40 button powers all units; cancelling the prompt sends nothing, and
            // confirming switches all three on.
            Tap("button: image off_40");
            Assert.Contains(AppResources.GroupSettings, Phone.Screen());
            Phone.Do("answer " + AppResources.CancelCaps);
            Tap("button: image off_40");
            Phone.Do("answer " + AppResources.SetGroupAC);
            Until(() => living.IsOn && bedroom.IsOn && study.IsOn);

            // The group's header is the first row with a unit-sized power icon.
            Tap("button: image on_40_24");
            Until(() => !bedroom.IsOn && !study.IsOn);
            Assert.True(living.IsOn);
            // Living room, outside the group, keeps its on icon after the group is switched off.
            Assert.Contains("on_40_24", Phone.WaitFor("Living room").Split("Living room")[1].Split('\n')[1]);
        }

        [Fact]
        public void OperationPageSendsEachControlAndShowsTheUnit()
        {
            var (living, _) = StartWithTwoUnits("otto01");
            Tap("Living room");
            Tap("AcPowerIconOff.png");
            Until(() => living.IsOn);
            Tap("heat_off_48.png");
            Until(() => Field(living, 1) == "43");
            // The set point is stored as hex, 1a being 26.
            Tap("row 5: 26");
            Until(() => Field(living, 2) == "1a");
            TapInPanel("flow_5");
            Until(() => Field(living, 3) == "32");
            TapInPanel("func_icon_pwsel_100.png");
            Until(() => Field(living, 5) == "4b");
            TapInPanel("func_icon_pure.png");
            Until(() => Field(living, 7) == "18");
            TapInPanel("func_icon_eco.png");
            Until(() => Field(living, 6) == "03");
            // 8 °C heating sends its set point raised by 16.
            TapInPanel("func_icon_8c.png");
            Until(() => Field(living, 6) == "04" && Field(living, 2) == "15");
            TapInPanel("swing_stop_48.png");
            Tap("swing_3_48.png");
            Until(() => Field(living, 4) == "52");
            Tap("header_schedule_off.png");
            Until(() => Field(living, 16) == "01");

            Tap("button: " + AppResources.Timer);
            Tap("row 3: 1.5");
            Tap("button: " + AppResources.Ok);
            // The timer needs field 11 and fields 12–13 together before the test moves on.
            Until(() => Field(living, 11) == "01" && Field(living, 12) + Field(living, 13) == "011e");
            Tap("button: Off ");
            Tap("button: Clear");
            Until(() => Field(living, 12) + Field(living, 13) == "0000");
            Assert.Contains(AppResources.TimerCleared, Phone.Screen());

            // A change made at the unit itself comes back to the page (pressed again while the page, still
            // sending, drops what arrives).
            for (var i = 0; i < 10 && !Phone.Screen().Contains("AcPowerIconOff.png"); i++)
            {
                Cloud.PressRemote(living, "31" + new string('f', 36));
                Phone.Do("wait 1");
            }
            Phone.WaitFor("AcPowerIconOff.png");
            Assert.Contains("label: " + AppResources.Off, Phone.Screen());
        }

        [Fact]
        public void TimerWithoutATimeAsksForOneAndSendsNothing()
        {
            var (living, _) = StartWithTwoUnits("tina01");
            Tap("Living room");
            Tap("AcPowerIconOff.png");
            Until(() => living.IsOn);
            Tap("button: " + AppResources.Timer);
            Tap("button: " + AppResources.Ok);

            Phone.WaitFor(AppResources.PleaseSelectTime);
            Phone.Do("wait 1");
            // After the warning, fields 11–13 stay zero for a full second, so no timer was sent.
            Assert.Equal("000000", Field(living, 11) + Field(living, 12) + Field(living, 13));
        }

        [Fact]
        public void OperationPageSwitchesUnitsRefusesUnsupportedModesAndOperatesAllUnits()
        {
            var (living, bedroom) = StartWithTwoUnits("olga01");
            // fe03 is the mask the ModeBitsChooseTheModes row marks as lacking heat.
            lock (Cloud.Sync) bedroom.MeritFeature = "fe03";
            Tap("Living room");
            Tap("drop_down");
            Tap("row 2: Bedroom");
            Phone.WaitFor("label: Bedroom");
            Tap("AcPowerIconOff.png");
            Until(() => bedroom.IsOn);
            Tap("heat_off_48.png");
            Phone.WaitFor(AppResources.ModelNotSupport_Error);
            // Field 1 keeps its earlier value, and Living room, not the selected unit, stays off.
            Assert.Equal("42", Field(bedroom, 1));
            Assert.False(living.IsOn);

            Phone.Do("back");
            Tap("row 1: " + AppResources.allACs);
            Phone.WaitFor("label: " + AppResources.allACs);
            Tap("AcPowerIconOff.png");
            Until(() => living.IsOn);
            Tap("dry_off_48.png");
            // In the all-units view one mode tap reaches both units, including Bedroom despite its
            // narrower mask.
            Until(() => Field(living, 1) == "44" && Field(bedroom, 1) == "44");
        }

        [Fact]
        public void AdapterPageSwitchesTheLedAndInstallsTheOfferedFirmware()
        {
            StartCloud();
            // The cloud offers 0.2.00 while the unit reports 0.1.00, so opening the unit brings up
            // the update pop-up.
            Cloud.PublishFirmware("0001", "0.2.00");
            Cloud.AddUser("lena01", "lena@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            var unit = Cloud.AddAirConditioner("lena01", "Living room");
            StartApp();
            LogInToHome("lena01", "Passw0rd!");
            Tap("Living room");
            Phone.WaitFor("popup FirmwareUpdatePopupPage");
            Tap("button: " + AppResources.Ok);
            Phone.WaitFor("0.1.00 -> 0.2.00");

            Phone.Do("toggle " + Item("switch: on"));
            // The LED switch writes 02 for on and 01 for off in field 15.
            Until(() => Field(unit, 15) == "02");
            Phone.Do("toggle " + Item("switch: off"));
            Until(() => Field(unit, 15) == "01");

            Tap("button: " + AppResources.OTAUpgradeYetToStart);
            Phone.WaitFor("button: " + AppResources.OTAUpgradeCompleted);
            Assert.Contains("label: 0.2.00", Phone.Screen());
            Assert.Equal("0.2.00", unit.FirmwareVersion);
        }

        [Theory]
        [InlineData("ff03", true, true)]
        [InlineData("fe03", false, true)]
        [InlineData("fd03", true, false)]
        public void ModeBitsChooseTheModes(string merit, bool heat, bool cool)
        {
            var modes = new LorsaviaVersion(merit, "3").SupportedModes;

            Assert.Equal(heat, modes.Contains(AcMode.Heat));
            Assert.Equal(cool, modes.Contains(AcMode.Cool));
        }

        [Fact]
        public void AGroupKeepsOnlyTheFeaturesEveryUnitHas()
        {
            var group = new LorsaviaVersion("ff03", "3");
            // The group starts from ff03 and takes in two unit masks; features missing from either
            // drop out (pure, 8C), and the rest stay on.
            group.SetAdditionalMeritFeatureListForGroup(new List<string> { "ef03", "fb03" });

            Assert.False(group.IsPureSupported || group.Is8CSupported);
            Assert.True(group.IsFloorSupported && group.IsSilentSupported && group.IsHiPowerSupported);
        }
    }
}
