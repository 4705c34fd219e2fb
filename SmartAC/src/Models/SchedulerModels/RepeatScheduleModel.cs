namespace SmartAC.Models.SchedulerModels
{
    /// <summary>
    /// One weekday row of the repeat page: a RepeatScheduleDays name and whether the day is ticked.
    /// </summary>
    public class RepeatScheduleModel
    {
        public string Name { get; set; }
        public bool Status { get; set; }
    }
}
