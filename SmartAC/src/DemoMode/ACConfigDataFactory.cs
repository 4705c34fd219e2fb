/*
 * Produces fixed, in-memory air conditioner data for demo mode in place of a live service result.
 * GetCurrentACstateResponseData wraps CurrentAcInformation in a success response, and
 * CurrentAcInformation fills its mode list from GetModeValuesList. No state is kept between calls:
 * each call builds new model objects from the static defaults below plus two values read from
 * Constants.
 */
using System;
using System.Collections.Generic;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.ACServices;
using static SmartAC.Models.ACServices.CurrentACStateModel;

namespace SmartAC.DemoMode
{
    public class ACConfigDataFactory
    {
        /// <summary>
        /// Target temperatures are kept as strings because they are assigned straight to
        /// ModeValues.Temp; each mode in GetModeValuesList reads its own constant.
        /// </summary>
        private static string AUTO_TEMP = "17";
        private static string COOL_TEMP = "19";
        private static string HEAT_TEMP = "24";
        private static string DRY_TEMP = "19";
        private static string FAN_TEMP = "22";

        /// <summary>
        /// This status code and the message below are always returned together by
        /// GetCurrentACstateResponseData, alongside IsSuccess set to true.
        /// </summary>
        private static string GET_CURRENT_AC_STATE_SUCCESS_STATUS = "GetCurrentACStateSuccess";

        private static string GET_CURRENT_AC_STATE_SUCCESS_MSG = "Get Current AC State Successful";

        private static string AC_DEVICE_UNIQUE_ID = "DeviceUniqueId6";
        private static int DEFAULT_ONOFF_STATE = 30;
        private static string DEFAULT_FIRMWARE_VERSION = "0.2.3";

        private static string DEFAULT_OTA_URL =
            "https://firmwarestorage.example/firmwarefiles/2/2018-08-17/12-32/0.0.2.10";

        private static string DEFAULT_OTA_FILE_EXTN = "ota.bin";
        private static string DEFAULT_MERIT_FEATURE = "7c";
        private static double DEFAULT_LAT_LONG = 0.0;
        public static string DEFAULT_MODEL = "2";

        public ACConfigDataFactory()
        {

        }

        /// <summary>
        /// Returns five entries, one each for Auto, Cool, Heat, Dry and Fan. Each entry pairs the
        /// mode with its default temperature and a fan speed stored as the enum member's name; for
        /// example, Cool gives Temp "19" and FanSpeed "FanSpeed1".
        /// </summary>
        public List<ModeValues> GetModeValuesList()
        {
            return new List<ModeValues>()
            {
                new ModeValues()
                {
                    Mode = AcMode.Auto,
                    Temp = AUTO_TEMP,
                    FanSpeed = AcFanMode.Auto.ToString()
                },
                new ModeValues()
                {
                    Mode = AcMode.Cool,
                    Temp = COOL_TEMP,
                    FanSpeed = AcFanMode.FanSpeed1.ToString()
                },
                new ModeValues()
                {
                    Mode = AcMode.Heat,
                    Temp = HEAT_TEMP,
                    FanSpeed = AcFanMode.FanSpeed2.ToString()
                },
                new ModeValues()
                {
                    Mode = AcMode.Dry,
                    Temp = DRY_TEMP,
                    FanSpeed = AcFanMode.FanSpeed3.ToString()
                },
                new ModeValues()
                {
                    Mode = AcMode.Fan,
                    Temp = FAN_TEMP,
                    FanSpeed = AcFanMode.FanSpeed5.ToString()
                }
            };
        }

        /// <summary>
        /// Always reports success, since no path here builds a failure response.
        /// </summary>
        public CurrentACStateModel.CurrentACstateResponse GetCurrentACstateResponseData()
        {
            return new CurrentACStateModel.CurrentACstateResponse()
            {
                CurrentAcInfo = CurrentAcInformation(),
                IsSuccess = true,
                Message = GET_CURRENT_AC_STATE_SUCCESS_MSG,
                StatusCode = GET_CURRENT_AC_STATE_SUCCESS_STATUS
            };
        }

        public CurrentACStateModel.CurrentAcInformation CurrentAcInformation()
        {
            return new CurrentACStateModel.CurrentAcInformation()
            {
                ACId = Constants.ACtargetID,
                ACDeviceUniqueId = AC_DEVICE_UNIQUE_ID,
                UpdatedDate = new DateTime?(new DateTime()),
                ACStateData = Constants.AcStateData,
                OnOff = DEFAULT_ONOFF_STATE,
                FirmwareVersion = DEFAULT_FIRMWARE_VERSION,
                URL = DEFAULT_OTA_URL,
                File = DEFAULT_OTA_FILE_EXTN,
                MeritFeature = DEFAULT_MERIT_FEATURE,
                Lat = DEFAULT_LAT_LONG,
                Long = DEFAULT_LAT_LONG,
                Model = DEFAULT_MODEL,
                modeValues = GetModeValuesList()
            };
        }
    }
}
