namespace SmartAC.Models.ACServices
{
    /// <summary>
    /// Reply to a firmware check: Firmware is set when a newer one is available.
    /// </summary>
    public class FirmwareResponse
    {
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
        public FirmwareInfo Firmware { get; set; }
    }

    /// <summary>
    /// Where the firmware file lies and which version it is.
    /// </summary>
    public class FirmwareInfo
    {
        public string URL { get; set; }
        public string FileName { get; set; }
        public string Version { get; set; }
    }
}
