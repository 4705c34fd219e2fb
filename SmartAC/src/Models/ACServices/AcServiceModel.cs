/*
 * Holds the data shapes used for air conditioners: bindable view-model objects for home-screen
 * entries and AC list items, a per-feature configuration snapshot, and response envelopes for
 * device state and AC management settings. HomeAcBindableGroup and ACLists derive from Prism's
 * BindableBase. Their observable setters assign and then raise a change notification without
 * comparing old and new values, so bound views are told of every assignment, even one that repeats
 * the current value. Most configuration records pair a feature value with MinValue, MaxValue and
 * an IsModified flag. Response types follow a shared envelope of ResObj, IsSuccess, Message and
 * StatusCode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.EstiaModels;
using SmartAC.Models.MQTTServices;

namespace SmartAC.Models.ACServices
{
    /// <summary>
    /// One bindable entry that carries both group fields (GroupId, GroupName) and per-AC fields
    /// (ACModelId, AcDeviceState, firmware data) on the same object. Flags such as IsGroupHeader
    /// and IsMainDisplayElement let a consumer tell entries apart.
    /// </summary>
    public class HomeAcBindableGroup : Prism.Mvvm.BindableBase
    {
        #region Property Change

        private string groupId;
        public string GroupId
        {
            get => groupId;
            set
            {
                groupId = value;
                // The property name is passed as a string literal. If the property is renamed and
                // the literal is not, bound views stop refreshing for it.
                RaisePropertyChanged("GroupId");
            }
        }

        private string _acStateData;
        public string ACStateData
        {
            get => _acStateData;
            set
            {
                _acStateData = value;
                RaisePropertyChanged("ACStateData");
            }
        }

        /// <summary>
        /// The whole state object is replaced through this setter. Changing a member inside the
        /// existing AcDeviceState raises nothing from here.
        /// </summary>
        private AcDeviceState _acDeviceState;
        public AcDeviceState AcDeviceState
        {
            get => _acDeviceState;
            set
            {
                _acDeviceState = value;
                RaisePropertyChanged("AcDeviceState");
            }
        }

        private string _tempLable;
        public string TempLable
        {
            get => _tempLable;
            set
            {
                _tempLable = value;
                RaisePropertyChanged("TempLable");
            }
        }

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                RaisePropertyChanged("IsChecked");
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                RaisePropertyChanged("IsBusy");
            }
        }

        private string _setRoomTempLable;
        public string SetRoomTempLable
        {
            get => _setRoomTempLable;
            set
            {
                _setRoomTempLable = value;
                RaisePropertyChanged("SetRoomTempLable");
            }
        }

        private string groupName;
        public string GroupName
        {
            get => groupName;
            set
            {
                groupName = value;
                RaisePropertyChanged("GroupName");
            }
        }

        private bool _isGroupHeader;
        public bool IsGroupHeader
        {
            get => _isGroupHeader;
            set
            {
                _isGroupHeader = value;
                // No name is passed here. Prism's RaisePropertyChanged fills it in from the
                // calling member through CallerMemberName, so this reports IsGroupHeader.
                RaisePropertyChanged();
            }
        }

        private bool _isMainDisplayElement;
        public bool IsMainDisplayElement
        {
            get => _isMainDisplayElement;
            set
            {
                _isMainDisplayElement = value;
                RaisePropertyChanged();
            }
        }

        private string _groupOrAcId;
        public string GroupOrAcId
        {
            get => _groupOrAcId;
            set
            {
                _groupOrAcId = value;
                RaisePropertyChanged();
            }
        }

        private bool _isAddAcVisible;
        public bool IsAddAcVisible
        {
            get => _isAddAcVisible;
            set
            {
                _isAddAcVisible = value;
                RaisePropertyChanged();
            }
        }

        private double _acIconHeight;
        public double AcIconHeight
        {
            get => _acIconHeight;
            set
            {
                _acIconHeight = value;
                RaisePropertyChanged();
            }
        }

        private string _acModelId;
        public string ACModelId
        {
            get => _acModelId;
            set
            {
                _acModelId = value;
                RaisePropertyChanged();
            }
        }

        private string _groupOrAcName;
        public string GroupOrAcName
        {
            get => _groupOrAcName;
            set
            {
                _groupOrAcName = value;
                RaisePropertyChanged();
            }
        }

        private string _setTemp;
        public string SetTemp
        {
            get => _setTemp;
            set
            {
                _setTemp = value;
                RaisePropertyChanged();
            }
        }

        #region For Temporary/Testing Only

        /// <summary>
        /// Name, IndoorTemp, Mode, Id and the firmware fields below are plain auto-properties with
        /// no notification. Changing one after binding does not update the view until the entry is
        /// rebound or another notifying property changes.
        /// </summary>
        public string Name { get; set; }
        public string IndoorTemp { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null, so a binding reads "" until an image name is
        /// assigned.
        /// </summary>
        private string _powerOnOffImage = "";
        public string PowerOnOffImg
        {
            get => _powerOnOffImage;
            set
            {
                _powerOnOffImage = value;
                RaisePropertyChanged("PowerOnOffImg");
            }
        }

        public int Mode { get; set; }

        /// <summary>
        /// Starts as an empty collection, so readers can enumerate it before anything is assigned.
        /// Replacing the whole collection raises ACLists. Adding or removing items is reported only
        /// through ObservableCollection's own CollectionChanged.
        /// </summary>
        private ObservableCollection<ACLists> _aCLists = new ObservableCollection<ACLists>();
        public ObservableCollection<ACLists> ACLists
        {
            get => _aCLists;
            set
            {
                _aCLists = value;
                RaisePropertyChanged("ACLists");
            }
        }
        public string Id { get; set; }

        private string _modeImg;
        public string ModeImg
        {
            get => _modeImg;
            set
            {
                _modeImg = value;
                RaisePropertyChanged("ModeImg");
            }
        }

        /// <summary>
        /// Starts at Constants.Enabled, so the add control is shown at that opacity until something
        /// assigns a different value.
        /// </summary>
        private double _addAcOpacity = Constants.Enabled;
        public double AddAcOpacity
        {
            get => _addAcOpacity;
            set
            {
                _addAcOpacity = value;
                RaisePropertyChanged("AddAcOpacity");
            }
        }

        public string DeviceUniqueId { get; set; }

        public string MeritFeature { get; set; }

        public string AdapterType { get; set; }

        public string FirmwareCode { get; set; }

        public string FirmwareVersion { get; set; }

        public string FirmwareUpgradeStatus { get; set; }

        /// <summary>
        /// Has no initializer and stays null until assigned, so callers must check before
        /// enumerating.
        /// </summary>
        public List<CurrentACStateModel.ModeValues> ModeValues { get; set; }


        #endregion

        #endregion
    }

    /// <summary>
    /// Request body holding only the consumer id. Newtonsoft writes property names as declared, so
    /// the JSON key is the lowercase consumerId.
    /// </summary>
    public class SolvimexAClistRequest
    {
        public string consumerId { get; set; }
    }

    /// <summary>
    /// Bindable item for one AC in a list. Only PowerOnOffImg, MainACPowerbutton, Name, ModeImg and
    /// SetTemp notify on change. On, Mode, SetTemperature and IndoorTemperature are plain values
    /// with no notification.
    /// </summary>
    public class ACLists : Prism.Mvvm.BindableBase
    {
        public string Id { get; set; }

        public string DeviceUniqueId { get; set; }

        /// <summary>
        /// Defaults to a non-empty image name, unlike HomeAcBindableGroup, whose PowerOnOffImg
        /// starts as "".
        /// </summary>
        private string _powerOnOffImage = "on_40_24";

        public string PowerOnOffImg
        {
            get => _powerOnOffImage;
            set
            {
                _powerOnOffImage = value;
                RaisePropertyChanged("PowerOnOffImg");
            }
        }

        private string _mainACPowerbutton = "";

        public string MainACPowerbutton
        {
            get => _mainACPowerbutton;
            set
            {
                _mainACPowerbutton = value;
                RaisePropertyChanged("MainACPowerbutton");
            }
        }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }
        public string ACModelId { get; set; }
        public string Description { get; set; }
        public string CreatedDate { get; set; }
        /// <summary>
        /// Nullable, so a missing power value stays null and can be told apart from an explicit 0.
        /// </summary>
        public int? On { get; set; }
        public int Mode { get; set; }
        /// <summary>
        /// Numeric temperatures are nullable decimals and are null when unknown. The display
        /// strings SetTemp and IndoorTemp are kept separately and are not derived from these here.
        /// </summary>
        public decimal? SetTemperature { get; set; }
        public decimal? IndoorTemperature { get; set; }

        private string _modeImg;
        public string ModeImg
        {
            get => _modeImg;
            set
            {
                _modeImg = value;
                RaisePropertyChanged("ModeImg");
            }
        }

        /// <summary>
        /// Starts as "_" instead of null, so a binding shows that text until a real value is
        /// assigned.
        /// </summary>
        private string _setTemp = "_";
        public string SetTemp
        {
            get => _setTemp;
            set
            {
                _setTemp = value;
                RaisePropertyChanged("SetTemp");
            }
        }

        public string IndoorTemp { get; set; }
    }

    /// <summary>
    /// Snapshot of one AC's controllable features. Each feature is held in its own wrapper, and
    /// most wrappers pair the value with an IsModified flag.
    /// </summary>
    public class ACConfiguration
    {
        public PowerStateData Power { get; set; }
        public AcModeStateData Mode { get; set; }

        /// <summary>
        /// Keyed by AcMode, so each mode carries its own Temperature range and current value.
        /// Reading a mode that is not in the dictionary through the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public Dictionary<AcMode, Temperature> Temparature { get; set; }
        public AcFanModeData AcFanModeData { get; set; }
        public PowerSelectionFeature PowerSelection { get; set; }
        public PureDataState Pure { get; set; }
        public AcSwingModeData Swing { get; set; }
        public OperationSettingsLookUpModel operationSettingsLookUpModel { get; set; }
        public SelectedMeritFeature SelectedMeritFeature { get; set; }
        public SchedulerData SchedulerStatus { get; set; }
        public TimerData TimerStatus { get; set; }  
        public LEDData LedStatus { get; set; }
        /// <summary>
        /// Stored as a bare int with no range or IsModified flag, unlike the other features.
        /// </summary>
        public int EightDegreeTemperature { get; set; }
    }

    /// <summary>
    /// Lookup record of limits and flags for one operation mode: temperature, fan and
    /// power-selection ranges as int min/max pairs, plus int fields for each merit option. The
    /// underscore-prefixed members are public properties, and Newtonsoft uses those names as
    /// written for JSON keys.
    /// </summary>
    public class OperationSettingsLookUpModel
    {
        public string _modeValue { get; set; }
        public string _modeImage { get; set; }
        public string backgroundColor { get; set; }
        public int _maxTemp { get; set; }
        public int _minTemp { get; set; }
        public int _fanMax { get; set; }
        public int _fanMin { get; set; }
        public int _powerSelMax { get; set; }
        public int _powerSelMin { get; set; }
        public int _pure { get; set; }
        public int _Swing { get; set; }
        public int HighPower { get; set; }
        public int Sleep { get; set; }
        public int Silent1 { get; set; }
        public int Silent2 { get; set; }
        public int Save { get; set; }
        public int SleepCare { get; set; }
        public int Floor { get; set; }
        public int FirePlace1 { get; set; }
        public int FirePlace2 { get; set; }
    }

    #region FeatureBaseClass

    /// <summary>
    /// Int range plus an int CurrentValue and a FeatureState. Nothing here checks that CurrentValue
    /// lies between MinValue and MaxValue.
    /// </summary>
    public class FeatureBase
    {
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public int CurrentValue { get; set; }
        public FeatureState FeatureState { get; set; }
    }

    /// <summary>
    /// SelectedMeritFeature, SchedulerData and LEDData share one shape: a string value plus an
    /// IsModified flag, with no range.
    /// </summary>
    public class SelectedMeritFeature
    {
        public string CurrentValue { get; set; }
        public bool IsModified { get; set; }
    }

    public class SchedulerData
    {
        public string CurrentValue { get; set; }
        public bool IsModified { get; set; }
    }

    public class LEDData
    {
        public string CurrentValue { get; set; }
        public bool IsModified { get; set; }
    }

    /// <summary>
    /// Unlike its sibling records, this one carries a structured TimerInfo as its current value
    /// rather than a string.
    /// </summary>
    public class TimerData
    {
        public TimerInfo CurrentValue { get; set; }
        public bool IsModified { get; set; }
    }
    /// <summary>
    /// The range is held as ints but CurrentValue is a string, so a comparison against MinValue or
    /// MaxValue needs the value parsed first. The same split appears in the fan, pure, swing, mode
    /// and power records below.
    /// </summary>
    public class PowerSelectionFeature
    {
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public string CurrentValue { get; set; }
        public bool IsModified { get; set; }
        public FeatureState FeatureState { get; set; }
    }
    public class AcFanModeData
    {
        public AcFanMode AcFanMode { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public bool IsModified { get; set; }
        public string CurrentValue { get; set; }
    }

    public class Temperature : FeatureBase
    {
        public bool IsModified { get; set; }
    }

    public class PureDataState
    {
        /// <summary>
        /// Uses the useAirPureIon type from MqttACCommandModel, tying this state record to the MQTT
        /// command model.
        /// </summary>
        public MQTTServices.MqttACCommandModel.useAirPureIon PureData { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public bool IsModified { get; set; }
        public string CurrentValue { get; set; }
    }

    public class AcSwingModeData
    {
        public AcSwingMode SwingData { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public bool IsModified { get; set; }
        public string CurrentValue { get; set; }
    }

    public class AcModeStateData
    {
        public AcMode AcMode { get; set; }
        public bool IsModified { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }

        public string CurrentValue { get; set; }
    }
    public class PowerStateData
    {
        public Constants.PowerState PowerState { get; set; }
        public int MinValue { get; set; }
        public int MaxValue { get; set; }
        public bool IsModified { get; set; }
        public string CurrentValue { get; set; }
    }
    /// <summary>
    /// Two bool flags about swing configuration, kept separately from AcSwingModeData.
    /// </summary>
    public class SwingConfigNotSupported
    {
        public bool LRLouver { get; set; }

        public bool LouverFixedPos { get; set; }
    }

    #endregion

    /// <summary>
    /// State response holding an array of device id and connection state pairs.
    /// </summary>
    public class ACStateModel 
    {
        public Resobj[] ResObj { get; set; }
        public bool IsSuccess { get; set; }
        public string Message { get; set; }
        public string StatusCode { get; set; }
    }

    public class Resobj
    {
        public string DeviceId { get; set; }
        public string ConnectionState { get; set; }
    }

    /// <summary>
    /// Management settings for adding an AC: a list of firmware entries plus a provisioning block
    /// and a certificate block. Each block has its own IsEnable and IsEncrypt flags, a Url and a
    /// Port string.
    /// </summary>
    public class AddACManagementModel
    {
        public List<AddACFirmware> Firmwares { get; set; }
        public AddACProvisioning Provisioning { get; set; }
        public AddACCertificate Certificate { get; set; }
        public string CreatedBy { get; set; }
        public string UpdatedAt { get; set; }
        public string PartitionKey { get; set; }
    }
    public class AddACFirmware
    {
        public bool IsEnable { get; set; }
        public bool IsEncrypt { get; set; }
        public string Code { get; set; }
        public string Version { get; set; }
        public string Url { get; set; }
        public string Filename { get; set; }
        public string Port { get; set; }
    }
    public class AddACProvisioning
    {
        public bool IsEnable { get; set; }
        public bool IsEncrypt { get; set; }
        public string Url { get; set; }
        public int Timeout { get; set; }
        public string Port { get; set; }
    }
    public class AddACCertificate
    {
        public bool IsEnable { get; set; }
        public bool IsEncrypt { get; set; }
        public string Url { get; set; }
        public string Filename { get; set; }
        public string Port { get; set; }
    }

    public class AddACManagementResponse
    {
        /// <summary>
        /// Maps the JSON key ResObj onto this property. Without the attribute, Newtonsoft would
        /// look for a key named AddACManagement and leave the property null.
        /// </summary>
        [JsonProperty("ResObj")]
        public AddACManagementModel AddACManagement { get; set; }

        public bool IsSuccess { get; set; }

        public string Message { get; set; }

        public string StatusCode { get; set; }
    }

}
