using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Resx;
using Xunit;

namespace SmartAC.Tests
{
    public class ScheduleTests : PhoneTest
    {
        /// <summary>
        /// Sunday first: a repeat page row number is a day's index here plus one.
        /// </summary>
        static readonly string[] Days = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };

        /// <summary>The number of the n-th item (from 0) whose line holds the text.</summary>
        string NthItem(string text, int n) =>
            Phone.WaitFor(text).Split('\n').Where(l => l.Contains(text)).ElementAt(n).Trim().Split(']')[0].TrimStart('[');

        /// <summary>The line right after the list row that shows the text: the row's schedule switch.</summary>
        string RowButton(string row)
        {
            // The screen is awaited until it shows the row text, so the row exists before it is
            // searched for.
            var lines = Phone.WaitFor(row).Split('\n').ToList();
            // The row's line must hold both "row" and the text. If none does, FindIndex gives -1
            // and the first screen line comes back instead.
            return lines[lines.FindIndex(l => l.Contains("row") && l.Contains(row)) + 1];
        }

        [Fact]
        public void EstiaProgramOfAnEarlyHourKeepsItsTwentyFourCharacters()
        {
            // An early hour in the 24-character heat pump format: SlotTime "6.30" must be padded
            // back to "0630".
            var program = new EstiaProgramsParser().GetParsedProgram("06300c7a03026affffffffff");
            program.CheckBoxIcon = "check";
            program.SlotTime = "6.30";

            Assert.Equal("06300c7a03026affffffffff", new EstiaReverseParseProgramData().GetConvertedProgramToStringData(program));
        }

        [Fact]
        public void WeekIsEditedRepeatedSavedAndFoundAfterReopening()
        {
            StartCloud();
            Cloud.AddUser("sara01", "sara@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            var living = Cloud.AddAirConditioner("sara01", "Living room");
            var bedroom = Cloud.AddAirConditioner("sara01", "Bedroom");
            StartApp();
            LogInToHome("sara01", "Passw0rd!");
            Tap("header_schedule_on");
            // The invariant culture gives English day names that match Days. For example, a UTC
            // Friday yields index 5.
            var today = Array.IndexOf(Days, DateTime.UtcNow.ToString("dddd", CultureInfo.InvariantCulture));
            // Days ahead wrap modulo 7. With today Friday (5), day is Saturday, second is Sunday
            // (0) and third is Tuesday (2). So the edited day is never today.
            string day = Days[(today + 1) % 7], second = Days[(today + 2) % 7], third = Days[(today + 4) % 7];
            Phone.WaitFor("label: " + Days[today]);
            // The right arrow moves the scheduler to the next day, the one that gets edited.
            Tap("right_24");
            Phone.WaitFor("label: " + day);

            // The bedroom's schedule switched on through the hub.
            Phone.Do("tap " + RowButton("Bedroom").Trim().Split(']')[0].TrimStart('['));
            // The switch reaches the unit through the hub, so the test polls until the two
            // characters at 32 of the bedroom's state read "01".
            for (var i = 0; i < 50 && bedroom.State.Substring(32, 2) != "01"; i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.Equal("01", bedroom.State.Substring(32, 2));

            // Two programs of the day, a clashing time refused, the evening one cooling at 23 °C.
            Tap("Living room");
            // The slots page title carries the day, which confirms tomorrow's slots are shown.
            Phone.WaitFor(day + " [SchedulerSlotsPage]");
            // Enables the first program; its icon then turns to check.png.
            Phone.Do("tap " + NthItem("uncheck.png", 0));
            Phone.Do("type " + NthItem("time picker", 0) + " 18:00");
            // The second program gets the same 18:00, which the page must refuse with the conflict
            // alert.
            Phone.Do("type " + NthItem("time picker", 1) + " 18:00");
            Assert.Contains(AppResources.SameProgramTimeConflict_Error, Phone.Screen());
            Phone.Do("answer " + AppResources.Ok);
            // After the alert is dismissed, the second program is moved to 06:30, earlier than the
            // first.
            Phone.Do("type " + NthItem("time picker", 1) + " 06:30");
            // The first program now shows check.png, so the first uncheck.png is the second
            // program's.
            Phone.Do("tap " + NthItem("uncheck.png", 0));
            Tap("setting_24");
            // The settings turn the power on, open the mode list and pick cool, then choose 23
            // from the temperature rows.
            Tap("AcPowerIconOff.png");
            Tap("slideup_whitearrow.png");
            Tap("cool_off_48.png");
            Tap("row 8: 23");
            Phone.Do("back");

            // Repeated on two more days, saved on leaving.
            Tap("button: " + AppResources.RepeatSchedule);
            // The repeat switch starts off and must be on before other days can be picked.
            Phone.Do("toggle " + Item("switch: off"));
            // Picks the repeat rows by the days' positions in Days.
            Tap("row " + (Array.IndexOf(Days, second) + 1) + ": ");
            Tap("row " + (Array.IndexOf(Days, third) + 1) + ": ");
            Phone.Do("back");
            Phone.WaitFor("[SchedulerSlotsPage]");
            // Going back from the slots page and then the scheduler triggers the save.
            Phone.Do("back");
            Phone.WaitFor("=== SchedulerPage");
            for (var i = 0; i < 50 && living.State.Substring(32, 2) != "01"; i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.Equal("01", living.State.Substring(32, 2));
            lock (Cloud.Sync)
            {
                var week = Cloud.SavedPrograms[living.DeviceUniqueId];
                // P1 holds 06:30 and P2 18:00, in time order, even though 18:00 was entered first.
                Assert.StartsWith("0630", (string)week[day]["P1"]);
                Assert.StartsWith("1800", (string)week[day]["P2"]);
                var repeated = new[] { day, second, third };
                // For every day, P1 plus P2 must equal the edited day's pair on the repeated days
                // and be empty on all others.
                Assert.Equal(Days.Select(d => repeated.Contains(d) ? (string)week[day]["P1"] + week[day]["P2"] : ""), Days.Select(d => (string)week[d]["P1"] + week[d]["P2"]));
            }

            // The app opened again shows the saved programs and their days.
            Phone.Dispose();
            // Same folder, so the saved Properties and account store carry over and the app opens
            // on home without logging in. Statics are reset as in a new process.
            StartApp();
            Phone.WaitFor("=== HomePage");
            Tap("header_schedule_on");
            Phone.WaitFor("label: " + Days[today]);
            Tap("right_24");
            Phone.WaitFor("label: " + day);
            // The row's switch line shows the on image, so the schedule switch was saved.
            Assert.Contains("on_40_24", RowButton("Living room"));
            Tap("Living room");
            var slots = Phone.WaitFor("18:00");
            // With (?s) the dot spans lines. 06:30 must come before 18:00, and 18:00 must be
            // followed by Cool and 23°C labels.
            Assert.Matches(@"(?s)time picker: 06:30.*time picker: 18:00\s+\S+ label: Cool\s+\S+ label: 23°C", slots);
            // Exactly two programs are enabled after reopening.
            Assert.Equal(2, slots.Split('\n').Count(l => l.Contains("image button: check.png")));
            // The repeat label: the day first, then the days with the same programs.
            Assert.Contains("label: " + string.Join(",", Days.Where(d => d == second || d == third).Prepend(day).Select(d => d.Substring(0, 3))), slots);
        }

        [Fact]
        public void GroupSaveSendsEachUnitItsOwnWeek()
        {
            StartCloud();
            Cloud.AddUser("walt01", "walt@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            var living = Cloud.AddAirConditioner("walt01", "Living room");
            var bedroom = Cloud.AddAirConditioner("walt01", "Bedroom");
            lock (Cloud.Sync)
            {
                // Only the living room has a saved week, with a Monday program the group edit must
                // not overwrite.
                Cloud.SavedPrograms[living.DeviceUniqueId] = new JObject(Days.Select(d => new JProperty(d, new JObject { ["P1"] = d == "Monday" ? "0700ffffffffffff" : "", ["P2"] = "", ["P3"] = "", ["P4"] = "" })));
            }
            StartApp();
            LogInToHome("walt01", "Passw0rd!");
            Tap("header_schedule_on");
            var day = DateTime.UtcNow.ToString("dddd", CultureInfo.InvariantCulture);
            Phone.WaitFor("label: " + day);
            // When today is Monday, the edit moves to Tuesday so it never touches the seeded
            // Monday slot.
            if (day == "Monday")
            {
                Tap("right_24");
                Phone.WaitFor("label: " + (day = "Tuesday"));
            }
            // Row 1 is the all-units group, so one edit goes to every air conditioner.
            Tap("row 1: " + AppResources.allACs);
            Phone.Do("tap " + NthItem("uncheck.png", 0));
            Phone.Do("type " + NthItem("time picker", 0) + " 08:00");
            Phone.Do("back");

            // Polls until both units have received programs.
            for (var i = 0; i < 50 && Cloud.UnitPrograms.Count < 2; i++)
            {
                Phone.Do("wait 0.1");
            }
            lock (Cloud.Sync)
            {
                // Each unit keeps its own Monday: the living room its seeded program, the bedroom
                // an empty one, so neither week is a copy of the other.
                Assert.Equal("0700ffffffffffff", (string)Cloud.UnitPrograms[living.DeviceUniqueId]["Monday"]["P1"]);
                Assert.Equal("", (string)Cloud.UnitPrograms[bedroom.DeviceUniqueId]["Monday"]["P1"]);
                // Both units get the 08:00 program on the edited day.
                Assert.All(new[] { living, bedroom }, unit => Assert.StartsWith("0800", (string)Cloud.UnitPrograms[unit.DeviceUniqueId][day]["P1"]));
            }
        }

        [Fact]
        public void HeatPumpGroupSaveSendsEachHeatPumpItsOwnWeek()
        {
            StartCloud();
            Cloud.AddUser("yara01", "yara@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            Cloud.AddAirConditioner("yara01", "Living room");
            var pump = Cloud.AddEstia("yara01", "Heat pump 1");
            Cloud.AddEstia("yara01", "Heat pump 2");
            lock (Cloud.Sync)
            {
                Cloud.SavedPrograms[pump.DeviceUniqueId] = new JObject(Days.Select(d => new JProperty(d, new JObject { ["P1"] = d == "Monday" ? "06300c7a03026affffffffff" : "", ["P2"] = "", ["P3"] = "", ["P4"] = "" })));
            }
            StartApp();
            LogInToHome("yara01", "Passw0rd!");
            // Switches home to the heat pump list before opening its scheduler.
            Tap("label: ESTIA");
            Phone.WaitFor("Heat pump 2");
            Tap("header_schedule_on");
            Phone.WaitFor("=== SchedulerEstiaPage");
            Tap("row 1: " + AppResources.allEstias);
            // Enables the first program of the all-heat-pumps group.
            Phone.Do("tap " + NthItem("uncheck.png", 0));
            Phone.Do("back");

            for (var i = 0; i < 50 && Cloud.UnitPrograms.Count < 2; i++)
            {
                Phone.Do("wait 0.1");
            }
            lock (Cloud.Sync)
            {
                // The seeded heat pump's Monday program survives the group save.
                Assert.Equal("06300c7a03026affffffffff", (string)Cloud.UnitPrograms[pump.DeviceUniqueId]["Monday"]["P1"]);
            }
        }

        [Fact]
        public void HeatPumpGroupSwitchReachesOnlyItsOwnHeatPumps()
        {
            StartCloud();
            var hub = new StringWriter();
            Cloud.Log = TextWriter.Synchronized(hub);
            Cloud.AddUser("zack01", "zack@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            var pump1 = Cloud.AddEstia("zack01", "Heat pump 1");
            var pump2 = Cloud.AddEstia("zack01", "Heat pump 2");
            lock (Cloud.Sync)
            {
                // An Upstairs group holding only the second heat pump.
                var upstairs = new Server.AcGroup { GroupId = Guid.NewGuid().ToString(), Name = "Upstairs", UserName = "zack01" };
                Cloud.Groups.Add(upstairs);
                pump2.GroupId = upstairs.GroupId;
            }
            StartApp();
            LogInToHome("zack01", "Passw0rd!");
            Phone.WaitFor("Heat pump 2");
            Tap("header_schedule_on");
            // The second group's heat pump is listed with its zones too.
            Phone.WaitFor("row 14: ZONE 1");
            // Taps the Upstairs group's schedule switch.
            Phone.Do("tap " + RowButton("Upstairs").Trim().Split(']')[0].TrimStart('['));

            for (var i = 0; i < 50 && !hub.ToString().Contains("CMD_HDU_TO_ESTIA"); i++)
            {
                Phone.Do("wait 0.1");
            }
            // Single: exactly one heat pump command line may be logged.
            var command = hub.ToString().Split('\n').Single(l => l.Contains("CMD_HDU_TO_ESTIA"));
            Assert.Contains(pump2.DeviceUniqueId, command);
            Assert.DoesNotContain(pump1.DeviceUniqueId, command);
            // The first heat pump's row still shows its switch off.
            Assert.Contains("off_40_24", RowButton("Heat pump 1"));
        }

        [Fact]
        public void HomeFromTheScheduleIsTheMenuHomeAndALaterSaveGoesOutOnce()
        {
            StartCloud();
            var hub = new StringWriter();
            Cloud.Log = TextWriter.Synchronized(hub);
            Cloud.AddUser("xena01", "xena@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            Cloud.AddAirConditioner("xena01", "Living room");
            StartApp();
            LogInToHome("xena01", "Passw0rd!");
            // The first pass enables a program and the second disables it. Each pass must add one
            // schedule command.
            for (var save = 1; save <= 2; save++)
            {
                Tap("header_schedule_on");
                Tap("Living room");
                Phone.Do("tap " + NthItem(save == 1 ? "uncheck.png" : "check.png", 0));
                Phone.Do("back");
                // Polls until the count of schedule commands reaches this pass's number.
                for (var i = 0; i < 50 && Regex.Matches(hub.ToString(), "CMD_SET_SCHEDULE_TO_AC").Count < save; i++)
                {
                    Phone.Do("wait 0.1");
                }
                // The extra 2 s lets any duplicate send show up before counting.
                Phone.Do("wait 2");
                // The count must equal the pass number: one command per save, not one extra per
                // earlier visit.
                Assert.Equal(save, Regex.Matches(hub.ToString(), "CMD_SET_SCHEDULE_TO_AC").Count);
                // Taken while the schedule page is shown, before home replaces it.
                var schedule = ShownSchedule();
                Tap("image button: Home");
                // Home from the schedule must be the menu home, the page with the menu button.
                Assert.Contains("menu button", Phone.WaitFor("=== HomePage"));
                // The schedule page left behind is garbage now, and the phone's collector takes it.
                for (var i = 0; i < 50 && schedule.IsAlive; i++)
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    Phone.Do("wait 0.1");
                }
                Assert.False(schedule.IsAlive);
            }
        }

        /// <summary>The shown schedule page's view model, held weakly.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        WeakReference ShownSchedule() =>
            new WeakReference(Assert.IsType<ViewModels.SchedulerPageViewModel>(Phone.Invoke(() => ((Xamarin.Forms.NavigationPage)((Xamarin.Forms.FlyoutPage)Xamarin.Forms.Application.Current.MainPage).Detail).CurrentPage.BindingContext)));

        [Fact]
        public void HeatPumpWeekIsEditedRepeatedSavedAndFoundAfterReopening()
        {
            StartCloud();
            Cloud.AddUser("fred01", "fred@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            Cloud.AddAirConditioner("fred01", "Living room");
            var pump = Cloud.AddEstia("fred01", "Heat pump 1");
            Cloud.AddEstia("fred01", "Heat pump 2");
            StartApp();
            LogInToHome("fred01", "Passw0rd!");
            Tap("label: ESTIA");
            Phone.WaitFor("Heat pump 2");
            Tap("header_schedule_on");
            var today = Array.IndexOf(Days, DateTime.UtcNow.ToString("dddd", CultureInfo.InvariantCulture));
            string day = Days[(today + 1) % 7], second = Days[(today + 2) % 7], third = Days[(today + 4) % 7];
            Phone.WaitFor("=== SchedulerEstiaPage");
            Phone.WaitFor("label: " + Days[today]);
            Tap("right_24");
            Phone.WaitFor("label: " + day);

            // The heat pump's schedule switched on through the hub: its state's schedule field.
            Phone.Do("tap " + RowButton("Heat pump 1").Trim().Split(']')[0].TrimStart('['));
            // Polls until field 28 of the heat pump's state reads "01".
            for (var i = 0; i < 50 && pump.Field(28) != "01"; i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.Equal("01", pump.Field(28));

            // Two programs, a clashing time refused, the evening one heating the zones at 40 °C.
            Tap("Heat pump 1");
            // The heat pump slots page title carries the day.
            Phone.WaitFor(day + " [SchedulerEstiaSlotsPage]");
            Phone.Do("tap " + NthItem("uncheck.png", 0));
            Phone.Do("type " + NthItem("time picker", 0) + " 18:00");
            Phone.Do("type " + NthItem("time picker", 1) + " 18:00");
            Assert.Contains(AppResources.SameProgramTimeConflict_Error, Phone.Screen());
            Phone.Do("answer " + AppResources.Ok);
            Phone.Do("type " + NthItem("time picker", 1) + " 06:30");
            Phone.Do("tap " + NthItem("uncheck.png", 0));
            Tap("setting_24");
            Tap("off_on_48_ESTIA_off");
            // Picks 40 in the zone temperature list. The screen must then show zone 1 at 40 in
            // heat.
            Tap(": 40");
            Phone.WaitFor("ZONE 1 | 40 | Heat");
            Phone.Do("back");

            // Repeated on two more days, saved on leaving.
            Tap("button: " + AppResources.RepeatSchedule);
            Phone.Do("toggle " + Item("switch: off"));
            Tap("row " + (Array.IndexOf(Days, second) + 1) + ": ");
            Tap("row " + (Array.IndexOf(Days, third) + 1) + ": ");
            Phone.Do("back");
            Phone.WaitFor("[SchedulerEstiaSlotsPage]");
            Phone.Do("back");
            Phone.WaitFor("=== SchedulerEstiaPage");
            // Reads SavedPrograms under the cloud's lock on each poll.
            bool Saved() { lock (Cloud.Sync) return Cloud.SavedPrograms.ContainsKey(pump.DeviceUniqueId); }
            for (var i = 0; i < 50 && !Saved(); i++)
            {
                Phone.Do("wait 0.1");
            }
            lock (Cloud.Sync)
            {
                var week = Cloud.SavedPrograms[pump.DeviceUniqueId];
                Assert.StartsWith("0630", (string)week[day]["P1"]);
                // 18:00, hot water off, zones on in heat at 40 °C (0x70).
                Assert.Equal("180008ff03027070ffffffff", (string)week[day]["P2"]);
                var repeated = new[] { day, second, third };
                Assert.Equal(Days.Select(d => repeated.Contains(d) ? (string)week[day]["P1"] + week[day]["P2"] : ""), Days.Select(d => (string)week[d]["P1"] + week[d]["P2"]));
            }

            // The app opened again shows the saved programs and their days.
            Phone.Dispose();
            StartApp();
            Phone.WaitFor("=== HomePage");
            Tap("label: ESTIA");
            Phone.WaitFor("Heat pump 2");
            Tap("header_schedule_on");
            Phone.WaitFor("=== SchedulerEstiaPage");
            Tap("right_24");
            Phone.WaitFor("label: " + day);
            // After reopening, the heat pump row's switch shows on.
            Assert.Contains("on_40_24", RowButton("Heat pump 1"));
            Tap("Heat pump 1");
            var slots = Phone.WaitFor("18:00");
            // The 18:00 program must be followed by its 40°C label.
            Assert.Matches(@"(?s)time picker: 06:30.*time picker: 18:00.*label: 40°C", slots);
            Assert.Equal(2, slots.Split('\n').Count(l => l.Contains("image button: check.png")));
            // The repeat label lists the edited day first, then the other repeated days in week
            // order, each cut to three letters.
            Assert.Contains("label: " + string.Join(",", Days.Where(d => d == second || d == third).Prepend(day).Select(d => d.Substring(0, 3))), slots);
        }
    }
}
