/*
 * Defines the message shapes exchanged with the AC device during setup. Requests send Wi-Fi
 * credentials or a WPS value, and each has a variant that also carries OTA, certificate and
 * provisioning endpoints; the device's reply types are defined here too. The nested Setup classes
 * are shared by the credential and WPS requests, so changing one shape affects both. Under default
 * name-based serialization the lowercase member names are the JSON keys, so renaming a member
 * changes the wire format.
 */
using SmartAC.common;
using static SmartAC.common.Constants;

namespace SmartAC.Models.ACServices
{
    /// <summary>
    /// A container only, with no members of its own; its nested classes are referenced as
    /// DeviceConfigModel.X.
    /// </summary>
    public class DeviceConfigModel
    {
        /// <summary>
        /// OTA Setup Info
        /// </summary>
        public class OTASetup
        {
            public string url { get; set; }
            public string file { get; set; }
            public string port { get; set; }
        }

        /// <summary>
        /// CERT Setup Info
        /// </summary>
        public class CERTSetup
        {
            public string url { get; set; }
            public string file { get; set; }
            public string port { get; set; }
        }

        /// <summary>
        /// PROVISION Setup Info
        /// </summary>
        public class PROVISIONSetup
        {
            /// <summary>
            /// Unlike OTASetup and CERTSetup, this class has no file member, only url and port.
            /// </summary>
            public string url { get; set; }
            public string port { get; set; }
        }

        #region  Device Post Request
        /// <summary>
        /// Device Config Post Request
        /// </summary>
        public class DeviceConfigPostRequest
        {
            public string ssid { get; set; }
            public string password { get; set; }
        }

        /// <summary>
        /// Same as DeviceConfigPostRequest plus the three setup blocks. Under default Newtonsoft
        /// settings, a null block is written as null rather than left out.
        /// </summary>
        public class DeviceConfigWithSetupPostRequest
        {
            public string ssid { get; set; }
            public string password { get; set; }
            public OTASetup ota { get; set; }
            public CERTSetup cert { get; set; }
            public PROVISIONSetup prov { get; set; }
        }
        #endregion

        #region Device Post Response
        /// <summary>
        /// Device Config Post Response
        /// </summary>
        public class DeviceConfigPostResponse
        {
            public bool Resobj { get; set; }
            public bool IsSuccess { get; set; }
            public string Message { get; set; }
        }
        #endregion

        #region Device Get Response
        /// <summary>
        /// Device Config Get Response
        /// </summary>
        public class DeviceConfigGetResponse
        {
            /// <summary>
            /// Every device field is a string, including device_wps and device_firmware; status is
            /// the ACRegistrationStatus enum from common.Constants.
            /// </summary>
            public string device_id { get; set; }
            public string device_name { get; set; }
            public string device_model { get; set; }
            public string device_wps { get; set; }
            public string device_firmware { get; set; }
            public ACRegistrationStatus status { get; set; }
        }
        #endregion

        #region WPS Request
        /// <summary>
        /// WPS Request
        /// </summary>
        public class WPSRequest
        {
            public string wps { get; set; }
        }

        public class WPSwithSetupRequest
        {
            public string wps { get; set; }
            public OTASetup ota { get; set; }
            public CERTSetup cert { get; set; }
            public PROVISIONSetup prov { get; set; }
        }
        #endregion

        #region WPS Ack Response
        /// <summary>
        /// WPS Ack Response
        /// </summary>
        public class WPSAckResponse
        {
            public string wps { get; set; }
            public ACRegistrationStatus status { get; set; }
        }
        #endregion
    }
}
