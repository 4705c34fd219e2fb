/*
 * Groups the payloads of the current-AC-state call as nested classes. The request names the AC by
 * id and device unique id. The response envelope carries a success flag, message and status code,
 * plus the AC details, which include a list of per-mode settings.
 */
using System;
using System.Collections.Generic;

namespace SmartAC.Models.ACServices
{
    /// <summary>
    /// Current AC State Model
    /// </summary>
    public class CurrentACStateModel
    {
        #region Information        
        public class CurrentACstateRequest
        {
            public string ACId { get; set; }

            public string ACDeviceUniqueId { get; set; }
        }

        public class CurrentAcInformation
        {
            public Guid Id { get; set; }
            public string ACId { get; set; }
            public string ACDeviceUniqueId { get; set; }
            public string ACStateData { get; set; }
            /// <summary>
            /// Nullable, so a missing or null OnOff in the response stays null instead of becoming
            /// 0; the same holds for UpdatedDate.
            /// </summary>
            public int? OnOff { get; set; }
            public string AdapterType { get; set; }

            public string FirmwareCode { get; set; }
            public string FirmwareVersion { get; set; }
            public string FirmwareUpgradeStatus { get; set; }
            public string URL { get; set; }
            public string File { get; set; }
            public string MeritFeature { get; set; }

            public DateTime? UpdatedDate { get; set; }
            /// <summary>
            /// Not nullable, so Lat and Long read as 0 when they are absent from the JSON.
            /// </summary>
            public double Lat { get; set; }
            public double Long { get; set; }
            public string Model { get; set; }
            public string Led { get; set; }
            public List<ModeValues> modeValues { get; set; }

            public string VersionInfo { get; set; }
            public Helper.AcDeviceState AcDeviceState { get; set; }
            public string NewFirmwareVersion { get; set; }
        }
        #endregion

        #region Response
        public class ModeValues
        {
            public Helper.AcMode Mode { get; set; }
            /// <summary>
            /// Temp and FanSpeed are strings, so any numeric use needs a parse first.
            /// </summary>
            public string Temp { get; set; }
            public string FanSpeed { get; set; }
        }

        public class CurrentACstateResponse
        {
            /// <summary>
            /// Maps the JSON key ResObj onto CurrentAcInfo; without the attribute, name-based
            /// matching would leave CurrentAcInfo null.
            /// </summary>
            [Newtonsoft.Json.JsonProperty("ResObj")]
            public CurrentAcInformation CurrentAcInfo { get; set; }
            public bool IsSuccess { get; set; }
            public string Message { get; set; }
            public string StatusCode { get; set; }
        }
        #endregion
    }
}
