using Newtonsoft.Json;
using SmartAC.Models.EstiaModels;

namespace SmartAC.Models.SchedulerModels
{
    /// <summary>
    /// Schedule of one unit; also the body posted when a single unit is saved.
    /// </summary>
    public class AcProgramSetting
    {
        public string Id { get; set; }
        public string AcId { get; set; }
        public string AcName { get; set; }
        public string AcUniqueId { get; set; }
        public string AcModel { get; set; }
        public string MeritFeature { get; set; }
        public string SchedulerStatus { get; set; }
        public string ACStateDataForProgram { get; set; }
        public string TimeZone { get; set; }
        public string ConsumerId { get; set; }
        public ProgramSetting ProgramSetting { get; set; }

        /// <summary>
        /// Heat pump list row linked on the client; not part of the server data.
        /// </summary>
        [JsonIgnore]
        public EstiaListItemModel EstiaItem { get; set; }
    }
}
