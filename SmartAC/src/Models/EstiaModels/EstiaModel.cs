/*
 * Models for Estia units: the group list response, per-unit configuration and range strings,
 * sensor readings, and structured state attributes. EstiaResponse returns groups as EstiaResObj
 * objects; each is a page model holding an ACList of EstiaModel entries, and each EstiaModel
 * carries an EstiaStateAttributes snapshot. Almost every value, including temperatures, limits and
 * byte-split codes, is stored as a string, so callers must parse before comparing or doing
 * arithmetic. EstiaStateModel repeats many of these fields flat, adding update time and location,
 * as the ResObj of EstiaStateResponse.
 */
using System;
using SmartAC.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;

namespace SmartAC.Models.EstiaModels
{
    /// <summary>
    /// One Estia unit with its firmware data and its configured limits. The limits are string
    /// min/max pairs for hot water, each zone's water-temperature heating, and shared cooling and
    /// room-temperature ranges.
    /// </summary>
    public class EstiaModel
    {
        public string Id { get; set; }
        public string DeviceUniqueId { get; set; }
        public string Name { get; set; }
        public string ACModelId { get; set; }
        public string Description { get; set; }
        public string CreatedDate { get; set; }
        public string FirmwareVersion { get; set; }
        public string FirmwareUpgradeStatus { get; set; }
        public string URL { get; set; }
        public string File { get; set; }
        public string VersionInfo { get; set; }
        public string FirmwareCode { get; set; }
        public string AdapterType { get; set; }
        public string Control { get; set; }
        public string MeritFeature { get; set; }
        /// <summary>
        /// The raw ACStateData string is kept alongside the structured EstiaState. Nothing here
        /// keeps the two in step.
        /// </summary>
        public string ACStateData { get; set; }
        public string WaterRoom { get; set; }
        public string DHW_max { get; set; }
        public string DHW_min { get; set; }
        public string Zone1_wt_heat_max { get; set; }
        public string Zone1_wt_heat_min { get; set; }
        public string Zone2_wt_heat_max { get; set; }
        public string Zone2_wt_heat_min { get; set; }
        public string Zone1_2_wt_cool_max { get; set; }
        public string Zone1_2_wt_cool_min { get; set; }
        public string Zone1_2_rt_heat_max { get; set; }
        public string Zone1_2_rt_heat_min { get; set; }
        public string Zone1_2_rt_cool_max { get; set; }
        public string Zone1_2_rt_cool_min { get; set; }
        /// <summary>
        /// Has no initializer and stays null until assigned or deserialized.
        /// </summary>
        public EstiaStateAttributes EstiaState { get; set; }
    }

    /// <summary>
    /// One Estia group as a page model. GroupId, GroupName, TimeZone and ACList raise change
    /// notifications. ConsumerId and ConsumerMasterId are plain properties that notify nothing.
    /// </summary>
    public class EstiaResObj : BasePageModel
    {

        private string groupId;
        public string GroupId
        {
            get => groupId;
            set
            {
                groupId = value;
                RaisePropertyChanged();
            }
        }

        public string ConsumerId { get; set; }

        public string ConsumerMasterId { get; set; }

        private string groupName;
        public string GroupName
        {
            get => groupName;
            set
            {
                groupName = value;
                RaisePropertyChanged();
            }
        }

        private string timeZone;
        public string TimeZone
        {
            get => timeZone;
            set
            {
                timeZone = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Starts as an empty collection, so it can be enumerated before assignment. Replacing it
        /// raises ACList. EstiaModel is a plain class, so edits inside an item notify nothing.
        /// </summary>
        private ObservableCollection<EstiaModel> acList = new ObservableCollection<EstiaModel>();

        public ObservableCollection<EstiaModel> ACList
        {
            get => acList;
            set
            {
                acList = value;
                RaisePropertyChanged();
            }
        }


    }

    /// <summary>
    /// List response holding one EstiaResObj per group, with the shared status envelope.
    /// </summary>
    public class EstiaResponse
    {
        public List<EstiaResObj> ResObj { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
    }

    /// <summary>
    /// Integer range pair. Unlike the string limits on EstiaModel, it can be compared directly.
    /// </summary>
    public class EstiaTempMinMax
    {
        public int MinTemp { get; set; }
        public int MaxTemp { get; set; }
    }


    /// <summary>
    /// Display row for one sensor value. ValueFontSize is a string, and IsDisplayEstiaName controls
    /// whether the unit's name is shown with the row.
    /// </summary>
    public class EstiaSensorInfoDisplayModel
    {
        public string EstiaName { get; set; }
        public string DeviceUniqueId { get; set; }
        public string Title { get; set; }
        public string SensorName { get; set; }
        public string Value { get; set; }
        public bool IsDisplayEstiaName { get; set; }
        public string ValueFontSize { get; set; }
    }
    /// <summary>
    /// Sensor readings for one device, matched by ACDeviceUniqueId. The reading names repeat fields
    /// of EstiaStateModel and EstiaStateAttributes.
    /// </summary>
    public class EstiaSensorInfoAttributes
    {
        public string ACDeviceUniqueId { get; set; }
        public string RoomWater_temp { get; set; }
        public string TWI_Temp { get; set; }
        public string TWO_Temp { get; set; }
        public string THO_Temp { get; set; }
        public string TO_Temp { get; set; }
        public string TFI_Temp { get; set; }
    }

    /// <summary>
    /// Identifies the device whose sensors are requested. It also carries the name and display flag
    /// that appear on EstiaSensorInfoDisplayModel.
    /// </summary>
    public class EstiaSensorInformationRequest
    {
        public string DeviceUniqueId { get; set; }
        public string EstiaName { get; set; }
        public bool IsDisplayEstiaName { get; set; }
    }
    public class EstiaSensorInformationResponse
    {
        /// <summary>
        /// One attributes entry per device in the reply.
        /// </summary>
        public List<EstiaSensorInfoAttributes> ResObj { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
    }



    public class EstiaStateResponse
    {
        public EstiaStateModel ResObj { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
    }

    /// <summary>
    /// Flat state record for one unit, combining the configured limits, raw state string, firmware
    /// data and sensor readings. Here the merit value is a single Merit string, whereas EstiaModel
    /// names it MeritFeature.
    /// </summary>
    public class EstiaStateModel
    {
        public string Id { get; set; }
        public string ACId { get; set; }
        public string ACDeviceUniqueId { get; set; }
        public string ACStateData { get; set; }
        public string FirmwareVersion { get; set; }
        public string FirmwareUpgradeStatus { get; set; }
        public string URL { get; set; }
        public string File { get; set; }
        public string VersionInfo { get; set; }
        public string FirmwareCode { get; set; }
        public string AdapterType { get; set; }
        public string Control { get; set; }
        public string WaterRoom { get; set; }
        public string Merit { get; set; }
        public string DHW_max { get; set; }
        public string DHW_min { get; set; }
        public string Zone1_wt_heat_max { get; set; }
        public string Zone1_wt_heat_min { get; set; }
        public string Zone2_wt_heat_max { get; set; }
        public string Zone2_wt_heat_min { get; set; }
        public string Zone1_2_wt_cool_max { get; set; }
        public string Zone1_2_wt_cool_min { get; set; }
        public string Zone1_2_rt_heat_max { get; set; }
        public string Zone1_2_rt_heat_min { get; set; }
        public string Zone1_2_rt_cool_max { get; set; }
        public string Zone1_2_rt_cool_min { get; set; }
        public string RoomWater_temp { get; set; }
        public string TWI_Temp { get; set; }
        public string TWO_Temp { get; set; }
        public string THO_Temp { get; set; }
        public string TO_Temp { get; set; }
        public string TFI_Temp { get; set; }
        /// <summary>
        /// Nullable, so a reply without an update time leaves it null instead of a default date.
        /// </summary>
        public DateTime? UpdatedDate { get; set; }
        /// <summary>
        /// Plain doubles, so a reply without coordinates leaves 0.0, which cannot be told apart
        /// from a real zero.
        /// </summary>
        public double Lat { get; set; }
        public double Long { get; set; }
        public string Model { get; set; }
    }

    /// <summary>
    /// Decoded state of one unit: on/off, mode, set temperature, compressor and heater status for
    /// hot water and for each of two zones, plus sensor readings and status strings.
    /// </summary>
    public class EstiaStateAttributes
    {
        public string DHW_OnOff { get; set; }
        public string DHW_SetTemp { get; set; }
        public string DHW_CompStatus { get; set; }
        public string DHW_HeaterStatus { get; set; }
        public string Zone1_OnOff { get; set; }
        public string Zone1_Mode { get; set; }
        public string Zone1_SetTemp { get; set; }
        public string Zone1_SetTempAuto { get; set; }
        public string Zone1_CompStatus { get; set; }
        public string Zone1_HeaterStatus { get; set; }
        public string Zone1_AutoOnOff { get; set; }
        public string Zone2_OnOff { get; set; }
        public string Zone2_Mode { get; set; }
        public string Zone2_SetTemp { get; set; }
        public string Zone2_SetTempAuto { get; set; }
        public string Zone2_CompStatus { get; set; }
        public string Zone2_HeaterStatus { get; set; }
        public string Zone2_AutoOnOff { get; set; }
        /// <summary>
        /// Merit and error codes are split into low-byte and high-byte strings. Nothing in these
        /// models combines the two halves.
        /// </summary>
        public string Merit_LowByte { get; set; }
        public string Merit_HighByte { get; set; }
        public string RoomWater_temp { get; set; }
        public string TWI_Temp { get; set; }
        public string TWO_Temp { get; set; }
        public string THO_Temp { get; set; }
        public string TO_Temp { get; set; }
        public string TFI_Temp { get; set; }
        public string WifiLEDStatus { get; set; }
        public string SchedulerStatus { get; set; }
        public string Error_LowByte { get; set; }
        public string Error_HighByte { get; set; }

        /// <summary>
        /// Latest set temperatures are kept per hot-water and zone/mode range, next to the current
        /// SetTemp fields above.
        /// </summary>
        public string DHW_Latest_SetTemp { get; set; }
        public string Zone1_WT_Heat_Latest_SetTemp { get; set; }
        public string Zone2_WT_Heat_Latest_SetTemp { get; set; }
        public string Zone1_2_WT_Cool_Latest_SetTemp { get; set; }
        public string Zone1_2_RT_Heat_Latest_SetTemp { get; set; }
        public string Zone1_2_RT_Cool_Latest_SetTemp { get; set; }
    }

}
