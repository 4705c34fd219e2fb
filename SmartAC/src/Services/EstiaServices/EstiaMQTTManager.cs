/*
 * Builds command and status-request messages for heat pump units and hands them to the shared MQTT
 * service. Both send methods fill one reused message object with a de-duplicated target list, a
 * generated message id, the device id as source, a UTC time-of-day stamp and a command name, so
 * its fields hold whatever the last send wrote. Command data is the concatenated string values of
 * a payload object's properties. CreateDefaultEstiaCmdPayload builds a payload with every property
 * set to "ff". The single instance starts MQTT initialization when it is first created.
 */
using Plugin.DeviceInfo;
using SmartAC.common;
using Newtonsoft.Json;
using SmartAC.Services.MQTTServices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SmartAC.Helper;
using SmartAC.Models.MQTTServices;

namespace SmartAC.Services.EstiaServices
{
    class EstiaMQTTManager
    {
        private static EstiaMQTTManager instance;
        /// <summary>
        /// Shared by SendCommand and SendStatusGetCommand, and overwritten on every call.
        /// </summary>
        MQTTCommandJsonModel _mQTTCommandJsonModel = new MQTTCommandJsonModel();
        /// <summary>
        /// Static; once a status request succeeds, SendStatusGetCommand skips every later call
        /// until the session ends and clears the flag.
        /// </summary>
        internal static bool isSentStatusGet = false;
        /// <summary>
        /// Static counter that becomes the last eight digits of each message id, so ids keep rising
        /// across both send methods.
        /// </summary>
        static int autoIncrement = 0;

        private EstiaMQTTManager()
        {
            try
            {    
                // The task is not awaited, so the constructor returns before initialization
                // finishes. Failures after the first await are caught inside InitalizeMQTTService,
                // not here.
                InitalizeMQTTService();
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }
        public async Task InitalizeMQTTService()
        {
            try
            {
                if (MQTTServices.MQTTServices.GetInstance != null)
                {
                    await MQTTServices.MQTTServices.GetInstance.Initialize(false);
                }
            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        public static EstiaMQTTManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EstiaMQTTManager();
                }
                return instance;
            }
        }


        /// <summary>
        /// Does nothing for a null target list. Duplicates and nulls are removed, so
        /// ["a","a",null,"b"] becomes ["a","b"]; an empty list is still sent.
        /// </summary>
        public async Task SendCommand(List<string> targetIDs, Models.EstiaModels.EstiaCmdPayload payload)
        {
            try
            {
                if (targetIDs != null)
                {
                    var deviceList = targetIDs.Distinct().AsEnumerable().Where(i => i != null).ToList();
                    _mQTTCommandJsonModel.targetId = deviceList;
                    _mQTTCommandJsonModel.payload = new SmartAC.Models.MQTTServices.Payload() { data = CreateEstiaCmdToAdapterHexString(payload) };
                    _mQTTCommandJsonModel.messageId = GenrateMessageID();
                    _mQTTCommandJsonModel.sourceId = CrossDeviceInfo.Current.Id;
                    _mQTTCommandJsonModel.timeStamp = _genarateEventDate();
                    _mQTTCommandJsonModel.cmd = Constants.SupportedCommands.CMD_HDU_TO_ESTIA.ToString();

                    if (MQTTServices.MQTTServices.GetInstance != null && _mQTTCommandJsonModel != null && _mQTTCommandJsonModel?.payload != null && _mQTTCommandJsonModel?.targetId != null)
                    {
                        // After a send the data is overwritten with this all-"f" string. A message
                        // whose payload data equals it is never sent.
                        if (_mQTTCommandJsonModel.payload.data != "ffffffffffffffffffffffffffff")
                        {
                            await MQTTServices.MQTTServices.GetInstance.SendCommand(_mQTTCommandJsonModel);
                            _mQTTCommandJsonModel.payload.data = "ffffffffffffffffffffffffffff";
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        public async Task SendStatusGetCommand(List<string> targetIDs)
        {
            try
            {
                if (targetIDs != null && !isSentStatusGet)
                {
                    var deviceList = targetIDs.Distinct().AsEnumerable().Where(i => i != null).ToList();
                    _mQTTCommandJsonModel.targetId = deviceList;
                    // Status requests carry an empty payload object with no command data.
                    _mQTTCommandJsonModel.payload = new SmartAC.Models.MQTTServices.Payload();
                    _mQTTCommandJsonModel.messageId = GenrateMessageID();
                    _mQTTCommandJsonModel.sourceId = CrossDeviceInfo.Current.Id;
                    _mQTTCommandJsonModel.timeStamp = _genarateEventDate();
                    _mQTTCommandJsonModel.cmd = Constants.SupportedCommands.CMD_GET_STATUS_ESTIA.ToString();

                    if (MQTTServices.MQTTServices.GetInstance != null && _mQTTCommandJsonModel != null && _mQTTCommandJsonModel?.payload != null && _mQTTCommandJsonModel?.targetId != null)
                    {
                        // The flag is set only when the service reports success, so a failed or
                        // false result lets the next call try again.
                        if (await MQTTServices.MQTTServices.GetInstance.SendStatusGetCommand(_mQTTCommandJsonModel))
                        {
                            isSentStatusGet = true;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Utility.HandleExceptionWithoutAlert(ex);
            }
        }

        string _genarateEventDate()
        {
            string timeStamp = string.Empty;
            try
            {
                // Time of day only, with no date; for example 14:03:27.1234567. TimeSpan drops the
                // fraction when it is zero.
                var time = DateTime.UtcNow.TimeOfDay;
                timeStamp = time.ToString();
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }

            return timeStamp;
        }

        string GenrateMessageID()
        {
            autoIncrement++;
            // Plain string concatenation never yields null here, even if the device id or model is
            // null.
            string uniqueID = (CrossDeviceInfo.Current?.Id) + "Model" + (CrossDeviceInfo.Current?.Model);
            if (uniqueID?.Length >= 15)
            {
                uniqueID = uniqueID.Substring(0, 15);
            }
            else
            {
                // Parsed as (15 - length) ?? 0. Example: "abcModelX" has length 9, so padding is
                // 6. "9".PadRight(6,'0') gives "900000", and the id becomes "abcModelX900000".
                var totalPadding = 15 - uniqueID?.Length ?? 0;
                uniqueID += uniqueID?.Length.ToString().PadRight(totalPadding, '0');
            }
            // With a counter of 7, the result ends in "-00000007".
            return "MB_" + uniqueID + "-" + autoIncrement.ToString("D8");
        }

        public string CreateEstiaCmdToAdapterHexString(Models.EstiaModels.EstiaCmdPayload estiaState)
        {
            string hexData = string.Empty;
            // Appends each property's string value in the order GetProperties returns them; a null
            // property adds nothing.
            foreach (var prop in typeof(Models.EstiaModels.EstiaCmdPayload).GetProperties())
            {
                hexData += prop.GetValue(estiaState)?.ToString();
            }
            return hexData;
        }

        public Models.EstiaModels.EstiaCmdPayload CreateDefaultEstiaCmdPayload()
        {
            var payload = new Models.EstiaModels.EstiaCmdPayload();
            foreach (var prop in typeof(Models.EstiaModels.EstiaCmdPayload).GetProperties())
            {
                // Every property receives the same "ff" string.
                prop.SetValue(payload, "ff");
            }
            return payload;
        }
    }
}
