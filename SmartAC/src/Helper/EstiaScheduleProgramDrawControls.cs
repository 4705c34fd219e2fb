/*
 * Lays out one day bar of up to four Estia schedule programs on a TempBindableGroup, using eight
 * bindable controls arranged in marker/span pairs. GenerateControls hides every control, sorts the
 * programs by numeric SlotTime and calls GetControlsVisible once per program with its 1-based
 * rank. Each call places a marker 1 unit wide and sizes the previous span so that it ends where
 * this program starts. Colours depend on the group's EstiaZone: zones 1 and 2 follow the program's
 * Zone1_2_Mode, DHW follows IsDHWOn, and a program with no zone on gets a gray marker and a
 * transparent span. The _tempHold fields carry offsets between calls, so programs must be drawn in
 * order within one pass.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using SmartAC.common;
using SmartAC.Models.SchedulerModels;
using Xamarin.Forms;
using static SmartAC.common.Constants;

namespace SmartAC.Helper
{
    public class EstiaScheduleProgramDrawControls
    {
        /// <summary>
        /// Start offset of the first program, read by the second program to size control two within
        /// the same pass.
        /// </summary>
        int _tempHoldFirstPosition;
        /// <summary>
        /// Start offset of the second program, read by the third program to size control four.
        /// </summary>
        int _tempHoldThirdPosition;
        /// <summary>
        /// Start offset of the third program, read by the fourth program to size control six.
        /// </summary>
        int _tempHoldFifthPosition;

        /// <summary>
        /// screenWidth is a fraction of App.ScreenWidth and defaults to 0.6. The group is updated
        /// in place and returned; if sorting throws on an unparsable SlotTime, the group comes back
        /// reset with nothing drawn.
        /// </summary>
        public TempBindableGroup GenerateControls(ObservableCollection<ParsedEstiaProgramSetting> acPrograms, TempBindableGroup temp, double screenWidth = 0.6)
        {
            try
            {
                // initial all controls with 0 position and no group color to be shown
                SetControlsToInitialPosition(temp);

                // A null or empty list leaves every control hidden.
                if (acPrograms != null && acPrograms?.Count != 0)
                {
                    // Sort the available programs w.r.t time
                    var Programs = acPrograms.OrderBy(x => float.Parse(x.SlotTime, CultureInfo.InvariantCulture)).ToList();

                    // The rank is 1-based, and only ranks 1 to 4 have a branch in
                    // GetControlsVisible, so a fifth or later program is not drawn.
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
                // Return the existing group, if exception arises
                return temp;
            }
        }

        /// <summary>
        /// Clears visibility and position only. Widths, colours and the _tempHold fields are left
        /// from earlier passes and replaced as each slot is drawn.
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
        /// A header group returns before drawing, so after the reset it shows no controls. For rank
        /// n the marker is control 2n-1 and its span is control 2n. The span of rank n-1 gets width
        /// = this start - (previous start + 1), so FirstControlPosition plus all preceding widths
        /// equals this start. Example: starts at 64 and 100 give control two a width of 35.
        /// Exceptions are swallowed and end only this program's drawing.
        /// </summary>
        private void GetControlsVisible(ParsedEstiaProgramSetting program, TempBindableGroup temp, int programcount, int totalProgramCount, double screenWidth)
        {
            try
            {
                if (temp.IsGroupHeader)
                {
                    //If the Group if column header, no need to draw the controls
                    return;
                }

                if (programcount == 1)
                {
                    temp.FirstControlPosition = (int)CalculateThePosition(Convert.ToDouble(program.SlotTime, CultureInfo.InvariantCulture), screenWidth);
                    // IsAnyZoneStatusOn decides between a gray marker with a transparent span and
                    // the zone colour.
                    if (!program.IsAnyZoneStatusOn)
                    {
                        temp.BackGroundFirstControl = Color.Gray;
                        temp.BackGroundSecondControl = Color.Transparent;
                    }
                    else
                    {
                        // The switch has no default, so for a zone other than ZONE_1, ZONE_2 or
                        // DHW the marker keeps its previous background and the span copies it.
                        switch (temp.EstiaZone)
                        {
                            case ESTIA_ZONE.ZONE_1:
                            case ESTIA_ZONE.ZONE_2:
                                temp.BackGroundFirstControl = FillAcModeColor(program.Zone1_2_Mode);
                                break;
                            case ESTIA_ZONE.DHW:
                                // For DHW the colour depends only on IsDHWOn: HOTWATER when on,
                                // OFF otherwise.
                                temp.BackGroundFirstControl = FillAcModeColor(program.IsDHWOn ? ESTIA_ZONE_MODE.HOTWATER : ESTIA_ZONE_MODE.OFF);
                                break;
                        }

                        temp.BackGroundSecondControl = temp.BackGroundFirstControl;
                    }

                    temp.FirstControlVisibility = true;
                    temp.WidthRequestFirstControl = 1;
                    temp.SecondControlVisibility = true;

                    _tempHoldFirstPosition = temp.FirstControlPosition;

                    // If this is the only program, its span runs to the end-of-day offset returned
                    // for 24.
                    if (totalProgramCount == programcount)
                        temp.WidthRequestSecondControl = (int)CalculateThePosition(24, screenWidth) - (_tempHoldFirstPosition + temp.WidthRequestFirstControl);
                }
                else if (programcount == 2)
                {
                    var endtimefirst = (int)CalculateThePosition(Convert.ToDouble(program.SlotTime, CultureInfo.InvariantCulture), screenWidth);
                    var tempwidthsecond = endtimefirst - (_tempHoldFirstPosition + temp.WidthRequestFirstControl);
                    // A zero or negative gap, which occurs when two starts map to the same or
                    // neighbouring offsets, becomes 2. For example, starts 64 and 65 give 65 - 65
                    // = 0, so the width is 2.
                    temp.WidthRequestSecondControl = tempwidthsecond <= 0 ? 2 : tempwidthsecond;
                    // Saved for rank 3, which measures control four from here.
                    _tempHoldThirdPosition = endtimefirst;

                    if (!program.IsAnyZoneStatusOn)
                    {
                        temp.BackGroundThirdControl = Color.Gray;
                        temp.BackGroundFourthControl = Color.Transparent;
                    }
                    else
                    {
                        switch (temp.EstiaZone)
                        {
                            case ESTIA_ZONE.ZONE_1:
                            case ESTIA_ZONE.ZONE_2:
                                temp.BackGroundThirdControl = FillAcModeColor(program.Zone1_2_Mode);
                                break;
                            case ESTIA_ZONE.DHW:
                                temp.BackGroundThirdControl = FillAcModeColor(program.IsDHWOn ? ESTIA_ZONE_MODE.HOTWATER : ESTIA_ZONE_MODE.OFF);
                                break;
                        }

                        temp.BackGroundFourthControl = temp.BackGroundThirdControl;
                    }

                    temp.ThirdControlVisibility = true;
                    temp.WidthRequestThirdControl = 1;
                    temp.FourthControlVisibility = true;

                    if (totalProgramCount == programcount)
                        temp.WidthRequestFourthControl = (int)CalculateThePosition(24, screenWidth) - (_tempHoldThirdPosition + temp.WidthRequestThirdControl);
                }
                else if (programcount == 3)
                {
                    var endtimefour = (int)CalculateThePosition(Convert.ToDouble(program.SlotTime, CultureInfo.InvariantCulture), screenWidth);
                    var tempwidthfour = endtimefour - (_tempHoldThirdPosition + temp.WidthRequestThirdControl);

                    temp.WidthRequestFourthControl = tempwidthfour <= 0 ? 2 : tempwidthfour;
                    // Saved for rank 4, which measures control six from here.
                    _tempHoldFifthPosition = endtimefour;

                    if (!program.IsAnyZoneStatusOn)
                    {
                        temp.BackGroundFifthControl = Color.Gray;
                        temp.BackGroundSixthControl = Color.Transparent;
                    }
                    else
                    {
                        switch (temp.EstiaZone)
                        {
                            case ESTIA_ZONE.ZONE_1:
                            case ESTIA_ZONE.ZONE_2:
                                temp.BackGroundFifthControl = FillAcModeColor(program.Zone1_2_Mode);
                                break;
                            case ESTIA_ZONE.DHW:
                                temp.BackGroundFifthControl = FillAcModeColor(program.IsDHWOn ? ESTIA_ZONE_MODE.HOTWATER : ESTIA_ZONE_MODE.OFF);
                                break;
                        }

                        temp.BackGroundSixthControl = temp.BackGroundFifthControl;
                    }

                    temp.FifthControlVisibility = true;
                    temp.WidthRequestFifthControl = 1;
                    temp.SixthControlVisibility = true;
                    if (totalProgramCount == programcount)
                        temp.WidthRequestSixthControl = (int)CalculateThePosition(24, screenWidth) - (_tempHoldFifthPosition + temp.WidthRequestFifthControl);
                }
                else if (programcount == 4)
                {
                    var endtimesix = (int)CalculateThePosition(Convert.ToDouble(program.SlotTime, CultureInfo.InvariantCulture), screenWidth);
                    var tempwidthsix = endtimesix - (_tempHoldFifthPosition + temp.WidthRequestFifthControl);

                    // The fourth program closes the third program's span in control six, with the
                    // same floor of 2.
                    temp.WidthRequestSixthControl = tempwidthsix <= 0 ? 2 : tempwidthsix;

                    if (!program.IsAnyZoneStatusOn)
                    {
                        temp.BackGroundSeventhControl = Color.Gray;
                        temp.BackGroundEighthControl = Color.Transparent;
                    }
                    else
                    {
                        switch (temp.EstiaZone)
                        {
                            case ESTIA_ZONE.ZONE_1:
                            case ESTIA_ZONE.ZONE_2:
                                temp.BackGroundSeventhControl = FillAcModeColor(program.Zone1_2_Mode);
                                break;
                            case ESTIA_ZONE.DHW:
                                temp.BackGroundSeventhControl = FillAcModeColor(program.IsDHWOn ? ESTIA_ZONE_MODE.HOTWATER : ESTIA_ZONE_MODE.OFF);
                                break;
                        }

                        temp.BackGroundEighthControl = temp.BackGroundSeventhControl;
                    }

                    temp.SeventhControlVisibility = true;
                    temp.WidthRequestSeventhControl = 1;
                    temp.EighthControlVisibility = true;
                    // Rank 4 is the last rank drawn, so its span always runs to the end-of-day
                    // offset without checking the total count.
                    temp.WidthRequestEighthControl = (int)CalculateThePosition(24, screenWidth) - (endtimesix + temp.WidthRequestSeventhControl);

                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Looks the mode up in EstiaServiceManager.EstiaModeBackgroundColorDictionary and parses
        /// the stored hex text. If the lookup throws for a missing mode, the catch in
        /// GetControlsVisible ends drawing for that program.
        /// </summary>
        Xamarin.Forms.Color FillAcModeColor(ESTIA_ZONE_MODE mode)
        {
            return Color.FromHex(Services.EstiaServices.EstiaServiceManager.EstiaModeBackgroundColorDictionary[mode]);
        }
        /// <summary>
        /// input time in eg input 11:45 as 11.45 and rta 23:59 as 23.59 for 24 hr  
        /// </summary>
        /// <param name="Time">Input should be number as double -> 11.5, 10, 10.75 etc</param>
        /// <param name="screenwidth">Total width of the device, used for calculating the width of the program</param>
        /// <returns></returns>
        private double CalculateThePosition(double Time, double screenwidth)
        {
            try
            {
                // The width is the device width less 3, scaled by the fraction. After a 7-unit
                // border is removed it is split into 8 blocks of 12 columns, 96 quarter-hour
                // columns in all. With App.ScreenWidth 403 and factor 0.6, the width is 240 and
                // the column width is 233 / 96 ≈ 2.427.
                double width = (App.ScreenWidth - 3) * screenwidth;// device width
                double borderWidth = 7;
                double eachgrdwidth = ((width - borderWidth) / 8) / 12;

                double temppos = 0;


                // The decimal part is read as minutes: 11.45 becomes 705 minutes, a one-digit part
                // is multiplied by 10 so 10.5 becomes 650 minutes, and 6.05 becomes 6 h 5 min.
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
                // Integer division floors to whole quarter hours, for example 705 / 15 = 47.
                var calcnumcolumns = totalminutes / 15;

                // Each 3-hour band adds 0.5 for the grid spacing, and 24:00 gets the full offset
                // of 7.
                if (Time >= 0 && Time <= 3)
                {
                    // 3 belongs to this band because the upper bound is inclusive. It gives 180
                    // minutes, 12 columns and 12 * 2.427 ≈ 29.1, which the caller casts to 29.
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
                    // 24, and any value outside 0 to 24, lands here. For 24 the 96 columns span
                    // width - 7, so adding 7 gives exactly the full bar width, 240 in the example.
                    temppos = (calcnumcolumns * eachgrdwidth) + 7;
                }

                return temppos;
            }
            catch (Exception ex)
            {
                // On any failure the offset is 0, the left edge of the bar.
                return 0;
            }
        }
    }
}
