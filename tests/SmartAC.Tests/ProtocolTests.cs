using System.Collections.ObjectModel;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.SchedulerModels;
using SmartAC.Resx;
using SmartAC.Services.ACServices;
using SmartAC.Services.MQTTServices;
using SmartAC.ViewModels;
using Xunit;

namespace SmartAC.Tests
{
    /// <summary>The unit's 38-hex state, the schedule program strings and the capability bits.</summary>
    public class ProtocolTests
    {
        [Fact]
        public void StateDecodesItsFieldsAndSkipsWrongLengths()
        {
            // One parser is used for both calls, so the second call can be compared with the model
            // the first call returned.
            var parser = new CommandParser();

            // On, heat, 22 °C, fan speed 1, 100 %, no merit, pure on, 25 °C in, 30 °C out.
            var state = parser.PopulateFCUAcCommandModel("30431641316400181" + "91e000000001001ffffff");

            Assert.Equal(Constants.PowerState.On, state.onOff);
            Assert.Equal(AcMode.Heat, state.mode);
            // Only the leading digits are checked, so any decimal part or unit the parser appends
            // to the temperature text doesn't matter.
            Assert.StartsWith("22", state.Temperature);
            Assert.Equal(AcFanMode.Auto, state.airFlow);
            Assert.Equal("64", state.PowerSelection);
            // A 4-character string is not decoded, and the parser returns the same model instance
            // it filled before, not a new one.
            Assert.Same(state, parser.PopulateFCUAcCommandModel("3043"));
        }

        [Fact]
        public void TimerModesSetTheTimerAndItsText()
        {
            var parser = new CommandParser();
            // The flag is static and outlives other tests, so it is cleared first; the parse below
            // must be what sets it.
            ACOperationSettingsPageViewModel._isTimerOnModeSet = false;

            // On/off timer (05) due in 02:00, reported at 03:00 UTC: set, whichever field is zero.
            parser.PopulateFCUAcCommandModel("3043164131640018191e00" + "05" + "0200" + "1001" + "ff" + "0300");
            Assert.True(ACOperationSettingsPageViewModel._isTimerOnModeSet);

            // A mode that no branch names shows the plain timer text.
            parser.PopulateFCUAcCommandModel("3043164131640018191e00" + "07" + "0000" + "1001" + "ff" + "0300");
            Assert.Equal(AppResources.Timer, ACOperationSettingsPageViewModel.TimerMode);
        }

        [Fact]
        public void ProgramStringRoundTripsThroughTheParsers()
        {
            var program = new ProgramsParser().GetParsedProgram("0730304216410141");
            // The program is marked checked before it is converted back, the state in which the
            // round trip is asserted.
            program.CheckBoxIcon = "check";

            Assert.Equal("07.30", program.SlotTime);
            Assert.Equal(AcStatus.On, program.Status);
            Assert.Equal(AcMode.Cool, program.Mode);
            Assert.Equal("0730304216410141", new ReverseParseProgramData().GetConvertedProgramToStringData(program));
            // An 8-character string, half the 16 a program needs, parses to null rather than to a
            // partial program.
            Assert.Null(new ProgramsParser().GetParsedProgram("07303042"));
        }

        [Fact]
        public void ProgramHoursBelowTenKeepTwoDigits()
        {
            var program = new ProgramsParser().GetParsedProgram("0705304216410141");
            program.CheckBoxIcon = "check";
            // An unpadded slot time: "7.5" must come back as hour "07" and minute "05", so the
            // string still starts "0705".
            program.SlotTime = "7.5";

            Assert.StartsWith("0705", new ReverseParseProgramData().GetConvertedProgramToStringData(program));
        }

        [Fact]
        public void LastProgramBarEndsAtMidnight()
        {
            // A 403-wide screen gives a timeline of (403 - 3) * 0.6 = 240; markers are 1 wide and each bar follows the last.
            App.ScreenWidth = 403;
            var noon = new ProgramsParser().GetParsedProgram("1200304216410141");
            var evening = new ProgramsParser().GetParsedProgram("1800304216410141");

            var one = new DrawControls().GenerateControls(new ObservableCollection<ParsedProgramSetting> { noon }, new TempBindableGroup());
            // One program: the marker position, plus the 1-wide marker, plus the bar after it must
            // reach the timeline's end.
            Assert.Equal(240, one.FirstControlPosition + 1 + one.WidthRequestSecondControl);
            var two = new DrawControls().GenerateControls(new ObservableCollection<ParsedProgramSetting> { noon, evening }, new TempBindableGroup());
            // Two programs: both markers and both bars together must still end exactly at 240.
            Assert.Equal(240, two.FirstControlPosition + 1 + two.WidthRequestSecondControl + 1 + two.WidthRequestFourthControl);
        }

        [Fact]
        public void CapabilityBitsSelectTheSupportedFeatures()
        {
            // "ff03" sets every bit the four flags read, while "0000" sets none.
            var all = new LorsaviaVersion("ff03", "3");
            var plain = new LorsaviaVersion("0000", "3");

            Assert.True(all.Is8CSupported && all.IsPureSupported && all.IsFloorSupported && all.IsEnergySupported);
            Assert.False(plain.Is8CSupported || plain.IsPureSupported || plain.IsFloorSupported || plain.IsEnergySupported);
        }
    }
}
