namespace SmartAC.Models.SchedulerModels.ResponseModel
{
    /// <summary>
    /// Envelope of the program settings read; ResObj may be null when IsSuccess is false.
    /// </summary>
    public class BaseResponse
    {
        public ConsumerProgramSetting ResObj { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
    }
}
