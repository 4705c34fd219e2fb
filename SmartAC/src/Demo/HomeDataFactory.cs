/*
 * Builds fixed home-screen data and service-shaped results, and regroups the home screen's AC rows
 * after an add or remove request. CreateSolvimexACResponseData nests ResObjData, which calls
 * GetACList once per group, and GetACList calls CreateACModeValues to fill each AC's mode list.
 * CreateEstiaSensorInfoDisplayModel turns hex sensor readings into display rows. The ESTIA
 * mapping, device-state and connectivity methods return fixed values, the asynchronous ones as
 * already-completed tasks. The class keeps no state; only AddRemoveAcgroup changes what it is
 * given, editing the passed rows and the request's id list in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.ACServices;
using SmartAC.Models.EstiaModels;
using SmartAC.Resx;
using SmartAC.Services.EstiaServices;

namespace SmartAC.Demo
{
    public static class HomeDataFactory
    {
        /// <summary>
        /// Wraps ResObjData in a response marked successful with status code "1", so callers
        /// receive three groups holding six ACs in total.
        /// </summary>
        public static SolvimexACResponse CreateSolvimexACResponseData()
        {
            return new SolvimexACResponse()
            {
                IsSuccess = true,
                Message = "SampleMessage",
                StatusCode = "1",
                ResObj = ResObjData()
            };
        }

        #region 1. Create Home Page Data
        /// <summary>
        /// Returns the groups in the order 1st Floor, 2nd Floor, then the group named Constants.All
        /// with id "3". AddRemoveAcgroup sorts GroupId "3" to the front, so that id and this
        /// group's place go together. Each group gets a fresh collection from GetACList for its own
        /// id.
        /// </summary>
        private static List<ResObj> ResObjData()
        {
            List<ResObj> Resobjlist = new List<ResObj>();
            // Add 1st floor data
            ResObj ResobjFirstfloor = new ResObj()
            {
                GroupId = "1",
                GroupName = "1st Floor",
                ACList = GetACList("1"),
                PowerOnOffImage = "on_40"
            };
            Resobjlist.Add(ResobjFirstfloor);

            // Add 2nd floor data
            ResObj ResobjSecondfloor = new ResObj()
            {
                GroupId = "2",
                GroupName = "2nd Floor",
                ACList = GetACList("2"),
                PowerOnOffImage = "on_40"
            };
            Resobjlist.Add(ResobjSecondfloor);

            // Add others data
            ResObj Resobjall = new ResObj()
            {
                GroupId = "3",
                GroupName = Constants.All,
                ACList = GetACList("3"),
                PowerOnOffImage = "on_40"
            };
            Resobjlist.Add(Resobjall);

            return Resobjlist;
        }

        /// <summary>
        /// Replaces, rather than extends, each AC's ModeValues with five entries in the order Auto,
        /// Cool, Heat, Dry, Fan. A new list and new entries are built for each AC inside the loop,
        /// so editing one AC's mode values never touches another AC's.
        /// </summary>
        private static void CreateACModeValues(ObservableCollection<ACList> acLists)
        {
            // Loop the ac lists and set the mode values
            foreach (var aclist in acLists)
            {
                // Only Cool differs, with FanSpeed "65"; the other four modes use "49", and all
                // five share Temp "1C".
                aclist.ModeValues = new List<CurrentACStateModel.ModeValues>()
                {
                    new CurrentACStateModel.ModeValues
                    {
                        Mode = AcMode.Auto,
                        Temp = "1C",
                        FanSpeed = "49"
                    },
                    new CurrentACStateModel.ModeValues
                    {
                        Mode = AcMode.Cool,
                        Temp = "1C",
                        FanSpeed = "65"
                    },
                    new CurrentACStateModel.ModeValues
                    {
                        Mode = AcMode.Heat,
                        Temp = "1C",
                        FanSpeed = "49"
                    },
                    new CurrentACStateModel.ModeValues
                    {
                        Mode = AcMode.Dry,
                        Temp = "1C",
                        FanSpeed = "49"
                    },
                    new CurrentACStateModel.ModeValues
                    {
                        Mode = AcMode.Fan,
                        Temp = "1C",
                        FanSpeed = "49"
                    }
                };
            }
        }

        /// <summary>
        /// Matches groupId by exact string comparison. "1" and "2" have their own rooms, and every
        /// other value, including "3", null or an unknown id, falls through to the Library and
        /// Study Room pair. Ids run from 101 to 106 across the three branches, so no AC appears in
        /// two groups.
        /// </summary>
        private static ObservableCollection<ACList> GetACList(string groupId)
        {
            if (groupId == "1")
            {
                ObservableCollection<ACList> aclist1 = new ObservableCollection<ACList>()
                {
                    new ACList {
                        // Living Room is the only AC with ACModelId "1" and MeritFeature "0000";
                        // every other entry uses "3" and "7c03".
                        Id = "101",
                        DeviceUniqueId = "DeviceUniqueId1",
                        Name = "Living Room",
                        ACModelId = "1",
                        MeritFeature = "0000",
                        Description = "Description1",
                        CreatedDate = "8/8/2018 10:09:31 AM",
                        ACStateData = "30411c413164ff101920ff02001e10ff000e39"
                    },
                    new ACList {
                        Id = "102",
                        DeviceUniqueId = "DeviceUniqueId2",
                        Name = "Bed Room",
                        ACModelId = "3",
                        MeritFeature = "7c03",
                        Description = "Description2",
                        CreatedDate = "8/8/2018 10:09:31 AM",
                        ACStateData = "30431c413164ff1019200102001e10ff000e39"
                    }
                };

                CreateACModeValues(aclist1);
                return aclist1;
            }
            else if (groupId == "2")
            {
                ObservableCollection<ACList> aclist2 = new ObservableCollection<ACList>()
                {
                    new ACList {
                        Id = "103",
                        DeviceUniqueId = "DeviceUniqueId3",
                        Name = "Dining Room",
                        ACModelId = "3",
                        MeritFeature = "7c03",
                        Description = "Description3",
                        CreatedDate = "8/8/2018 10:09:31 AM",
                        ACStateData ="30421c413164ff101920ff02001e10ff000e39"
                    },
                    new ACList {
                        Id = "104",
                        DeviceUniqueId = "DeviceUniqueId4",
                        Name = "Bath Room",
                        ACModelId = "3",
                        MeritFeature = "7c03",
                        Description = "Description4",
                        CreatedDate = "8/8/2018 10:09:31 AM",
                        ACStateData = "3045ff413164ff101920ff02001e10ff000e39"
                    }
                };

                CreateACModeValues(aclist2);
                return aclist2;
            }
            else
            {
                ObservableCollection<ACList> aclist3 = new ObservableCollection<ACList>()
                {
                    new ACList {
                        Id = "105",
                        DeviceUniqueId = "DeviceUniqueId5",
                        Name = "Library",
                        ACModelId = "3",
                        MeritFeature = "7c03",
                        Description = "Description5",
                        CreatedDate = "8/8/2018 10:09:31 AM",
                        ACStateData ="30441c413164ff101920ff02001e10ff000e39"
                    },
                    new ACList {
                        Id = "106",
                        DeviceUniqueId = "DeviceUniqueId6",
                        Name = "Study Room",
                        ACModelId = "3",
                        MeritFeature = "7c03",
                        Description = "Description6",
                        CreatedDate = "8/8/2018 10:09:31 AM",
                        ACStateData ="30411c413164ff101920ff02001e10ff000e39"
                    }
                };

                CreateACModeValues(aclist3);
                return aclist3;
            }
        }
        
        /// <summary>
        /// Produces up to five display rows per entry of estiaInfoList, always in the order TWI,
        /// TWO, THO, TO, TFI. A sensor whose field is null, empty or not valid hexadecimal is
        /// skipped, and an empty estiaInfoList gives an empty collection. estiaList only supplies
        /// each row's name and name-visibility flag.
        /// </summary>
        public static ObservableCollection<EstiaSensorInfoDisplayModel> CreateEstiaSensorInfoDisplayModel(List<EstiaSensorInformationRequest> estiaList, List<EstiaSensorInfoAttributes> estiaInfoList)
        {
            // Adding ESTIA Sensor Info
            ObservableCollection<EstiaSensorInfoDisplayModel> estiaSensorInfoDisplayList = new ObservableCollection<EstiaSensorInfoDisplayModel>();
            // Every row built for this sensorInfo expects estiaList to hold an entry whose
            // DeviceUniqueId equals sensorInfo.ACDeviceUniqueId, and the first such entry is used.
            foreach (var sensorInfo in estiaInfoList)
            {
                //TWI temperature
                if (!string.IsNullOrEmpty(sensorInfo.TWI_Temp) && int.TryParse(sensorInfo.TWI_Temp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int twiValue))
                {
                    // The field was read as hexadecimal under the invariant culture, so "1A"
                    // yields 26 and "ff" yields 255, while a "0x" prefix makes TryParse fail and
                    // the row is skipped. SensorValueConversion then turns that integer into the
                    // text shown.
                    string twiValueConvert = EstiaServiceManager.Instance.SensorValueConversion(twiValue);

                    // ValueFontSize drops to "16" only when the converted text is exactly "No
                    // sensor" or "Sensor error", and is "20" otherwise, so any change to those
                    // texts in the conversion must be matched here. SensorName is the sensor key
                    // with "_Temp" removed.
                    EstiaSensorInfoDisplayModel sensorInfoDisplayObj = new EstiaSensorInfoDisplayModel()
                    {
                        EstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().EstiaName,
                        IsDisplayEstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().IsDisplayEstiaName,
                        Title = EstiaServiceManager.EstiaSensorDictionary[EstiaSensors.TWI_Temp],
                        SensorName = EstiaSensors.TWI_Temp.Replace("_Temp", ""),
                        Value = twiValueConvert,
                        ValueFontSize = ((twiValueConvert == "No sensor") || (twiValueConvert == "Sensor error")) ? "16" : "20"
                    };
                    estiaSensorInfoDisplayList.Add(sensorInfoDisplayObj);
                }

                //TWO temperature
                if (!string.IsNullOrEmpty(sensorInfo.TWO_Temp) && int.TryParse(sensorInfo.TWO_Temp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int twoValue))
                {
                    // Same steps as for TWI, with TWO_Temp as both the source field and the
                    // dictionary key for the title.
                    string twoValueConvert = EstiaServiceManager.Instance.SensorValueConversion(twoValue);

                    EstiaSensorInfoDisplayModel sensorInfoDisplayObj = new EstiaSensorInfoDisplayModel()
                    {
                        EstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().EstiaName,
                        IsDisplayEstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().IsDisplayEstiaName,
                        Title = EstiaServiceManager.EstiaSensorDictionary[EstiaSensors.TWO_Temp],
                        SensorName = EstiaSensors.TWO_Temp.Replace("_Temp", ""),
                        Value = twoValueConvert,
                        ValueFontSize = ((twoValueConvert == "No sensor") || (twoValueConvert == "Sensor error")) ? "16" : "20"
                    };
                    estiaSensorInfoDisplayList.Add(sensorInfoDisplayObj);
                }

                //THO temperature
                if (!string.IsNullOrEmpty(sensorInfo.THO_Temp) && int.TryParse(sensorInfo.THO_Temp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int thoValue))
                {
                    // Same steps as for TWI, with THO_Temp; the font size is chosen from the text
                    // held in thoValueConvert.
                    string thoValueConvert = EstiaServiceManager.Instance.SensorValueConversion(thoValue);

                    EstiaSensorInfoDisplayModel sensorInfoDisplayObj = new EstiaSensorInfoDisplayModel()
                    {
                        EstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().EstiaName,
                        IsDisplayEstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().IsDisplayEstiaName,
                        Title = EstiaServiceManager.EstiaSensorDictionary[EstiaSensors.THO_Temp],
                        SensorName = EstiaSensors.THO_Temp.Replace("_Temp", ""),
                        Value = EstiaServiceManager.Instance.SensorValueConversion(thoValue),
                        ValueFontSize = ((thoValueConvert == "No sensor") || (thoValueConvert == "Sensor error")) ? "16" : "20"
                    };
                    estiaSensorInfoDisplayList.Add(sensorInfoDisplayObj);
                }

                //TO temperature
                if (!string.IsNullOrEmpty(sensorInfo.TO_Temp) && int.TryParse(sensorInfo.TO_Temp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int toValue))
                {
                    // Same steps again, for TO_Temp.
                    string toValueConvert = EstiaServiceManager.Instance.SensorValueConversion(toValue);

                    EstiaSensorInfoDisplayModel sensorInfoDisplayObj = new EstiaSensorInfoDisplayModel()
                    {
                        EstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().EstiaName,
                        IsDisplayEstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().IsDisplayEstiaName,
                        Title = EstiaServiceManager.EstiaSensorDictionary[EstiaSensors.TO_Temp],
                        SensorName = EstiaSensors.TO_Temp.Replace("_Temp", ""),
                        Value = EstiaServiceManager.Instance.SensorValueConversion(toValue),
                        ValueFontSize = ((toValueConvert == "No sensor") || (toValueConvert == "Sensor error")) ? "16" : "20"
                    };
                    estiaSensorInfoDisplayList.Add(sensorInfoDisplayObj);
                }

                //TFI temperature
                if (!string.IsNullOrEmpty(sensorInfo.TFI_Temp) && int.TryParse(sensorInfo.TFI_Temp, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int tfiValue))
                {
                    // Same steps for TFI_Temp, the last row added for this sensorInfo before the
                    // loop moves on to the next entry.
                    string tfiValueConvert = EstiaServiceManager.Instance.SensorValueConversion(tfiValue);

                    EstiaSensorInfoDisplayModel sensorInfoDisplayObj = new EstiaSensorInfoDisplayModel()
                    {
                        EstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().EstiaName,
                        IsDisplayEstiaName = estiaList.Where(e => e.DeviceUniqueId == sensorInfo.ACDeviceUniqueId).FirstOrDefault().IsDisplayEstiaName,
                        Title = EstiaServiceManager.EstiaSensorDictionary[EstiaSensors.TFI_Temp],
                        SensorName = EstiaSensors.TFI_Temp.Replace("_Temp", ""),
                        Value = EstiaServiceManager.Instance.SensorValueConversion(tfiValue),
                        ValueFontSize = ((tfiValueConvert == "No sensor") || (tfiValueConvert == "Sensor error")) ? "16" : "20"
                    };
                    estiaSensorInfoDisplayList.Add(sensorInfoDisplayObj);
                }
            }

            // Rows follow estiaInfoList order first, then the fixed sensor order within each
            // entry.
            return estiaSensorInfoDisplayList;
        }
        #endregion
        #region 2. Create ESTIA Mapping
        /// <summary>
        /// Returns an already completed task holding one successful response. It has a single group
        /// named Constants.ALL_ESTIA, with empty consumer, master and group ids and the Windows
        /// time zone id "Romance Standard Time". The group holds three ESTIA devices, all with
        /// ACModelId "4".
        /// </summary>
        public static Task<EstiaResponse> GetConsumerEstiaMapping()
        {
            EstiaResponse estiaResponseobj = new EstiaResponse()
            {
                IsSuccess = true,
                ResObj = new List<EstiaResObj>()
            };
            EstiaResObj Resobjall = new EstiaResObj()
            {
                ConsumerId = string.Empty,
                ConsumerMasterId = string.Empty,
                GroupId = string.Empty,
                GroupName = Constants.ALL_ESTIA,
                TimeZone = "Romance Standard Time",
                ACList = new ObservableCollection<EstiaModel>()
            };
            // Control, MeritFeature and WaterRoom are stored as two-digit upper-case hex text: 7
            // becomes "07", 63 becomes "3F" and 131 becomes "83". Each temperature limit is passed
            // through InvertSetTempConversion, so these fields hold its output rather than the
            // plain degrees written here.
            EstiaModel estiaModel1 = new EstiaModel()
            {
                Id = "Id_1",
                Name = "ESTIA Home",
                DeviceUniqueId = "Estia-1",
                ACModelId = "4",
                Control = (7).ToString("X2"),
                MeritFeature = (63).ToString("X2"),
                WaterRoom = (131).ToString("X2"),
                DHW_max = EstiaServiceManager.Instance.InvertSetTempConversion(65),
                DHW_min = EstiaServiceManager.Instance.InvertSetTempConversion(40),
                Zone1_wt_heat_max = EstiaServiceManager.Instance.InvertSetTempConversion(55),
                Zone1_wt_heat_min = EstiaServiceManager.Instance.InvertSetTempConversion(20),
                Zone2_wt_heat_max = EstiaServiceManager.Instance.InvertSetTempConversion(55),
                Zone2_wt_heat_min = EstiaServiceManager.Instance.InvertSetTempConversion(20),
                Zone1_2_wt_cool_max = EstiaServiceManager.Instance.InvertSetTempConversion(25),
                Zone1_2_wt_cool_min = EstiaServiceManager.Instance.InvertSetTempConversion(7),
                Zone1_2_rt_heat_max = EstiaServiceManager.Instance.InvertSetTempConversion(55),
                Zone1_2_rt_heat_min = EstiaServiceManager.Instance.InvertSetTempConversion(20),
                Zone1_2_rt_cool_max = EstiaServiceManager.Instance.InvertSetTempConversion(25),
                Zone1_2_rt_cool_min = EstiaServiceManager.Instance.InvertSetTempConversion(7),
                ACStateData = "0c8e000103027A7A010000030266660000000007627680801970ff0000008E7A7A2E7A7A"
            };
            // Differs from the first device only in its ids, name, Control "03" and ACStateData.
            // Its limits are the same pairs: DHW 65/40, heating 55/20 and cooling 25/7.
            EstiaModel estiaModel2 = new EstiaModel()
            {
                Id = "Id_2",
                Name = "ESTIA Villa AIO",
                DeviceUniqueId = "Estia-2",
                ACModelId = "4",
                Control = (3).ToString("X2"),
                MeritFeature = (63).ToString("X2"),
                WaterRoom = (131).ToString("X2"),
                DHW_max = EstiaServiceManager.Instance.InvertSetTempConversion(65),
                DHW_min = EstiaServiceManager.Instance.InvertSetTempConversion(40),
                Zone1_wt_heat_max = EstiaServiceManager.Instance.InvertSetTempConversion(55),
                Zone1_wt_heat_min = EstiaServiceManager.Instance.InvertSetTempConversion(20),
                Zone2_wt_heat_max = EstiaServiceManager.Instance.InvertSetTempConversion(55),
                Zone2_wt_heat_min = EstiaServiceManager.Instance.InvertSetTempConversion(20),
                Zone1_2_wt_cool_max = EstiaServiceManager.Instance.InvertSetTempConversion(25),
                Zone1_2_wt_cool_min = EstiaServiceManager.Instance.InvertSetTempConversion(7),
                Zone1_2_rt_heat_max = EstiaServiceManager.Instance.InvertSetTempConversion(55),
                Zone1_2_rt_heat_min = EstiaServiceManager.Instance.InvertSetTempConversion(20),
                Zone1_2_rt_cool_max = EstiaServiceManager.Instance.InvertSetTempConversion(25),
                Zone1_2_rt_cool_min = EstiaServiceManager.Instance.InvertSetTempConversion(7),
                ACStateData = "0c8e010002012E2E0001000201525200000000046276808019ffff0000008E6e6e345648"
            };
            // Uses Control "06", WaterRoom "03" and wider limits than the other two devices: DHW
            // 65/40, every heating pair 65/40 and every cooling pair 30/10.
            EstiaModel estiaModel3 = new EstiaModel()
            {
                Id = "Id_3",
                Name = "ESTIA Villa WM",
                DeviceUniqueId = "Estia-3",
                ACModelId = "4",
                Control = (6).ToString("X2"),
                MeritFeature = (63).ToString("X2"),
                WaterRoom = (3).ToString("X2"),
                DHW_max = EstiaServiceManager.Instance.InvertSetTempConversion(65),
                DHW_min = EstiaServiceManager.Instance.InvertSetTempConversion(40),
                Zone1_wt_heat_max = EstiaServiceManager.Instance.InvertSetTempConversion(65),
                Zone1_wt_heat_min = EstiaServiceManager.Instance.InvertSetTempConversion(40),
                Zone2_wt_heat_max = EstiaServiceManager.Instance.InvertSetTempConversion(65),
                Zone2_wt_heat_min = EstiaServiceManager.Instance.InvertSetTempConversion(40),
                Zone1_2_wt_cool_max = EstiaServiceManager.Instance.InvertSetTempConversion(30),
                Zone1_2_wt_cool_min = EstiaServiceManager.Instance.InvertSetTempConversion(10),
                Zone1_2_rt_heat_max = EstiaServiceManager.Instance.InvertSetTempConversion(65),
                Zone1_2_rt_heat_min = EstiaServiceManager.Instance.InvertSetTempConversion(40),
                Zone1_2_rt_cool_max = EstiaServiceManager.Instance.InvertSetTempConversion(30),
                Zone1_2_rt_cool_min = EstiaServiceManager.Instance.InvertSetTempConversion(10),
                ACStateData = "0c8e000003068e8e000001030684840000010000627676763affff000D30786e6e345648"
            };
            Resobjall.ACList.Add(estiaModel1);
            Resobjall.ACList.Add(estiaModel2);
            Resobjall.ACList.Add(estiaModel3);
            estiaResponseobj.ResObj.Add(Resobjall);
            // Task.FromResult gives a task that has already completed, so awaiting it continues at
            // once.
            return Task.FromResult(estiaResponseobj);
        }

        #endregion
        #region 3. Device State
        /// <summary>
        /// Gets the AC Devie Online and Offline response model
        /// </summary>
        /// <returns>The device state.</returns>
        /// <param name="acIds">AC ids</param>
        public static Task<ACStateModel> GetDeviceState(List<string> acIds)
        {
            // Builds one Resobj per id, at the same index as in acIds, each with ConnectionState
            // "Connected". An empty list yields an empty array, and acIds must not be null.
            ACStateModel aCStateModel = new ACStateModel();
            aCStateModel.IsSuccess = true;
            aCStateModel.Message = "Success";
            aCStateModel.ResObj = new Resobj[acIds.Count];
            // The loop bound is the array length, which equals acIds.Count, so acIds[i] stays in
            // range.
            for (int i = 0; i < aCStateModel.ResObj.Length; i++)
            {
                aCStateModel.ResObj[i] = new Resobj();
                aCStateModel.ResObj[i].DeviceId = acIds[i];
                aCStateModel.ResObj[i].ConnectionState = "Connected";
            }
            return Task.FromResult(aCStateModel);
        }
        #endregion

        #region 4. GetCloudConnectivity
        /// <summary>
        /// Always reports the network as available; nothing is checked.
        /// </summary>
        public static bool IsNetworkAvilable()
        {
            return true;
        }
        /// <summary>
        /// Always completes with true.
        /// </summary>
        public static Task<bool> IsCloudReachable()
        {
            return Task.FromResult(true);
        }

        #endregion
        #region 5. Add or Remove Ac from Group Call

        /// <summary>
        /// ACs  will be added to the group or removed from the group
        /// </summary>
        /// <returns>Sorted Group list</returns>
        /// <param name="maporUnmapaC">Grouping Details</param>
        /// <param name="AcGroupList">List of Acs displayed on the screen</param>
        public static ObservableCollection<HomeAcBindableGroup> AddRemoveAcgroup(AddRemoveAcMappingRequest maporUnmapaC, ObservableCollection<HomeAcBindableGroup> AcGroupList)
        {
            // A null request returns the passed collection unchanged. Otherwise a new
            // ObservableCollection is returned, built from the same row objects, many of whose
            // GroupId, GroupName, IsChecked and IsMainDisplayElement values are changed in place.
            if (maporUnmapaC != null)
            {
                // forMapAcList collects the rows that end up in the target group. forGroupList
                // starts as a copy of every row and loses or regains rows in the later passes.
                // tempRemainAc collects the ids of target-group rows that the request does not
                // list; those rows go back to the all-ACs group.
                List<HomeAcBindableGroup> forMapAcList = new List<HomeAcBindableGroup>();
                List<HomeAcBindableGroup> forGroupList = new List<HomeAcBindableGroup>();
                string tempGroupName = "";
                List<string> tempUnmapAc = new List<string>();
                List<string> tempRemainAc = new List<string>();

                List<string> tempRemapAc = maporUnmapaC.ACIdList;
                // tempUnmapAc, tempRemapAc and the request's ACIdList are one list object, so the
                // removals below shrink all three. After the second pass the list holds only
                // requested ids that were not already in the target group.
                tempUnmapAc = tempRemapAc;

                string tempGroupId = maporUnmapaC.GroupId;

                // First pass. Example: target group "1" holds ACs 101 and 102, and the request
                // lists 102 and 103. Ids 101 and 102 are added to tempRemainAc and 102 is taken
                // back out, the row for 102 goes into forMapAcList, and 103, which sits in another
                // group, is left for the third pass. tempGroupName takes the name of the last
                // non-header row in the target group, so it stays "" if there is none.
                foreach (HomeAcBindableGroup ACObject in AcGroupList)
                {
                    forGroupList.Add(ACObject);
                    if (tempGroupId == ACObject.GroupId && !ACObject.IsGroupHeader)
                    {
                        tempGroupName = ACObject.GroupName;
                        tempRemainAc.Add(ACObject.GroupOrAcId);
                    }
                    foreach (string ACObjectId in tempRemapAc)
                    {
                        if (tempGroupId == ACObject.GroupId && !ACObject.IsGroupHeader && ACObjectId == ACObject.GroupOrAcId)
                        {
                            forMapAcList.Add(ACObject);
                            ACObject.IsMainDisplayElement = false;
                        }
                        if (ACObjectId == ACObject.GroupOrAcId)
                        {
                            tempRemainAc.Remove(ACObjectId);
                        }

                    }

                }
                // Second pass: removes from the shared id list each id already placed in
                // forMapAcList. The break right after Remove ends the inner foreach over that same
                // list before it advances, so the enumerator never moves on after the list has
                // changed. In the example, 102 is removed and 103 remains.
                foreach (HomeAcBindableGroup ACObject in forMapAcList)
                {
                    foreach (string ACObjectId in tempRemapAc)
                    {
                        if (ACObjectId == ACObject.GroupOrAcId)
                        {
                            tempUnmapAc.Remove(ACObjectId);
                            break;
                        }
                    }
                }

                // Third pass: moves each row whose GroupOrAcId is still in the shared id list into
                // the target group, setting tempGroupId and tempGroupName. In the example the row
                // for 103 joins group "1".
                foreach (HomeAcBindableGroup ACObject in AcGroupList)
                {
                    foreach (string AcId in tempUnmapAc)
                    {
                        if (AcId == ACObject.GroupOrAcId)
                        {
                            ACObject.GroupId = tempGroupId;
                            ACObject.GroupName = tempGroupName;
                            forMapAcList.Add(ACObject);
                        }
                    }

                }
                // Fourth pass, which must follow the third. It drops from forGroupList every
                // non-header row now carrying the target GroupId, including the rows just moved
                // in, so that each is re-added once from forMapAcList. Rows listed in tempRemainAc
                // (101 in the example) are reset to Constants.groupId and AppResources.allACs,
                // unchecked and re-added.
                foreach (HomeAcBindableGroup ACObject in AcGroupList)
                {
                    if (tempGroupId == ACObject.GroupId && !ACObject.IsGroupHeader)
                    {
                        forGroupList.Remove(ACObject);
                    }
                    foreach (string AcId in tempRemainAc)
                    {
                        if (AcId == ACObject.GroupOrAcId)
                        {
                            ACObject.GroupId = Constants.groupId;
                            ACObject.GroupName = AppResources.allACs;
                            ACObject.IsChecked = false;
                            forGroupList.Add(ACObject);
                        }
                    }
                }
                // Re-adds the target group's rows as secondary display rows. GroupName is copied
                // from the first forGroupList row with the same GroupId. The fourth pass removed
                // that group's non-header rows, so the match is a header row or a row added
                // earlier in this loop. That way a group whose name stayed "" still gets its name,
                // as long as such a row exists.
                foreach (HomeAcBindableGroup ACObject in forMapAcList)
                {
                    ACObject.IsMainDisplayElement = false;
                    HomeAcBindableGroup obj = forGroupList.Find(group => group.GroupId == ACObject.GroupId);
                    ACObject.GroupName = obj.GroupName;
                    forGroupList.Add(ACObject);
                }

                // Sorting puts every row with GroupId "3" first, because true ranks above false in
                // a descending sort, then orders each part by GroupName. For example, rows of
                // groups "3", "2" and "1" come out as all "3" rows, then "1st Floor" rows before
                // "2nd Floor" rows.
                var tempList = forGroupList.OrderByDescending(x => x.GroupId == "3").ThenBy(z => z.GroupName);


                ObservableCollection<HomeAcBindableGroup> sortedgroupList = new ObservableCollection<HomeAcBindableGroup>(tempList.ToList());
                if (forGroupList != null)
                {
                    // Rows in group "3" whose GroupOrAcName is not AppResources.allACs are taken
                    // out and appended at the end in their sorted order, marked as main display
                    // rows. The allACs-named rows stay at the front and the group's other rows
                    // close the list.
                    List<HomeAcBindableGroup> ListOthersAc = sortedgroupList.ToList().FindAll(ac => ac.GroupId == "3" && ac.GroupOrAcName != AppResources.allACs);
                    if (ListOthersAc != null)
                    {

                        ListOthersAc.ForEach(ac => { sortedgroupList?.Remove(ac); });
                        ListOthersAc.ForEach(ac => { ac.IsMainDisplayElement = true; sortedgroupList?.Add(ac); });

                    }

                }
                // The collection returned is new, so callers bound to AcGroupList must switch to
                // it to see the new grouping.
                return sortedgroupList;
            }
            return AcGroupList;
        }
        #endregion
    }
}
