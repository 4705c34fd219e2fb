/*
 * Holds one schedule group: its ids and name, a program setting for the whole group, and each
 * unit's own program setting.
 */
using System.Collections.Generic;

namespace SmartAC.Models.SchedulerModels
{
    public class AcGroupProgramSettings
    {
        public string GroupId { get; set; }
        public string GroupName { get; set; }
        public string ConsumerId { get; set; }
        public ProgramSetting ProgramSetting { get; set; }
        public List<AcProgramSetting> AcProgramSettingList { get; set; }
    }
}
