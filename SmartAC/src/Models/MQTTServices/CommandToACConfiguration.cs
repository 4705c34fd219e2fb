/*
 * Collects one AC's settings and reported status in a single object. Power state, mode, fan, swing
 * and the merit A and B features are enums, while temperatures, error code, LED and scheduler
 * status are strings. TimerInfo nests the timer type and the relative and UTC hours and minutes.
 */
using SmartAC.common;
using SmartAC.Helper;

namespace SmartAC.Models.MQTTServices
{
    public class CommandToACConfiguration
    {
        public string sourceId { get; set; }
        public Constants.PowerState onOff { get; set; }
        public string acID { get; set; }
        public AcMode mode { get; set; }
        public string Temperature { get; set; }
        public AcFanMode airFlow { get; set; }
        public AcSwingMode airSwing { get; set; }
        public string PowerSelection { get; set; }
        public string merit { get; set; }
        public string SelectedMeritFeature { get; set; }
        public bool IsMeritBFeatureEnabled { get; set; }
        public MqttACCommandModel.meritAFeature meritAFeature { get; set; }
        public MqttACCommandModel.meritBFeature meritBFeature { get; set; }
        public string useAirPueIon { get; set; }
        public string useAutoCtrl { get; set; }
        public string IndoorTemprature { get; set; }
        public string OutdoorTemprature { get; set; }
        public string ErrorCode { get; set; }
        public string LEDStatus { get; set; }
        public string SchedulerStatus { get; set; }
        public TimerInfo TimerStatus { get; set; }

    }

    /// <summary>
    /// Relative and UTC times are each kept as separate hour and minute strings, and nothing here
    /// converts between them.
    /// </summary>
    public class TimerInfo
    {
        public string TimerType { get; set; }
        public string RelativeHours { get; set; }
        public string RelativeMins { get; set; }
        public string UtcHours { get; set; }
        public string UtcMins { get; set; }
    }
}
