/*
 * Turns the stored program settings of a group and its units into display rows for one weekday.
 * The group header merges its linked units' items and is on if any unit is on. Group zone rows
 * copy the header, so the header must be built first. Unit headers and unit zone rows share
 * CreateUnitRow and read the unit's own settings. Every row ends in FillPrograms, which picks the
 * day's four program slots, parses and sorts them, and hands the list and the row to the drawing
 * control.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using SmartAC.Helper;
using SmartAC.Models.EstiaModels;
using SmartAC.Models.SchedulerModels;
using SmartAC.Resx;
using SmartAC.Services.EstiaServices;
using static SmartAC.common.Constants;

namespace SmartAC.Services.SchedulerServices
{
    /// <summary>
    /// Builds the heat-pump weekly schedule rows for one day: a group's "all" header and its zone
    /// rows, then each unit's header and its zone rows. Every row parses the day's programs afresh
    /// and draws its timeline.
    /// </summary>
    public class ScheduleServiceManager
    {
        /// <summary>
        /// Created on first read of Instance and reused after that, so the parser and drawing
        /// control below are shared by every row built.
        /// </summary>
        private static ScheduleServiceManager instance;
        private readonly EstiaProgramsParser _parser = new EstiaProgramsParser();
        private readonly EstiaScheduleProgramDrawControls _draw = new EstiaScheduleProgramDrawControls();

        public static ScheduleServiceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ScheduleServiceManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// Header row of a group. Its item merges the group's linked units (the common features);
        /// it is on when any unit's schedule is on.
        /// </summary>
        public TempBindableGroup CreateGroupAllScheduleItem(AcGroupProgramSettings groupData, string dayName)
        {
            // A null unit list counts as empty: the header then has no model and no merged item,
            // and it is off.
            var units = groupData.AcProgramSettingList ?? new List<AcProgramSetting>();
            var linkedItems = units.Where(u => u.EstiaItem != null).Select(u => u.EstiaItem).ToList();
            // The null-conditional keeps a null name from throwing; "All" or "ALL" both match and
            // show the localized all-units name.
            bool isAllGroup = groupData.GroupName == ALL_ESTIA || groupData.GroupName?.ToLower() == "all";

            var group = new TempBindableGroup
            {
                IsGroupAll = true,
                IsGroupHeader = true,
                IsMainDisplayElement = true,
                GroupId = groupData.GroupId,
                GroupName = groupData.GroupName,
                GroupOrAcId = groupData.GroupId,
                GroupOrAcName = isAllGroup ? AppResources.allEstias : groupData.GroupName,
                AcModel = units.FirstOrDefault()?.AcModel,
                DayName = dayName,
                DaysProgramSetting = groupData.ProgramSetting,
                EstiaItem = linkedItems.Count > 0 ? EstiaServiceManager.Instance.FindEstiaWithMinimumFeatures(linkedItems) : null,
                IsSchedulerTurnOn = units.Any(IsUnitSchedulerOn)
            };
            // Set after the initializer because it reads the merged item; a missing item counts as
            // not prohibited.
            group.IsEstiaProhibit = group.EstiaItem?.IsAnyProhibit() == true;
            // With no linked item, the header is marked not applicable.
            group.IsSchedulerApplicable = group.EstiaItem != null;
            // Header icons take no "_24" suffix; for example, on and prohibited gives
            // "on_40_lock".
            group.ImageIcon = GetIcon(group.IsSchedulerTurnOn, group.IsEstiaProhibit, true);
            // The timeline comes from the group's own settings, not from any unit's.
            FillPrograms(group, groupData.ProgramSetting, dayName);
            return group;
        }

        /// <summary>
        /// Zone row under a group header; it shares the header's item and switch state.
        /// </summary>
        public TempBindableGroup CreateZoneScheduleItemOfGroupAll(AcGroupProgramSettings groupData, TempBindableGroup groupAll, string dayName, ESTIA_ZONE zone)
        {
            // The item, prohibit and applicable flags and the switch state are copied from
            // groupAll, so that header must already be filled in.
            var row = new TempBindableGroup
            {
                IsGroupAll = true,
                IsGroupHeader = false,
                GroupId = groupData.GroupId,
                GroupName = groupData.GroupName,
                GroupOrAcId = groupData.GroupId,
                GroupOrAcName = GetZoneName(zone),
                AcModel = groupAll.AcModel,
                DayName = dayName,
                DaysProgramSetting = groupData.ProgramSetting,
                EstiaItem = groupAll.EstiaItem,
                EstiaZone = zone,
                IsEstiaProhibit = groupAll.IsEstiaProhibit,
                IsSchedulerApplicable = groupAll.IsSchedulerApplicable,
                IsSchedulerTurnOn = groupAll.IsSchedulerTurnOn
            };
            // ZONE_2 rows show no icon; other zones get the smaller icon, so off and not
            // prohibited gives "off_40_24".
            row.ImageIcon = zone == ESTIA_ZONE.ZONE_2 ? string.Empty : GetIcon(row.IsSchedulerTurnOn, row.IsEstiaProhibit, false);
            FillPrograms(row, groupData.ProgramSetting, dayName);
            return row;
        }

        /// <summary>
        /// Header row of one unit.
        /// </summary>
        public TempBindableGroup CreateHeaderEstiaScheduleItem(AcGroupProgramSettings groupData, AcProgramSetting program, string dayName)
        {
            var row = CreateUnitRow(groupData, program, dayName);
            row.IsGroupHeader = true;
            row.IsMainDisplayElement = true;
            // Unlike zone rows, the header shows the unit name.
            row.GroupOrAcName = program.AcName;
            row.ImageIcon = GetIcon(row.IsSchedulerTurnOn, row.IsEstiaProhibit, false);
            // Unit rows read the unit's ProgramSetting, so a unit can show a different timeline
            // from its group header.
            FillPrograms(row, program.ProgramSetting, dayName);
            return row;
        }

        /// <summary>
        /// Zone row of one unit.
        /// </summary>
        public TempBindableGroup CreateZoneScheduleItem(AcGroupProgramSettings groupData, AcProgramSetting program, string dayName, ESTIA_ZONE zone)
        {
            var row = CreateUnitRow(groupData, program, dayName);
            row.IsGroupHeader = false;
            row.EstiaZone = zone;
            row.GroupOrAcName = GetZoneName(zone);
            row.ImageIcon = zone == ESTIA_ZONE.ZONE_2 ? string.Empty : GetIcon(row.IsSchedulerTurnOn, row.IsEstiaProhibit, false);
            FillPrograms(row, program.ProgramSetting, dayName);
            return row;
        }

        /// <summary>
        /// Fields shared by unit header and zone rows; IsGroupAll is left at its default here,
        /// while the group rows set it true.
        /// </summary>
        private TempBindableGroup CreateUnitRow(AcGroupProgramSettings groupData, AcProgramSetting program, string dayName)
        {
            var row = new TempBindableGroup
            {
                GroupId = groupData.GroupId,
                GroupName = groupData.GroupName,
                AcId = program.AcId,
                ACName = program.AcName,
                ACUniqueId = program.AcUniqueId,
                GroupOrAcId = program.AcId,
                AcModel = program.AcModel,
                MeritFeature = program.MeritFeature,
                DayName = dayName,
                DaysProgramSetting = program.ProgramSetting,
                EstiaItem = program.EstiaItem,
                IsSchedulerTurnOn = IsUnitSchedulerOn(program)
            };
            // Computed after the initializer since both depend on the unit's item; a unit with no
            // item is neither prohibited nor applicable.
            row.IsEstiaProhibit = row.EstiaItem?.IsAnyProhibit() == true;
            row.IsSchedulerApplicable = row.EstiaItem != null;
            return row;
        }

        /// <summary>
        /// The unit's live switch state when known ("01" on, "02" off), else the saved status.
        /// </summary>
        private static bool IsUnitSchedulerOn(AcProgramSetting program)
        {
            string state = program.EstiaItem?.EstiaState?.SchedulerStatus;
            // The live state is read as hex, so "01" gives 1 and "02" gives 2; a null, unparsable
            // or other value such as "0A" (10) falls through to the saved status.
            if (int.TryParse(state, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value)
                && (value == (int)SchedulerStatus.On || value == (int)SchedulerStatus.Off))
            {
                return value == (int)SchedulerStatus.On;
            }
            // The saved status must match the On value formatted to two digits, so with On as 1
            // only "01" counts as on and "1" does not.
            return program.SchedulerStatus == ((int)SchedulerStatus.On).ToString("00");
        }

        private static string GetIcon(bool isOn, bool isProhibit, bool isGroupAllHeader)
        {
            string icon = (isOn ? "on_40" : "off_40") + (isGroupAllHeader ? string.Empty : "_24");
            return isProhibit ? icon + "_lock" : icon;
        }

        private static string GetZoneName(ESTIA_ZONE zone)
        {
            // Underscores become spaces, so ZONE_1 shows as "ZONE 1".
            return zone.ToString().Replace("_", " ");
        }

        private void FillPrograms(TempBindableGroup row, ProgramSetting programSetting, string dayName)
        {
            // A missing day leaves all four slots null, so the row gets an empty list.
            var day = Utility.RetrieveDayInformation(programSetting, dayName);
            var programs = new List<ParsedEstiaProgramSetting>();
            foreach (var data in new[] { day?.P1, day?.P2, day?.P3, day?.P4 })
            {
                // Empty slots are skipped without parsing, and a slot for which the parser returns
                // null is dropped.
                var program = string.IsNullOrEmpty(data) ? null : _parser.GetParsedProgram(data);
                if (program != null)
                {
                    programs.Add(program);
                }
            }
            // Sorted as numbers with the invariant culture, so "6.5" comes before "13" whatever
            // the device's decimal separator; a text sort would put "13" first.
            row.EstiaProgramsList = new ObservableCollection<ParsedEstiaProgramSetting>(programs.OrderBy(x => float.Parse(x.SlotTime, CultureInfo.InvariantCulture)));
            // The new list replaces the old one before drawing, and 0.6 is passed through as
            // given.
            _draw.GenerateControls(row.EstiaProgramsList, row, 0.6);
        }
    }
}
