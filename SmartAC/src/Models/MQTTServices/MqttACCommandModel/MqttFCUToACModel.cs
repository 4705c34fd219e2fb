/*
 * Carries the same AC settings and status fields as CommandToACConfiguration, minus TimerStatus,
 * and with onOff as a plain string rather than a PowerState enum. Values copied between the two
 * classes therefore need onOff converted. The remaining field names and types match one for one.
 */
using SmartAC.Helper;

namespace SmartAC.Models.MQTTServices.MqttACCommandModel
{
    public class MqttFCUToACModel
    {
        public string sourceId { get; set; }
        public string onOff { get; set; }
        public string acID { get; set; }
        public AcMode mode { get; set; }
        public string Temperature { get; set; }
        public AcFanMode airFlow { get; set; }
        public AcSwingMode airSwing { get; set; }
        public string PowerSelection { get; set; }
        public string merit { get; set; }
        public string SelectedMeritFeature { get; set; }
        public bool IsMeritBFeatureEnabled { get; set; }
        public meritAFeature meritAFeature { get; set; }
        public meritBFeature meritBFeature { get; set; }
        public string useAirPueIon { get; set; }
        public string useAutoCtrl { get; set; }
        public string IndoorTemprature { get; set; }
        public string OutdoorTemprature { get; set; }
        public string ErrorCode { get; set; }
        public string LEDStatus { get; set; }
        public string SchedulerStatus { get; set; }
    }
}
