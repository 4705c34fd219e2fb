/*
 * Runs the heat-pump features against simulated units in the cloud: the list with live state and
 * power, the operation page, sensor readings, rename and delete. Each UI step that sends a command
 * is followed by Until, which polls one state field of the unit, so the next tap starts from a
 * settled unit. ChangeAtUnit plays the other direction, changing a unit and reporting it so the
 * open page must follow. EstiaRuleTests calls the manager singleton directly to check parsing,
 * merging, sensor text and the commands built from a temperature change.
 */
using System;
using System.Linq;
using Server;
using SmartAC.common;
using SmartAC.Models.EstiaModels;
using SmartAC.Services.EstiaServices;
using Xunit;

namespace SmartAC.Tests
{
    /// <summary>The Estia tab: heat pumps listed with live state, their operation page, sensors, rename and delete.</summary>
    public class EstiaTests : PhoneTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so these refer to the current test's first
        /// two units.
        /// </summary>
        SimulatedEstia _pump1, _pump2;

        /// <summary>A user with an air conditioner and two heat pumps, logged in and on the Estia tab.</summary>
        void StartOnEstiaTab(params string[] more)
        {
            StartCloud();
            Cloud.AddUser("fred01", "fred@example.org", "Passw0rd!", 6, Constants.Solvimex.ToString());
            Cloud.AddAirConditioner("fred01", "Living room");
            _pump1 = Cloud.AddEstia("fred01", "Heat pump 1");
            _pump2 = Cloud.AddEstia("fred01", "Heat pump 2");
            foreach (var name in more)
            {
                // Extra units are named but not kept, since tests find them by name on screen.
                Cloud.AddEstia("fred01", name);
            }
            StartApp();
            LogInToHome("fred01", "Passw0rd!");
            Phone.WaitFor("Living room");
            Tap("label: ESTIA");
            // The second unit's row appearing means the list has loaded.
            Phone.WaitFor("Heat pump 2");
        }

        /// <summary>Waits until the stand-in's field of the unit (1-based, estia.md §3.3) holds the value.</summary>
        void Until(SimulatedEstia pump, int field, string value)
        {
            // Polls up to 50 times at 0.1 s, then asserts, so a late or wrong value fails with
            // both values shown.
            for (var i = 0; i < 50 && pump.Field(field) != value; i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.Equal(value, pump.Field(field));
        }

        /// <summary>A change made at the unit itself, reported to the phones.</summary>
        void ChangeAtUnit(SimulatedEstia pump, string command)
        {
            // The unit's state changes while Cloud.Sync is held; the report goes out after the
            // lock is released.
            lock (Cloud.Sync)
            {
                pump.Apply(command);
            }
            Cloud.ReportEstia(pump);
        }

        [Fact]
        public void EstiaTabListsHeatPumpsWithLiveStateAndPowersOneAndAll()
        {
            StartOnEstiaTab();
            Assert.Contains("ZONE 1 | 45", Phone.Screen());

            ChangeAtUnit(_pump2, "ffffffff74" + new string('f', 18));
            var lines = Phone.WaitFor("ZONE 1 | 42").Split('\n').ToList();
            // The new 42 must appear below Heat pump 2's row, so the report updated that unit and
            // not the first.
            Assert.True(lines.FindIndex(l => l.Contains("ZONE 1 | 42")) > lines.FindIndex(l => l.Contains("Heat pump 2")));

            // Powers the first unit from its row; the unit's fields 5 and 1 must change, and the
            // row's icon turns to off_40_24.
            TapAfter("Heat pump 1", "on_40_24");
            Until(_pump1, 5, "02");
            Assert.Equal("08", _pump1.Field(1));
            Assert.Contains("off_40_24", Phone.Screen().Split('\n').SkipWhile(l => !l.Contains("Heat pump 1")).ElementAt(1));

            // The all-units row switches every unit on, then off.
            TapAfter(Resx.AppResources.allEstias, "on_40");
            Until(_pump2, 5, "02");
            TapAfter(Resx.AppResources.allEstias, "off_40");
            Until(_pump1, 5, "03");
            Until(_pump2, 1, "0c");
            Assert.Equal("03", _pump2.Field(12));
        }

        [Fact]
        public void OperationPageChangesModesTemperaturesAutoAndFunctions()
        {
            StartOnEstiaTab();
            Tap("row 2: Heat pump 1");
            Phone.WaitFor("EstiaOperationSettingsPage");
            // The scheduler switch in the title bar.
            Tap("header_schedule_off");
            Until(_pump1, 28, "01");

            // Tapping a temperature in the shown list must reach the zone's own field, 7 for zone
            // 1 and 14 for zone 2.
            Tap(": 47");
            Until(_pump1, 7, "7e");
            Tap("ZONE 2 |");
            Tap(": 40");
            Until(_pump1, 14, "70");
            Tap("cool_on_48_ESTIA_off");
            Until(_pump1, 13, "01");
            Phone.WaitFor("ZONE 2 | 18 | Cool");
            Tap("heat_on_48_ESTIA_off");
            Until(_pump1, 6, "02");
            Tap("off_on_48_ESTIA");
            Until(_pump1, 5, "02");
            Tap("off_on_48_ESTIA_off");
            Until(_pump1, 12, "03");

            // On the DHW tab the same power and temperature controls act on the unit's fields 1
            // and 2.
            Tap("DHW |");
            Tap("off_on_48_ESTIA");
            Until(_pump1, 1, "08");
            Phone.WaitFor("DHW | 55 | Off");
            Tap("off_on_48_ESTIA_off");
            Until(_pump1, 1, "0c");
            Tap(": 60");
            Until(_pump1, 2, "98");

            // A change made at the unit reaches the open page.
            Tap("ZONE 1 |");
            ChangeAtUnit(_pump1, "ffffffff74" + new string('f', 18));
            Phone.WaitFor("ZONE 1 | 42 | Heat");

            Tap("sw_off_A");
            Until(_pump1, 11, "01");
            Tap("sw_on_A");
            Until(_pump1, 11, "00");
            // Each function icon is faded while off, sets its own value in field 19 when tapped,
            // and returns the field to 00 when tapped again, so only one is on at any time.
            foreach (var (image, bit) in new[] { ("night_sb", "08"), ("hw_booster", "10"), ("bacteria", "20"), ("frost", "02") })
            {
                Assert.Contains("image " + image + " (faded)", Phone.Screen());
                Tap("image " + image);
                Until(_pump1, 19, bit);
                Assert.DoesNotContain("image " + image + " (faded)", Phone.WaitFor("image " + image));
                Tap("image " + image);
                Until(_pump1, 19, "00");
            }
            // The scheduler switched on at the start stays on through every later change.
            Assert.Contains("header_schedule_on", Phone.Screen());
        }

        [Fact]
        public void SensorInformationOfOneAndAllHeatPumps()
        {
            StartOnEstiaTab();
            // A unit's more menu offers sensor information as a choice, answered like a dialog.
            TapAfter("Heat pump 1", "more_vert");
            Phone.Do("answer " + Resx.AppResources.EstiaSensorInformation);
            var one = Phone.WaitFor("TFI");
            Assert.Contains("TWI | 33 °C", one);
            Assert.Contains("TO | 10 °C", one);
            Phone.Do("back");
            TapAfter(Resx.AppResources.allEstias, "more_vert");
            Phone.Do("answer " + Resx.AppResources.EstiaSensorInformation);
            // The all-units view lists each unit's sensors as name, description, code and value.
            Assert.Contains("Heat pump 2 | Floor heating inlet | TFI | 28 °C", Phone.WaitFor("Heat pump 2 |"));
        }

        [Fact]
        public void HeatPumpsAreRenamedAndDeletedOneAndSeveral()
        {
            StartOnEstiaTab("Heat pump 3");
            TapAfter("Heat pump 1", "more_vert");
            Phone.Do("answer " + Resx.AppResources.ChangeNameMenuOption);
            Phone.Do("type " + Item("entry (): Heat pump 1") + " Garage pump");
            Tap("button: OK");
            Phone.WaitFor("Garage pump");
            Assert.Equal("Garage pump", _pump1.Name);

            TapAfter("Heat pump 3", "more_vert");
            Phone.Do("answer " + Resx.AppResources.DeleteEstiaMenuOption);
            // The first DELETE answers the menu prompt and the second confirms on the delete page;
            // removal is polled for about 5 s.
            Tap("button: DELETE");
            Phone.WaitFor("DeleteACPopupPage");
            Tap("button: DELETE");
            for (var i = 0; i < 50 && Phone.Screen().Contains("Heat pump 3"); i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.DoesNotContain("Heat pump 3", Phone.Screen());

            TapAfter(Resx.AppResources.allEstias, "more_vert");
            Phone.Do("answer " + Resx.AppResources.DeleteEstiaMenuOption);
            // Unchecked boxes after the rows are tapped to select both remaining units for
            // deletion.
            TapAfter("row 1: Garage pump", "uncheck");
            TapAfter("row 2: Heat pump 2", "uncheck");
            Tap("button: CONFIRM");
            for (var i = 0; i < 50 && _pump2.UserName != null; i++)
            {
                Phone.Do("wait 0.1");
            }
            Assert.Null(_pump1.UserName);
            Assert.Null(_pump2.UserName);
            // No unit in the cloud keeps an owner, including the third one deleted earlier.
            Assert.Equal(0, Cloud.EstiaUnits.Values.Count(e => e.UserName != null));
        }
    }

    /// <summary>The 72-hex state, the set-point and sensor encodings, and the commands built from a change.</summary>
    public class EstiaRuleTests
    {
        /// <summary>
        /// Thirty-six two-character fields, 72 characters in all, used as one unit's full state.
        /// </summary>
        const string State = "0c8e0001" + "03027a7a010000" + "03026666000000" + "0000" + "587280804468" + "ff020000" + "8e7a66444a52";

        /// <summary>The phone tests note the app's fresh statics before these create the Estia singletons.</summary>
        public EstiaRuleTests() => System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(PhoneTest).TypeHandle);

        [Fact]
        public void StateParsesInFieldOrderAndMergesOnlyKnownFields()
        {
            var state = EstiaServiceManager.Instance.ParseEstiaState(State);
            Assert.Equal(("0c", "7a", "66", "68", "52"), (state.DHW_OnOff, state.Zone1_SetTemp, state.Zone2_SetTemp, state.TFI_Temp, state.Zone1_2_RT_Cool_Latest_SetTemp));
            // A 9-character prefix does not reach Zone1_OnOff, which parses as null.
            Assert.Null(EstiaServiceManager.Instance.ParseEstiaState(State.Substring(0, 9)).Zone1_OnOff);

            var update = EstiaServiceManager.Instance.ParseEstiaState("08" + new string('f', 10) + "70" + new string('f', 58));
            // Fields written as ff leave the target's values as they were: only DHW_OnOff and
            // Zone1_SetTemp change, while DHW_SetTemp and Zone2_SetTemp keep 8e and 66.
            EstiaServiceManager.Instance.UpdateOnReceivedCommandEstiaStateAttribute(state, update);
            Assert.Equal(("08", "70", "8e", "66"), (state.DHW_OnOff, state.Zone1_SetTemp, state.DHW_SetTemp, state.Zone2_SetTemp));
        }

        [Theory]
        [InlineData(0, "No sensor")]
        [InlineData(10, "-30 °C")]
        [InlineData(80, "16 °C")]
        [InlineData(170, "66 °C")]
        [InlineData(254, "Sensor error")]
        public void SensorBytesReadInThreeBands(int value, string shown)
        {
            // 0 and 254 read as text, and values between them convert to degrees.
            Assert.Equal(shown, EstiaServiceManager.Instance.SensorValueConversion(value));
        }

        /// <summary>A unit with hot water and two water-heated zones, on zone 1, as the list builds it.</summary>
        static (EstiaListItemModel, System.Collections.ObjectModel.ObservableCollection<EstiaZoneModel>) Unit(string mode, Constants.ESTIA_ZONE zone)
        {
            var model = new EstiaModel
            {
                Id = "1", DeviceUniqueId = "es1", Name = "Heat pump", Control = "07", MeritFeature = "3f", WaterRoom = "03",
                ACStateData = State.Substring(0, 10) + mode + State.Substring(12, 12) + mode + State.Substring(26),
                DHW_min = "60", DHW_max = "92", Zone1_wt_heat_min = "48", Zone1_wt_heat_max = "86", Zone2_wt_heat_min = "48", Zone2_wt_heat_max = "86",
                Zone1_2_wt_cool_min = "2e", Zone1_2_wt_cool_max = "52", Zone1_2_rt_heat_min = "48", Zone1_2_rt_heat_max = "86",
                Zone1_2_rt_cool_min = "2e", Zone1_2_rt_cool_max = "52",
            };
            model.EstiaState = EstiaServiceManager.Instance.ParseEstiaState(model.ACStateData);
            var item = EstiaServiceManager.Instance.CreateEstiaHeaderItem(model);
            // The header item is set to Connected, and the zone set is made from the item after
            // ZoneType is chosen.
            item.AcDeviceState = Helper.AcDeviceState.Connected;
            item.ZoneType = zone;
            return (item, EstiaServiceManager.Instance.CreateEstiaZones(item));
        }

        [Fact]
        public void ATemperatureGoesToTheFieldOfTheZoneModeAndKeepsZone1AboveZone2()
        {
            // 45 gives 7a, the same value State holds as Zone1_SetTemp.
            Assert.Equal("7a", EstiaServiceManager.Instance.InvertSetTempConversion(45));

            var (item, zones) = Unit("02", Constants.ESTIA_ZONE.ZONE_1);
            var heat = EstiaServiceManager.Instance.CreateEstiaCmdOnTempChanged(zones, item, 30).Payload;
            // Raising zone 1 to 30 in heat writes 5c to both zone heat fields, keeping zone 1 from
            // falling below zone 2; the other fields stay ff, which the merge above leaves
            // unchanged.
            Assert.Equal(("5c", "5c", "ff", "ff"), (heat.Zone1_HeatWaterTemp, heat.Zone2_HeatWaterTemp, heat.Zone1_2_CoolWaterTemp, heat.DHW_SetTemp));

            (item, zones) = Unit("01", Constants.ESTIA_ZONE.ZONE_2);
            var cool = EstiaServiceManager.Instance.CreateEstiaCmdOnTempChanged(zones, item, 20).Payload;
            // In mode 01 a zone 2 change lands only in the shared cool-water field.
            Assert.Equal(("48", "ff", "ff"), (cool.Zone1_2_CoolWaterTemp, cool.Zone1_HeatWaterTemp, cool.Zone2_HeatWaterTemp));

            (item, zones) = Unit("02", Constants.ESTIA_ZONE.DHW);
            // 60 gives 98, the value the operation page test waits for in field 2 after tapping
            // 60.
            Assert.Equal("98", EstiaServiceManager.Instance.CreateEstiaCmdOnTempChanged(zones, item, 60).Payload.DHW_SetTemp);
        }
    }
}
