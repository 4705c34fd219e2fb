/*
 * Drives the energy monitoring page against simulated units whose run hours the cloud records,
 * then reads chart series, legends and titles from the screen text. Each UI test creates a user
 * with two units, runs them for set hours, logs in and opens the page, and Pick switches the chart
 * between all units, one unit and a group. The settings test covers cost, chart style, mail export
 * and clearing the data. The last test calls the energy manager's period builder through
 * reflection under a fixed time zone, restoring that shared static afterwards.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SmartAC.common;
using SmartAC.Models.EnergyModels;
using SmartAC.Resx;
using SmartAC.ViewModels;
using SmartAC.Views;
using Server;
using Xunit;

namespace SmartAC.Tests
{
    public class EnergyTests : PhoneTest
    {
        /// <summary>
        /// Taken once on the UTC calendar, so every test in the class measures its days from the
        /// same date.
        /// </summary>
        static readonly DateTime Today = DateTime.UtcNow.Date;

        /// <summary>
        /// Invariant culture keeps day and month names in English, so "ddd" gives labels such as
        /// "Mon" that match the chart's text.
        /// </summary>
        static string Day(DateTime date, string format) => date.ToString(format, CultureInfo.InvariantCulture);

        /// <summary>A user on London time (the phone's own clock is UTC) with two units; the test lets them run, then opens the energy page.</summary>
        (SimulatedAc Living, SimulatedAc Bedroom) StartWithUnits()
        {
            StartCloud();
            Cloud.AddUser("erin01", "erin@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            Cloud.UserTimeZones["erin01"] = "GMT Standard Time";
            return (Cloud.AddAirConditioner("erin01", "Living room"), Cloud.AddAirConditioner("erin01", "Bedroom"));
        }

        void OpenEnergy()
        {
            StartApp();
            LogInToHome("erin01", "Passw0rd!");
            Phone.WaitFor("Living room");
            Tap("tap: Energy Monitoring");
        }

        /// <summary>Opens the unit/group list under the title and picks a row.</summary>
        void Pick(string name)
        {
            Tap("image button: drop_down");
            // The row number is read from the list's text, so "row 3: Upstairs" yields "3" for the
            // row command; the name goes into the pattern as it is.
            Phone.Do("row " + Regex.Match(Phone.WaitFor("group: AC"), @"row (\d+): " + name).Groups[1].Value);
            // The chosen name then heads the page after a "| " separator.
            Phone.WaitFor("| " + name);
        }

        [Fact]
        public void ChartShowsDaysWeeksMonthsAndYearsOfTheGroupOrAUnit()
        {
            var (living, bedroom) = StartWithUnits();
            // A group that holds only Bedroom, so the group view can be told apart from the whole
            // set.
            var upstairs = new AcGroup { GroupId = Guid.NewGuid().ToString(), Name = "Upstairs", UserName = "erin01" };
            Cloud.Groups.Add(upstairs);
            bedroom.GroupId = upstairs.GroupId;
            var yesterday = Today.AddDays(-1);
            var twoWeeksAgo = Today.AddDays(-14);
            // Each run hour is expected to show as 1 in its hour slot: living for hour 00 today
            // and hours 05 and 06 yesterday, bedroom for four hours starting 05:00 two weeks ago.
            Cloud.RunAirConditioner(living, Today, TimeSpan.FromHours(1));
            Cloud.RunAirConditioner(living, yesterday.AddHours(5), TimeSpan.FromHours(2));
            Cloud.RunAirConditioner(bedroom, twoWeeksAgo.AddHours(5), TimeSpan.FromHours(4));
            OpenEnergy();

            // The default view stacks one series per unit, so a second series exists; today's
            // living-room series starts 00=1, 01=0.
            Assert.Contains("(StackingColumnSeries): 00=1, 01=0,", Phone.WaitFor("series 2"));
            Tap("button: image left_24");
            Phone.WaitFor(Day(yesterday, "yyyy/MM/dd"));
            Phone.WaitFor("04=0, 05=1, 06=1, 07=0");
            Tap("label: Week");
            Phone.WaitFor(Day(yesterday, "ddd") + "=2");
            Tap("label: Month");
            Assert.Contains(" " + yesterday.Day + "=2", Phone.WaitFor(Day(yesterday, "yyyy/MM")));
            Tap("label: Year");
            // Only living-room figures are read here: yesterday's 2 hours, plus today's 1 when
            // both fall in the same month, giving 3 rather than 2.
            Phone.WaitFor(Day(yesterday, "MMM") + "=" + (Today.Month == yesterday.Month ? 3 : 2));

            Tap("label: Week");
            Tap("button: image header_schedule_on");
            // The calendar opens on the current month; when the target day is not shown, the left
            // arrow steps back one month first.
            if (!Phone.WaitFor("CalendarPopupPage").Contains(Day(twoWeeksAgo, "ddd dd")))
            {
                Tap("button: image left_24");
            }
            Tap(Day(twoWeeksAgo, "ddd dd"));
            Tap("button: OK");
            // The week title starts on Monday: (DayOfWeek + 6) % 7 counts days since Monday, so a
            // Sunday (0) goes back 6 days and a Wednesday (3) back 2.
            Phone.WaitFor(Day(twoWeeksAgo.AddDays(-(((int)twoWeeksAgo.DayOfWeek + 6) % 7)), "yyyy/MM/dd") + "-");
            Assert.Contains(Day(twoWeeksAgo, "ddd") + "=4", Phone.WaitFor("series 2"));

            Pick("Living room");
            // A single unit is drawn as one series, so no second series may appear.
            Assert.DoesNotContain("series 2", Phone.WaitFor("Total"));
            Pick("Upstairs");
            // The group view shows only Bedroom's four hours, as one series.
            var group = Phone.WaitFor(Day(twoWeeksAgo, "ddd") + "=4");
            Assert.Contains("label: Bedroom", group);
            Assert.DoesNotContain("series 2", group);
        }

        [Fact]
        public void DatePickerOffersTheDaysOfTheChosenMonth()
        {
            var (living, _) = StartWithUnits();
            var lastYear = Today.Year - 1;
            var february = DateTime.DaysInMonth(lastYear, 2);
            // One hour on the last day of last year's February, so the test works whether or not
            // that February has 29 days.
            Cloud.RunAirConditioner(living, new DateTime(lastYear, 2, february), TimeSpan.FromHours(1));
            OpenEnergy();
            Tap("button: image header_schedule_on");
            Phone.Do("pick " + Item("picker (Year)") + " 9");
            Phone.Do("pick " + Item("picker (Month)") + " 0");
            // Day index n shows day n + 1, so index 30 selects 31.
            Phone.Do("pick " + Item("picker (Day)") + " 30");

            // From 31 January to February: its last day, and only its days.
            Phone.Do("pick " + Item("picker (Month)") + " 1");
            var day = Phone.Screen().Split('\n').Single(l => l.Contains("picker (Day)"));
            // After the month change, the selected day must clamp to February's last day, and the
            // list may hold only February's days, with entry 28 only in a leap year.
            Assert.EndsWith($"picker (Day): {february}  [0: 01, 1: 02, 2: 03, 3: 04, 4: 05, 5: 06, 6: 07, 7: 08, 8: 09, 9: 10, 10: 11, 11: 12, 12: 13, 13: 14, 14: 15, 15: 16, 16: 17, 17: 18, 18: 19, 19: 20, 20: 21, 21: 22, 22: 23, 23: 24, 24: 25, 25: 26, 26: 27, 27: 28{(february == 29 ? ", 28: 29" : "")}]", day);
            Tap("button: OK");
            Phone.WaitFor($"{lastYear}/02/{february}");
            Phone.WaitFor("(StackingColumnSeries): 00=1, 01=0,");
            Tap("button: image left_24");
            // The left arrow steps back exactly one day from the picked date.
            Phone.WaitFor($"{lastYear}/02/{february - 1}");
        }

        [Fact]
        public void SettingsSetTheCostAndStyleExportByMailAndClearTheData()
        {
            var (living, _) = StartWithUnits();
            Cloud.RunAirConditioner(living, Today, TimeSpan.FromHours(2));
            OpenEnergy();
            // Two hours from midnight fill hours 00 and 01.
            Phone.WaitFor("00=1, 01=1, 02=0");
            Tap("image button: more_vert_new");

            Phone.Do("row 1");
            Type("kWh Cost", "0.25");
            Tap("button: OK");
            Phone.WaitFor("0.25 EUR/kWh");
            // Row 2 opens the chart style list; choosing Line shows LINE in the title, and the
            // chart comes back drawn as line series.
            Phone.Do("row 2");
            Tap("row 3: Line");
            Phone.WaitFor("| LINE");
            Phone.Do("back");
            var chart = Phone.WaitFor("StackingLineSeries");
            Assert.Contains("label: EUR", chart);
            // Expects a 0.50 label, which is 2 × 0.25, with the axis in EUR.
            Assert.Contains("label: 0.50", chart);

            Tap("image button: more_vert_new");
            Phone.Do("row 3");
            // An address without a domain ending is refused with an alert, which must be dismissed
            // before retyping.
            Type(AppResources.EnterEmailAddress, "erin@example");
            Type("Confirm email address", "erin@example");
            Tap("button: Export");
            Assert.Contains(AppResources.PleaseEnterCorrectEmailaddress, Phone.Screen());
            Phone.Do("answer OK");
            Type(AppResources.EnterEmailAddress, "erin@example.org");
            Type("Confirm email address", "erin@example.org");
            Tap("button: Export");
            Phone.WaitFor(AppResources.EnergyExportSuccess);
            Phone.Do("answer OK");
            // Exactly one mail is sent, to the typed address, with each hour's value written to
            // two decimals.
            var mail = Assert.Single(Cloud.SentMails);
            Assert.Equal("erin@example.org", mail.To);
            Assert.Contains("Living room: 00=1.00, 01=1.00, 02=0.00", mail.Text);

            Phone.Do("row 4");
            Phone.Do("answer " + AppResources.ConfirmCaps);
            // Clearing runs in the background, so the unit's stored readings are polled for up to
            // about 5 s.
            for (var i = 0; i < 50 && living.EnergyWh.Count > 0; i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.Empty(living.EnergyWh);
            Phone.Do("back");
            // After clearing, the label right under Total must read 0.00.
            Assert.Matches(@"label: Total\n\[\d+\] label: 0\.00\n", Phone.WaitFor("label: Total"));
        }

        [Fact]
        public void LegendTotalIsTheSumOfRoundedUnitValuesAndCostsFollowTheFactor()
        {
            var (living, bedroom) = StartWithUnits();
            foreach (var unit in new[] { living, bedroom })
            {
                // Both units get the same merged state and the same 10-minute run, so their legend
                // rows should match.
                unit.Merge("ffffffffff66" + new string('f', 26));
                Cloud.RunAirConditioner(unit, Today, TimeSpan.FromMinutes(10));
            }
            StartApp();
            // The cost factor is stored before login so the energy page finds it when it first
            // loads.
            Phone.Invoke(() => Xamarin.Forms.Application.Current.Properties["EnergyCostFactor"] = "0.3");
            LogInToHome("erin01", "Passw0rd!");
            Phone.WaitFor("Living room");
            Tap("tap: Energy Monitoring");

            // Keeps only the legend lines from the kWh label onward, where the value labels start.
            var legend = Phone.WaitFor("label: Total").Split('\n').Select(l => l.Trim()).SkipWhile(l => !l.EndsWith("label: kWh")).ToList();
            var values = legend.Where(l => l.Contains("label: 0.")).Select(l => l.Substring(l.IndexOf("0."))).ToList();
            // Per unit 0.08 kWh costs 0.08 × 0.3 = 0.024, shown 0.02. The total 0.16 is the sum of
            // the shown unit values, and 0.16 × 0.3 = 0.048 shows 0.05, not the 0.04 the shown
            // unit costs add up to.
            Assert.Equal(new[] { "0.08", "0.02", "0.08", "0.02", "0.16", "0.05" }, values);
        }

        [Theory]
        [InlineData(EnergyTabEnum.Day, "2024-02-28T22:00:00", "2024-02-29T21:59:59")]
        [InlineData(EnergyTabEnum.Week, "2024-02-25T22:00:00", "2024-03-03T21:59:59")]
        [InlineData(EnergyTabEnum.Month, "2024-01-31T22:00:00", "2024-02-29T21:59:59")]
        [InlineData(EnergyTabEnum.Year, "2023-12-31T22:00:00", "2024-12-31T21:59:59")]
        public void PeriodsRunFromLocalMidnightToTheirLastSecond(EnergyTabEnum tab, string from, string to)
        {
            // The manager is found by name in the app assembly and its singleton, read from the
            // static Instance property, is called through reflection.
            var manager = typeof(App).Assembly.GetType("SmartAC.Services.EnergyServices.EnergyServiceManager");
            var zone = Constants.timeZoneName;
            // The zone name is a shared static; the finally block restores it so later tests see
            // the old value.
            Constants.timeZoneName = "GTB Standard Time";
            try
            {
                // The picker's selected year, month abbreviation and day, in that order.
                var selected = new System.Collections.ObjectModel.ObservableCollection<object> { "2024", "Feb", "29" };
                var task = (Task<ACEnergyTimeParams>)manager.GetMethod("CreateACEnergyTimeParams").Invoke(manager.GetProperty("Instance").GetValue(null),
                    new object[] { tab, selected, CalendarPopupPage.GetTotalWeekDays(new DateTime(2024, 2, 29)) });

                // Result blocks until the task ends. Each period starts at local midnight, which
                // is 22:00 UTC the day before, and ends one second before the next period's
                // midnight.
                Assert.Equal(from + ".0000000Z", task.Result.FromUtcTime);
                Assert.Equal(to + ".0000000Z", task.Result.ToUtcTime);
            }
            finally
            {
                Constants.timeZoneName = zone;
            }
        }
    }
}
