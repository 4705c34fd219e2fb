/*
 * Drives a scrollable list of set temperatures for the single active zone of an Estia unit,
 * together with its auto switch. The constructor picks the active zone, derives the switch status
 * and the disable and prohibit flags from the operation item, and fills the list between the
 * mode's minimum and maximum. Selecting a temperature or toggling auto writes into the shared zone
 * model and operation item and snapshots attributes onto the parent page view model. It then asks
 * the schedule or live parent to refresh its UI and, unless sending is turned off, publishes the
 * payload over MQTT.
 */
using Prism.Commands;
using Prism.Mvvm;
using SmartAC.Helper;
using SmartAC.Models.EstiaModels;
using SmartAC.Services.EstiaServices;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using static SmartAC.common.Constants;

namespace SmartAC.ViewModels.Estia
{
    public class EstiaTempListViewModel : BindableBase
    {
        bool _isDisableListView = false;
        bool _isProhibit = false;
        /// <summary>
        /// Starts true until the constructor reads the zone's real status from the operation item.
        /// </summary>
        bool _isZoneStatusOn = true;
        /// <summary>
        /// When false, selection and auto toggling still update the local state and the parent UI
        /// but skip the MQTT send; it is set once from the constructor argument.
        /// </summary>
        bool IsSendCommand = true;
        public bool IsDisableListView
        {
            get
            {
                return _isDisableListView;
            }

            set
            {
                _isDisableListView = value;
                RaisePropertyChanged("IsDisableListView");
            }
        }

        public bool IsProhibit
        {
            get
            {
                return _isProhibit;
            }

            set
            {
                _isProhibit = value;
                RaisePropertyChanged("IsProhibit");
            }
        }

        public bool IsZoneStatusOn
        {
            get
            {
                return _isZoneStatusOn;
            }

            set
            {
                _isZoneStatusOn = value;
                RaisePropertyChanged("IsZoneStatusOn");
            }
        }

        /// <summary>
        /// Controls both how the switch looks and which toggles SwitchAutoCommandAction accepts.
        /// </summary>
        public EstiaSwitchAutoStatusEnum SwitchAutoStatus
        {
            get
            {
                return _switchAutoStatus;
            }

            set
            {
                _switchAutoStatus = value;
                RaisePropertyChanged("SwitchAutoStatus");
            }
        }
        public EstiaTempItemSourceModel SelectedTempItem
        {
            get
            {
                return _selectedTempItem;
            }

            set
            {
                _selectedTempItem = value;
                RaisePropertyChanged("SelectedTempItem");
            }
        }

        public ObservableCollection<EstiaTempItemSourceModel> TempItemsSource
        {
            get
            {
                return _tempItemsSource;
            }

            set
            {
                _tempItemsSource = value;
                RaisePropertyChanged("TempItemsSource");
            }
        }

        /// <summary>
        /// Both commands take an object parameter; TempItemSelectedCommand acts only on an
        /// EstiaTempItemSourceModel and ignores anything else.
        /// </summary>
        public ICommand SwitchAutoCommand { get; set; }
        public ICommand TempItemSelectedCommand { get; set; }

        /// <summary>
        /// Highest and lowest temperatures in the list, taken from the active zone's current mode
        /// at construction; nothing in this class recomputes them later.
        /// </summary>
        public int MaxValue { set; get; }
        public int MinValue { set; get; }

        EstiaSwitchAutoStatusEnum _switchAutoStatus;
        EstiaTempItemSourceModel _selectedTempItem;
        ObservableCollection<EstiaTempItemSourceModel> _tempItemsSource;
        /// <summary>
        /// Row font size, scaled from screen height by device idiom; it stays 0 on idioms other
        /// than phone and tablet.
        /// </summary>
        double fontsize;
        ObservableCollection<EstiaZoneModel> estiaZones;
        EstiaListItemModel estiaOperationItem;
        EstiaZoneModel zoneModel;
        /// <summary>
        /// Both constructors set this field, so page-level calls such as caching attributes work
        /// for either kind of parent.
        /// </summary>
        private EstiaOperationSettingsPageViewModel parentViewModel;
        /// <summary>
        /// Non-null only when the schedule constructor built this object; its presence selects the
        /// schedule branch in both command handlers.
        /// </summary>
        private ScheduleEstiaOperationSettingsPageViewModel parentScheduleViewModel;

        /// <summary>
        /// Live-page constructor. It requires at least one zone with IsActive true, since First
        /// throws otherwise. Frost protection on zone 1 or 2 disables the list and leaves
        /// SwitchAutoStatus at its default value, and mixed room/water temperature also disables
        /// it. A disabled list is never filled.
        /// </summary>
        public EstiaTempListViewModel(ObservableCollection<EstiaZoneModel> estiaZones,
                                      EstiaListItemModel estiaOperationItem,
                                      EstiaOperationSettingsPageViewModel parentViewModel,
                                      bool isSendCommand = true)
        {
            this.estiaZones = estiaZones;
            this.estiaOperationItem = estiaOperationItem;
            this.parentViewModel = parentViewModel;
            this.IsSendCommand = isSendCommand;

            // The first active zone is the one this list edits; every handler reads and writes
            // through zoneModel.
            zoneModel = estiaZones.Where(z => z.IsActive == true).First();
            switch (zoneModel.Zone)
            {
                case ESTIA_ZONE.ZONE_1:
                case ESTIA_ZONE.ZONE_2:
                    if (estiaOperationItem.IsDisableTempListViewWhenFrostProtection)
                    {
                        IsDisableListView = true;
                        break;
                    }

                    SwitchAutoStatus = SetSwitchAutoStatus(estiaOperationItem, zoneModel.Zone);
                    break;
                case ESTIA_ZONE.DHW:
                    // DHW has no auto switch, so its status is fixed at DISABLE without consulting
                    // the item.
                    SwitchAutoStatus = EstiaSwitchAutoStatusEnum.DISABLE;
                    break;
                default:
                    break;
            }

            IsProhibit = estiaOperationItem.IsZoneSetTempProhibit();
            IsZoneStatusOn = estiaOperationItem.IsZoneStatusOn(zoneModel.Zone);

            // This check runs for any zone and after the switch status is set, so SwitchAutoStatus
            // still reflects the item even when the list ends up disabled.
            if (estiaOperationItem.IsDisableTempListViewWhenMixedRoomWaterTemp == true)
            {
                IsDisableListView = true;
            }

            // The range depends on the zone's mode at this moment and is read only once, here.
            var minMaxTemp = estiaOperationItem.GetZoneMinMaxTempByMode(zoneModel.Zone, estiaOperationItem.GetZoneMode(zoneModel.Zone));
            MinValue = minMaxTemp.MinTemp;
            MaxValue = minMaxTemp.MaxTemp;

            SwitchAutoCommand = new DelegateCommand<object>(SwitchAutoCommandAction);
            TempItemSelectedCommand = new DelegateCommand<object>(TempItemSelectedCommandAction);

            // Example: a phone with ScreenHeight 680 gets 680 / 17 = 40, and a tablet with the
            // same height gets 680 / 12.5 = 54.4.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                fontsize = App.ScreenHeight / 17;
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                fontsize = App.ScreenHeight / 12.5;
            }

            if (!IsDisableListView)
            {
                SetItemSourceToTempList();
            }
        }

        /// <summary>
        /// Schedule-page constructor. Unlike the live constructor, it does not set IsProhibit or
        /// check the mixed room/water flag, and it fills the list even when frost protection has
        /// set IsDisableListView.
        /// </summary>
        public EstiaTempListViewModel(ObservableCollection<EstiaZoneModel> estiaZones,
                                      EstiaListItemModel estiaOperationItem,
                                      ScheduleEstiaOperationSettingsPageViewModel parentViewModel,
                                      bool isSendCommand = true)
        {
            this.estiaZones = estiaZones;
            this.estiaOperationItem = estiaOperationItem;
            // The schedule view model is stored in both parent fields; this assignment compiles
            // only because its type converts to the live page view model type.
            this.parentViewModel = parentViewModel;
            this.parentScheduleViewModel = parentViewModel;
            this.IsSendCommand = isSendCommand;

            zoneModel = estiaZones.Where(z => z.IsActive == true).First();
            switch (zoneModel.Zone)
            {
                case ESTIA_ZONE.ZONE_1:
                case ESTIA_ZONE.ZONE_2:
                    if (estiaOperationItem.IsDisableTempListViewWhenFrostProtection)
                    {
                        IsDisableListView = true;
                        break;
                    }

                    SwitchAutoStatus = SetSwitchAutoStatus(estiaOperationItem, zoneModel.Zone);
                    break;
                case ESTIA_ZONE.DHW:
                    SwitchAutoStatus = EstiaSwitchAutoStatusEnum.DISABLE;
                    break;
                default:
                    break;
            }

            IsZoneStatusOn = estiaOperationItem.IsZoneStatusOn(zoneModel.Zone);
            var minMaxTemp = estiaOperationItem.GetZoneMinMaxTempByMode(zoneModel.Zone, estiaOperationItem.GetZoneMode(zoneModel.Zone));
            MinValue = minMaxTemp.MinTemp;
            MaxValue = minMaxTemp.MaxTemp;

            SwitchAutoCommand = new DelegateCommand<object>(SwitchAutoCommandAction);
            TempItemSelectedCommand = new DelegateCommand<object>(TempItemSelectedCommandAction);

            if (Device.Idiom == TargetIdiom.Phone)
            {
                fontsize = App.ScreenHeight / 17;
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                fontsize = App.ScreenHeight / 12.5;
            }

            SetItemSourceToTempList();
        }

        /// <summary>
        /// Maps the operation item's flags to a switch state, checked in order. DHW or invalid auto
        /// gives DISABLE, and room-temperature control or a non-heating zone gives GRAYOUT.
        /// Otherwise zone 1's auto flag picks ON or OFF, each with its PROHIBIT variant when set
        /// temperature is prohibited. The zone argument affects only the DHW and heating checks.
        /// </summary>
        EstiaSwitchAutoStatusEnum SetSwitchAutoStatus(EstiaListItemModel estiaItem, ESTIA_ZONE zone)
        {
            var status = EstiaSwitchAutoStatusEnum.DISABLE;

            if (zone == ESTIA_ZONE.DHW)
            {
                return status;
            }
            else
            {
                switch (estiaItem.IsZoneAutoValid())
                {
                    case false:
                        status = EstiaSwitchAutoStatusEnum.DISABLE;
                        break;
                    case true:
                        if (estiaItem.IsRoomTemp())
                        {
                            status = EstiaSwitchAutoStatusEnum.GRAYOUT;
                        }
                        else
                        {
                            if (!estiaItem.IsZone1_2ModeHeating(zone))
                            {
                                status = EstiaSwitchAutoStatusEnum.GRAYOUT;
                            }
                            else
                            {
                                if (estiaItem.IsZone1AutoOn())
                                {
                                    if (estiaItem.IsZoneSetTempProhibit())
                                    {
                                        status = EstiaSwitchAutoStatusEnum.PROHIBIT_ON;
                                    }
                                    else
                                    {
                                        status = EstiaSwitchAutoStatusEnum.ON;
                                    }
                                }
                                else
                                {
                                    if (estiaItem.IsZoneSetTempProhibit())
                                    {
                                        status = EstiaSwitchAutoStatusEnum.PROHIBIT_OFF;
                                    }
                                    else
                                    {
                                        status = EstiaSwitchAutoStatusEnum.OFF;
                                    }
                                }
                            }
                        }

                        break;
                    default:
                        break;
                }
            }

            return status;
        }

        /// <summary>
        /// Applies a tapped temperature row. A prohibited set temperature, a null or non-row
        /// parameter, or the value already set does nothing. Any exception is logged without an
        /// alert, so a failure partway through leaves the earlier writes in place.
        /// </summary>
        void TempItemSelectedCommandAction(object parameter)
        {
            try
            {
                if (estiaOperationItem.IsZoneSetTempProhibit()) return;

                var item = parameter as EstiaTempItemSourceModel;
                if (item != null)
                {
                    if (zoneModel.SetTemp != item.Temperature)
                    {
                        zoneModel.SetTemp = item.Temperature;

                        if (zoneModel.Temp != "--" && zoneModel.Temp != "F")
                        {
                            zoneModel.Temp = item.Temperature;
                        }

                        int temperature;
                        // A non-integer Temperature skips the command, the item update and the
                        // send, although zoneModel.SetTemp and Temp have already changed.
                        if (int.TryParse(item.Temperature, NumberStyles.Integer, CultureInfo.InvariantCulture, out temperature))
                        {
                            // The command is built from the requested temperature before any
                            // water-heat limiting below, and its PreviousAttributes go to the
                            // parent before the item is updated.
                            var cmd = EstiaServiceManager.Instance.CreateEstiaCmdOnTempChanged(estiaZones, estiaOperationItem, temperature);
                            // On a schedule page parentViewModel is the schedule view model, so
                            // the cache lands there too.
                            this.parentViewModel.CacheEstiaAttributes = cmd.PreviousAttributes;

                            if (this.parentScheduleViewModel != null)
                            {
                                if ((zoneModel.Zone == ESTIA_ZONE.ZONE_1) || (zoneModel.Zone == ESTIA_ZONE.ZONE_2))
                                {
                                    if (!this.parentScheduleViewModel.EstiaOperationItem.IsRoomTemp())
                                    {
                                        int zoneMode;

                                        // Like the live path, the schedule path reads the
                                        // zone's own mode.
                                        if (int.TryParse(zoneModel.Zone == ESTIA_ZONE.ZONE_2 ? this.parentScheduleViewModel.EstiaOperationItem.EstiaState.Zone2_Mode : this.parentScheduleViewModel.EstiaOperationItem.EstiaState.Zone1_Mode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out zoneMode))
                                        {
                                            // Bit 0x02 of the hex mode selects the limiting path.
                                            // For example, "03" parses to 3 and 3 & 2 = 2, so
                                            // limits apply, while "01" gives 0 and both zones take
                                            // the raw value. If the mode string does not parse as
                                            // hex, no zone set temperature is written, but the hex
                                            // rebuild and UI refresh still run.
                                            if ((zoneMode & 0x02) == 2)
                                            {
                                                if (zoneModel.Zone == ESTIA_ZONE.ZONE_1)
                                                {
                                                    // For zone 1 the limiter returns the clamped zone 1
                                                    // value plus a synced zone 2 value, and the zone 2
                                                    // value is written only when
                                                    // HasToUpdateZone2IfRoomTemp is set.
                                                    var result = estiaOperationItem.LimitZone1SetTempWhenWaterHeatMode(item.Temperature);
                                                    var zone1SetValue = result.LimitedValue;
                                                    var zone2SetValue = result.SyncedValue;
                                                    var zone2GetsSynced = result.HasToUpdateZone2IfRoomTemp;

                                                    estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_1, zone1SetValue);

                                                    if (zone2GetsSynced)
                                                    {
                                                        estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_2, zone2SetValue);
                                                    }

                                                }
                                                else if (zoneModel.Zone == ESTIA_ZONE.ZONE_2)
                                                {
                                                    // Zone 2's limiter returns only a value and never
                                                    // writes zone 1.
                                                    var zone2SetValue = estiaOperationItem.LimitZone2SetTempWhenWaterHeatMode(item.Temperature);
                                                    estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_2, zone2SetValue);
                                                }
                                            }
                                            else
                                            {
                                                estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_1, item.Temperature);
                                                estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_2, item.Temperature);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Under room-temperature control both zones take the same
                                        // set temperature, so both are written.
                                        estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_1, item.Temperature);
                                        estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_2, item.Temperature);
                                    }
                                }
                                else
                                {
                                    // Any other zone, such as DHW, updates only itself.
                                    estiaOperationItem.UpdateZoneSetTemp(zoneModel.Zone, item.Temperature);
                                }

                                // Rebuilds the state hex string from the updated fields before the
                                // parent refreshes its UI.
                                estiaOperationItem.UpdateACStateHexString();
                                this.parentScheduleViewModel.UpdateOperationSettingUI();
                            }
                            else if (this.parentViewModel != null)
                            {
                                //update estia item for ui update
                                if ((zoneModel.Zone == ESTIA_ZONE.ZONE_1) || (zoneModel.Zone == ESTIA_ZONE.ZONE_2))
                                {
                                    if (!this.parentViewModel.EstiaOperationItem.IsRoomTemp())
                                    {
                                        // Here the mode string is picked by a switch; it would
                                        // stay empty, and fail to parse, only for a zone other
                                        // than 1 or 2, which the enclosing check excludes.
                                        string zoneModeHex = string.Empty;

                                        switch (zoneModel.Zone)
                                        {
                                            case ESTIA_ZONE.ZONE_1:
                                                zoneModeHex = this.parentViewModel.EstiaOperationItem.EstiaState.Zone1_Mode;
                                                break;

                                            case ESTIA_ZONE.ZONE_2:
                                                zoneModeHex = this.parentViewModel.EstiaOperationItem.EstiaState.Zone2_Mode;
                                                break;
                                        }

                                        int zoneMode;
                                        if (int.TryParse(zoneModeHex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out zoneMode))
                                        {
                                            if ((zoneMode & 0x02) == 2)
                                            {
                                                if (zoneModel.Zone == ESTIA_ZONE.ZONE_1)
                                                {
                                                    var result = estiaOperationItem.LimitZone1SetTempWhenWaterHeatMode(item.Temperature);
                                                    var zone1SetValue = result.LimitedValue;
                                                    var zone2SetValue = result.SyncedValue;
                                                    var zone2GetsSynced = result.HasToUpdateZone2IfRoomTemp;

                                                    estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_1, zone1SetValue);

                                                    if (zone2GetsSynced)
                                                    {
                                                        estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_2, zone2SetValue);
                                                    }

                                                }
                                                else if (zoneModel.Zone == ESTIA_ZONE.ZONE_2)
                                                {
                                                    var zone2SetValue = estiaOperationItem.LimitZone2SetTempWhenWaterHeatMode(item.Temperature);
                                                    estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_2, zone2SetValue);
                                                }
                                            }
                                            else
                                            {
                                                estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_1, item.Temperature);
                                                estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_2, item.Temperature);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_1, item.Temperature);
                                        estiaOperationItem.UpdateZoneSetTemp(ESTIA_ZONE.ZONE_2, item.Temperature);
                                    }
                                }
                                else
                                {
                                    estiaOperationItem.UpdateZoneSetTemp(zoneModel.Zone, item.Temperature);
                                }

                                estiaOperationItem.UpdateACStateHexString();
                                this.parentViewModel.UpdateOperationSettingUI();
                            }


                            // The payload sent is the one built from the requested temperature,
                            // whichever parent branch ran.
                            if (IsSendCommand)
                            {
                                EstiaMQTTManager.Instance.SendCommand(estiaOperationItem.GroupDeviceUniqueIds, cmd.Payload);
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        /// <summary>
        /// Toggles zone auto between ON and OFF. It exits when the zone is off or when the status
        /// is GRAYOUT or a PROHIBIT variant. A DISABLE status passes these checks unchanged and,
        /// for zone 1 or 2, takes the auto-off branch below.
        /// </summary>
        void SwitchAutoCommandAction(object parameter)
        {
            if (!estiaOperationItem.IsZoneStatusOn(zoneModel.Zone)) return;

            if (SwitchAutoStatus == EstiaSwitchAutoStatusEnum.PROHIBIT_OFF)
                return;

            if (SwitchAutoStatus == EstiaSwitchAutoStatusEnum.PROHIBIT_ON)
                return;

            if (SwitchAutoStatus == EstiaSwitchAutoStatusEnum.GRAYOUT)
                return;

            if (SwitchAutoStatus == EstiaSwitchAutoStatusEnum.ON)
            {
                SwitchAutoStatus = EstiaSwitchAutoStatusEnum.OFF;
                zoneModel.Icon = string.Empty;
            }
            else if (SwitchAutoStatus == EstiaSwitchAutoStatusEnum.OFF)
            {
                SwitchAutoStatus = EstiaSwitchAutoStatusEnum.ON;
                zoneModel.Icon = "auto_off_list_24_ESTIA";
            }

            // Starts from a default payload and snapshots the current state onto the parent before
            // any state field changes, so the cache holds the pre-toggle values.
            var payload = EstiaMQTTManager.Instance.CreateDefaultEstiaCmdPayload();
            this.parentViewModel.CacheEstiaAttributes = EstiaServiceManager.Instance.CreateCacheEstiaStateAttribute(estiaOperationItem.EstiaState);

            switch (zoneModel.Zone)
            {
                case ESTIA_ZONE.ZONE_1:
                case ESTIA_ZONE.ZONE_2:
                    if (SwitchAutoStatus == EstiaSwitchAutoStatusEnum.ON)
                    {
                        // Auto is applied to zone 1 and zone 2 together, whichever of them is
                        // active, written as two-digit uppercase hex.
                        estiaOperationItem.EstiaState.Zone1_AutoOnOff = ((int)EstiaAutoOnOffStateEnum.AUTO_ON).ToString("X2");
                        estiaOperationItem.EstiaState.Zone2_AutoOnOff = ((int)EstiaAutoOnOffStateEnum.AUTO_ON).ToString("X2");

                        var zoneOpByte = estiaOperationItem.EstiaState.Merit_LowByte;
                        int zoneOpValue;
                        if (int.TryParse(zoneOpByte, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out zoneOpValue))
                        {
                            // Sets the auto bit on the state's Merit low byte; an unparsable byte
                            // leaves the default payload's value in place.
                            var autoOnValue = (zoneOpValue | (int)MeritBit.AutoBit);
                            payload.Merit_LowByte = autoOnValue.ToString("X2");
                        }
                    }
                    else
                    {
                        estiaOperationItem.EstiaState.Zone1_AutoOnOff = ((int)EstiaAutoOnOffStateEnum.AUTO_OFF).ToString("X2");
                        estiaOperationItem.EstiaState.Zone2_AutoOnOff = ((int)EstiaAutoOnOffStateEnum.AUTO_OFF).ToString("X2");

                        // Turning auto off resends the zone's current set temperature: the
                        // temperature-change payload replaces the default one, and the displayed
                        // Temp is reset to that value.
                        var setTemp = estiaOperationItem.GetZoneSetTemp(zoneModel.Zone, false, true);
                        int temperature;
                        if (int.TryParse(setTemp, NumberStyles.Integer, CultureInfo.InvariantCulture, out temperature))
                        {
                            var cmdPayloadOnTempChanged = EstiaServiceManager.Instance.CreateEstiaCmdOnTempChanged(estiaZones, estiaOperationItem, temperature);
                            payload = cmdPayloadOnTempChanged.Payload;

                            zoneModel.Temp = setTemp;
                        }

                        var zoneOpByte = estiaOperationItem.EstiaState.Merit_LowByte;
                        int zoneOperationValue;
                        if (int.TryParse(zoneOpByte, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out zoneOperationValue))
                        {
                            // Clears the auto bit only after the payload swap above, because a
                            // value written earlier would be lost with the replaced payload; every
                            // bit outside AutoBit is kept.
                            payload.Merit_LowByte = (zoneOperationValue & ~(int)MeritBit.AutoBit).ToString("X2");
                        }
                    }
                    break;
                // For DHW only the status changes; no state field or Merit byte is written, but
                // the hex rebuild, refresh and send still happen.
                case ESTIA_ZONE.DHW:
                default:
                    break;
            }

            estiaOperationItem.UpdateACStateHexString();

            // The schedule parent takes precedence for the refresh, the same as in the temperature
            // handler.
            if (this.parentScheduleViewModel != null)
            {
                this.parentScheduleViewModel.UpdateOperationSettingUI();
            }
            else
            {
                this.parentViewModel.UpdateOperationSettingUI();
            }

            if (IsSendCommand)
            {
                EstiaMQTTManager.Instance.SendCommand(estiaOperationItem.GroupDeviceUniqueIds, payload);
            }

        }

        /// <summary>
        /// Builds one row per degree from MaxValue down to MinValue, and every row but the last
        /// shows a separator. Example: Max 30 and Min 28 give "30", "29", "28", with separators on
        /// the first two. If MinValue exceeds MaxValue, the list is empty.
        /// </summary>
        void SetItemSourceToTempList()
        {
            var tempItemSource = new ObservableCollection<EstiaTempItemSourceModel>();
            for (int i = MaxValue; i >= MinValue; i--)
            {
                if (i != MinValue)
                {
                    tempItemSource.Add(new EstiaTempItemSourceModel
                    {
                        IsAutoList = false,
                        Temperature = i.ToString(),
                        Subheading = Resx.AppResources.C,
                        SelectedItemColor = Color.FromHex("#7FFFFFFF"),
                        SelectedItemFontSize = fontsize,
                        IsDegreeVisible = false,
                        isSepratorVisible = true,
                    });
                }
                else
                {
                    tempItemSource.Add(new EstiaTempItemSourceModel
                    {
                        IsAutoList = false,
                        Temperature = i.ToString(),
                        Subheading = Resx.AppResources.C,
                        SelectedItemColor = Color.FromHex("#7FFFFFFF"),
                        SelectedItemFontSize = fontsize,
                        IsDegreeVisible = false,
                        isSepratorVisible = false,
                    });
                }
            }
            TempItemsSource = tempItemSource;

            // Selection matches by exact string against the zone's set temperature; a value
            // outside the range, or one in another string form, leaves SelectedTempItem null.
            var setTemp = estiaOperationItem.GetZoneSetTemp(zoneModel.Zone, false, false);

            SelectedTempItem = tempItemSource.Where(x => x.Temperature == setTemp).FirstOrDefault();
        }
    }
}
