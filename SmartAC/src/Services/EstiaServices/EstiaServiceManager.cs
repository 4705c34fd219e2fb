/*
 * Turns raw heat-pump data from the EstiaServices client into list rows, zone panels, mode
 * buttons, function and mode menus, and outgoing commands, and writes local edits back onto the
 * parsed state. Hex strings are the common currency: Control, MeritFeature and WaterRoom are
 * parsed as capability bit masks, and ParseEstiaState splits ACStateData into two-character
 * EstiaStateAttributes fields that the builders, menu readers and command creators read and write.
 * The row builders, CreateEstiaZones and CreateZoneModes feed the UI, and user changes become
 * EstiaCmdToAdapterModel commands whose PreviousAttributes snapshot is taken before the live state
 * is edited. The static client and the one shared token source are assigned only inside the lazy
 * singleton, and the text "ff" marks an unset field throughout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;
using SmartAC.Models.EstiaModels;
using SmartAC.Models.ACServices;
using SmartAC.Helper;
using SmartAC.Resx;
using static SmartAC.common.Constants;
using System.Globalization;

namespace SmartAC.Services.EstiaServices
{
    internal class EstiaServiceManager
    {
        /// <summary>
        /// Keys match the sensor property names on the response objects. GetSensorInformation
        /// indexes this table with literal keys to fill each row's Title, so renaming or removing a
        /// key makes that lookup throw KeyNotFoundException. The values are fixed English text, not
        /// resource strings.
        /// </summary>
        public static Dictionary<string, string> EstiaSensorDictionary = new Dictionary<string, string>()
        {
            { "TWI_Temp", "Water heat exchanger inlet" },
            { "TWO_Temp", "Water heat exchanger outlet" },
            { "THO_Temp", "Backup heater outlet" },
            { "TO_Temp", "Outdoor temperature" },
            { "TFI_Temp", "Floor heating inlet" },
        };

        /// <summary>
        /// Display text per mode, used for zone Mode text and for mode button Titles. HOTWATER and
        /// DHW_ON both read "On", and every off-like mode reads "Off". Unlike the image, color and
        /// icon tables below, this table has no combined HEATING | HOTWATER or COOLING | HOTWATER
        /// keys, so indexing it with a combined value throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<ESTIA_ZONE_MODE, string> EstiaModeTextDictionary = new Dictionary<ESTIA_ZONE_MODE, string>()
        {
            { ESTIA_ZONE_MODE.COOLING, "Cool" },
            { ESTIA_ZONE_MODE.HEATING, "Heat" },
            { ESTIA_ZONE_MODE.HOTWATER, "On" },
            { ESTIA_ZONE_MODE.DHW_ON, "On" },
            { ESTIA_ZONE_MODE.DHW_OFF, "Off" },
            { ESTIA_ZONE_MODE.OFF, "Off" },
            { ESTIA_ZONE_MODE.NONE, "Off" },
            { ESTIA_ZONE_MODE.OFFLINE, "Offline" },
        };

        /// <summary>
        /// Background image resource names read by GetActiveModeBackgroundImage. All four off-like
        /// modes share one image. Each combined key, heat or cool with hot water, shows the heat or
        /// cool image rather than the hot water one.
        /// </summary>
        public static Dictionary<ESTIA_ZONE_MODE, string> EstiaModeBackgroundImageDictionary = new Dictionary<ESTIA_ZONE_MODE, string>()
        {
            { ESTIA_ZONE_MODE.NONE, "OffmodeImage" },
            { ESTIA_ZONE_MODE.OFFLINE, "OffmodeImage" },
            { ESTIA_ZONE_MODE.OFF, "OffmodeImage" },
            { ESTIA_ZONE_MODE.DHW_OFF, "OffmodeImage" },
            { ESTIA_ZONE_MODE.HOTWATER, "HotwatermodeImage" },
            { ESTIA_ZONE_MODE.DHW_ON, "HotwatermodeImage" },
            { ESTIA_ZONE_MODE.HEATING, "HeatmodeImage" },
            { ESTIA_ZONE_MODE.COOLING, "ColdmodeImage" },
            { ESTIA_ZONE_MODE.HEATING | ESTIA_ZONE_MODE.HOTWATER, "HeatmodeImage" },
            { ESTIA_ZONE_MODE.COOLING | ESTIA_ZONE_MODE.HOTWATER, "ColdmodeImage" },
        };

        /// <summary>
        /// Color strings for the active mode, read by GetActiveModeBackgroundColor. The grouping
        /// matches the image table: off-like modes share one value, both hot water modes share one,
        /// and the combined keys take the heat or cool value.
        /// </summary>
        public static Dictionary<ESTIA_ZONE_MODE, string> EstiaModeBackgroundColorDictionary = new Dictionary<ESTIA_ZONE_MODE, string>()
        {
            { ESTIA_ZONE_MODE.NONE, "#717171" },
            { ESTIA_ZONE_MODE.OFFLINE, "#717171" },
            { ESTIA_ZONE_MODE.OFF, "#717171" },
            { ESTIA_ZONE_MODE.DHW_OFF, "#717171" },
            { ESTIA_ZONE_MODE.HOTWATER, "#EB4236" },
            { ESTIA_ZONE_MODE.DHW_ON, "#EB4236" },
            { ESTIA_ZONE_MODE.HEATING, "#DD8D5E" },
            { ESTIA_ZONE_MODE.COOLING, "#3F88DE" },
            { ESTIA_ZONE_MODE.HEATING | ESTIA_ZONE_MODE.HOTWATER, "#DD8D5E" },
            { ESTIA_ZONE_MODE.COOLING | ESTIA_ZONE_MODE.HOTWATER, "#3F88DE" },
        };

        /// <summary>
        /// Icon names set as a mode button's Icon in CreateZoneModes. Off-like modes get the name
        /// with the _off suffix, while heat, cool and hot water get the plain name. The inactive
        /// table below swaps these suffixes.
        /// </summary>
        public static Dictionary<ESTIA_ZONE_MODE, string> EstiaModeIconDictionary = new Dictionary<ESTIA_ZONE_MODE, string>()
        {
            { ESTIA_ZONE_MODE.NONE, "off_on_48_ESTIA_off" },
            { ESTIA_ZONE_MODE.OFFLINE, "off_on_48_ESTIA_off" },
            { ESTIA_ZONE_MODE.OFF, "off_on_48_ESTIA_off" },
            { ESTIA_ZONE_MODE.DHW_OFF, "off_on_48_ESTIA_off" },
            { ESTIA_ZONE_MODE.HOTWATER, "hot_w_on_48_ESTIA" },
            { ESTIA_ZONE_MODE.DHW_ON, "hot_w_on_48_ESTIA" },
            { ESTIA_ZONE_MODE.HEATING, "heat_on_48_ESTIA" },
            { ESTIA_ZONE_MODE.COOLING, "cool_on_48_ESTIA" },
            { ESTIA_ZONE_MODE.HEATING | ESTIA_ZONE_MODE.HOTWATER, "heat_on_48_ESTIA" },
            { ESTIA_ZONE_MODE.COOLING | ESTIA_ZONE_MODE.HOTWATER, "cool_on_48_ESTIA" },
        };

        /// <summary>
        /// IconWhenInactive names. The suffix pattern is the reverse of EstiaModeIconDictionary:
        /// off-like modes take the plain name and the active modes take the _off suffix.
        /// CreateZoneModes indexes all three icon tables for each button, so a mode added to one
        /// table must be added to all three.
        /// </summary>
        public static Dictionary<ESTIA_ZONE_MODE, string> EstiaModeIconWhenInactiveDictionary = new Dictionary<ESTIA_ZONE_MODE, string>()
        {
            { ESTIA_ZONE_MODE.NONE, "off_on_48_ESTIA" },
            { ESTIA_ZONE_MODE.OFFLINE, "off_on_48_ESTIA" },
            { ESTIA_ZONE_MODE.OFF, "off_on_48_ESTIA" },
            { ESTIA_ZONE_MODE.DHW_OFF, "off_on_48_ESTIA" },
            { ESTIA_ZONE_MODE.HOTWATER, "hot_w_on_48_ESTIA_off" },
            { ESTIA_ZONE_MODE.DHW_ON, "hot_w_on_48_ESTIA_off" },
            { ESTIA_ZONE_MODE.HEATING, "heat_on_48_ESTIA_off" },
            { ESTIA_ZONE_MODE.COOLING, "cool_on_48_ESTIA_off" },
            { ESTIA_ZONE_MODE.HEATING | ESTIA_ZONE_MODE.HOTWATER, "heat_on_48_ESTIA_off" },
            { ESTIA_ZONE_MODE.COOLING | ESTIA_ZONE_MODE.HOTWATER, "cool_on_48_ESTIA_off" },
        };

        /// <summary>
        /// IconWhenOff names. Off-like modes use the same _off names as EstiaModeIconDictionary,
        /// and heat, cool and hot water use the _on suffix.
        /// </summary>
        public static Dictionary<ESTIA_ZONE_MODE, string> EstiaModeIconWhenOffDictionary = new Dictionary<ESTIA_ZONE_MODE, string>()
        {
            { ESTIA_ZONE_MODE.NONE, "off_on_48_ESTIA_off" },
            { ESTIA_ZONE_MODE.OFFLINE, "off_on_48_ESTIA_off" },
            { ESTIA_ZONE_MODE.OFF, "off_on_48_ESTIA_off" },
            { ESTIA_ZONE_MODE.DHW_OFF, "off_on_48_ESTIA_off" },
            { ESTIA_ZONE_MODE.HOTWATER, "hot_w_on_48_ESTIA_on" },
            { ESTIA_ZONE_MODE.DHW_ON, "hot_w_on_48_ESTIA_on" },
            { ESTIA_ZONE_MODE.HEATING, "heat_on_48_ESTIA_on" },
            { ESTIA_ZONE_MODE.COOLING, "cool_on_48_ESTIA_on" },
            { ESTIA_ZONE_MODE.HEATING | ESTIA_ZONE_MODE.HOTWATER, "heat_on_48_ESTIA_on" },
            { ESTIA_ZONE_MODE.COOLING | ESTIA_ZONE_MODE.HOTWATER, "cool_on_48_ESTIA_on" },
        };


        /// <summary>
        /// Lazy singleton that also creates the shared EstiaServices client. The check has no lock,
        /// so two threads reaching it together can each build an instance.
        /// </summary>
        public static EstiaServiceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    // The client is created only together with the first instance. Every network
                    // method here calls the static estiaServices, so each depends on this getter
                    // having run at least once.
                    instance = new EstiaServiceManager();
                    estiaServices = new EstiaServices();
                }
                return instance;
            }
        }

        private static EstiaServiceManager instance = null;
        private static EstiaServices estiaServices = null;
        /// <summary>
        /// Token source of the most recent mapping or sensor request. It stays null until the first
        /// such request, which is why CancelRequestTask tests it first. Each new request replaces
        /// it with a fresh source instead of resetting the old one.
        /// </summary>
        private CancellationTokenSource _policyCTS = null;

        /// <summary>
        /// One token source is shared, so each new request cancels the previous one still in
        /// flight. Only the latest mapping or sensor request is kept.
        /// </summary>
        public void CancelRequestTask()
        {
            // Cancel only signals the token handed to the earlier call; how soon that call stops
            // depends on EstiaServices observing the token. Cancelling a source whose request
            // already finished does not touch later requests, because each request gets its own
            // new source.
            if (_policyCTS != null)
                _policyCTS.Cancel();
        }



        /// <summary>
        /// Get consumer's estia mapping.
        /// </summary>
        /// <param name="solvimexACRequest">Request data</param>
        /// <returns>Returns an ESTIA response.</returns>
        public async Task<EstiaResponse> GetConsumerEstiaMapping(SolvimexACRequest solvimexACRequest)
        {
            // Cancel the earlier request before replacing the token source. Otherwise it runs
            // until its own timeout.
            CancelRequestTask();
            // The new source is stored before the await. A second request that arrives while this
            // one is waiting finds this source in _policyCTS and cancels it.
            _policyCTS = Utility.GetTimeoutTokenSource();
            // The response is passed back as received; callers read IsSuccess and ResObj
            // themselves.
            return await estiaServices.GetConsumerEstiaMapping(solvimexACRequest, _policyCTS);
        }

        /// <summary>
        /// Get an estia state.
        /// </summary>
        /// <param name="estiaItem">EstiaListItemModel instance</param>
        /// <returns>Returns an EstiaListItemModel instance with an estia state data.</returns>
        public async Task<EstiaListItemModel> GetCurrentEstiaStateByUniqueDeviceId(EstiaListItemModel estiaItem)
        {
            // A null item is passed straight back. Nothing is fetched.
            if (estiaItem == null)
            {
                return estiaItem;
            }

            // This state call takes no cancellation token, so CancelRequestTask does not affect
            // it.
            var estiaStateResponse = await estiaServices.GetConsumerEstiaStateByUniqueId(estiaItem.DeviceUniqueId);

            // On failure, or an empty result, the item keeps its earlier values. No error is
            // raised.
            if (estiaStateResponse.IsSuccess && estiaStateResponse.ResObj != null)
            {
                // Fields are copied one by one from the response, and the response's Merit lands
                // in MeritFeature. EstiaState is not touched, so the parsed state keeps its
                // earlier values until something parses the new ACStateData again, as the zone
                // builders behind CreateEstiaZones do.
                estiaItem.ACStateData = estiaStateResponse.ResObj.ACStateData;
                estiaItem.MeritFeature = estiaStateResponse.ResObj.Merit;
                estiaItem.AdapterType = estiaStateResponse.ResObj.AdapterType;
                estiaItem.Control = estiaStateResponse.ResObj.Control;
                estiaItem.WaterRoom = estiaStateResponse.ResObj.WaterRoom;
                estiaItem.DHW_max = estiaStateResponse.ResObj.DHW_max;
                estiaItem.DHW_min = estiaStateResponse.ResObj.DHW_min;
                estiaItem.Zone1_wt_heat_max = estiaStateResponse.ResObj.Zone1_wt_heat_max;
                estiaItem.Zone1_wt_heat_min = estiaStateResponse.ResObj.Zone1_wt_heat_min;
                estiaItem.Zone2_wt_heat_max = estiaStateResponse.ResObj.Zone2_wt_heat_max;
                estiaItem.Zone2_wt_heat_min = estiaStateResponse.ResObj.Zone2_wt_heat_min;
                estiaItem.Zone1_2_wt_cool_max = estiaStateResponse.ResObj.Zone1_2_wt_cool_max;
                estiaItem.Zone1_2_wt_cool_min = estiaStateResponse.ResObj.Zone1_2_wt_cool_min;
                estiaItem.Zone1_2_rt_heat_max = estiaStateResponse.ResObj.Zone1_2_rt_heat_max;
                estiaItem.Zone1_2_rt_heat_min = estiaStateResponse.ResObj.Zone1_2_rt_heat_min;
                estiaItem.Zone1_2_rt_cool_max = estiaStateResponse.ResObj.Zone1_2_rt_cool_max;
                estiaItem.Zone1_2_rt_cool_min = estiaStateResponse.ResObj.Zone1_2_rt_cool_min;
                estiaItem.FirmwareCode = estiaStateResponse.ResObj.FirmwareCode;
                estiaItem.FirmwareVersion = estiaStateResponse.ResObj.FirmwareVersion;
                estiaItem.FirmwareUpgradeStatus = estiaStateResponse.ResObj.FirmwareUpgradeStatus;
                estiaItem.URL = estiaStateResponse.ResObj.URL;
                estiaItem.File = estiaStateResponse.ResObj.File;
                estiaItem.VersionInfo = estiaStateResponse.ResObj.VersionInfo;
                estiaItem.AdapterType = estiaStateResponse.ResObj.AdapterType;
            }
            // The same object comes back whether or not it was updated, so the return value alone
            // does not tell a failed fetch from a successful one.
            return estiaItem;
        }

        /// <summary>
        /// Create EstiaListItemModel for zone 1 and 2 listview item.
        /// </summary>
        /// <param name="item">EstiaModel instance</param>
        /// <returns>Returns an EstiaListItemModel instance for zone 1 and 2.</returns>
        public EstiaListItemModel CreateZone1_2Item(EstiaModel item, ESTIA_ZONE zone)
        {
            // The zone picks the Control bit that must be present and the row title. The enum name
            // with underscores replaced gives "ZONE 1" or "ZONE 2".
            int meritFeatureValue = 0;
            string zoneDisplayName = string.Empty;
            switch (zone)
            {
                case ESTIA_ZONE.ZONE_1:
                    meritFeatureValue = (int)ESTIA_MERIT.ZONE_1;
                    zoneDisplayName = ESTIA_ZONE.ZONE_1.ToString().Replace("_", " ");
                    break;

                case ESTIA_ZONE.ZONE_2:
                    meritFeatureValue = (int)ESTIA_MERIT.ZONE_2;
                    zoneDisplayName = ESTIA_ZONE.ZONE_2.ToString().Replace("_", " ");
                    break;
            }

            // A null Control is rejected before parsing because CreateCommonEstiaItem calls
            // PadLeft on it.
            if (item.Control == null)
            {
                return null;
            }

            // Control is hex text, so "0A" is read as 10 and not as decimal.
            if (int.TryParse(item.Control, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
            {
                // All bits of the zone's merit mask must be set in Control, not just one of them.
                // Example: a Control of "0B" parses to 11, so a mask passes only if every one of
                // its bits is also set in 11.
                if ((value & meritFeatureValue) == meritFeatureValue)
                {
                    // The setters read the state that CreateCommonEstiaItem takes from the model
                    // and receive the zone as an argument, and ZoneType is assigned after them.
                    // Unlike CreateDHWItem, a zone row also gets the auto image and leaves
                    // IsProhibitMode unset.
                    var listItem = CreateCommonEstiaItem(item);
                    listItem.IsGroupHeader = false;
                    listItem.ItemName = zoneDisplayName;
                    listItem.SetZonePowerButtonOnOff(zone);
                    listItem.SetZoneModeImage(zone);
                    listItem.SetZoneDisplayTemp(zone);
                    listItem.SetZoneAutoImg(zone);
                    listItem.ZoneType = zone;

                    return listItem;
                }
                else
                {
                    // null means Control does not advertise this zone, so no row is built for it.
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Update state changed ESTIA model.
        /// </summary>
        internal void UpdateEstiaItemModelOnStateChanged(EstiaListItemModel estiaListItem)
        {
            // Refreshes a row after a state change. Zone rows re-run the same setters that built
            // them. The hot water branch calls the temperature setter before the mode image, and
            // the other branch calls the mode image before the temperature.
            if (!estiaListItem.IsGroupHeader)
            {
                if (estiaListItem.ZoneType == ESTIA_ZONE.DHW)
                {
                    estiaListItem.SetZonePowerButtonOnOff(ESTIA_ZONE.DHW);
                    estiaListItem.SetZoneDisplayTemp(ESTIA_ZONE.DHW);
                    estiaListItem.SetZoneModeImage(ESTIA_ZONE.DHW);
                }
                else
                {
                    estiaListItem.SetZonePowerButtonOnOff(estiaListItem.ZoneType);                    
                    estiaListItem.SetZoneModeImage(estiaListItem.ZoneType);
                    estiaListItem.SetZoneDisplayTemp(estiaListItem.ZoneType);
                }
            }
            else
            {
                // Only per-unit headers get a new power icon. The combined all-units header,
                // marked by IsGroupAll, is left unchanged here.
                if (estiaListItem.IsGroupHeader && !estiaListItem.IsGroupAll)
                {
                    CreateEstiaHeaderItemPowerButtonIcon(estiaListItem);
                }
            }
        }

        /// <summary>
        /// Get estia's sensor information.
        /// </summary>
        /// <param name="estiaList">List of ESTIA sensor information requests</param>
        /// <returns>Returns a collection of sensor values for display, or null on failure.</returns>
        public async Task<ObservableCollection<EstiaSensorInfoDisplayModel>> GetSensorInformation(List<EstiaSensorInformationRequest> estiaList)
        {
            CancelRequestTask();
            _policyCTS = Utility.GetTimeoutTokenSource();
            // An empty collection is returned when the call succeeds but no reading parses. null
            // is returned only for a failed call, so callers can tell the two cases apart.
            ObservableCollection<EstiaSensorInfoDisplayModel> estiaSensorInfoDisplayList = new ObservableCollection<EstiaSensorInfoDisplayModel>();
            List<string> deviceUniqueIds = new List<string>();
            // One id per request entry, in list order, with duplicates kept.
            foreach (var estiaItem in estiaList)
            {
                deviceUniqueIds.Add(estiaItem.DeviceUniqueId);
            }
            
            var estiaSensorInfoResponse = await estiaServices.GetEstiaSensorInformation(deviceUniqueIds, _policyCTS);

            if (estiaSensorInfoResponse.IsSuccess)
            {
                // Each device yields up to five rows in the fixed order TWI, TWO, THO, TO, TFI. A
                // reading that is null, empty or not hex adds no row and raises no error. Example:
                // "50" parses to 80 and shows as "16 °C".
                foreach (var sensorInfo in estiaSensorInfoResponse.ResObj)
                {
                    if (!string.IsNullOrEmpty(sensorInfo.TWI_Temp))
                    {
                        if (int.TryParse(sensorInfo.TWI_Temp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
                        {
                            string valueStr = SensorValueConversion(value);
                            // EstiaName and IsDisplayEstiaName come from the request entry with
                            // the same device id. SensorName strips "_Temp", which gives "TWI".
                            // The font size is 16 for the two text results and 20 for
                            // temperatures.
                            EstiaSensorInfoDisplayModel info = new EstiaSensorInfoDisplayModel()
                            {
                                EstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().EstiaName,
                                IsDisplayEstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().IsDisplayEstiaName,
                                Title = EstiaSensorDictionary["TWI_Temp"],
                                SensorName = "TWI_Temp".Replace("_Temp", ""),
                                Value = valueStr,
                                ValueFontSize = valueStr == "No sensor" || valueStr == "Sensor error" ? "16" : "20",
                            };
                            estiaSensorInfoDisplayList.Add(info);
                        }
                    }

                    if (!string.IsNullOrEmpty(sensorInfo.TWO_Temp))
                    {
                        // Same steps as the TWI row, for the water heat exchanger outlet reading.
                        if (int.TryParse(sensorInfo.TWO_Temp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
                        {
                            string valueStr = SensorValueConversion(value);
                            EstiaSensorInfoDisplayModel info = new EstiaSensorInfoDisplayModel()
                            {
                                EstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().EstiaName,
                                IsDisplayEstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().IsDisplayEstiaName,
                                Title = EstiaSensorDictionary["TWO_Temp"],
                                SensorName = "TWO_Temp".Replace("_Temp", ""),
                                Value = valueStr,
                                ValueFontSize = valueStr == "No sensor" || valueStr == "Sensor error" ? "16" : "20",
                            };
                            estiaSensorInfoDisplayList.Add(info);
                        }
                    }

                    if (!string.IsNullOrEmpty(sensorInfo.THO_Temp))
                    {
                        // Same steps, for the backup heater outlet reading.
                        if (int.TryParse(sensorInfo.THO_Temp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
                        {
                            string valueStr = SensorValueConversion(value);
                            EstiaSensorInfoDisplayModel info = new EstiaSensorInfoDisplayModel()
                            {
                                EstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().EstiaName,
                                IsDisplayEstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().IsDisplayEstiaName,
                                Title = EstiaSensorDictionary["THO_Temp"],
                                SensorName = "THO_Temp".Replace("_Temp", ""),
                                Value = SensorValueConversion(value),
                                ValueFontSize = valueStr == "No sensor" || valueStr == "Sensor error" ? "16" : "20",
                            };
                            estiaSensorInfoDisplayList.Add(info);
                        }
                    }

                    if (!string.IsNullOrEmpty(sensorInfo.TO_Temp))
                    {
                        // Same steps, for the outdoor temperature reading.
                        if (int.TryParse(sensorInfo.TO_Temp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
                        {
                            string valueStr = SensorValueConversion(value);
                            EstiaSensorInfoDisplayModel info = new EstiaSensorInfoDisplayModel()
                            {
                                EstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().EstiaName,
                                IsDisplayEstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().IsDisplayEstiaName,
                                Title = EstiaSensorDictionary["TO_Temp"],
                                SensorName = "TO_Temp".Replace("_Temp", ""),
                                Value = SensorValueConversion(value),
                                ValueFontSize = valueStr == "No sensor" || valueStr == "Sensor error" ? "16" : "20",
                            };
                            estiaSensorInfoDisplayList.Add(info);
                        }
                    }

                    if (!string.IsNullOrEmpty(sensorInfo.TFI_Temp))
                    {
                        // Same steps, for the floor heating inlet reading, which is the last row a
                        // device can add.
                        if (int.TryParse(sensorInfo.TFI_Temp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
                        {
                            string valueStr = SensorValueConversion(value);
                            EstiaSensorInfoDisplayModel info = new EstiaSensorInfoDisplayModel()
                            {
                                EstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().EstiaName,
                                IsDisplayEstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().IsDisplayEstiaName,
                                Title = EstiaSensorDictionary["TFI_Temp"],
                                SensorName = "TFI_Temp".Replace("_Temp", ""),
                                Value = SensorValueConversion(value),
                                ValueFontSize = valueStr == "No sensor" || valueStr == "Sensor error" ? "16" : "20",
                            };
                            estiaSensorInfoDisplayList.Add(info);
                        }
                    }
                }
            }
            else
            {
                // A failed call returns null instead of a collection.
                return null;
            }
            return estiaSensorInfoDisplayList;
        }

        /// <summary>
        /// Update ESTIA active zone 1 or 2 to its latest/current set temperature.
        /// </summary>
        /// <param name="estiaOperationItem">EstiaListItemModel instance</param>
        /// <param name="zone">ESTIA_ZONE enum</param>
        internal void UpdateEstiaActiveZoneSetTemp(EstiaListItemModel estiaOperationItem, ESTIA_ZONE zone)
        {
            // The validity flag is chosen by zone: any zone other than ZONE_1 is checked against
            // IsZone2Valid, but only ZONE_1 and ZONE_2 are written. Unlike its caller, this method
            // writes the recorded value even when it is "ff". UpdateEstiaActiveZoneMode calls it
            // to refresh the other zone's set temperature after a mode change.
            if (zone == ESTIA_ZONE.ZONE_1
                ? estiaOperationItem.IsZone1Valid
                : estiaOperationItem.IsZone2Valid)
            {
                string newSetTemp = estiaOperationItem.GetLatestRecordedZone1_2SetTemp(zone);

                if (zone == ESTIA_ZONE.ZONE_1)
                {
                    estiaOperationItem.EstiaState.Zone1_SetTemp = newSetTemp;
                }
                else if (zone == ESTIA_ZONE.ZONE_2)
                {
                    estiaOperationItem.EstiaState.Zone2_SetTemp = newSetTemp;
                }
            }
        }

        /// <summary>
        /// Update ESTIA active zone and ESTIA operation state.
        /// </summary>
        /// <param name="estiaOperationItem">EstiaListItemModel instance</param>
        /// <param name="modeButton">EstiaModeButton instance</param>
        internal void UpdateEstiaActiveZoneMode(EstiaListItemModel estiaOperationItem, EstiaModeButton modeButton, bool isInitTemp = true)
        {
            // Mirrors a mode button press in the local state, which UpdateACStateHexString then
            // rebuilds into hex. Zones 1 and 2 move together: the on/off or mode value written for
            // the pressed zone is copied to the other zone when that zone is valid. A prohibit
            // flag returns before the rebuild, so nothing changes. Every other path ends in the
            // rebuild, even when no field changed.
            ESTIA_ZONE zone = estiaOperationItem.ZoneType;
            switch (zone)
            {
                case ESTIA_ZONE.ZONE_1:
                    // The Off button carries the power toggle. When it is active, the pressed
                    // zone, and the other zone if valid, are written as ON. When it is inactive,
                    // they are written as OFF. The values are uppercase two-digit hex from
                    // ESTIA_MODE_STATUS.
                    if (modeButton.Mode == ESTIA_ZONE_MODE.OFF)
                    {
                        if (modeButton.IsOnOffProhibit)
                            return;
                        if (modeButton.IsActive)
                        {
                            estiaOperationItem.EstiaState.Zone1_OnOff = ((int)ESTIA_MODE_STATUS.ON).ToString("X2");
                            if (estiaOperationItem.IsZone2Valid)
                            {
                                estiaOperationItem.EstiaState.Zone2_OnOff = ((int)ESTIA_MODE_STATUS.ON).ToString("X2");
                            }
                        }
                        else
                        {
                            estiaOperationItem.EstiaState.Zone1_OnOff = ((int)ESTIA_MODE_STATUS.OFF).ToString("X2");
                            if (estiaOperationItem.IsZone2Valid)
                            {
                                estiaOperationItem.EstiaState.Zone2_OnOff = ((int)ESTIA_MODE_STATUS.OFF).ToString("X2");
                            }
                        }
                    }
                    else
                    {
                        if (modeButton.IsModeProhibit)
                            return;
                        // A mode is applied only to a zone that is on and whose current mode byte
                        // parses as hex. Otherwise no field changes.
                        if (estiaOperationItem.IsZone1StatusOn() && int.TryParse(estiaOperationItem.EstiaState.Zone1_Mode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int zone1ModevolumeMeritAndModeBits))
                        {
                            // Keeps the VOLUME merit bit that sits in the mode byte and replaces
                            // only the mode bits. Example: VOLUME 0x10 with mode 0x02 gives "12".
                            int volumeMeritBits = zone1ModevolumeMeritAndModeBits & (int)ESTIA_MERIT.VOLUME;
                            estiaOperationItem.EstiaState.Zone1_Mode = (volumeMeritBits | (int)modeButton.Mode).ToString("X2");
                            if (estiaOperationItem.IsZone2Valid)
                            {
                                // Copies the finished byte, volume bit included, to zone 2.
                                estiaOperationItem.EstiaState.Zone2_Mode = estiaOperationItem.EstiaState.Zone1_Mode;
                            }
                            string newSetTemp = estiaOperationItem.GetLatestRecordedZone1_2SetTemp(zone);
                            // "ff" means no recorded temperature, so the current set temperature
                            // is kept. When isInitTemp is false, a temperature that is already
                            // unset stays unset.
                            if (newSetTemp.ToLower() != "ff")
                            {
                                if (isInitTemp || estiaOperationItem.EstiaState.Zone1_SetTemp != "ff")
                                {
                                    estiaOperationItem.EstiaState.Zone1_SetTemp = newSetTemp;
                                    // After zone 1 takes the new value,
                                    // UpdateEstiaActiveZoneSetTemp fills zone 2 from its own
                                    // recorded value, so the two set temperatures can differ.
                                    UpdateEstiaActiveZoneSetTemp(estiaOperationItem, ESTIA_ZONE.ZONE_2);//update the zone2_settemp
                                }
                            }
                        }
                    }
                    break;

                // Mirror of the zone 1 branch, with the roles of zone 1 and zone 2 swapped.
                case ESTIA_ZONE.ZONE_2:
                    if (modeButton.Mode == ESTIA_ZONE_MODE.OFF)
                    {
                        if (modeButton.IsOnOffProhibit)
                            return;
                        if (modeButton.IsActive)
                        {
                            estiaOperationItem.EstiaState.Zone2_OnOff = ((int)ESTIA_MODE_STATUS.ON).ToString("X2");
                            if (estiaOperationItem.IsZone1Valid)
                            {
                                estiaOperationItem.EstiaState.Zone1_OnOff = ((int)ESTIA_MODE_STATUS.ON).ToString("X2");
                            }
                        }
                        else
                        {
                            estiaOperationItem.EstiaState.Zone2_OnOff = ((int)ESTIA_MODE_STATUS.OFF).ToString("X2");
                            if (estiaOperationItem.IsZone1Valid)
                            {
                                estiaOperationItem.EstiaState.Zone1_OnOff = ((int)ESTIA_MODE_STATUS.OFF).ToString("X2");
                            }
                        }
                    }
                    else
                    {
                        if (modeButton.IsModeProhibit)
                            return;
                        if (estiaOperationItem.IsZone2StatusOn() && int.TryParse(estiaOperationItem.EstiaState.Zone2_Mode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int zone2ModevolumeMeritAndModeBits))
                        {
                            int volumeMeritBits = zone2ModevolumeMeritAndModeBits & (int)ESTIA_MERIT.VOLUME;
                            // Same volume-bit merge as zone 1. The result is copied to zone 1 when
                            // zone 1 is valid.
                            estiaOperationItem.EstiaState.Zone2_Mode = (volumeMeritBits | (int)modeButton.Mode).ToString("X2");
                            if (estiaOperationItem.IsZone1Valid)
                            {
                                estiaOperationItem.EstiaState.Zone1_Mode = estiaOperationItem.EstiaState.Zone2_Mode;
                            }
                            //update ZONE 2 set temp base on mode
                            string newSetTemp = estiaOperationItem.GetLatestRecordedZone1_2SetTemp(zone);
                            if (newSetTemp.ToLower() != "ff")
                            {
                                if (isInitTemp || estiaOperationItem.EstiaState.Zone2_SetTemp != "ff")
                                {
                                    estiaOperationItem.EstiaState.Zone2_SetTemp = newSetTemp;
                                    UpdateEstiaActiveZoneSetTemp(estiaOperationItem, ESTIA_ZONE.ZONE_1);//update the zone1_settemp
                                }
                            }
                        }
                    }
                    break;

                // For hot water only the Off button is handled. A press on the On button changes
                // no field and only leads to the hex rebuild.
                case ESTIA_ZONE.DHW:
                    if (modeButton.Mode == ESTIA_ZONE_MODE.DHW_OFF)
                    {
                        if (modeButton.IsOnOffProhibit)
                            return;

                        if (modeButton.IsActive)
                        {
                            // Hot water on/off uses its own bytes (ESTIA_DHW_MODE: 0x0C on, 0x08
                            // off).
                            estiaOperationItem.EstiaState.DHW_OnOff = ((int)ESTIA_DHW_MODE.ON).ToString("X2");
                            // The recorded hot water set temperature is restored only when
                            // switching on. Switching off leaves DHW_SetTemp unchanged.
                            string newSetTemp = estiaOperationItem.GetLatestRecordedDHW_SetTemp();
                            if (newSetTemp.ToLower() != "ff")
                            {
                                if (isInitTemp || estiaOperationItem.EstiaState.DHW_SetTemp != "ff")
                                {
                                    estiaOperationItem.EstiaState.DHW_SetTemp = newSetTemp;
                                }
                            }
                        }
                        else
                        {
                            estiaOperationItem.EstiaState.DHW_OnOff = ((int)ESTIA_DHW_MODE.OFF).ToString("X2");
                        }
                    }
                    break;
            }
            // Writes the edited attributes back into the item's hex state. Only the prohibit
            // returns above skip this.
            estiaOperationItem.UpdateACStateHexString();
        }

        /// <summary>
        /// Create EstiaCmdToAdapterModel instance for set temperature.
        /// </summary>
        /// <param name="estiaZones">ObservableCollection of EstiaZoneModel instance</param>
        /// <param name="estiaItem">EstiaListItemModel instance</param>
        /// <param name="setTemp">New user set temperature</param>
        public EstiaCmdToAdapterModel CreateEstiaCmdOnTempChanged(ObservableCollection<EstiaZoneModel> estiaZones, EstiaListItemModel estiaItem, int setTemp)
        {
            // Builds the command for a new set temperature. PreviousAttributes is a snapshot taken
            // before anything is sent, and the payload starts from CreateDefaultEstiaCmdPayload.
            // Only the fields for the active zone and mode are filled: one field in most branches,
            // and up to two for zone 1 water heating. The method expects an active zone in
            // estiaZones and, for zones 1 and 2, an active mode button in that zone.
            EstiaCmdToAdapterModel cmdToAdapter = new EstiaCmdToAdapterModel();
            cmdToAdapter.PreviousAttributes = this.CreateCacheEstiaStateAttribute(estiaItem.EstiaState);
            EstiaCmdPayload payload = EstiaMQTTManager.Instance.CreateDefaultEstiaCmdPayload();

            var estiaZone = estiaZones.Where(z => z.IsActive).FirstOrDefault();
            // One converted value serves every branch except water heating, which converts its
            // limited values again. Example: 20 gives 20 * 2 + 32 = 72, which is sent as "48".
            string setTempInverted = InvertSetTempConversion(setTemp);
            var activeMode = estiaZone.ZoneModes.Where(m => m.IsActive).FirstOrDefault();
            switch (estiaZone.Zone)
            {
                case ESTIA_ZONE.ZONE_1:
                    {
                        // Room and water targets use different fields. Room heating, room cooling
                        // and water cooling use fields shared by zones 1 and 2, and only water
                        // heating has a field per zone. An active mode other than heat or cool
                        // leaves the payload at its defaults.
                        if (estiaItem.IsRoomTemp())
                        {
                            if (activeMode.Mode == ESTIA_ZONE_MODE.COOLING)
                            {
                                payload.Zone1_2_CoolRoomTemp = setTempInverted;
                            }
                            else if (activeMode.Mode == ESTIA_ZONE_MODE.HEATING)
                            {
                                payload.Zone1_2_HeatRoomTemp = setTempInverted;
                            }
                        }
                        else
                        {
                            if (activeMode.Mode == ESTIA_ZONE_MODE.COOLING)
                            {
                                payload.Zone1_2_CoolWaterTemp = setTempInverted;
                            }
                            else if (activeMode.Mode == ESTIA_ZONE_MODE.HEATING)
                            {
                                // Water heating limits zone 1 against zone 2. If the limit moved
                                // zone 2, zone 2's new value is sent along with zone 1's.
                                var tempValues = estiaItem.LimitZone1SetTempWhenWaterHeatMode(setTemp.ToString());
                                // The limited values are parsed as decimal integers, unlike the
                                // hex state fields. A value that fails to parse leaves its payload
                                // field at the default.
                                var zone1SetTemp = tempValues.LimitedValue;
                                var zone2SetTemp = tempValues.SyncedValue;
                                if (tempValues.HasToUpdateZone2IfRoomTemp && int.TryParse(zone2SetTemp, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intZone2SetTemp))
                                {
                                    payload.Zone2_HeatWaterTemp = this.InvertSetTempConversion(intZone2SetTemp);
                                }
                                if (int.TryParse(zone1SetTemp, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intZone1SetTemp))
                                {
                                    payload.Zone1_HeatWaterTemp = this.InvertSetTempConversion(intZone1SetTemp);
                                }
                            }
                        }

                        break;
                    }

                case ESTIA_ZONE.ZONE_2:
                    {
                        if (estiaItem.IsRoomTemp())
                        {
                            if (activeMode.Mode == ESTIA_ZONE_MODE.COOLING)
                            {
                                payload.Zone1_2_CoolRoomTemp = setTempInverted;
                            }
                            else if (activeMode.Mode == ESTIA_ZONE_MODE.HEATING)
                            {
                                payload.Zone1_2_HeatRoomTemp = setTempInverted;
                            }
                        }
                        else
                        {
                            if (activeMode.Mode == ESTIA_ZONE_MODE.COOLING)
                            {
                                payload.Zone1_2_CoolWaterTemp = setTempInverted;
                            }
                            else if (activeMode.Mode == ESTIA_ZONE_MODE.HEATING)
                            {
                                // Zone 2 water heating is limited on its own, and unlike the zone
                                // 1 branch it sends no value for the other zone.
                                var zone2SetTemp = estiaItem.LimitZone2SetTempWhenWaterHeatMode(setTemp.ToString());
                                if (int.TryParse(zone2SetTemp, NumberStyles.Integer, CultureInfo.InvariantCulture, out int intZone2SetTemp))
                                {
                                    payload.Zone2_HeatWaterTemp = this.InvertSetTempConversion(intZone2SetTemp);
                                }
                            }
                        }
                        break;
                    }
                case ESTIA_ZONE.DHW:
                    {
                        // Hot water takes the converted value directly, with no mode or limit
                        // check.
                        payload.DHW_SetTemp = setTempInverted;
                        break;
                    }
            }
            cmdToAdapter.Payload = payload;

            return cmdToAdapter;
        }

        /// <summary>
        /// Inverse of the middle band of SensorValueConversion: the raw byte is setTemp * 2 + 32,
        /// written as two lowercase hex digits. Example: 45 gives 122, which is "7a". A negative
        /// result or one above 255 gives more or other digits than the two-character field expects.
        /// </summary>
        public string InvertSetTempConversion(int setTemp)
        {
            return ((setTemp * 2 + 32).ToString("x2"));
        }

        /// <summary>
        /// Create EstiaCmdToAdapterModel instance for mode changed.
        /// </summary>
        /// <param name="estiaZones">ObservableCollection of EstiaZoneModel instance</param>
        /// <param name="estiaItem">EstiaListItemModel instance</param>
        /// <param name="modeButton">EstiaModeButton instance</param>
        public EstiaCmdToAdapterModel CreateEstiaCmdOnModeChanged(ObservableCollection<EstiaZoneModel> estiaZones, EstiaListItemModel estiaItem, EstiaModeButton modeButton)
        {
            // Builds the command for a mode button press and also updates estiaItem.EstiaState
            // right away to match it. null means nothing should be sent: a prohibited button, a
            // press on the heat or cool button that is already active, a zone that is off, or the
            // hot water On button. PreviousAttributes is captured first, so it holds the state
            // from before these edits.
            EstiaCmdToAdapterModel cmdToAdapter = new EstiaCmdToAdapterModel();
            cmdToAdapter.PreviousAttributes = this.CreateCacheEstiaStateAttribute(estiaItem.EstiaState);
            EstiaCmdPayload payload = EstiaMQTTManager.Instance.CreateDefaultEstiaCmdPayload();

            var estiaZone = estiaZones.Where(z => z.IsActive).FirstOrDefault();
            // Stays 0 unless Control has the VOLUME bit, so the mode byte sent is either the bare
            // mode value or the mode with that bit added.
            int volumeMeritBit = 0;
            switch (estiaZone.Zone)
            {
                case ESTIA_ZONE.ZONE_1:
                    {
                        // If Control is empty or not hex, the whole inner switch is skipped and a
                        // command with only the default payload is returned. A mode with no case
                        // below is handled the same way.
                        if (!string.IsNullOrEmpty(estiaItem.Control) && int.TryParse(estiaItem.Control, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int intCtrl))
                        {
                            // The VOLUME capability from Control is folded into the mode byte that
                            // is sent, as in UpdateEstiaActiveZoneMode.
                            if ((intCtrl & (int)ESTIA_MERIT.VOLUME) == (int)ESTIA_MERIT.VOLUME)
                            {
                                volumeMeritBit |= (int)ESTIA_MERIT.VOLUME;
                            }
                            switch (modeButton.Mode)
                            {
                                case ESTIA_ZONE_MODE.HEATING:
                                    {
                                        if (modeButton.IsModeProhibit)
                                        {
                                            return null;
                                        }
                                        if (modeButton.IsActive)
                                        {
                                            return null;
                                        }
                                        if (estiaItem.IsZone1StatusOn())
                                        {
                                            // The payload uses lowercase "x2" while
                                            // UpdateEstiaActiveZoneMode writes uppercase "X2";
                                            // both parse to the same number. Both zone modes get
                                            // this byte because the payload has only the single
                                            // Zone1_2_Mode field.
                                            payload.Zone1_2_Mode = ((int)ESTIA_ZONE_MODE.HEATING | volumeMeritBit).ToString("x2");
                                            estiaItem.EstiaState.Zone1_Mode = payload.Zone1_2_Mode;
                                            estiaItem.EstiaState.Zone2_Mode = payload.Zone1_2_Mode;
                                            // Adds the recorded set temperatures for the new mode
                                            // to the payload for both zones.
                                            estiaItem.GetLatestRecordedZone1_2SetTemp(ESTIA_ZONE.ZONE_1, payload);
                                            estiaItem.GetLatestRecordedZone1_2SetTemp(ESTIA_ZONE.ZONE_2, payload);
                                        }
                                        else
                                        {
                                            return null;
                                        }

                                        break;
                                    }
                                case ESTIA_ZONE_MODE.COOLING:
                                    {
                                        if (modeButton.IsModeProhibit)
                                        {
                                            return null;
                                        }
                                        if (modeButton.IsActive)
                                        {
                                            return null;
                                        }
                                        if (estiaItem.IsZone1StatusOn())
                                        {
                                            payload.Zone1_2_Mode = ((int)ESTIA_ZONE_MODE.COOLING | volumeMeritBit).ToString("x2");
                                            estiaItem.EstiaState.Zone1_Mode = payload.Zone1_2_Mode;
                                            estiaItem.EstiaState.Zone2_Mode = payload.Zone1_2_Mode;
                                            estiaItem.GetLatestRecordedZone1_2SetTemp(ESTIA_ZONE.ZONE_1, payload);
                                            estiaItem.GetLatestRecordedZone1_2SetTemp(ESTIA_ZONE.ZONE_2, payload);
                                        }
                                        else
                                        {
                                            return null;
                                        }

                                        break;
                                    }
                                // The Off button toggles power for both zones together through the
                                // single Zone1_2_OnOff field: active writes ON and inactive writes
                                // OFF. Unlike heat and cool, there is no early return for an
                                // active button here.
                                case ESTIA_ZONE_MODE.OFF:
                                    {
                                        if (modeButton.IsOnOffProhibit)
                                        {
                                            return null;
                                        }
                                        if (modeButton.IsActive)
                                        {
                                            payload.Zone1_2_OnOff = ((int)ESTIA_MODE_STATUS.ON).ToString("x2");
                                        }
                                        else
                                        {
                                            payload.Zone1_2_OnOff = ((int)ESTIA_MODE_STATUS.OFF).ToString("x2");
                                        }
                                        estiaItem.EstiaState.Zone1_OnOff = payload.Zone1_2_OnOff;
                                        estiaItem.EstiaState.Zone2_OnOff = payload.Zone1_2_OnOff;
                                        break;
                                    }
                            }
                        }
                        break;
                    }

                // Same as the zone 1 branch, except that heat and cool require zone 2 to be on.
                case ESTIA_ZONE.ZONE_2:
                    {
                        if (!string.IsNullOrEmpty(estiaItem.Control) && int.TryParse(estiaItem.Control, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int intCtrl))
                        {
                            if ((intCtrl & (int)ESTIA_MERIT.VOLUME) == (int)ESTIA_MERIT.VOLUME)
                            {
                                volumeMeritBit |= (int)ESTIA_MERIT.VOLUME;
                            }
                            switch (modeButton.Mode)
                            {
                                case ESTIA_ZONE_MODE.HEATING:
                                    {
                                        if (modeButton.IsModeProhibit)
                                        {
                                            return null;
                                        }
                                        if (modeButton.IsActive)
                                        {
                                            return null;
                                        }
                                        if (estiaItem.IsZone2StatusOn())
                                        {
                                            payload.Zone1_2_Mode = ((int)ESTIA_ZONE_MODE.HEATING | volumeMeritBit).ToString("x2");
                                            estiaItem.EstiaState.Zone1_Mode = payload.Zone1_2_Mode;
                                            estiaItem.EstiaState.Zone2_Mode = payload.Zone1_2_Mode;
                                            estiaItem.GetLatestRecordedZone1_2SetTemp(ESTIA_ZONE.ZONE_1, payload);
                                            estiaItem.GetLatestRecordedZone1_2SetTemp(ESTIA_ZONE.ZONE_2, payload);
                                        }
                                        else
                                        {
                                            return null;
                                        }

                                        break;
                                    }
                                case ESTIA_ZONE_MODE.COOLING:
                                    {
                                        if (modeButton.IsModeProhibit)
                                        {
                                            return null;
                                        }
                                        if (modeButton.IsActive)
                                        {
                                            return null;
                                        }
                                        if (estiaItem.IsZone2StatusOn())
                                        {
                                            payload.Zone1_2_Mode = ((int)ESTIA_ZONE_MODE.COOLING | volumeMeritBit).ToString("x2");
                                            estiaItem.EstiaState.Zone1_Mode = payload.Zone1_2_Mode;
                                            estiaItem.EstiaState.Zone2_Mode = payload.Zone1_2_Mode;
                                            estiaItem.GetLatestRecordedZone1_2SetTemp(ESTIA_ZONE.ZONE_1, payload);
                                            estiaItem.GetLatestRecordedZone1_2SetTemp(ESTIA_ZONE.ZONE_2, payload);
                                        }
                                        else
                                        {
                                            return null;
                                        }

                                        break;
                                    }
                                case ESTIA_ZONE_MODE.OFF:
                                    {
                                        if (modeButton.IsOnOffProhibit)
                                        {
                                            return null;
                                        }
                                        if (modeButton.IsActive)
                                        {
                                            payload.Zone1_2_OnOff = ((int)ESTIA_MODE_STATUS.ON).ToString("x2");
                                        }
                                        else
                                        {
                                            payload.Zone1_2_OnOff = ((int)ESTIA_MODE_STATUS.OFF).ToString("x2");
                                        }
                                        estiaItem.EstiaState.Zone1_OnOff = payload.Zone1_2_OnOff;
                                        estiaItem.EstiaState.Zone2_OnOff = payload.Zone1_2_OnOff;
                                        break;
                                    }
                            }
                        }
                        break;
                    }
                // Hot water accepts only the Off button, which toggles DHW_OnOff. The On button
                // returns null, and any other mode falls through to a default payload.
                case ESTIA_ZONE.DHW:
                    {
                        switch (modeButton.Mode)
                        {
                            case ESTIA_ZONE_MODE.DHW_OFF:
                                {
                                    if (modeButton.IsOnOffProhibit)
                                    {
                                        return null;
                                    }
                                    if (modeButton.IsActive)
                                    {
                                        payload.DHW_OnOff = ((int)ESTIA_DHW_MODE.ON).ToString("x2");
                                    }
                                    else
                                    {
                                        payload.DHW_OnOff = ((int)ESTIA_DHW_MODE.OFF).ToString("x2");
                                    }
                                    estiaItem.EstiaState.DHW_OnOff = payload.DHW_OnOff;
                                    break;
                                }

                            case ESTIA_ZONE_MODE.DHW_ON:
                                return null;
                        }
                        break;
                    }
            }
            cmdToAdapter.Payload = payload;

            return cmdToAdapter;
        }

        /// <summary>
        /// Examine ESTIA scheduler status and return corresponding icon string value.
        /// </summary>
        /// <param name="estiaOperationItem">EstiaListItemModel instance</param>
        public string SetSchedulerOnOffIcon(EstiaListItemModel estiaOperationItem)
        {
            string scheduleIcon = string.Empty;
            // An unparsable SchedulerStatus gives an empty name. ON is tested first, so a value
            // with both the ON and OFF bits set shows the ON icon.
            if (int.TryParse(estiaOperationItem.EstiaState.SchedulerStatus, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
            {
                if ((value & (int)ESTIA_MERIT.SCHEDULE_ON) == (int)ESTIA_MERIT.SCHEDULE_ON)
                {
                    scheduleIcon = "header_schedule_on";
                }
                else if ((value & (int)ESTIA_MERIT.SCHEDULE_OFF) == (int)ESTIA_MERIT.SCHEDULE_OFF)
                {
                    scheduleIcon = "header_schedule_off";
                }
                else
                {
                    scheduleIcon = string.Empty;
                }
            }
            return scheduleIcon;
        }

        /// <summary>
        /// Returns the Icon of the first active button, or "" when no button is active.
        /// </summary>
        public string GetActiveModeActionImage(ObservableCollection<EstiaModeButton> estiaModeButtons)
        {
            var selectedMode = estiaModeButtons.Where(b => b.IsActive).FirstOrDefault();
            if (selectedMode != null)
            {
                return selectedMode.Icon;
            }

            return "";
        }

        #region private
        /// <summary>
        /// Turns a one-byte raw sensor reading into display text. 0 gives "No sensor" and 254 or
        /// more gives "Sensor error". 1 to 32 map in whole degrees from -39, 33 to 160 in half
        /// degrees, and 161 to 253 in whole degrees again. Examples: 10 gives -30 °C, 80 gives -8 +
        /// 48 * 0.5 = 16 °C, 81 gives 16.5 °C, 170 gives 66 °C. Callers size the font by checking
        /// for "No sensor" or "Sensor error".
        /// </summary>
        public string SensorValueConversion(int value)
        {
            if (value == 0)
            {
                return "No sensor";
            }
            else if (value >= 1 && value <= 32)
            {
                return (-40 + value).ToString() + " °C";
            }
            else if (value >= 33 && value <= 160)
            {
                // Uses double arithmetic so that odd values give half degrees. These ToString
                // calls follow the current culture, so 16.5 shows as "16,5" under a culture that
                // uses a decimal comma.
                return (-8.0 + ((value - 32) * 0.5)).ToString() + " °C";
            }
            else if (value >= 161 && value <= 253)
            {
                return (56 + (value - 160)).ToString() + " °C";
            }
            else
            {
                return "Sensor error";
            }
        }

        /// <summary>
        /// True if any zone present in Control reports on. Hot water counts when its byte has the
        /// ESTIA_DHW_MODE.ON bits (0x0C).
        /// </summary>
        private bool IsAnyZonePowerOn(EstiaListItemModel item)
        {
            // result starts false and can only become true, so the three checks act as an OR. An
            // unparsable Control returns false. A zone's on/off byte is considered only when
            // Control advertises that zone, so an on bit for an absent zone is ignored.
            bool result = false;

            if (int.TryParse(item.Control, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int statusValue))
            {
                //any one of the ZONE 1 or 2 is on
                if (((statusValue & (int)ESTIA_MERIT.ZONE_1) == (int)ESTIA_MERIT.ZONE_1)
                    && !string.IsNullOrEmpty(item.EstiaState.Zone1_OnOff)
                    && int.TryParse(item.EstiaState.Zone1_OnOff, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result1)
                    && ((result1 & (int)ESTIA_MODE_STATUS.ON) == (int)ESTIA_MODE_STATUS.ON))
                {
                    result |= true;
                }
                if (((statusValue & (int)ESTIA_MERIT.ZONE_2) == (int)ESTIA_MERIT.ZONE_2)
                    && !string.IsNullOrEmpty(item.EstiaState.Zone2_OnOff)
                    && int.TryParse(item.EstiaState.Zone2_OnOff, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result2)
                    && ((result2 & (int)ESTIA_MODE_STATUS.ON) == (int)ESTIA_MODE_STATUS.ON))
                {
                    result |= true;
                }
                //or DHW is on
                if (((statusValue & (int)ESTIA_MERIT.DHW) == (int)ESTIA_MERIT.DHW)
                    && !string.IsNullOrEmpty(item.EstiaState.DHW_OnOff)
                    && int.TryParse(item.EstiaState.DHW_OnOff, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result3)
                    && ((result3 & (int)ESTIA_DHW_MODE.ON) == (int)ESTIA_DHW_MODE.ON))
                {
                    result |= true;
                }
            }

            return result;
        }
        #endregion

        #region create item for binding to ListItem

        /// <summary>
        /// Shortcut for the zone 1 row. It returns null when Control lacks zone 1.
        /// </summary>
        public EstiaListItemModel CreateZone1Item(EstiaModel item)
        {
            return CreateZone1_2Item(item, ESTIA_ZONE.ZONE_1);
        }

        /// <summary>
        /// Shortcut for the zone 2 row. It returns null when Control lacks zone 2.
        /// </summary>
        public EstiaListItemModel CreateZone2Item(EstiaModel item)
        {
            return CreateZone1_2Item(item, ESTIA_ZONE.ZONE_2);
        }

        /// <summary>
        /// EstiaListItemModel for DHW listview item.
        /// </summary>
        public EstiaListItemModel CreateDHWItem(EstiaModel item)
        {
            // Same gate as CreateZone1_2Item, using the DHW bit of Control.
            if (item.Control == null)
            {
                return null;
            }

            if (int.TryParse(item.Control, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
            {
                if ((value & (int)ESTIA_MERIT.DHW) == (int)ESTIA_MERIT.DHW)
                {
                    var listItem = CreateCommonEstiaItem(item);
                    // ItemName is the raw enum name "DHW", with no underscore replacement. Unlike
                    // the zone rows, hot water sets IsProhibitMode from IsZoneModeProhibit and
                    // gets no auto image. The setters run power first, then temperature, then mode
                    // image.
                    listItem.ItemName = ESTIA_ZONE.DHW.ToString();
                    listItem.IsGroupHeader = false;
                    listItem.SetZonePowerButtonOnOff(ESTIA_ZONE.DHW);
                    listItem.SetZoneDisplayTemp(ESTIA_ZONE.DHW);
                    listItem.SetZoneModeImage(ESTIA_ZONE.DHW);
                    listItem.IsProhibitMode = listItem.IsZoneModeProhibit();
                    listItem.ZoneType = ESTIA_ZONE.DHW;

                    return listItem;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// EstiaListItemModel for serial number listview header.
        /// </summary>
        public EstiaListItemModel CreateEstiaHeaderItem(EstiaModel item)
        {
            // A null model returns null. Otherwise item.Control must be non-null, because
            // CreateCommonEstiaItem pads it.
            if (item != null)
            {
                var listItem = CreateCommonEstiaItem(item);
                listItem.ItemName = item.Name;
                // ZoneType is not assigned to headers, and UpdateEstiaItemModelOnStateChanged
                // routes them by IsGroupHeader instead.
                listItem.IsGroupHeader = true;
                listItem.IsAddAcVisible = false;
                listItem.EstiaState = item.EstiaState;
                // The power icon is computed from the state just assigned, so the row shows the
                // state it had when it was built.
                CreateEstiaHeaderItemPowerButtonIcon(listItem);

                return listItem;
            }
            return null;
        }

        /// <summary>
        /// To set/update the header ESTIA's power button on/off image.
        /// </summary>
        public void CreateEstiaHeaderItemPowerButtonIcon(EstiaListItemModel estiaListItem)
        {
            // The error code is the high byte followed by the low byte. "0000" and "ffff" both
            // count as no error. Any other code shows the error icon and skips the on/off logic.
            string errorCode = estiaListItem.EstiaState.Error_HighByte + estiaListItem.EstiaState.Error_LowByte;

            // Equals is an ordinal, case-sensitive compare, so only these exact spellings count as
            // no error.
            if (errorCode.Equals("0000") || errorCode.Equals("ffff"))
            {
                // Any zone that is on gives the on icon, and otherwise the off icon is shown. A
                // lock swaps in the _lock variant of either icon.
                if (IsAnyZonePowerOn(estiaListItem))
                {
                    // When locked, only the icon and the lock flag change. ZonePowerStatus keeps
                    // its earlier value.
                    if (estiaListItem.IsZoneOnOffProhibit())
                    {
                        estiaListItem.PowerOnOffImg = "on_40_24_lock";
                        estiaListItem.IsProhibitOnOff = true;
                    }
                    else
                    {
                        estiaListItem.ZonePowerStatus = ESTIA_ZONE_POWER_STATUS.ON;
                        estiaListItem.PowerOnOffImg = "on_40_24";
                        estiaListItem.IsProhibitOnOff = false;
                    }
                }
                else
                {
                    if (estiaListItem.IsZoneOnOffProhibit())
                    {
                        estiaListItem.PowerOnOffImg = "off_40_24_lock";
                        estiaListItem.IsProhibitOnOff = true;
                    }
                    else
                    {
                        estiaListItem.ZonePowerStatus = ESTIA_ZONE_POWER_STATUS.OFF;
                        estiaListItem.PowerOnOffImg = "off_40_24";
                        estiaListItem.IsProhibitOnOff = false;
                    }
                }
            }
            else
            {
                // The error branch sets ZonePowerStatus but leaves IsProhibitOnOff at its earlier
                // value.
                estiaListItem.ZonePowerStatus = ESTIA_ZONE_POWER_STATUS.ERROR;
                estiaListItem.PowerOnOffImg = "error_24_new";
            }
        }

        /// <summary>
        /// EstiaListItemModel for common listview item.
        /// </summary>
        private EstiaListItemModel CreateCommonEstiaItem(EstiaModel item)
        {
            // Copies the fields that all row types share, and every padded field must be non-null.
            // PadLeft pads only short strings: "5" becomes "05", while "0A" or a longer string
            // stays unchanged. GroupDeviceUniqueIds holds only this unit's id until
            // FindEstiaWithMinimumFeatures sets the full list for a group. MeritFeaturesCount is
            // computed once here from MeritFeature and is the value that
            // FindEstiaWithMinimumFeatures compares.
            EstiaListItemModel temp = new EstiaListItemModel()
            {
                GroupOrEstiaName = item.Name,
                Id = item.Id,
                DeviceUniqueId = item.DeviceUniqueId,
                GroupDeviceUniqueIds = new List<string>() { item.DeviceUniqueId },
                ACModelId = item.ACModelId,
                Control = item.Control.PadLeft(2, '0'),
                MeritFeature = item.MeritFeature,
                AdapterType = item.AdapterType,
                ACStateData = item.ACStateData,
                FirmwareCode = item.FirmwareCode,
                FirmwareVersion = item.FirmwareVersion,
                FirmwareUpgradeStatus = item.FirmwareUpgradeStatus,
                URL = item.URL,
                File = item.File,
                VersionInfo = item.VersionInfo,
                DHW_max = item.DHW_max.PadLeft(2, '0'),
                DHW_min = item.DHW_min.PadLeft(2, '0'),
                Zone1_wt_heat_max = item.Zone1_wt_heat_max.PadLeft(2, '0'),
                Zone1_wt_heat_min = item.Zone1_wt_heat_min.PadLeft(2, '0'),
                Zone2_wt_heat_max = item.Zone2_wt_heat_max.PadLeft(2, '0'),
                Zone2_wt_heat_min = item.Zone2_wt_heat_min.PadLeft(2, '0'),
                Zone1_2_wt_cool_max = item.Zone1_2_wt_cool_max.PadLeft(2, '0'),
                Zone1_2_wt_cool_min = item.Zone1_2_wt_cool_min.PadLeft(2, '0'),
                Zone1_2_rt_heat_max = item.Zone1_2_rt_heat_max.PadLeft(2, '0'),
                Zone1_2_rt_heat_min = item.Zone1_2_rt_heat_min.PadLeft(2, '0'),
                Zone1_2_rt_cool_max = item.Zone1_2_rt_cool_max.PadLeft(2, '0'),
                Zone1_2_rt_cool_min = item.Zone1_2_rt_cool_min.PadLeft(2, '0'),
                EstiaState = item.EstiaState,
                WaterRoom = item.WaterRoom.PadLeft(2, '0'),
                MeritFeaturesCount = this.CountEstiaMeritFeatures(item.MeritFeature),
            };
            return temp;

            
        }

        /// <summary>
        /// Splits the state hex string into two-character fields and assigns them to the properties
        /// of EstiaStateAttributes in the order reflection returns them. The field layout therefore
        /// depends on that property order. Properties past the end of the string, or a trailing odd
        /// character, stay unset. A null stateData throws.
        /// </summary>
        public EstiaStateAttributes ParseEstiaState(string stateData)
        {
            EstiaStateAttributes attributes = new EstiaStateAttributes();
            PropertyInfo[] propertyInfos = typeof(EstiaStateAttributes).GetProperties();
            int attrCount = propertyInfos.Length;
            for (int i = 0; i < attrCount; i++)
            {
                int startIndex = i * 2;
                // The check keeps Substring inside the string. For a 7-character string, fields 0
                // to 2 are read and field 3 is skipped.
                if (startIndex <= stateData.Length - 2)
                {
                    // Example: "0A1B" sets the first property to "0A" and the second to "1B", and
                    // every later property keeps its default. Every property must be a writable
                    // string, because SetValue receives a string.
                    string attrValue = stateData.Substring(startIndex, 2);
                    propertyInfos[i].SetValue(attributes, attrValue);
                }
            }
            return attributes;
        }

        /// <summary>
        /// Every attribute starts as "ff", the value the rest of this class treats as unset.
        /// UpdateOnReceivedCommandEstiaStateAttribute ignores "ff" fields, so a default state
        /// overwrites nothing.
        /// </summary>
        public EstiaStateAttributes CreateDefaultEstiaState()
        {
            EstiaStateAttributes attributes = new EstiaStateAttributes();
            PropertyInfo[] propertyInfos = typeof(EstiaStateAttributes).GetProperties();

            foreach (var property in propertyInfos)
            {
                // As in ParseEstiaState, every property must accept a string value.
                property.SetValue(attributes, "ff");
            }

            return attributes;
        }

        public ObservableCollection<EstiaModeButton> GetActiveZoneModelModes(ObservableCollection<EstiaZoneModel> estiaZones)
        {
            ObservableCollection<EstiaModeButton> result = new ObservableCollection<EstiaModeButton>();
            // First throws InvalidOperationException when no zone is active, so callers must have
            // marked one. The returned collection is new but holds the same button objects, so a
            // change to a button's flags is also seen through the zone's ZoneModes.
            var activeZone = estiaZones.Where(z => z.IsActive).First();
            foreach (var modeButton in activeZone.ZoneModes)
            {
                result.Add(modeButton);
            }
            return result;
        }

        /// <summary>
        /// Zones appear in the order zone 1, zone 2, hot water, with unsupported ones left out.
        /// Each builder parses ACStateData again and replaces item.EstiaState.
        /// </summary>
        public ObservableCollection<EstiaZoneModel> CreateEstiaZones(EstiaListItemModel item, bool isUseLatestTemp = true)
        {
            ObservableCollection<EstiaZoneModel> zones = new ObservableCollection<EstiaZoneModel>();

            // The flag is passed on to each builder's set-temperature lookups.
            var zone1 = CreateEstiaZone1_2Model(item, ESTIA_ZONE.ZONE_1, isUseLatestTemp);
            var zone2 = CreateEstiaZone1_2Model(item, ESTIA_ZONE.ZONE_2, isUseLatestTemp);
            var dhw = CreateEstiaZoneDHWModel(item, isUseLatestTemp);
            if (zone1 != null)
            {
                zones.Add(zone1);
            }
            if (zone2 != null)
            {
                zones.Add(zone2);
            }
            if (dhw != null)
            {
                zones.Add(dhw);
            }
            return zones;
        }

        private EstiaZoneModel CreateEstiaZoneDHWModel(EstiaListItemModel item, bool isUseLatestTemp = true)
        {
            if (item.Control == null)
            {
                return null;
            }
            // A null Control returns before this point. After it, the state is parsed and stored
            // before the DHW bit is checked, so item.EstiaState is replaced even when the method
            // returns null.
            EstiaStateAttributes attribute = this.ParseEstiaState(item.ACStateData);
            item.EstiaState = attribute;
            if (int.TryParse(item.Control, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
            {
                if ((value & (int)ESTIA_MERIT.DHW) == (int)ESTIA_MERIT.DHW)
                {
                    EstiaZoneModel zone = new EstiaZoneModel()
                    {
                        Title = ESTIA_ZONE.DHW.ToString(),
                        Icon = string.Empty,
                        Zone = ESTIA_ZONE.DHW,
                    };
                    // With an empty MeritFeature this returns null even though the hot water bit
                    // is set.
                    if (!string.IsNullOrEmpty(item.MeritFeature))
                    {
                        // Temp and SetTemp come from the same getter and differ only in its second
                        // argument.
                        zone.Temp = item.GetZoneSetTemp(ESTIA_ZONE.DHW, true, isUseLatestTemp);
                        zone.SetTemp = item.GetZoneSetTemp(ESTIA_ZONE.DHW, useLatest: isUseLatestTemp);
                        if (item.AcDeviceState != AcDeviceState.Connected)
                        {
                            // Priority: a unit that is not connected shows Offline, then hot water
                            // that is not on shows Off, and only otherwise is the current mode's
                            // text shown.
                            zone.Mode = EstiaModeTextDictionary[ESTIA_ZONE_MODE.OFFLINE];
                        }
                        else if (!item.IsDHWStatusOn())
                        {
                            zone.Mode = EstiaModeTextDictionary[ESTIA_ZONE_MODE.DHW_OFF];
                        }
                        else
                        {
                            zone.Mode = EstiaModeTextDictionary[item.GetZoneMode(ESTIA_ZONE.DHW)];
                        }

                        if (item.ZoneType == ESTIA_ZONE.DHW)
                        {
                            // Only the zone that matches the item's ZoneType is marked active
                            // here. The other zones are not set.
                            zone.IsActive = true;
                        }
                        zone.ZoneModes = this.CreateZoneModes(item, ESTIA_ZONE.DHW);
                        zone.IsProhibit = item.IsAnyProhibit();

                        return zone;
                    }
                }
                else
                {
                    return null;
                }
            }
            return null;
        }
        #endregion

        #region get modes menu
        /// <summary>
        /// Each function shows DISABLE when the unit lacks its merit bit, and otherwise ON or OFF
        /// from Merit_LowByte. Frost protection also needs a valid zone in heating, and a
        /// set-temperature lock shows it as PROHIBIT. If either byte fails to parse, the menu keeps
        /// its defaults.
        /// </summary>
        internal EstiaFunctionMenuStatus GetFunctionMenu(EstiaListItemModel estiaOperationItem)
        {
            EstiaFunctionMenuStatus estiaFunctionMenu = new EstiaFunctionMenuStatus();
            //night setback
            bool isMeritOk = int.TryParse(estiaOperationItem.MeritFeature, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int meritValue);
            bool isMeritLowByteOk = int.TryParse(estiaOperationItem.EstiaState.Merit_LowByte, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int meritLowByteValue);
            // If either value fails to parse, all five statuses keep the defaults of a new
            // EstiaFunctionMenuStatus.
            if (isMeritOk && isMeritLowByteOk)
            {
                // Each function follows the same pattern: the MeritFeature bit says whether the
                // unit supports it, and the matching Merit_LowByte bit says whether it is on.
                if ((meritValue & (int)ESTIA_MERIT.NIGHT_SETBACK) == (int)ESTIA_MERIT.NIGHT_SETBACK)
                {
                    if ((meritLowByteValue & (int)ESTIA_FUNCTION_STATE.NIGHT_SETBACK) == (int)ESTIA_FUNCTION_STATE.NIGHT_SETBACK)
                    {
                        estiaFunctionMenu.NightSetBackStatus = EstiaFunctionStatusEnum.ON;
                    }
                    else
                    {
                        estiaFunctionMenu.NightSetBackStatus = EstiaFunctionStatusEnum.OFF;
                    }
                }
                else
                {
                    estiaFunctionMenu.NightSetBackStatus = EstiaFunctionStatusEnum.DISABLE;
                }

                //Silent 
                if ((meritValue & (int)ESTIA_MERIT.SILENT) == (int)ESTIA_MERIT.SILENT)
                {
                    if ((meritLowByteValue & (int)ESTIA_FUNCTION_STATE.SILENT) == (int)ESTIA_FUNCTION_STATE.SILENT)
                    {
                        estiaFunctionMenu.SilentStatus = EstiaFunctionStatusEnum.ON;
                    }
                    else
                    {
                        estiaFunctionMenu.SilentStatus = EstiaFunctionStatusEnum.OFF;
                    }
                }
                else
                {
                    estiaFunctionMenu.SilentStatus = EstiaFunctionStatusEnum.DISABLE;
                }

                //Hot Water Booster
                if ((meritValue & (int)ESTIA_MERIT.HOT_WATER_BOOSTER) == (int)ESTIA_MERIT.HOT_WATER_BOOSTER)
                {
                    if ((meritLowByteValue & (int)ESTIA_FUNCTION_STATE.HOT_WATER_BOOSTER) == (int)ESTIA_FUNCTION_STATE.HOT_WATER_BOOSTER)
                    {
                        estiaFunctionMenu.HotWaterBoosterStatus = EstiaFunctionStatusEnum.ON;
                    }
                    else
                    {
                        estiaFunctionMenu.HotWaterBoosterStatus = EstiaFunctionStatusEnum.OFF;
                    }
                }
                else
                {
                    estiaFunctionMenu.HotWaterBoosterStatus = EstiaFunctionStatusEnum.DISABLE;
                }

                //Anti Backteria
                if ((meritValue & (int)ESTIA_MERIT.ANTI_BACTERIA) == (int)ESTIA_MERIT.ANTI_BACTERIA)
                {
                    if ((meritLowByteValue & (int)ESTIA_FUNCTION_STATE.ANTI_BACTERIA) == (int)ESTIA_FUNCTION_STATE.ANTI_BACTERIA)
                    {
                        estiaFunctionMenu.AntiBacteriaStatus = EstiaFunctionStatusEnum.ON;
                    }
                    else
                    {
                        estiaFunctionMenu.AntiBacteriaStatus = EstiaFunctionStatusEnum.OFF;
                    }
                }
                else
                {
                    estiaFunctionMenu.AntiBacteriaStatus = EstiaFunctionStatusEnum.DISABLE;
                }

                //Frost Protect
                if ((estiaOperationItem.IsZone1Valid && estiaOperationItem.IsZone1_2ModeHeating(ESTIA_ZONE.ZONE_1))
                    || estiaOperationItem.IsZone2Valid && estiaOperationItem.IsZone1_2ModeHeating(ESTIA_ZONE.ZONE_2))
                {
                    // Reached only when zone 1 or zone 2 is valid and heating; && binds tighter
                    // than ||, so the outer test reads as two grouped pairs. Outside heating,
                    // frost protection is DISABLE whether or not it is supported.
                    if ((meritValue & (int)ESTIA_MERIT.FROST_PROTECT) == (int)ESTIA_MERIT.FROST_PROTECT)
                    {
                        if ((meritLowByteValue & (int)ESTIA_FUNCTION_STATE.FROST_PROTECT) == (int)ESTIA_FUNCTION_STATE.FROST_PROTECT)
                        {
                            estiaFunctionMenu.FrostProtectStatus = EstiaFunctionStatusEnum.ON;
                        }
                        else
                        {
                            estiaFunctionMenu.FrostProtectStatus = EstiaFunctionStatusEnum.OFF;
                        }
                        // PROHIBIT overrides ON or OFF, but only for a supported function. An
                        // unsupported one stays DISABLE.
                        if (estiaOperationItem.IsZoneSetTempProhibit())
                        {
                            estiaFunctionMenu.FrostProtectStatus = EstiaFunctionStatusEnum.PROHIBIT;
                        }
                    }
                    else
                    {
                        estiaFunctionMenu.FrostProtectStatus = EstiaFunctionStatusEnum.DISABLE;
                    }
                }
                else
                {
                    estiaFunctionMenu.FrostProtectStatus = EstiaFunctionStatusEnum.DISABLE;
                }
            }

            return estiaFunctionMenu;
        }

        internal EstiaModeMenuStatus GetModeMenu(EstiaListItemModel estiaOperationItem)
        {
            // The four setters each fill a separate field and do not read each other's results, so
            // their order does not matter. Each setter returns the same object it was given.
            EstiaModeMenuStatus estiaModeMenu = new EstiaModeMenuStatus();

            //Compressor
            SetModeMenuCompressorStatus(estiaModeMenu, estiaOperationItem);
            //Heater
            SetModeMenuHeaterStatus(estiaModeMenu, estiaOperationItem);
            //Pump
            SetModeMenuPumpStatus(estiaModeMenu, estiaOperationItem);
            //Boiler
            SetModeMenuBoilerStatus(estiaModeMenu, estiaOperationItem);

            return estiaModeMenu;
        }
        #region mode menu status
        private EstiaModeMenuStatus SetModeMenuCompressorStatus(EstiaModeMenuStatus modeMenu, EstiaListItemModel estiaOperationItem)
        {
            if (modeMenu == null)
            {
                return modeMenu;
            }
            // Each byte starts as OFF, and one that fails to parse counts as OFF. A byte counts as
            // ON when all bits of ESTIA_MODE_STATUS.ON are present; its other bits are ignored.
            ESTIA_MODE_STATUS zone1CompStatus = ESTIA_MODE_STATUS.OFF, zone2CompStatus = ESTIA_MODE_STATUS.OFF, dhwCompStatus = ESTIA_MODE_STATUS.OFF;
            if (int.TryParse(estiaOperationItem.EstiaState.Zone1_CompStatus, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result1))
            {
                if ((result1 & (int)ESTIA_MODE_STATUS.ON) == (int)ESTIA_MODE_STATUS.ON)
                {
                    zone1CompStatus = ESTIA_MODE_STATUS.ON;
                }
                else
                {
                    zone1CompStatus = ESTIA_MODE_STATUS.OFF;
                }
            }
            if (int.TryParse(estiaOperationItem.EstiaState.Zone2_CompStatus, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result2))
            {
                if ((result2 & (int)ESTIA_MODE_STATUS.ON) == (int)ESTIA_MODE_STATUS.ON)
                {
                    zone2CompStatus = ESTIA_MODE_STATUS.ON;
                }
                else
                {
                    zone2CompStatus = ESTIA_MODE_STATUS.OFF;
                }
            }
            if (int.TryParse(estiaOperationItem.EstiaState.DHW_CompStatus, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result3))
            {
                if ((result3 & (int)ESTIA_MODE_STATUS.ON) == (int)ESTIA_MODE_STATUS.ON)
                {
                    dhwCompStatus = ESTIA_MODE_STATUS.ON;
                }
                else
                {
                    dhwCompStatus = ESTIA_MODE_STATUS.OFF;
                }
            }
            // The compressor only ever gets set to ON here. Otherwise the menu default is left.
            if (zone1CompStatus == ESTIA_MODE_STATUS.ON
                || zone2CompStatus == ESTIA_MODE_STATUS.ON
                || dhwCompStatus == ESTIA_MODE_STATUS.ON)
            {
                modeMenu.Compressor = EstiaModeMenuStatusEnum.ON;
            }

            return modeMenu;
        }

        private EstiaModeMenuStatus SetModeMenuHeaterStatus(EstiaModeMenuStatus modeMenu, EstiaListItemModel estiaOperationItem)
        {
            if (modeMenu == null)
            {
                return modeMenu;
            }
            // Reads the heater status bytes the same way the compressor bytes are read. Unlike the
            // compressor, every outcome writes a value, OFF included.
            ESTIA_MODE_STATUS zone1HeaterStatus = ESTIA_MODE_STATUS.OFF, zone2HeaterStatus = ESTIA_MODE_STATUS.OFF, dhwHeaterStatus = ESTIA_MODE_STATUS.OFF;
            if (int.TryParse(estiaOperationItem.EstiaState.Zone1_HeaterStatus, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result1))
            {
                if ((result1 & (int)ESTIA_MODE_STATUS.ON) == (int)ESTIA_MODE_STATUS.ON)
                {
                    zone1HeaterStatus = ESTIA_MODE_STATUS.ON;
                }
                else
                {
                    zone1HeaterStatus = ESTIA_MODE_STATUS.OFF;
                }
            }
            if (int.TryParse(estiaOperationItem.EstiaState.Zone2_HeaterStatus, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result2))
            {
                if ((result2 & (int)ESTIA_MODE_STATUS.ON) == (int)ESTIA_MODE_STATUS.ON)
                {
                    zone2HeaterStatus = ESTIA_MODE_STATUS.ON;
                }
                else
                {
                    zone2HeaterStatus = ESTIA_MODE_STATUS.OFF;
                }
            }
            if (int.TryParse(estiaOperationItem.EstiaState.DHW_HeaterStatus, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result3))
            {
                if ((result3 & (int)ESTIA_MODE_STATUS.ON) == (int)ESTIA_MODE_STATUS.ON)
                {
                    dhwHeaterStatus = ESTIA_MODE_STATUS.ON;
                }
                else
                {
                    dhwHeaterStatus = ESTIA_MODE_STATUS.OFF;
                }
            }
            // Heater on for a zone and for the tank gives FULL, zone only gives HYDRO, tank only
            // gives TANK.
            if ((zone1HeaterStatus == ESTIA_MODE_STATUS.ON
                || zone2HeaterStatus == ESTIA_MODE_STATUS.ON)
                && dhwHeaterStatus == ESTIA_MODE_STATUS.ON)
            {
                modeMenu.ElectricalHeat = EstiaModeMenuStatusEnum.HEAT_FULL;
            }
            else if (zone1HeaterStatus == ESTIA_MODE_STATUS.ON
                || zone2HeaterStatus == ESTIA_MODE_STATUS.ON)
            {
                modeMenu.ElectricalHeat = EstiaModeMenuStatusEnum.HEAT_HYDRO;
            }
            else if (dhwHeaterStatus == ESTIA_MODE_STATUS.ON)
            {
                modeMenu.ElectricalHeat = EstiaModeMenuStatusEnum.HEAT_TANK;
            }
            else
            {
                modeMenu.ElectricalHeat = EstiaModeMenuStatusEnum.OFF;
            }
            return modeMenu;
        }

        private EstiaModeMenuStatus SetModeMenuPumpStatus(EstiaModeMenuStatus modeMenu, EstiaListItemModel estiaOperationItem)
        {
            if (modeMenu == null)
            {
                return modeMenu;
            }
            // Pump and boiler both read Merit_HighByte from the parsed state, not the MeritFeature
            // string.
            if (int.TryParse(estiaOperationItem.EstiaState.Merit_HighByte, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result))
            {
                // Both manual pump bits give PUMP_FULL. If the byte does not parse, Pump keeps its
                // default.
                if ((result & (int)ESTIA_MODE_STATUS.MANUAL_PUMP_MODE_1) == (int)ESTIA_MODE_STATUS.MANUAL_PUMP_MODE_1
                    || (result & (int)ESTIA_MODE_STATUS.MANUAL_PUMP_MODE_2) == (int)ESTIA_MODE_STATUS.MANUAL_PUMP_MODE_2)
                {
                    // With both bits set, PUMP_FULL wins because it is tested first. The outer
                    // condition guarantees that one of the three inner branches matches.
                    if ((result & (int)ESTIA_MODE_STATUS.MANUAL_PUMP_MODE_1) == (int)ESTIA_MODE_STATUS.MANUAL_PUMP_MODE_1
                    && (result & (int)ESTIA_MODE_STATUS.MANUAL_PUMP_MODE_2) == (int)ESTIA_MODE_STATUS.MANUAL_PUMP_MODE_2)
                    {
                        modeMenu.Pump = EstiaModeMenuStatusEnum.PUMP_FULL;
                    }
                    else if ((result & (int)ESTIA_MODE_STATUS.MANUAL_PUMP_MODE_1) == (int)ESTIA_MODE_STATUS.MANUAL_PUMP_MODE_1)
                    {
                        modeMenu.Pump = EstiaModeMenuStatusEnum.PUMP_1;
                    }
                    else if ((result & (int)ESTIA_MODE_STATUS.MANUAL_PUMP_MODE_2) == (int)ESTIA_MODE_STATUS.MANUAL_PUMP_MODE_2)
                    {
                        modeMenu.Pump = EstiaModeMenuStatusEnum.PUMP_2;
                    }
                }
                else
                {
                    modeMenu.Pump = EstiaModeMenuStatusEnum.OFF;
                }
            }
            return modeMenu;
        }

        private EstiaModeMenuStatus SetModeMenuBoilerStatus(EstiaModeMenuStatus modeMenu, EstiaListItemModel estiaOperationItem)
        {
            if (modeMenu == null)
            {
                return modeMenu;
            }
            if (int.TryParse(estiaOperationItem.EstiaState.Merit_HighByte, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int result))
            {
                // Boiler is ON when all bits of MANUAL_BOILER_MODE are set. An unparsable byte
                // leaves Boiler at its default.
                if ((result & (int)ESTIA_MODE_STATUS.MANUAL_BOILER_MODE) == (int)ESTIA_MODE_STATUS.MANUAL_BOILER_MODE)
                {
                    modeMenu.Boiler = EstiaModeMenuStatusEnum.ON;
                }
                else
                {
                    modeMenu.Boiler = EstiaModeMenuStatusEnum.OFF;
                }
            }
            return modeMenu;
        }
        #endregion

        #endregion
        internal string GetActiveModeBackgroundImage(ObservableCollection<EstiaModeButton> estiaModeButtons)
        {
            var selectedMode = estiaModeButtons.Where(b => b.IsActive).FirstOrDefault();
            if (selectedMode != null)
            {
                // Throws KeyNotFoundException for a mode that is missing from the dictionary.
                return EstiaModeBackgroundImageDictionary[selectedMode.Mode];
            }

            return "";
        }

        internal string GetActiveModeBackgroundColor(ObservableCollection<EstiaModeButton> estiaModeButtons)
        {
            var selectedMode = estiaModeButtons.Where(b => b.IsActive).FirstOrDefault();
            if (selectedMode != null)
            {
                // Same lookup as GetActiveModeBackgroundImage, against the color table, and a mode
                // missing from that table throws KeyNotFoundException as well.
                return EstiaModeBackgroundColorDictionary[selectedMode.Mode];
            }

            return "";
        }

        private EstiaZoneModel CreateEstiaZone1_2Model(EstiaListItemModel item, ESTIA_ZONE zone, bool isUseLatestTemp = true)
        {
            // The state is parsed again from ACStateData and stored on the item before any check,
            // so item.EstiaState is replaced even when this zone is skipped. There is no null
            // Control check here; int.TryParse returns false for null, so a null Control returns
            // null.
            EstiaStateAttributes attribute = this.ParseEstiaState(item.ACStateData);
            item.EstiaState = attribute;
            int meritFeatureValue = 0;
            string zoneDisplayName = string.Empty;
            switch (zone)
            {
                case ESTIA_ZONE.ZONE_1:
                    meritFeatureValue = (int)ESTIA_MERIT.ZONE_1;
                    zoneDisplayName = ESTIA_ZONE.ZONE_1.ToString().Replace("_", " ");
                    break;

                case ESTIA_ZONE.ZONE_2:
                    meritFeatureValue = (int)ESTIA_MERIT.ZONE_2;
                    zoneDisplayName = ESTIA_ZONE.ZONE_2.ToString().Replace("_", " ");
                    break;
            }

            if (int.TryParse(item.Control, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
            {
                if ((value & meritFeatureValue) == meritFeatureValue)
                {
                    EstiaZoneModel estiaZone = new EstiaZoneModel()
                    {
                        Title = zoneDisplayName,
                        Zone = zone,
                    };
                    // The auto icon needs auto to be on for this zone and auto support on the
                    // unit.
                    if (item.IsZoneAutoOn(zone) && item.IsZoneAutoValid())
                    {
                        estiaZone.Icon = "auto_off_list_24_ESTIA";
                    }
                    else
                    {
                        estiaZone.Icon = string.Empty;
                    }
                  
                    // Temp passes true as the third argument and SetTemp does not; otherwise the
                    // two calls match, including the empty second argument.
                    estiaZone.Temp = item.GetZone1_2SetTemp(zone, "", true, isUseLatestTemp);
                    estiaZone.SetTemp = item.GetZone1_2SetTemp(zone, "", useLatest: isUseLatestTemp);
                    if (item.AcDeviceState != AcDeviceState.Connected)
                    {
                        estiaZone.Mode = EstiaModeTextDictionary[ESTIA_ZONE_MODE.OFFLINE];
                    }
                    else if (!item.IsZoneStatusOn(zone))
                    {
                        // Same priority as the hot water builder: Offline first, then Off when the
                        // zone is not on, then the text for the current mode.
                        estiaZone.Mode = EstiaModeTextDictionary[ESTIA_ZONE_MODE.OFF];
                    }
                    else
                    {
                        estiaZone.Mode = EstiaModeTextDictionary[item.GetZoneMode(zone)];
                    }

                    if (item.ZoneType == zone)
                    {
                        estiaZone.IsActive = true;
                    }
                    estiaZone.ZoneModes = this.CreateZoneModes(item, zone);
                    estiaZone.IsProhibit = item.IsAnyProhibit();

                    return estiaZone;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the mode buttons for a zone. An offline unit gets only one active Offline button.
        /// Hot water gets Off and On. Zones get Off, then Heat if the HYDRO_MODE bit is set and
        /// Cool if the ROOM_MODE bit is set.
        /// </summary>
        public ObservableCollection<EstiaModeButton> CreateZoneModes(EstiaListItemModel item, ESTIA_ZONE zone)
        {
            ObservableCollection<EstiaModeButton> modes = new ObservableCollection<EstiaModeButton>();
            if (item.AcDeviceState != AcDeviceState.Connected)
            {
                // Every field comes from the OFFLINE entries of the four tables, and the prohibit
                // flags are still read from the item.
                EstiaModeButton mode = new EstiaModeButton()
                {
                    Title = EstiaModeTextDictionary[ESTIA_ZONE_MODE.OFFLINE],
                    Icon = EstiaModeIconDictionary[ESTIA_ZONE_MODE.OFFLINE],
                    IconWhenInactive = EstiaModeIconWhenInactiveDictionary[ESTIA_ZONE_MODE.OFFLINE],
                    IconWhenOff = EstiaModeIconWhenOffDictionary[ESTIA_ZONE_MODE.OFFLINE],
                    Mode = ESTIA_ZONE_MODE.OFFLINE,
                    IsActive = true,
                    IsOnOffProhibit = item.IsZoneOnOffProhibit(),
                    IsModeProhibit = item.IsZoneModeProhibit()
                };
                modes.Add(mode);
                return modes;
            }
            if (zone == ESTIA_ZONE.DHW)
            {
                EstiaModeButton offMode = new EstiaModeButton()
                {
                    Title = EstiaModeTextDictionary[ESTIA_ZONE_MODE.DHW_OFF],
                    Icon = EstiaModeIconDictionary[ESTIA_ZONE_MODE.DHW_OFF],
                    IconWhenInactive = EstiaModeIconWhenInactiveDictionary[ESTIA_ZONE_MODE.DHW_OFF],
                    IconWhenOff = EstiaModeIconWhenOffDictionary[ESTIA_ZONE_MODE.DHW_OFF],
                    Mode = ESTIA_ZONE_MODE.DHW_OFF,
                    IsOnOffProhibit = item.IsZoneOnOffProhibit(),
                    IsModeProhibit = item.IsZoneModeProhibit()
                };
                // Exactly one of Off and On is active, decided by IsZoneStatusOn for hot water.
                if (!item.IsZoneStatusOn(ESTIA_ZONE.DHW))
                {
                    offMode.IsActive = true;
                }
                modes.Add(offMode);
                EstiaModeButton onMode = new EstiaModeButton()
                {
                    Title = EstiaModeTextDictionary[ESTIA_ZONE_MODE.DHW_ON],
                    Icon = EstiaModeIconDictionary[ESTIA_ZONE_MODE.DHW_ON],
                    IconWhenInactive = EstiaModeIconWhenInactiveDictionary[ESTIA_ZONE_MODE.DHW_ON],
                    IconWhenOff = EstiaModeIconWhenOffDictionary[ESTIA_ZONE_MODE.DHW_ON],
                    Mode = ESTIA_ZONE_MODE.DHW_ON,
                    IsOnOffProhibit = item.IsZoneOnOffProhibit(),
                    IsModeProhibit = item.IsZoneModeProhibit()
                };
                if (item.IsZoneStatusOn(ESTIA_ZONE.DHW))
                {
                    onMode.IsActive = true;
                }
                // The hot water On button is always marked as the current mode, whether or not hot
                // water is on.
                onMode.IsCurrentMode = true;
                modes.Add(onMode);
            }
            else
            {
                EstiaModeButton offMode = new EstiaModeButton()
                {
                    Title = EstiaModeTextDictionary[ESTIA_ZONE_MODE.OFF],
                    Icon = EstiaModeIconDictionary[ESTIA_ZONE_MODE.OFF],
                    IconWhenInactive = EstiaModeIconWhenInactiveDictionary[ESTIA_ZONE_MODE.OFF],
                    IconWhenOff = EstiaModeIconWhenOffDictionary[ESTIA_ZONE_MODE.OFF],
                    Mode = ESTIA_ZONE_MODE.OFF,
                    IsOnOffProhibit = item.IsZoneOnOffProhibit(),
                    IsModeProhibit = item.IsZoneModeProhibit()
                };
                if (!item.IsZoneStatusOn(zone))
                {
                    offMode.IsActive = true;
                }
                modes.Add(offMode);
                EstiaModeButton coolMode = new EstiaModeButton()
                {
                    Title = EstiaModeTextDictionary[ESTIA_ZONE_MODE.COOLING],
                    Icon = EstiaModeIconDictionary[ESTIA_ZONE_MODE.COOLING],
                    IconWhenInactive = EstiaModeIconWhenInactiveDictionary[ESTIA_ZONE_MODE.COOLING],
                    IconWhenOff = EstiaModeIconWhenOffDictionary[ESTIA_ZONE_MODE.COOLING],
                    Mode = ESTIA_ZONE_MODE.COOLING,
                    IsOnOffProhibit = item.IsZoneOnOffProhibit(),
                    IsModeProhibit = item.IsZoneModeProhibit()
                };
                EstiaModeButton heatMode = new EstiaModeButton()
                {
                    Title = EstiaModeTextDictionary[ESTIA_ZONE_MODE.HEATING],
                    Icon = EstiaModeIconDictionary[ESTIA_ZONE_MODE.HEATING],
                    IconWhenInactive = EstiaModeIconWhenInactiveDictionary[ESTIA_ZONE_MODE.HEATING],
                    IconWhenOff = EstiaModeIconWhenOffDictionary[ESTIA_ZONE_MODE.HEATING],
                    Mode = ESTIA_ZONE_MODE.HEATING,
                    IsOnOffProhibit = item.IsZoneOnOffProhibit(),
                    IsModeProhibit = item.IsZoneModeProhibit()
                };
                // Heat or cool becomes active only while the zone is on. A zone that is on but
                // whose mode is OFF also gets Off marked active.
                if (item.IsZoneStatusOn(zone))
                {
                    if (item.GetZoneMode(zone) == ESTIA_ZONE_MODE.COOLING)
                    {
                        coolMode.IsActive = true;
                        heatMode.IsActive = false;
                    }
                    else if (item.GetZoneMode(zone) == ESTIA_ZONE_MODE.HEATING)
                    {
                        heatMode.IsActive = true;
                        coolMode.IsActive = false;
                    }
                    else if (item.GetZoneMode(zone) == ESTIA_ZONE_MODE.OFF)
                    {
                        offMode.IsActive = true;
                    }
                }
                // IsCurrentMode follows the stored mode even when the zone is off, so a zone that
                // is off still records whether heat or cool is its mode.
                if (item.GetZoneMode(zone) == ESTIA_ZONE_MODE.COOLING)
                {
                    coolMode.IsCurrentMode = true;
                    heatMode.IsCurrentMode = false;
                }
                else if (item.GetZoneMode(zone) == ESTIA_ZONE_MODE.HEATING)
                {
                    heatMode.IsCurrentMode = true;
                    coolMode.IsCurrentMode = false;
                }

                // Heat and Cool are added only if WaterRoom parses. Otherwise the zone shows just
                // Off.
                if (int.TryParse(item.WaterRoom, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int waterRoom))
                {
                    if ((waterRoom & (int)ESTIA_WATER_MERIT.HYDRO_MODE) == (int)ESTIA_WATER_MERIT.HYDRO_MODE)
                    {
                        modes.Add(heatMode);
                    }
                    if ((waterRoom & (int)ESTIA_WATER_MERIT.ROOM_MODE) == (int)ESTIA_WATER_MERIT.ROOM_MODE)
                    {
                        modes.Add(coolMode);
                    }
                }
            }

            return modes;
        }

        /// <summary>
        /// Counts how many ESTIA_MERIT flags are fully set in the hex merit value. Empty or
        /// unparsable input gives 0. An enum member with value 0 always matches and is counted.
        /// </summary>
        public int CountEstiaMeritFeatures(string meritFeature)
        {
            int count = 0;
            // Example: a merit value of "03" counts every flag whose bits all lie within 3. A flag
            // that needs any bit outside 3 is not counted.
            if (!string.IsNullOrEmpty(meritFeature) && int.TryParse(meritFeature, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int value))
            {
                foreach (ESTIA_MERIT merit in Enum.GetValues(typeof(ESTIA_MERIT)))
                {
                    if ((value & (int)merit) == (int)merit)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Builds one combined item for a group of units so that one control covers them all. With
        /// exactly one unit it returns that unit. Otherwise it copies the unit with the fewest
        /// merit features, then intersects capabilities and narrows every temperature range.
        /// Exceptions are logged and an empty model is returned. An empty list gives a null result
        /// and lands in the catch block.
        /// </summary>
        public EstiaListItemModel FindEstiaWithMinimumFeatures(List<EstiaListItemModel> allEstias)
        {
            EstiaListItemModel selectedEstia = new EstiaListItemModel();
            try
            {
                // A null list skips this branch, fails at the foreach below and ends in the catch,
                // which returns the empty model.
                if (allEstias != null && allEstias.Count == 1)
                {
                    // With one unit the item itself is returned, so the group name and merged
                    // ranges are not applied, and edits to the result change that unit's item.
                    selectedEstia = allEstias[0];
                }
                else
                {
                    // Starting values for the folds. The control mask starts at all bits 0xFF and
                    // is ANDed down. Each max starts at 0xFF and keeps the smallest value seen.
                    // Each min starts at -0xFF and keeps the largest value seen. Example: DHW_max
                    // values "3C" and "37" give 0x37.
                    int ctrlValue = 0xFF;
                    int lowestNumberOfMerits = 0xFF;
                    int minDHW_maxValue = 0xFF;
                    int maxDHW_minValue = -0xFF;
                    int minZone1_2_rt_cool_maxValue = 0xFF;
                    int maxZone1_2_rt_cool_minValue = -0xFF;
                    int minZone1_2_rt_heat_maxValue = 0xFF;
                    int maxZone1_2_rt_heat_minValue = -0xFF;
                    int minZone1_2_wt_cool_maxValue = 0xFF;
                    int maxZone1_2_wt_cool_minValue = -0xFF;
                    int minZone1_wt_heat_maxValue = 0xFF;
                    int maxZone1_wt_heat_minValue = -0xFF;
                    int minZone2_wt_heat_maxValue = 0xFF;
                    int maxZone2_wt_heat_minValue = -0xFF;
                    bool isValid = false;
                    // isCross marks that some unit has the mixed water/room bit set, and isValid
                    // marks that some unit lacks it. Only both together disable the temperature
                    // list for the group.
                    bool isCross = false;
                    // Device ids in list order. They become GroupDeviceUniqueIds only when the
                    // merged values are written.
                    List<string> devices = new List<string>();
                    foreach (var estiaItem in allEstias)
                    {
                        devices.Add(estiaItem.DeviceUniqueId);
                        // A WaterRoom that is empty or not hex sets neither flag.
                        if (!string.IsNullOrEmpty(estiaItem.WaterRoom) && int.TryParse(estiaItem.WaterRoom, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int waterRoom))
                        {
                            if ((waterRoom & (int)ESTIA_WATER_MERIT.MIXED_MODE) == (int)ESTIA_WATER_MERIT.MIXED_MODE)
                            {
                                isCross = true;
                            }
                            else
                            {
                                isValid = true;
                            }
                        }
                        if (!string.IsNullOrEmpty(estiaItem.Control)
                            && int.TryParse(estiaItem.Control, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int control))
                        {
                            // Control is ANDed so that the group keeps only capabilities every
                            // unit has. Example: "0F" and "0B" give 0x0B. A unit with an empty or
                            // unparsable Control is left out of the AND.
                            ctrlValue &= control;
                        }
                        // MeritFeaturesCount was computed from each item's MeritFeature when the
                        // item was built.
                        if (estiaItem.MeritFeaturesCount < lowestNumberOfMerits)
                        {
                            lowestNumberOfMerits = estiaItem.MeritFeaturesCount;
                        }
                        // Each range bound is folded on its own, so the group's max can come from
                        // one unit and its min from another. A bound that is empty or not hex is
                        // skipped.
                        if (!string.IsNullOrEmpty(estiaItem.DHW_max)
                            && int.TryParse(estiaItem.DHW_max, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int DHW_maxv)
                            && DHW_maxv < minDHW_maxValue)
                        {
                            minDHW_maxValue = DHW_maxv;
                        }

                        if (!string.IsNullOrEmpty(estiaItem.DHW_min)
                            && int.TryParse(estiaItem.DHW_min, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int DHW_minv)
                            && DHW_minv > maxDHW_minValue)
                        {
                            maxDHW_minValue = DHW_minv;
                        }
                        if (!string.IsNullOrEmpty(estiaItem.Zone1_2_rt_cool_max)
                            && int.TryParse(estiaItem.Zone1_2_rt_cool_max, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int Zone1_2_rt_cool_maxv)
                            && Zone1_2_rt_cool_maxv < minZone1_2_rt_cool_maxValue)
                        {
                            minZone1_2_rt_cool_maxValue = Zone1_2_rt_cool_maxv;
                        }

                        if (!string.IsNullOrEmpty(estiaItem.Zone1_2_rt_cool_min)
                            && int.TryParse(estiaItem.Zone1_2_rt_cool_min, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int Zone1_2_rt_cool_minv)
                            && Zone1_2_rt_cool_minv > maxZone1_2_rt_cool_minValue)
                        {
                            maxZone1_2_rt_cool_minValue = Zone1_2_rt_cool_minv;
                        }
                        if (!string.IsNullOrEmpty(estiaItem.Zone1_2_rt_heat_max)
                            && int.TryParse(estiaItem.Zone1_2_rt_heat_max, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int Zone1_2_rt_heat_maxv)
                            && Zone1_2_rt_heat_maxv < minZone1_2_rt_heat_maxValue)
                        {
                            minZone1_2_rt_heat_maxValue = Zone1_2_rt_heat_maxv;
                        }

                        if (!string.IsNullOrEmpty(estiaItem.Zone1_2_rt_heat_min)
                            && int.TryParse(estiaItem.Zone1_2_rt_heat_min, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int Zone1_2_rt_heat_minv)
                            && Zone1_2_rt_heat_minv > maxZone1_2_rt_heat_minValue)
                        {
                            maxZone1_2_rt_heat_minValue = Zone1_2_rt_heat_minv;
                        }
                        if (!string.IsNullOrEmpty(estiaItem.Zone1_2_wt_cool_max)
                            && int.TryParse(estiaItem.Zone1_2_wt_cool_max, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int Zone1_2_wt_cool_maxv)
                            && Zone1_2_wt_cool_maxv < minZone1_2_wt_cool_maxValue)
                        {
                            minZone1_2_wt_cool_maxValue = Zone1_2_wt_cool_maxv;
                        }

                        if (!string.IsNullOrEmpty(estiaItem.Zone1_2_wt_cool_min)
                            && int.TryParse(estiaItem.Zone1_2_wt_cool_min, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int Zone1_2_wt_cool_minv)
                            && Zone1_2_wt_cool_minv > maxZone1_2_wt_cool_minValue)
                        {
                            maxZone1_2_wt_cool_minValue = Zone1_2_wt_cool_minv;
                        }
                        if (!string.IsNullOrEmpty(estiaItem.Zone1_wt_heat_max)
                            && int.TryParse(estiaItem.Zone1_wt_heat_max, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int Zone1_wt_heat_maxv)
                            && Zone1_wt_heat_maxv < minZone1_wt_heat_maxValue)
                        {
                            minZone1_wt_heat_maxValue = Zone1_wt_heat_maxv;
                        }

                        if (!string.IsNullOrEmpty(estiaItem.Zone1_wt_heat_min)
                            && int.TryParse(estiaItem.Zone1_wt_heat_min, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int Zone1_wt_heat_minv)
                            && Zone1_wt_heat_minv > maxZone1_wt_heat_minValue)
                        {
                            maxZone1_wt_heat_minValue = Zone1_wt_heat_minv;
                        }
                        if (!string.IsNullOrEmpty(estiaItem.Zone2_wt_heat_max)
                            && int.TryParse(estiaItem.Zone2_wt_heat_max, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int Zone2_wt_heat_maxv)
                            && Zone2_wt_heat_maxv < minZone2_wt_heat_maxValue)
                        {
                            minZone2_wt_heat_maxValue = Zone2_wt_heat_maxv;
                        }

                        if (!string.IsNullOrEmpty(estiaItem.Zone2_wt_heat_min)
                            && int.TryParse(estiaItem.Zone2_wt_heat_min, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int Zone2_wt_heat_minv)
                            && Zone2_wt_heat_minv > maxZone2_wt_heat_minValue)
                        {
                            maxZone2_wt_heat_minValue = Zone2_wt_heat_minv;
                        }
                    }

                    // FirstOrDefault returns the first unit with the lowest count. The reflection
                    // copy below fills in all its properties except EstiaState, which is rebuilt
                    // from ACStateData.
                    EstiaListItemModel result = allEstias.Where(e => e.MeritFeaturesCount == lowestNumberOfMerits).FirstOrDefault();//just copy the entire item,update later

                    // Every public property except EstiaState must be readable and have a public
                    // setter. Otherwise GetValue or SetValue throws, and the catch returns a
                    // partly filled model.
                    foreach (PropertyInfo pi in result.GetType().GetProperties())
                    {
                        if (pi.Name != "EstiaState")
                        {
                            selectedEstia.GetType().GetProperty(pi.Name).SetValue(selectedEstia, pi.GetValue(result, null), null); //copy the properties
                        }
                    }
                    // A fresh parse of ACStateData, so the mode bits changed below are written to
                    // this object and not to the chosen unit's state.
                    selectedEstia.EstiaState = this.ParseEstiaState(selectedEstia.ACStateData);
                    bool isMeritOk = int.TryParse(selectedEstia.MeritFeature, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int meritValue);
                    // Both zone modes must parse, even for a group whose units lack zone 2.
                    bool isZone1Mode = int.TryParse(selectedEstia.EstiaState.Zone1_Mode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int Zone1Mode);
                    bool isZone2Mode = int.TryParse(selectedEstia.EstiaState.Zone2_Mode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int Zone2Mode);
                    // The merged values are written only if the chosen unit's merit and both zone
                    // modes parse as hex. Otherwise the plain copy is returned without the group
                    // name or the merged ranges.
                    if (isMeritOk && isZone1Mode && isZone2Mode)
                    {
                        // Only units tied for the lowest merit count are intersected. Merit and
                        // zone mode bits from units with more features never reduce the result.
                        foreach (EstiaListItemModel item in allEstias.Where(e => e.MeritFeaturesCount == lowestNumberOfMerits && e.DeviceUniqueId != selectedEstia.DeviceUniqueId).ToList())
                        {
                            //to find all feature together
                            if (!string.IsNullOrEmpty(item.MeritFeature)
                            && int.TryParse(item.MeritFeature, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int thisObjMerit))
                            {
                                // Merit values of units tied for the lowest count are ANDed.
                                // Example: "1F" and "17" give 0x17.
                                meritValue &= thisObjMerit;
                            }
                            // A zone's mode is intersected only when the folded ctrlValue still
                            // has that zone, meaning every parsed Control had it. The other unit's
                            // EstiaState must already be parsed.
                            if (((ctrlValue & (int)ESTIA_MERIT.ZONE_1) == (int)ESTIA_MERIT.ZONE_1)
                                && int.TryParse(item.EstiaState.Zone1_Mode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int thisObjZone1Mode))
                            {
                                Zone1Mode &= thisObjZone1Mode;
                            }
                            if (((ctrlValue & (int)ESTIA_MERIT.ZONE_2) == (int)ESTIA_MERIT.ZONE_2)
                                && int.TryParse(item.EstiaState.Zone2_Mode, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int thisObjZone2Mode))
                            {
                                Zone2Mode &= thisObjZone2Mode;
                            }
                        }
                        // ALL_ESTIA comes from the statically imported Constants.
                        selectedEstia.GroupOrEstiaName = ALL_ESTIA;
                        // Control, merit and both modes are written back as uppercase hex with at
                        // least two digits. Example: 11 gives "0B".
                        selectedEstia.Control = ctrlValue.ToString("X2");
                        selectedEstia.MeritFeature = meritValue.ToString("X2");
                        selectedEstia.EstiaState.Zone1_Mode = Zone1Mode.ToString("X2");
                        selectedEstia.EstiaState.Zone2_Mode = Zone2Mode.ToString("X2");
                        // A range no unit reported stays at its start value. -0xFF formatted with
                        // "X2" gives "FFFFFF01", not a two-digit byte.
                        selectedEstia.DHW_max = minDHW_maxValue.ToString("X2");
                        selectedEstia.DHW_min = maxDHW_minValue.ToString("X2");

                        selectedEstia.Zone1_2_rt_cool_max = minZone1_2_rt_cool_maxValue.ToString("X2");
                        selectedEstia.Zone1_2_rt_cool_min = maxZone1_2_rt_cool_minValue.ToString("X2");
                        selectedEstia.Zone1_2_rt_heat_max = minZone1_2_rt_heat_maxValue.ToString("X2");
                        selectedEstia.Zone1_2_rt_heat_min = maxZone1_2_rt_heat_minValue.ToString("X2");
                        selectedEstia.Zone1_2_wt_cool_max = minZone1_2_wt_cool_maxValue.ToString("X2");
                        selectedEstia.Zone1_2_wt_cool_min = maxZone1_2_wt_cool_minValue.ToString("X2");
                        selectedEstia.Zone1_wt_heat_max = minZone1_wt_heat_maxValue.ToString("X2");
                        selectedEstia.Zone1_wt_heat_min = maxZone1_wt_heat_minValue.ToString("X2");
                        selectedEstia.Zone2_wt_heat_max = minZone2_wt_heat_maxValue.ToString("X2");
                        selectedEstia.Zone2_wt_heat_min = maxZone2_wt_heat_minValue.ToString("X2");
                        // Uses the non-short-circuit &. With bools this gives the same result as
                        // &&.
                        if (isCross & isValid)
                        {
                            selectedEstia.IsDisableTempListViewWhenMixedRoomWaterTemp = true;
                        }
                        else
                        {
                            selectedEstia.IsDisableTempListViewWhenMixedRoomWaterTemp = false;
                        }

                        // The full id list replaces the id list copied from the chosen unit.
                        selectedEstia.GroupDeviceUniqueIds = devices;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged without an alert, and selectedEstia is returned as it
                // stands at that point.
                Utility.HandleExceptionWithoutAlert(ex);
            }

            return selectedEstia;
        }



        /// <summary>
        /// Shallow copy of every attribute, used as PreviousAttributes on commands. Later edits to
        /// EstiaState do not change the snapshot.
        /// </summary>
        public EstiaStateAttributes CreateCacheEstiaStateAttribute(EstiaStateAttributes attributes)
        {
            EstiaStateAttributes cache = new EstiaStateAttributes();
            foreach (PropertyInfo p in typeof(EstiaStateAttributes).GetProperties())
            {
                // attributes must not be null, and every property must be readable and writable.
                p.SetValue(cache, p.GetValue(attributes));
            }
            return cache;
        }

        /// <summary>
        /// Merges an incoming state into currentState in place. Fields equal to "ff" in any case
        /// mean unchanged and are skipped. A null field in newState throws at ToLower.
        /// </summary>
        public EstiaStateAttributes UpdateOnReceivedCommandEstiaStateAttribute(EstiaStateAttributes currentState, EstiaStateAttributes newState)
        {
            foreach (PropertyInfo p in typeof(EstiaStateAttributes).GetProperties())
            {
                // The != compares object references, not string contents. Equal strings may still
                // be copied, which gives the same result.
                if (((string)p.GetValue(newState)).ToLower() != "ff" && p.GetValue(currentState) != p.GetValue(newState))
                {
                    // Example: with a current Zone1_Mode of "02", an incoming "03" replaces it,
                    // while an incoming "FF" leaves "02".
                    p.SetValue(currentState, p.GetValue(newState));
                }
            }
            return currentState;
        }
        /// <summary>
        /// Looks up the error text from the code as uppercase hex. An unknown code throws
        /// KeyNotFoundException, which is logged and falls back to the generic ErrorCode text, as
        /// an empty description does.
        /// </summary>
        public string GetErrorDescription(EstiaStateAttributes estiaState)
        {
            string errorDescription = string.Empty;
            try
            {
                // A null byte adds nothing to the concatenation, which gives a shorter key.
                // ToUpper makes "ffff" look up "FFFF".
                string errorCode = estiaState.Error_HighByte + estiaState.Error_LowByte;
                var Details = EstiaErrorCode.EstiaErrorCodeDictionary[errorCode.ToUpper()];
                if (string.IsNullOrEmpty(Details.ErrorDescription))
                    errorDescription = AppResources.ErrorCode;
                else
                    errorDescription = Details.ErrorDescription;
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);

                errorDescription = AppResources.ErrorCode;
            }
            return errorDescription;
        }

    }
}
