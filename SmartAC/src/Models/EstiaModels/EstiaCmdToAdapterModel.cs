/*
 * Groups an Estia command's values, each kept as a string, into EstiaCmdPayload, and
 * EstiaCmdToAdapterModel pairs that payload with an EstiaStateAttributes value.
 */
namespace SmartAC.Models.EstiaModels
{
    public class EstiaCmdPayload
    {
        public string DHW_OnOff { get; set; }
        public string DHW_SetTemp { get; set; }
        public string Zone1_2_OnOff { get; set; }
        public string Zone1_2_Mode { get; set; }
        public string Zone1_HeatWaterTemp { get; set; }
        public string Zone2_HeatWaterTemp { get; set; }
        public string Zone1_2_CoolWaterTemp { get; set; }
        public string Zone1_2_HeatRoomTemp { get; set; }
        public string Zone1_2_CoolRoomTemp { get; set; }
        public string Merit_LowByte { get; set; }
        public string WifiLEDStatus { get; set; }
        public string SchedulerStatus { get; set; }
        public string Error_LowByte { get; set; }
        public string Error_HighByte { get; set; }
    }

    public class EstiaCmdToAdapterModel
    {
        /// <summary>
        /// These are public fields, not properties, so setting them raises no notification, and
        /// reflection that looks only at properties will not see them.
        /// </summary>
        public EstiaCmdPayload Payload;
        public EstiaStateAttributes PreviousAttributes;
    }
}
