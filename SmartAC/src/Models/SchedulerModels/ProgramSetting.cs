namespace SmartAC.Models.SchedulerModels
{
    /// <summary>
    /// Weekly programs. The day properties are also read by reflection with the RepeatScheduleDays
    /// names, so they must keep those names.
    /// </summary>
    public class ProgramSetting
    {
        public DayProgram Sunday { get; set; } = new DayProgram();
        public DayProgram Monday { get; set; } = new DayProgram();
        public DayProgram Tuesday { get; set; } = new DayProgram();
        public DayProgram Wednesday { get; set; } = new DayProgram();
        public DayProgram Thursday { get; set; } = new DayProgram();
        public DayProgram Friday { get; set; } = new DayProgram();
        public DayProgram Saturday { get; set; } = new DayProgram();
    }
}
