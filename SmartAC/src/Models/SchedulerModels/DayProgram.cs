namespace SmartAC.Models.SchedulerModels
{
    /// <summary>
    /// The four program strings of one day; an unused slot is "", not null.
    /// </summary>
    public class DayProgram
    {
        public string P1 { get; set; } = string.Empty;
        public string P2 { get; set; } = string.Empty;
        public string P3 { get; set; } = string.Empty;
        public string P4 { get; set; } = string.Empty;
    }
}
