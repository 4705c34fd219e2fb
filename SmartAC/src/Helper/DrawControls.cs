/*
 * Turns a list of AC schedule programs into layout values for up to eight bindable controls on a
 * TempBindableGroup, which together form one day bar. GenerateControls first hides all eight
 * controls and zeroes their positions. It then sorts the programs by SlotTime and calls
 * GetControlsVisible once per program, passing its 1-based rank. Each program owns a pair of
 * controls: a marker 1 unit wide at its start, and a span that runs to the next program's start
 * or, for the last program, to the end of the day. CalculateThePosition maps a time to a
 * horizontal offset, and the _tempHold fields carry the previous program's offset from one call to
 * the next, so programs must be drawn in sorted order within one pass.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using SmartAC.Models.SchedulerModels;
using Xamarin.Forms;

namespace SmartAC.Helper
{
    public class DrawControls
    {
        /// <summary>
        /// Start offset of the first program, kept so the second program can size the span in
        /// control two; it is meaningful only within the GenerateControls pass that set it.
        /// </summary>
        int _tempHoldFirstPosition;
        /// <summary>
        /// Start offset of the second program, read by the third program to size the span in
        /// control four.
        /// </summary>
        int _tempHoldThirdPosition;
        /// <summary>
        /// Start offset of the third program, read by the fourth program to size the span in
        /// control six.
        /// </summary>
        int _tempHoldFifthPosition;

        /// <summary>
        /// Fills temp in place and returns the same object. screenWidth is a fraction of
        /// App.ScreenWidth, not a pixel count: the default 0.6 gives the bar 60% of the device
        /// width less 3. If a SlotTime cannot be parsed while sorting, the catch returns temp as it
        /// stands, which after the reset means every control hidden.
        /// </summary>
        public TempBindableGroup GenerateControls(ObservableCollection<ParsedProgramSetting> acPrograms, TempBindableGroup temp, double screenWidth = 0.6)
        {
            try
            {
                //Initialise all controls to Zero
                SetControlsToInitialPosition(temp);

                // A null or empty list leaves every control hidden after the reset.
                if (acPrograms != null && acPrograms?.Count != 0)
                {
                    // Sorting is numeric on SlotTime read with the invariant culture, so "6.30"
                    // sorts before "10.15". The order matters because each program's span is
                    // measured from the program before it.
                    var Programs = acPrograms.OrderBy(x => float.Parse(x.SlotTime, CultureInfo.InvariantCulture)).ToList();

                    // The rank starts at 1 because GetControlsVisible picks its control pair by
                    // 1-based rank; programs after the fourth match no branch and draw nothing.
                    var acProgramCount = 1;
                    var TotalprogramCount = Programs.Count;
                    foreach (var program in Programs)
                    {
                        //draw bars
                        GetControlsVisible(program, temp, acProgramCount, TotalprogramCount, screenWidth);
                        acProgramCount++;
                    }
                }

                return temp;
            }
            catch (Exception ex)
            {
                // return the existing group, if exception arises
                return temp;
            }
        }

        /// <summary>
        /// Resets only visibility and position. Widths, colours and the _tempHold fields keep their
        /// old values until a program is drawn into that slot.
        /// </summary>
        private void SetControlsToInitialPosition(TempBindableGroup temp)
        {
            temp.FirstControlVisibility = false;
            temp.SecondControlVisibility = false;
            temp.ThirdControlVisibility = false;
            temp.FourthControlVisibility = false;
            temp.FifthControlVisibility = false;
            temp.SixthControlVisibility = false;
            temp.SeventhControlVisibility = false;
            temp.EighthControlVisibility = false;

            temp.FirstControlPosition = 0;
            temp.SecondControlPosition = 0;
            temp.ThirdControlPosition = 0;
            temp.FourthControlPosition = 0;
            temp.FifthControlPosition = 0;
            temp.SixthControlPosition = 0;
            temp.SeventhControlPosition = 0;
            temp.EighthControlPosition = 0;
        }

        /// <summary>
        /// Draws the program of rank n from 1 to 4 into controls 2n-1 (marker) and 2n (span), and
        /// closes the span of rank n-1. Widths are chosen so that FirstControlPosition plus the
        /// widths of all controls before a marker equal that marker's offset. For example, a first
        /// program at 64 with marker width 1 and a second at 100 give control two a width of 100 -
        /// 65 = 35. Exceptions are caught here, so a bad SlotTime ends only that program's drawing
        /// while the loop goes on.
        /// </summary>
        private void GetControlsVisible(ParsedProgramSetting program, TempBindableGroup temp, int programcount, int totalProgramCount, double screenWidth)
        {
            try
            {
                if (programcount == 1)
                {
                    temp.FirstControlPosition = (int)CalculateThePosition(Convert.ToDouble(program.SlotTime, CultureInfo.InvariantCulture), screenWidth, program.Status);
                    // A program that is off gets a gray marker and a transparent span, leaving a
                    // gap until the next program; otherwise marker and span share the mode colour.
                    if (program.Status.Equals(AcStatus.Off))
                    {
                        temp.BackGroundFirstControl = Color.Gray;
                        temp.BackGroundSecondControl = Color.Transparent;
                    }
                    else
                    {
                        temp.BackGroundFirstControl = FillAcModeColor(program.Mode);
                        temp.BackGroundSecondControl = temp.BackGroundFirstControl;
                    }

                    temp.FirstControlVisibility = true;
                    temp.WidthRequestFirstControl = 1;
                    temp.SecondControlVisibility = true;

                    _tempHoldFirstPosition = temp.FirstControlPosition;

                    // When this is the only program, its span runs to the end-of-day offset
                    // CalculateThePosition(24), minus its own start and marker width.
                    if (totalProgramCount == programcount)
                        temp.WidthRequestSecondControl = (int)CalculateThePosition(24, screenWidth, AcStatus.On) - (_tempHoldFirstPosition + temp.WidthRequestFirstControl);
                }
                else if (programcount == 2)
                {
                    var endtimefirst = (int)CalculateThePosition(Convert.ToDouble(program.SlotTime, CultureInfo.InvariantCulture), screenWidth, program.Status);
                    var tempwidthsecond = endtimefirst - (_tempHoldFirstPosition + temp.WidthRequestFirstControl);
                    // A gap of zero or less, as when two starts map to the same or adjacent
                    // offsets, is replaced by 2. For example, starts 64 and 65 give 65 - (64 + 1)
                    // = 0, so the width becomes 2.
                    temp.WidthRequestSecondControl = tempwidthsecond <= 0 ? 2 : tempwidthsecond;
                    // Saved for the third program, which measures control four from here.
                    _tempHoldThirdPosition = endtimefirst;

                    if (program.Status.Equals(AcStatus.Off))
                    {
                        temp.BackGroundThirdControl = Color.Gray;
                        temp.BackGroundFourthControl = Color.Transparent;
                    }
                    else
                    {
                        temp.BackGroundThirdControl = FillAcModeColor(program.Mode);
                        temp.BackGroundFourthControl = temp.BackGroundThirdControl;
                    }

                    temp.ThirdControlVisibility = true;
                    temp.WidthRequestThirdControl = 1;
                    temp.FourthControlVisibility = true;

                    if (totalProgramCount == programcount)
                        temp.WidthRequestFourthControl = (int)CalculateThePosition(24, screenWidth, AcStatus.On) - (_tempHoldThirdPosition + temp.WidthRequestThirdControl);
                }
                else if (programcount == 3)
                {
                    var endtimefour = (int)CalculateThePosition(Convert.ToDouble(program.SlotTime, CultureInfo.InvariantCulture), screenWidth, program.Status);
                    var tempwidthfour = endtimefour - (_tempHoldThirdPosition + temp.WidthRequestThirdControl);

                    temp.WidthRequestFourthControl = tempwidthfour <= 0 ? 2 : tempwidthfour;
                    // Saved for the fourth program, which measures control six from here.
                    _tempHoldFifthPosition = endtimefour;

                    if (program.Status.Equals(AcStatus.Off))
                    {
                        temp.BackGroundFifthControl = Color.Gray;
                        temp.BackGroundSixthControl = Color.Transparent;
                    }
                    else
                    {
                        temp.BackGroundFifthControl = FillAcModeColor(program.Mode);
                        temp.BackGroundSixthControl = temp.BackGroundFifthControl;
                    }

                    temp.FifthControlVisibility = true;
                    temp.WidthRequestFifthControl = 1;
                    temp.SixthControlVisibility = true;
                    if (totalProgramCount == programcount)
                        temp.WidthRequestSixthControl = (int)CalculateThePosition(24, screenWidth, AcStatus.On) - (_tempHoldFifthPosition + temp.WidthRequestFifthControl);
                }
                else if (programcount == 4)
                {
                    var endtimesix = (int)CalculateThePosition(Convert.ToDouble(program.SlotTime, CultureInfo.InvariantCulture), screenWidth, program.Status);
                    var tempwidthsix = endtimesix - (_tempHoldFifthPosition + temp.WidthRequestFifthControl);

                    temp.WidthRequestSixthControl = tempwidthsix <= 0 ? 2 : tempwidthsix;

                    if (program.Status.Equals(AcStatus.Off))
                    {
                        temp.BackGroundSeventhControl = Color.Gray;
                        temp.BackGroundEighthControl = Color.Transparent;
                    }
                    else
                    {
                        temp.BackGroundSeventhControl = FillAcModeColor(program.Mode);
                        temp.BackGroundEighthControl = temp.BackGroundSeventhControl;
                    }

                    temp.SeventhControlVisibility = true;
                    temp.WidthRequestSeventhControl = 1;
                    temp.EighthControlVisibility = true;
                    // Rank 4 is the last rank drawn, so its span always runs to the end-of-day
                    // offset without checking the total count.
                    temp.WidthRequestEighthControl = (int)CalculateThePosition(24, screenWidth, AcStatus.On) - (endtimesix + temp.WidthRequestSeventhControl);

                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Maps each AcMode to a fixed hex colour and returns a fallback colour for any other
        /// value.
        /// </summary>
        internal static Color FillAcModeColor(AcMode mode)
        {
            switch (mode)
            {
                case AcMode.Auto:
                    return Color.FromHex("#009483");
                case AcMode.Cool:
                    return Color.FromHex("#136EC7");
                case AcMode.Heat:
                    return Color.FromHex("#FF9550");
                case AcMode.Dry:
                    return Color.FromHex("#00B1C7");
                case AcMode.Fan:
                    return Color.FromHex("#109E16");
                default:
                    return Color.FromHex("#777777");
            }
        }
        /// <summary>
        /// input time in eg input 11:45 as 11.45 and rta 23:59 as 23.59 for 24 hr  
        /// </summary>
        /// <param name="Time">Input should be number as double -> 11.5, 10, 10.75 etc</param>
        /// <param name="screenwidth">Total width of the device, used for calculating the width of the program</param>
        /// <param name="status">used to display the show/hide upper image progra of the bar</param>
        /// <returns></returns>
        private double CalculateThePosition(double Time, double screenwidth, AcStatus status = AcStatus.On)
        {
            try
            {
                // The usable bar width is the device width less 3, scaled by the screenWidth
                // fraction. After a 7-unit border is removed, the day is split into 8 blocks of 12
                // quarter-hour columns, 96 columns in all. Example: App.ScreenWidth 403 and factor
                // 0.6 give width 240 and a column width of (240 - 7) / 96 ≈ 2.427.
                double width = (App.ScreenWidth - 3) * screenwidth;// device width
                double borderWidth = 7;
                double eachgrdwidth = ((width - borderWidth) / 8) / 12;

                double temppos = 0;


                // The number is split at its decimal point and the fraction is read as minutes,
                // not as a fraction of an hour. 11.45 gives 11*60 + 45 = 705 minutes; 10.5 has a
                // one-digit fraction that is multiplied by 10, giving 650 minutes; 10.05 gives 10
                // h 5 min.
                string[] postime = Time.ToString(CultureInfo.InvariantCulture).Split('.');
                int totalminutes = 1;

                if (postime != null && postime.Length == 2)
                {
                    var min = postime[1]?.Length == 2 ? Convert.ToInt32(postime[1]) : Convert.ToInt32(postime[1]) * 10;
                    totalminutes = Convert.ToInt32(postime[0]) * 60 + min;
                }
                else if (postime != null && postime.Length == 1)
                {
                    totalminutes = Convert.ToInt32(postime[0]) * 60;
                }
                // Integer division floors to whole quarter hours: 705 minutes gives 47 columns.
                var calcnumcolumns = totalminutes / 15;

                // Each 3-hour band adds half a unit more, and each band's upper bound is
                // inclusive. 24, and any value outside 0 to 24, takes the final branch. With the
                // example width, 6.30 gives 390 minutes, 26 columns and 26 * 2.427 + 1 ≈ 64.1,
                // which the caller truncates to 64. For 24, the 96 columns cover width - 7, and
                // the +7 brings the result to exactly the bar width, 240.
                if (Time >= 0 && Time <= 3)
                {
                    temppos = calcnumcolumns * eachgrdwidth;
                }
                else if (Time > 3 && Time <= 6)
                {
                    temppos = (calcnumcolumns * eachgrdwidth) + 0.5;
                }
                else if (Time > 6 && Time <= 9)
                {
                    temppos = (calcnumcolumns * eachgrdwidth) + 1;
                }
                else if (Time > 9 && Time <= 12)
                {
                    temppos = (calcnumcolumns * eachgrdwidth) + 1.5;
                }
                else if (Time > 12 && Time <= 15)
                {
                    temppos = (calcnumcolumns * eachgrdwidth) + 2;
                }
                else if (Time > 15 && Time <= 18)
                {
                    temppos = (calcnumcolumns * eachgrdwidth) + 2.5;
                }
                else if (Time > 18 && Time <= 21)
                {
                    temppos = (calcnumcolumns * eachgrdwidth) + 3;
                }
                else if (Time > 21 && Time < 24)
                {
                    temppos = (calcnumcolumns * eachgrdwidth) + 3.5;
                }
                else
                {
                    temppos = (calcnumcolumns * eachgrdwidth) + 7;
                }

                return temppos;
            }
            catch (Exception ex)
            {
                // A failure yields offset 0, which places the program at the left edge of the bar.
                return 0;
            }
        }


    }
}
