/*
 * Keeps one shared Azure IoT Hub DeviceClient through which the app exchanges commands with its
 * air conditioners and Estia units. Initialize builds a connection string from values stored in
 * Application.Current.Properties, opens it over AMQP WebSockets and registers
 * OnRecieveFCUCommandFromAC as the "smmobile" direct-method handler, which sorts incoming JSON by
 * its cmd field and republishes the results through MessagingCenter. Most send methods first ask
 * RestServices for every target's connection state and stop with an Offline status if any target
 * is not "Connected"; otherwise they serialize the command into a UTF-8 JSON device-to-cloud
 * message. The client, the connection flag and the timestamp dictionary are static or global, so
 * every caller shares them, and the connection-status handler calls Initialize again after a
 * disconnect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Azure.Devices.Client;
using Newtonsoft.Json;
using Prism.Services;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.MQTTServices;
using SmartAC.Models.EstiaModels;
using SmartAC.Models.MQTTServices;
using SmartAC.Models.SchedulerModels;
using SmartAC.Services.LoggerServices;
using SmartAC.Services.RESTServices;
using Xamarin.Forms;
using SmartAC.Models.MQTTServices.MqttACCommandModel;
using SmartAC.ViewModels;
using Acr.UserDialogs;
using System.Text;
using Plugin.Badge.Abstractions;

namespace SmartAC.Services.MQTTServices
{
    public class MQTTServices : IMQTTSevices
    {
        /// <summary>
        /// Passed to ExponentialBackoff in FormConnectionString as the retry count; the other
        /// backoff values (100 ms minimum, 10 s maximum, 100 ms delta) are fixed there.
        /// </summary>
        private const int DEVICE_CLIENT_RETRY_COUNT = 5;
        public static bool _isReceiveCommmandTimerRunning = false;
        /// <summary>
        /// Mirrors the last status reported to the connection-status handler: true only after
        /// Connected, false after Disconnected, Disabled or Disconnected_Retrying, and reset by
        /// CloseMQTTConnection. Initialize treats false as a reason to reconnect even when a client
        /// exists.
        /// </summary>
        public static bool isConnectionActive = false;
        /// <summary>
        /// Static, so every caller shares one client. It is null after CloseMQTTConnection or a
        /// failed FormConnectionString, and most send methods then send nothing without reporting
        /// an error; SendCommand reports Failed instead.
        /// </summary>
        public static DeviceClient _deviceClient;
        /// <summary>
        /// Assigned only when GetInstance creates the instance. The constructor is private, so any
        /// instance that exists has already set this logger.
        /// </summary>
        private static Interfaces.LoggingService.ILogger logger = null;
        private static MQTTServices instace = null;
        /// <summary>
        /// Lock for the lazy creation in GetInstance, so concurrent first calls cannot create two
        /// instances.
        /// </summary>
        private static object syncObject = new object();
        /// <summary>
        /// Set while Initialize runs. A second non-forced call during that time skips all work and
        /// returns true, so overlapping reconnect attempts do not each rebuild the client.
        /// </summary>
        private bool isInitialzing = false;

        public static string _timerSetFromRemote = string.Empty;

        /// <summary>
        /// Lazily creates the single instance under syncObject and wires the logger at the same
        /// moment. Later calls return the same object.
        /// </summary>
        public static MQTTServices GetInstance
        {
            get
            {
                lock (syncObject)
                {
                    if (instace == null)
                    {
                        instace = new MQTTServices();
                        logger = AppCenterLogger.Instance;
                        return instace;
                    }
                    return instace;
                }
            }
        }
        /// <summary>
        /// The host name, device id and key are read by GetMobileDeviceDetailsFrmSettings and
        /// combined in FormConnectionString. CloseMQTTConnection blanks the first three, so each
        /// reconnect reloads them from application properties.
        /// </summary>
        private string _hostName { get; set; }
        private string _deviceID { get; set; }
        private string _sharedAcessKey { get; set; }
        private string _deviceConnectionString { get; set; }


        #region Connection-Initialization
        /// <summary>
        /// Reconnects only when the client is missing, inactive or isForce is set, no AC addition
        /// or network-change flow is active, the network is available and the production base URL
        /// answers on port 80 within 5 s. The result is false only when FormConnectionString fails.
        /// Skips, an unreachable host and swallowed exceptions all leave it true. Example: with a
        /// connected, active client and isForce false, nothing happens and true is returned.
        /// </summary>
        public async Task<bool> Initialize(bool isForce = false)
        {
            // Starts as true, so the returned value means "no connection attempt failed" rather
            // than "connected".
            bool status = true;
            if (!isInitialzing || isForce)
            {
                try
                {
                    isInitialzing = true;
                    // isForce only bypasses the existing-connection check; the add-AC flags and
                    // network availability still block reconnection.
                    if ((_deviceClient == null || !isConnectionActive || isForce) && !Constants.isACAdditioninProgress && !Constants.ChanageNetworkcheckInAddAcFlow && Utility.IsNetworkAvilable())
                    {
                        // Reachability probe with a 5000 ms timeout. When it returns false, the
                        // method returns without touching the current client.
                        var waf = await Plugin.Connectivity.CrossConnectivity.Current.IsRemoteReachable(Net.BaseUri.GetBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD), port: 80, msTimeout: 5000);
                        if (waf)
                        {
                            status = await FormConnectionString();
                        }
                    }
                }
                catch (Exception error)
                {
                    Utility.HandleExceptionWithoutAlert(error);
                }
                finally
                {
                    // Cleared in finally, so an exception inside the attempt cannot leave later
                    // Initialize calls permanently skipped.
                    isInitialzing = false;
                }
            }
            return status;
        }

        #endregion


        #region Recieve-With-Initialization
        //recieve

        private MQTTReciveModel _mQTTReciveJson = new MQTTReciveModel();
        /// <summary>
        /// Holds the last parsed FCU command. It is overwritten by every FCU message while
        /// recieveSynchronizer is held, and the same object is what MessagingCenter subscribers
        /// receive.
        /// </summary>
        private CommandToACConfiguration _receivedFCUData = new CommandToACConfiguration();
        private CommandParser _mqttParseJasonData = new CommandParser();
        /// <summary>
        /// Last outgoing messageId, set by SendCommand and SendStatusGetCommand and used in
        /// SendCommand's log line.
        /// </summary>
        private string _savedmessageId = string.Empty;
        /// <summary>
        /// Serializes direct-method callbacks so that the shared fields _mQTTReciveJson and
        /// _receivedFCUData are not replaced while another message is still being processed.
        /// </summary>
        private object recieveSynchronizer = new object();
        private object sendSyncObject = new object();

        /// <summary>
        /// Private so that GetInstance is the only way to obtain the service.
        /// </summary>
        private MQTTServices()
        {
        }
        /// <summary>
        /// Best-effort teardown at finalization. It disables retries and the status handler, then
        /// blocks up to 3 seconds each for removing the method handler and for closing. Unlike
        /// CloseMQTTConnection, it neither disposes the client nor clears the stored credentials,
        /// and any exception is only logged.
        /// </summary>
        ~MQTTServices()
        {
            try
            {
                if (_deviceClient != null)
                {
                    _deviceClient.SetRetryPolicy(new NoRetry());
                    _deviceClient.SetConnectionStatusChangesHandler(null);
                    _deviceClient.SetMethodHandlerAsync("smmobile", null, null).Wait(3000);
                    _deviceClient.CloseAsync().Wait(3000);
                    _deviceClient = null;
                    isConnectionActive = false;
                }
            }
            catch (Exception e)
            {
                logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "MQTTServices: ~ MQTTServices():" + e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// The order matters. NoRetry comes first so that the SDK does not try to reconnect while
        /// closing, and the status handler is removed before CloseAsync because that handler calls
        /// Initialize on Disconnected and would reopen the connection being shut down. If any step
        /// throws, the later steps are skipped and the error is only logged.
        /// </summary>
        public async Task CloseMQTTConnection()
        {
            try
            {
                if (_deviceClient != null)
                {
                    _deviceClient.SetRetryPolicy(new NoRetry());
                    _deviceClient.SetConnectionStatusChangesHandler(null);
                    await _deviceClient.SetMethodHandlerAsync("smmobile", null, null);
                    await _deviceClient.CloseAsync();
                    _deviceClient.Dispose();
                    _deviceClient = null;
                    isConnectionActive = false;
                    // Credentials are cleared here, so FormConnectionString must reload them
                    // through GetMobileDeviceDetailsFrmSettings before it can connect again.
                    _hostName = "";
                    _deviceID = "";
                    _sharedAcessKey = "";
                }
            }
            catch (Exception e)
            {
                logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "MQTTServices: CloseMQTTConnection():" + e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Direct-method callback for "smmobile". It runs entirely inside a lock and returns an
        /// already completed task, since a lock cannot span an await. Every path answers 200,
        /// including unparsable JSON, unknown commands and exceptions, so the sender never sees an
        /// error. The cmd field chooses the branch, and results leave only through MessagingCenter
        /// and toasts.
        /// </summary>
        private Task<MethodResponse> OnRecieveFCUCommandFromAC(MethodRequest methodRequest, object userContext)
        {
            lock (recieveSynchronizer)
            {
                try
                {
                    string FCUData = string.Empty;
                    string messageid = string.Empty;
                    string cmdType = string.Empty;

                    // A request without a JSON body falls through to the final 200 response
                    // without any processing.
                    if (methodRequest != null && methodRequest.DataAsJson != null)
                    {
                        _mQTTReciveJson = JsonConvert.DeserializeObject<MQTTReciveModel>(methodRequest.DataAsJson);
                        // A JSON body that deserializes to null (for example the literal null) is
                        // acknowledged and ignored.
                        if (_mQTTReciveJson == null) return Task.FromResult(new MethodResponse(200));

                        messageid = Convert.ToString(_mQTTReciveJson.messageId);
                        cmdType = Convert.ToString(_mQTTReciveJson.cmd);
                        if (cmdType.Equals("CMD_FCU_FROM_AC"))
                        {
                            FCUData = Convert.ToString(_mQTTReciveJson.payload["data"]);
                            logger.LogEvent(Interfaces.LoggingService.EventLevel.SendorReceive, "command recieved1", messageid + "-" + FCUData + "-DeviceID : " + Constants.userName.ToLower() + "_" + Plugin.DeviceInfo.CrossDeviceInfo.Current.Id + "*** DeviceName : " + Plugin.DeviceInfo.CrossDeviceInfo.Current.DeviceName);
                            // Empty data, and data equal to the fixed string of f characters, are
                            // acknowledged and dropped before parsing.
                            if (string.IsNullOrEmpty(FCUData) || FCUData.Equals("ffffffffffffffffffffffffffffffffffffff")) return Task.FromResult(new MethodResponse(200));

                            // The messageId test splits routing. When the id is empty, or when its
                            // 15 characters starting at index 3 equal
                            // MQTTServicesManager._deviceModelId, the command goes only to
                            // "NewFCUCommandHomeScreen"; otherwise it goes to both "NewFCUCommand"
                            // and the home screen. The Length >= 18 check keeps Substring(3, 15)
                            // in range; a shorter non-empty id takes the else branch.
                            if (string.IsNullOrEmpty(_mQTTReciveJson.messageId) || (_mQTTReciveJson.messageId.Length >= 18 && _mQTTReciveJson.messageId.Substring(3, 15) == MQTTServicesManager._deviceModelId))
                            {
                                // A null result means the timer logic wants this update dropped.
                                // Any other result replaces FCUData, possibly with its first two
                                // characters rewritten.
                                string checkTimerMsgReceived = CheckPowerOnWhenOnTimerSet(FCUData);
                                if (checkTimerMsgReceived == null) return Task.FromResult(new MethodResponse(200));
                                else FCUData = checkTimerMsgReceived;
                                _receivedFCUData = _mqttParseJasonData.PopulateFCUAcCommandModel(FCUData);
                                if (_receivedFCUData != null)
                                {
                                    // The AC id comes from the envelope's sourceId, not from the
                                    // parsed payload, so subscribers can tell which unit sent the
                                    // state.
                                    _receivedFCUData.acID = _mQTTReciveJson.sourceId;
                                    MessagingCenter.Send(this, "NewFCUCommandHomeScreen", _receivedFCUData);
                                }
                                return Task.FromResult(new MethodResponse(200));
                            }
                            else
                            {
                                string checkTimerMsgReceived = CheckPowerOnWhenOnTimerSet(FCUData);
                                if (checkTimerMsgReceived == null) return Task.FromResult(new MethodResponse(200));
                                else FCUData = checkTimerMsgReceived;
                                _receivedFCUData = _mqttParseJasonData.PopulateFCUAcCommandModel(FCUData);

                                if (_receivedFCUData != null)
                                {
                                    _receivedFCUData.acID = _mQTTReciveJson.sourceId;
                                    // The temperature is logged only when the parser found one;
                                    // the command is forwarded either way.
                                    if (!string.IsNullOrEmpty(_receivedFCUData.Temperature))
                                    {
                                        string devId = string.Empty;
                                        string devName = string.Empty;
                                        if (!string.IsNullOrEmpty(Plugin.DeviceInfo.CrossDeviceInfo.Current.Id))
                                            devId = Plugin.DeviceInfo.CrossDeviceInfo.Current.Id;
                                        if (!string.IsNullOrEmpty(Plugin.DeviceInfo.CrossDeviceInfo.Current.Id))
                                            devName = Plugin.DeviceInfo.CrossDeviceInfo.Current.DeviceName;
                                        logger.LogEvent(Interfaces.LoggingService.EventLevel.Temperature, "Temperature Recieved : ", _receivedFCUData.Temperature + "*****"+methodRequest.Name+ "***** DeviceID : " + devId + "***** DeviceName : "+ devName);

                                    }
                                    // "NewFCUCommand" is sent before "NewFCUCommandHomeScreen",
                                    // and both carry the same object instance.
                                    MessagingCenter.Send(this, "NewFCUCommand", _receivedFCUData);
                                    MessagingCenter.Send(this, "NewFCUCommandHomeScreen", _receivedFCUData);
                                }
                            }
                        }
                        else if (cmdType.Equals("CMD_HEARTBEAT"))
                        {
                            // Heartbeats are acknowledged with no further action.
                            return Task.FromResult(new MethodResponse(200));
                        }
                        else if (_mQTTReciveJson?.cmd == "CMD_SET_SCHEDULE_FROM_AC")
                        {

                            // Schedule reports from the AC are acknowledged but not forwarded.
                            return Task.FromResult(new MethodResponse(200));
                        }
                        else if (_mQTTReciveJson?.cmd == "CMD_OTA_AVAILABLE")
                        {
                        }
                        else if (_mQTTReciveJson?.cmd == "CMD_OTA_START")
                        {
                        }
                        else if (_mQTTReciveJson?.cmd == "CMD_OTA_COMPLETED")
                        {
                            // Only a status of exactly "2" counts as failure. Any other value,
                            // including a missing status, takes the success branch. A null payload
                            // or null deserialization result throws and ends in the catch block,
                            // which still answers 200.
                            MqttIOTToMobile MqttIOTToMobileResponse = JsonConvert.DeserializeObject<MqttIOTToMobile>(_mQTTReciveJson.payload.ToString());
                            if (MqttIOTToMobileResponse.status == "2")
                            {
                                MessagingCenter.Send(this, "OTAUpdateFailure", MqttIOTToMobileResponse.acIds);
                                // Toasts are posted to the main thread because this callback runs
                                // on whatever thread the SDK uses, not necessarily the UI thread.
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    BasePageModel.ShowToast(Resx.AppResources.FailToUpdate);
                                });
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(() => BasePageModel.ShowToast(Resx.AppResources.UpdatedSuccessfully));
                                // The success message carries Constants.ledversionstatus, whereas
                                // the failure message carries the acIds from the payload.
                                MessagingCenter.Send(this, "OTAUpdateSuccessful", Constants.ledversionstatus);
                            }
                        }
                        else if (_mQTTReciveJson?.cmd == "CMD_ENERGY_CLEAR_FROM_AC")
                        {
                            // Energy-clear confirmations only show a toast; nothing is published
                            // on MessagingCenter.
                            Device.BeginInvokeOnMainThread(() => BasePageModel.ShowToast("Successfully clear energy data"));
                        }
                        else if (_mQTTReciveJson?.cmd == "CMD_HDU_FROM_ESTIA")
                        {
                            // Estia branch. Empty data is dropped. Otherwise the raw string and
                            // its state parsed by EstiaServiceManager are wrapped with the
                            // sourceId and always sent to "NewEstiaCommandHomeScreen".
                            FCUData = Convert.ToString(_mQTTReciveJson.payload["data"]);
                            logger.LogEvent(Interfaces.LoggingService.EventLevel.SendorReceive, "command recieved1", messageid + "-" + FCUData + "-DeviceID : " + Constants.userName.ToLower() + "_" + Plugin.DeviceInfo.CrossDeviceInfo.Current.Id + "*** DeviceName : " + Plugin.DeviceInfo.CrossDeviceInfo.Current.DeviceName);
                            if (string.IsNullOrEmpty(FCUData)) return Task.FromResult(new MethodResponse(200));

                            EstiaListItemModel estiaData = new EstiaListItemModel();
                            estiaData.DeviceUniqueId = _mQTTReciveJson.sourceId;
                            estiaData.ACStateData = FCUData;
                            estiaData.EstiaState = EstiaServices.EstiaServiceManager.Instance.ParseEstiaState(FCUData);
                            MessagingCenter.Send(this, "NewEstiaCommandHomeScreen", estiaData);

                            // This is the same messageId test as in the FCU branch, applied after
                            // the home-screen message. Matching or empty ids stop here, and only
                            // the other ids also reach "NewEstiaCommand".
                            if (string.IsNullOrEmpty(_mQTTReciveJson.messageId) || (_mQTTReciveJson.messageId.Length >= 18 && _mQTTReciveJson.messageId.Substring(3, 15) == MQTTServicesManager._deviceModelId))
                            {
                                return Task.FromResult(new MethodResponse(200));
                            }
                            MessagingCenter.Send(this, "NewEstiaCommand", estiaData);
                        }
                    }
                }
                catch (Exception error)
                {

                    // Exceptions are logged and handled without an alert, and the method still
                    // falls through to the 200 response below.
                    logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "MQTTServices: OnRecieveFCUCommandFromAC:" + error.Message, error.StackTrace);
                    Utility.HandleExceptionWithoutAlert(error);
                }
                return Task.FromResult(new MethodResponse(200));
            }
        }

        /// <summary>
        /// Orders messages per source using the shared Constants.ReceiverTimeStamp_AcList. The
        /// first timestamp seen for a source is stored and accepted. Example: with 10:00:05 stored,
        /// an incoming 10:00:03 is rejected, 10:00:05 is accepted and leaves the store unchanged,
        /// and 10:00:07 is accepted and becomes the stored value. Any exception yields false.
        /// </summary>
        private bool CompareTimeStamp_OnReceive(string sourceId, string timeStamp)
        {
            TimeSpan timeStampValue;
            try
            {
                // Only returns early when both values are empty. A null sourceId with a non-empty
                // timestamp reaches the dictionary calls, which throw for a null key, so the catch
                // block returns false.
                if (string.IsNullOrEmpty(sourceId) && string.IsNullOrEmpty(timeStamp)) return false;
                // A timestamp that does not parse leaves timeStampValue as TimeSpan.Zero. It is
                // then stored as zero for a new source, or rejected when the stored value is
                // greater than zero.
                TimeSpan.TryParse(timeStamp, out timeStampValue);
                if (Constants.ReceiverTimeStamp_AcList == null)
                {
                    Constants.ReceiverTimeStamp_AcList = new Dictionary<string, TimeSpan>();
                    Constants.ReceiverTimeStamp_AcList.Add(sourceId, timeStampValue);
                    return true;
                }
                else
                {
                    if (!Constants.ReceiverTimeStamp_AcList.ContainsKey(sourceId))
                    {
                        Constants.ReceiverTimeStamp_AcList.Add(sourceId, timeStampValue);
                        return true;
                    }
                    else
                    {
                        TimeSpan existingValue;
                        Constants.ReceiverTimeStamp_AcList.TryGetValue(sourceId, out existingValue);
                        var value = timeStampValue.CompareTo(existingValue);
                        if (value < 0) //incoming is lower then stored value 
                        {
                            return false; // ignore this message
                        }
                        else if (value == 0) //incoming and stored value is same duplicate message , handle this from any source whichever receives first 
                        {
                            return true; // accept the message
                        }
                        else
                        {
                            // incoming value is higher store and accept message
                            if (Constants.ReceiverTimeStamp_AcList.ContainsKey(sourceId))
                            {
                                Constants.ReceiverTimeStamp_AcList[sourceId] = timeStampValue;
                            }
                            return true;
                        }
                    }
                }

            }
            catch (Exception error)
            {
                logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "TimeStampConversion-" + error.Message, error.StackTrace);
                return false;
            }
        }

        #endregion

        #region SendCommand


        /// <summary>
        /// Sends an Estia schedule. A loading dialog is shown, and every target's state is fetched.
        /// If any target is not "Connected", the offline ids go into the status and the method
        /// alerts, posts Offline on "MQTTSendScheduleCommandStatus" and returns. Otherwise the
        /// schedule goes out as JSON and Success is posted. With a null client, nothing is sent and
        /// no status is posted. Failures alert, post Failed and rethrow, so callers must handle the
        /// exception.
        /// </summary>
        internal async Task SendEstiaSchedulerCommand(SaveScheduleCommand saveSchedule)
        {
            MQTTSendCommandStatusModel mqttSendCommandStatus = new MQTTSendCommandStatusModel();
            mqttSendCommandStatus.disconnectedTargetId = new List<string>();
            mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Success;
            try
            {
                UserDialogs.Instance.ShowLoading(Resx.AppResources.SendingDots, MaskType.Black);

                // The offline check runs only when the REST call succeeds with a non-empty result.
                // A failed or empty state query lets the command be sent without checking.
                var acState = await RestServices.GetDeviceState(saveSchedule.TargetId.ToList());
                if (acState != null && acState.IsSuccess && acState.ResObj != null && acState.ResObj.Length != 0)
                {
                    for (int i = 0; i < acState.ResObj.Length; i++)
                    {
                        // The loop visits every target, so all disconnected ids are collected, not
                        // just the first one found.
                        if (acState.ResObj[i].ConnectionState != "Connected")
                        {
                            mqttSendCommandStatus.disconnectedTargetId.Add(acState.ResObj[i].DeviceId);
                            mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Offline;
                        }
                    }
                    if (mqttSendCommandStatus.sendCommandStatus == Helper.MqttSendCommandStatus.Offline)
                    {
                        await UserDialogs.Instance.AlertAsync(Resx.AppResources.EstiaOffline);
                        MessagingCenter.Send(this, "MQTTSendScheduleCommandStatus", mqttSendCommandStatus);
                        return;
                    }
                }

                string json = JsonConvert.SerializeObject(saveSchedule);

                var msg = new Message(Encoding.UTF8.GetBytes(json));
                // Every outgoing message in this class carries the property type=mob with a JSON,
                // UTF-8 content type.
                msg.Properties["type"] = "mob";
                msg.ContentType = "application/json";
                msg.ContentEncoding = "utf-8";
                if (_deviceClient != null)
                {
                    // OperationTimeoutInMilliseconds belongs to the shared client, so this 60 s
                    // value also applies to later operations started by other methods.
                    _deviceClient.OperationTimeoutInMilliseconds = 60000;
                    await _deviceClient.SendEventAsync(msg).ConfigureAwait(continueOnCapturedContext: false);
                    MessagingCenter.Send(this, "MQTTSendScheduleCommandStatus", mqttSendCommandStatus);
                    logger.LogEvent(Interfaces.LoggingService.EventLevel.Info, "command send", json);
                }
            }
            catch (TimeoutException excep)
            {
                await UserDialogs.Instance.AlertAsync(Resx.AppResources.MqttFailedSendCommand);
                mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Failed;
                MessagingCenter.Send(this, "MQTTSendScheduleCommandStatus", mqttSendCommandStatus);
                throw excep;
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(Resx.AppResources.MqttFailedSendCommand);
                mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Failed;
                logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "MQTTServices: EstiaScheulerCommand:" + ex.Message, ex.StackTrace);
                MessagingCenter.Send(this, "MQTTSendScheduleCommandStatus", mqttSendCommandStatus);
                throw ex;
            }
            finally
            {
                // Runs on every exit, including the offline return and rethrown exceptions, so the
                // loading dialog is always dismissed.
                UserDialogs.Instance.HideLoading();
            }
        }
        /// <summary>
        /// Stores one timestamp for every id in acIdList in the shared dictionary, so later
        /// CompareTo checks in CompareTimeStamp_OnReceive measure against the time of the last
        /// send. It returns early only when the list is null and the timestamp is empty. A null
        /// list with a timestamp throws inside foreach, and the exception is caught and logged.
        /// </summary>
        private void UpdateTimeStamp_OnSendCommand(IList<string> acIdList, string timeStamp)
        {
            try
            {
                if (acIdList == null && string.IsNullOrEmpty(timeStamp)) return;
                TimeSpan timeStampValue;

                // An unparsable timestamp is recorded as TimeSpan.Zero.
                TimeSpan.TryParse(timeStamp, out timeStampValue);

                if (Constants.ReceiverTimeStamp_AcList == null)
                {
                    Constants.ReceiverTimeStamp_AcList = new Dictionary<string, TimeSpan>();
                    // When the dictionary is new, Add throws on a duplicate id, leaving only the
                    // ids before it recorded. The else branch overwrites duplicates instead.
                    foreach (var item in acIdList)
                    {
                        Constants.ReceiverTimeStamp_AcList.Add(item, timeStampValue);
                    }
                }
                else
                {
                    foreach (var item in acIdList)
                    {
                        if (Constants.ReceiverTimeStamp_AcList.ContainsKey(item))
                        {
                            Constants.ReceiverTimeStamp_AcList[item] = timeStampValue;
                        }
                        else
                        {
                            Constants.ReceiverTimeStamp_AcList.Add(item, timeStampValue);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "SendTimeStampException" + e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Acts only while ACOperationSettingsPageViewModel._isTimerOnModeSet is true and data has
        /// at least 24 characters; otherwise data comes back unchanged. It reads characters 0–1
        /// (power mode) and 22–23 (on-timer). It returns null to drop the update, the data
        /// unchanged, or the data with its first two characters replaced. Every non-dropping branch
        /// clears TimerFromMobile and sets _isTimerOnModeSet for later messages.
        /// </summary>
        private static string CheckPowerOnWhenOnTimerSet(string data)
        {
            if (ACOperationSettingsPageViewModel._isTimerOnModeSet) //this condition is done to avoid swithing off when avoiding power on during on timer set
            {
                if (!string.IsNullOrEmpty(data) && data?.Length >= 24)
                {
                    string hexPowerMode = data?.Substring(0, 2); // to get power mode
                    string timer = data?.Substring(22, 2); // to get ontimerset value from raw data
                    // "30" with timer "ff" (compared in lowercase) is the only case that returns
                    // null, which makes OnRecieveFCUCommandFromAC drop the message while the flag
                    // stays set.
                    if (hexPowerMode == "30" && timer?.ToLower() == "ff")
                    {
                        return null;
                    }
                    else if (hexPowerMode == "31" && timer == "04")
                    {
                        ACOperationSettingsPageViewModel._isTimerOnModeSet = false;
                        ACOperationSettingsPageViewModel.TimerFromMobile = false;
                        return data;
                    }
                    else if (hexPowerMode == "30" && timer == "03")
                    {
                        ACOperationSettingsPageViewModel._isTimerOnModeSet = true;
                        ACOperationSettingsPageViewModel.TimerFromMobile = false;
                        // Here the code is to convert the case "01 30 03 0080000C05801E 04000100000000" to
                        //                                      "01 31 03 0080000C05801E 04000100000000"
                        // by modifying only the power data

                        data = data?.Remove(0, 2);
                        // Example: "30" + 20 characters + "03" + rest becomes "31" + the same 20
                        // characters + "03" + rest, and the timer flag stays set.
                        data = "31" + data;
                        return data;
                    }
                    else if (hexPowerMode?.ToLower() == "ff" && timer == "03")
                    {
                        ACOperationSettingsPageViewModel._isTimerOnModeSet = true;
                        ACOperationSettingsPageViewModel.TimerFromMobile = false;
                        return data;
                    }
                    else if (hexPowerMode == "31" && timer?.ToLower() == "ff") // this is to avoid change of power value on change of temperature
                    {
                        ACOperationSettingsPageViewModel._isTimerOnModeSet = false;
                        ACOperationSettingsPageViewModel.TimerFromMobile = false;
                        return data;
                    }
                    else if (hexPowerMode == "31" && timer?.ToLower() == "03")
                    {
                        ACOperationSettingsPageViewModel._isTimerOnModeSet = true;
                        ACOperationSettingsPageViewModel.TimerFromMobile = false;
                        return data;
                    }
                    else if (timer == "04")
                    {
                        ACOperationSettingsPageViewModel._isTimerOnModeSet = false;
                        ACOperationSettingsPageViewModel.TimerFromMobile = false;
                        data = data?.Remove(0, 2);
                        data = "30" + data;
                        return data;
                    }
                    // Prefix and timer pairs not listed above pass through unchanged, and both
                    // flags are left as they were.
                    return data;
                }
                return data;
            }
            return data;
        }


        #region NewConnection
        /// <summary>
        /// Always closes the current connection first, then reloads the credentials. If the host,
        /// device id or key is empty, it returns false without creating a client. It connects over
        /// AMQP WebSocket only, with 5 backoff retries. It returns true only after OpenAsync
        /// completes; every exception is logged and yields false, possibly leaving a created but
        /// unopened client in _deviceClient.
        /// </summary>
        private async Task<bool> FormConnectionString()
        {
            bool status = false;
            try
            {
                await CloseMQTTConnection();
                GetMobileDeviceDetailsFrmSettings();
                try
                {
                    if (!string.IsNullOrEmpty(_hostName) && !string.IsNullOrEmpty(_deviceID) && !string.IsNullOrEmpty(_sharedAcessKey))
                    {
                        // The connection string has the form
                        // HostName=…;DeviceId=…;SharedAccessKey=…, built from the three fields
                        // loaded just before.
                        _deviceConnectionString = string.Format("HostName={0};DeviceId={1};SharedAccessKey={2}", _hostName, _deviceID, _sharedAcessKey);
                        _deviceClient = DeviceClient.CreateFromConnectionString(_deviceConnectionString, Microsoft.Azure.Devices.Client.TransportType.Amqp_WebSocket_Only);
                        IRetryPolicy exponentialBackoffWithJitter = new ExponentialBackoff(DEVICE_CLIENT_RETRY_COUNT, TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(10), TimeSpan.FromMilliseconds(100));
                        _deviceClient.SetRetryPolicy(exponentialBackoffWithJitter);
                        if (_deviceClient != null)
                        {
                            // Connected sets the flag. Disconnected and Disabled clear it and call
                            // Initialize again unless the network-change flow is active.
                            // Disconnected_Retrying only clears the flag and leaves reconnection
                            // to the SDK retry policy.
                            _deviceClient.SetConnectionStatusChangesHandler(async (connectionStatus, reason) =>
                            {
                                logger.LogEvent(Interfaces.LoggingService.EventLevel.Info, "***** connection chnaged triggerd *****", "");
                                if (connectionStatus == ConnectionStatus.Connected)
                                {
                                    isConnectionActive = true;
                                    logger.LogEvent(Interfaces.LoggingService.EventLevel.Info, "***** Connected *****", "");
                                }
                                else if (connectionStatus == ConnectionStatus.Disconnected || connectionStatus == ConnectionStatus.Disabled)
                                {
                                    logger.LogEvent(Interfaces.LoggingService.EventLevel.Info, "***** Connection disconnected *****", "");
                                    isConnectionActive = false;
                                    if (!Constants.ChanageNetworkcheckInAddAcFlow)
                                    {
                                        // isConnectionActive is already false here, so this
                                        // non-forced Initialize passes its connection check and
                                        // rebuilds the client. It does nothing if another
                                        // Initialize is already running.
                                        await Initialize();
                                    }
                                }
                                else if (connectionStatus == ConnectionStatus.Disconnected_Retrying)
                                {
                                    isConnectionActive = false;
                                }
                            });

                            // The method handler is registered before OpenAsync so that no
                            // "smmobile" call arriving right after the link opens goes unhandled.
                            await _deviceClient.SetMethodHandlerAsync("smmobile", OnRecieveFCUCommandFromAC, null).ConfigureAwait(continueOnCapturedContext: false);
                            await _deviceClient.OpenAsync().ConfigureAwait(continueOnCapturedContext: false);
                            status = true;
                        }
                    }
                }
                catch (InvalidOperationException error)
                {
                    logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "MQTTServices: FormConnectionString() AggregateException:" + error.Message, error.StackTrace);
                }
                catch (AggregateException Aexecption)
                {
                    logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "MQTTServices: FormConnectionString() AggregateException:" + Aexecption.Message, Aexecption.StackTrace);
                }
                catch (Exception e)
                {
                    if (e != null)
                        logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "MQTTServices: FormConnectionString():" + e.Message, e.StackTrace);
                }
            }
            catch (Exception error)
            {
                if (error != null)
                    logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "MQTTServices: FormConnectionString():" + error.Message, error.StackTrace);
            }
            return status;
        }
        #endregion

        /// <summary>
        /// Sends an OTA update command. There is no target-state check and no MessagingCenter
        /// status. It uses whatever operation timeout the shared client currently has, and with a
        /// null client nothing is sent and no error is shown. Failures alert, log and rethrow.
        /// </summary>
        public async Task SendOTAUpdate(MQTTOTAUpdateCommandModel mQTTOTAUpdateCommandModel)
        {
            string otaOutMessage = string.Empty;
            try
            {

                UserDialogs.Instance.ShowLoading(Resx.AppResources.SendingDots, MaskType.Black);
                MQTTOTAUpdateCommandModel model = mQTTOTAUpdateCommandModel;

                otaOutMessage = JsonConvert.SerializeObject(mQTTOTAUpdateCommandModel);
                var msg = new Message(Encoding.UTF8.GetBytes(otaOutMessage));
                msg.Properties["type"] = "mob";
                msg.ContentType = "application/json";
                msg.ContentEncoding = "utf-8";

                if (_deviceClient != null)
                {
                    await _deviceClient.SendEventAsync(msg).ConfigureAwait(continueOnCapturedContext: false);
                    // The log line reads model.payload.url, so a null payload would throw after a
                    // successful send and end in the catch block.
                    logger.LogEvent(Interfaces.LoggingService.EventLevel.SendorReceive, "command send1", " " + model.messageId + " - " + model.payload.url);
                }
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(Resx.AppResources.MqttFailedSendCommand);
                logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "MQTTServices: SendOTACommand:" + ex.Message, ex.StackTrace);
                throw ex;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Same flow as SendSchedulerCommand, but it serializes a ClearEnergyCommandModel, alerts
        /// with the AC-offline text, and reports every outcome on
        /// "MQTTSendClearEnergyCommandStatus".
        /// </summary>
        public async Task SendClearEnergyCommand(ClearEnergyCommandModel mQTTClearEnergyCommand)
        {
            MQTTSendCommandStatusModel mqttSendCommandStatus = new MQTTSendCommandStatusModel();
            mqttSendCommandStatus.disconnectedTargetId = new List<string>();
            mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Success;
            try
            {
                UserDialogs.Instance.ShowLoading(Resx.AppResources.SendingDots, MaskType.Black);


                // A null TargetId throws inside ToList, which goes to the general catch: the user
                // gets an alert, Failed is posted and the exception is rethrown.
                var acState = await RestServices.GetDeviceState(mQTTClearEnergyCommand.TargetId.ToList());
                if (acState != null && acState.IsSuccess && acState.ResObj != null && acState.ResObj.Length != 0)
                {
                    for (int i = 0; i < acState.ResObj.Length; i++)
                    {
                        if (acState.ResObj[i].ConnectionState != "Connected")
                        {
                            mqttSendCommandStatus.disconnectedTargetId.Add(acState.ResObj[i].DeviceId);
                            mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Offline;
                        }
                    }

                    if (mqttSendCommandStatus.sendCommandStatus == Helper.MqttSendCommandStatus.Offline)
                    {
                        await UserDialogs.Instance.AlertAsync(Resx.AppResources.AcOffline);
                        MessagingCenter.Send(this, "MQTTSendClearEnergyCommandStatus", mqttSendCommandStatus);
                        return;
                    }
                }

                string json = JsonConvert.SerializeObject(mQTTClearEnergyCommand);

                var msg = new Message(Encoding.UTF8.GetBytes(json));
                msg.Properties["type"] = "mob";
                msg.ContentType = "application/json";
                msg.ContentEncoding = "utf-8";
                if (_deviceClient != null)
                {
                    _deviceClient.OperationTimeoutInMilliseconds = 60000;
                    await _deviceClient.SendEventAsync(msg).ConfigureAwait(continueOnCapturedContext: false);
                    MessagingCenter.Send(this, "MQTTSendClearEnergyCommandStatus", mqttSendCommandStatus);
                    logger.LogEvent(Interfaces.LoggingService.EventLevel.Info, "command send", json);
                }
            }
            catch (TimeoutException excep)
            {
                await UserDialogs.Instance.AlertAsync(Resx.AppResources.MqttFailedSendCommand);
                mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Failed;
                MessagingCenter.Send(this, "MQTTSendClearEnergyCommandStatus", mqttSendCommandStatus);
                throw excep;
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(Resx.AppResources.MqttFailedSendCommand);
                mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Failed;
                logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "MQTTServices: ClearEnergyCommand:" + ex.Message, ex.StackTrace);
                MessagingCenter.Send(this, "MQTTSendClearEnergyCommandStatus", mqttSendCommandStatus);
                throw ex;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// Sends an AC control command. Null input returns silently, and an argument that is not an
        /// MQTTCommandJsonModel throws at the cast and ends in the Failed path. Every target must
        /// be "Connected" when state is available. Empty payload.data sends nothing and posts no
        /// status. This method leaves the timeout unchanged, so it inherits the last value set on
        /// the shared client.
        /// </summary>
        public async Task SendCommand(Object mQTTCommandData)
        {
            string json = string.Empty;
            if (mQTTCommandData == null) return;
            MQTTSendCommandStatusModel mqttSendCommandStatus = new MQTTSendCommandStatusModel();
            mqttSendCommandStatus.disconnectedTargetId = new List<string>();
            mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Success;
            try
            {
                UserDialogs.Instance.ShowLoading(Resx.AppResources.SendingDots, MaskType.Black);

                MQTTCommandJsonModel model = (MQTTCommandJsonModel)mQTTCommandData;

                var acState = await RestServices.GetDeviceState(model.targetId.ToList());
                if (acState != null && acState.IsSuccess && acState.ResObj != null && acState.ResObj.Length != 0)
                {
                    for (int i = 0; i < acState.ResObj.Length; i++)
                    {
                        if (acState.ResObj[i].ConnectionState != "Connected")
                        {
                            mqttSendCommandStatus.disconnectedTargetId.Add(acState.ResObj[i].DeviceId);
                            mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Offline;
                        }
                    }

                    if (mqttSendCommandStatus.sendCommandStatus == Helper.MqttSendCommandStatus.Offline)
                    {
                        await UserDialogs.Instance.AlertAsync(Resx.AppResources.AcOffline);
                        MessagingCenter.Send(this, "MQTTSendCommandStatus", mqttSendCommandStatus);
                        return;
                    }
                }


                // Only commands with non-empty payload data are sent; the messageId is recorded
                // just before serialization.
                if (!string.IsNullOrEmpty(model.payload.data))
                {
                    _savedmessageId = model.messageId;
                    json = JsonConvert.SerializeObject(mQTTCommandData);
                    var msg = new Message(Encoding.UTF8.GetBytes(json));
                    msg.Properties["type"] = "mob";
                    msg.ContentType = "application/json";
                    msg.ContentEncoding = "utf-8";
                    if (_deviceClient != null)
                    {
                        await _deviceClient.SendEventAsync(msg).ConfigureAwait(continueOnCapturedContext: false);
                        MessagingCenter.Send(this, "MQTTSendCommandStatus", mqttSendCommandStatus);
                        // The log entry combines the messageId, raw data, timestamp and a device
                        // tag built from the lowercased user name and the device id.
                        logger.LogEvent(Interfaces.LoggingService.EventLevel.SendorReceive, "command send1", " " + (string)_savedmessageId + " - " + (string)model.payload.data + "- TimeStamp" + (string)model.timeStamp + " -DeviceID : " + Constants.userName.ToLower() + "_" + Plugin.DeviceInfo.CrossDeviceInfo.Current.Id + "*** DeviceName : " + Plugin.DeviceInfo.CrossDeviceInfo.Current.DeviceName);
                    }
                    else
                    {
                        // Without a hub connection the command cannot go out.
                        mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Failed;
                        MessagingCenter.Send(this, "MQTTSendCommandStatus", mqttSendCommandStatus);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the offline state lookup failing, alerts the user,
                // posts Failed and is rethrown.
                await UserDialogs.Instance.AlertAsync(Resx.AppResources.MqttFailedSendCommand);
                mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Failed;
                MessagingCenter.Send(this, "MQTTSendCommandStatus", mqttSendCommandStatus);
                logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "MQTTServices: SendCommand:" + ex.Message, ex.StackTrace);
                throw ex;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }


        /// <summary>
        /// Silent variant of SendCommand: no loading dialog, alert or MessagingCenter message. It
        /// returns true only after SendEventAsync completes. It returns false for null input, any
        /// offline target, a null client or any exception (logged, not rethrown). Unlike
        /// SendCommand, it sends even when payload.data is empty.
        /// </summary>
        public async Task<bool> SendStatusGetCommand(Object mQTTCommandData)
        {
            string json = string.Empty;
            if (mQTTCommandData == null) return false;
            MQTTSendCommandStatusModel mqttSendCommandStatus = new MQTTSendCommandStatusModel();
            mqttSendCommandStatus.disconnectedTargetId = new List<string>();
            mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Success;
            try
            {

                MQTTCommandJsonModel model = (MQTTCommandJsonModel)mQTTCommandData;

                var acState = await RestServices.GetDeviceState(model.targetId.ToList());
                if (acState != null && acState.IsSuccess && acState.ResObj != null && acState.ResObj.Length != 0)
                {
                    for (int i = 0; i < acState.ResObj.Length; i++)
                    {
                        if (acState.ResObj[i].ConnectionState != "Connected")
                        {
                            mqttSendCommandStatus.disconnectedTargetId.Add(acState.ResObj[i].DeviceId);
                            mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Offline;
                        }
                    }

                    if (mqttSendCommandStatus.sendCommandStatus == Helper.MqttSendCommandStatus.Offline)
                    {
                        return false;
                    }
                }

                _savedmessageId = model.messageId;
                json = JsonConvert.SerializeObject(mQTTCommandData);
                var msg = new Message(Encoding.UTF8.GetBytes(json));
                msg.Properties["type"] = "mob";
                msg.ContentType = "application/json";
                msg.ContentEncoding = "utf-8";

                if (_deviceClient != null)
                {
                    await _deviceClient.SendEventAsync(msg).ConfigureAwait(continueOnCapturedContext: false);
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "MQTTServices: SendCommand:" + ex.Message, ex.StackTrace);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same flow as SendEstiaSchedulerCommand, but the offline alert uses the AC text and the
        /// error log uses its own prefix. The status is posted on "MQTTSendScheduleCommandStatus"
        /// after a send, an offline stop or a failure.
        /// </summary>
        public async Task SendSchedulerCommand(SaveScheduleCommand saveSchedule)
        {
            MQTTSendCommandStatusModel mqttSendCommandStatus = new MQTTSendCommandStatusModel();
            mqttSendCommandStatus.disconnectedTargetId = new List<string>();
            mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Success;
            try
            {
                UserDialogs.Instance.ShowLoading(Resx.AppResources.SendingDots, MaskType.Black);

                var acState = await RestServices.GetDeviceState(saveSchedule.TargetId.ToList());
                if (acState != null && acState.IsSuccess && acState.ResObj != null && acState.ResObj.Length != 0)
                {
                    for (int i = 0; i < acState.ResObj.Length; i++)
                    {
                        if (acState.ResObj[i].ConnectionState != "Connected")
                        {
                            mqttSendCommandStatus.disconnectedTargetId.Add(acState.ResObj[i].DeviceId);
                            mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Offline;
                        }
                    }
                    if (mqttSendCommandStatus.sendCommandStatus == Helper.MqttSendCommandStatus.Offline)
                    {
                        await UserDialogs.Instance.AlertAsync(Resx.AppResources.AcOffline);
                        MessagingCenter.Send(this, "MQTTSendScheduleCommandStatus", mqttSendCommandStatus);
                        return;
                    }
                }

                // Reached when every target is "Connected" or when no state could be obtained; the
                // whole SaveScheduleCommand becomes the message body.
                string json = JsonConvert.SerializeObject(saveSchedule);

                var msg = new Message(Encoding.UTF8.GetBytes(json));
                msg.Properties["type"] = "mob";
                msg.ContentType = "application/json";
                msg.ContentEncoding = "utf-8";
                if (_deviceClient != null)
                {
                    _deviceClient.OperationTimeoutInMilliseconds = 60000;
                    await _deviceClient.SendEventAsync(msg).ConfigureAwait(continueOnCapturedContext: false);
                    MessagingCenter.Send(this, "MQTTSendScheduleCommandStatus", mqttSendCommandStatus);
                    logger.LogEvent(Interfaces.LoggingService.EventLevel.Info, "command send", json);
                }
            }
            catch (TimeoutException excep)
            {
                await UserDialogs.Instance.AlertAsync(Resx.AppResources.MqttFailedSendCommand);
                mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Failed;
                MessagingCenter.Send(this, "MQTTSendScheduleCommandStatus", mqttSendCommandStatus);
                throw excep;
            }
            catch (Exception ex)
            {
                await UserDialogs.Instance.AlertAsync(Resx.AppResources.MqttFailedSendCommand);
                mqttSendCommandStatus.sendCommandStatus = MqttSendCommandStatus.Failed;
                logger.LogEvent(Interfaces.LoggingService.EventLevel.Exception, "MQTTServices: ScheulerCommand:" + ex.Message, ex.StackTrace);
                MessagingCenter.Send(this, "MQTTSendScheduleCommandStatus", mqttSendCommandStatus);
                throw ex;
            }
            finally
            {
                UserDialogs.Instance.HideLoading();
            }
        }

        #endregion

        /// <summary>
        /// Reads the three connection values from Application.Current.Properties under the keys
        /// shown. A missing key makes TryGetValue set result to null, so that field keeps its
        /// current value. Because FormConnectionString calls this right after CloseMQTTConnection
        /// blanks the fields, a missing key leaves the field empty and the connection attempt
        /// stops.
        /// </summary>
        private void GetMobileDeviceDetailsFrmSettings()
        {
            object result = new object();
            Application.Current.Properties.TryGetValue("HostName", out result);
            if (result != null)
            {
                _hostName = result.ToString();
            }
            Application.Current.Properties.TryGetValue("DeviceID", out result);
            if (result != null)
            {
                _deviceID = result.ToString();
            }
            Application.Current.Properties.TryGetValue("SharedAceeskey", out result);
            if (result != null)
            {
                _sharedAcessKey = result.ToString();
            }
        }
    }
}
