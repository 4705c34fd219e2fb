/*
 * Provides the app's air-conditioner service calls: putting a Wi-Fi adapter onto the home network,
 * waiting for the backend to report it provisioned, mapping it to the signed-in consumer, and the
 * later management, firmware and energy requests. ConfigureAC and IsACAvailable talk to the
 * adapter directly. Every other call builds a parameter dictionary and/or a JSON body, sends it
 * through the shared static azureClientMobileService, and deserializes the reply with Json.NET
 * into a response model whose IsSuccess reports the outcome. An HTTP 401 from the mobile service
 * is the one failure not folded into IsSuccess: each backend method rethrows it as a plain
 * Exception carrying AppResources.TokenExpired. Consumer identifiers and the registered device
 * credentials live in Application.Current.Properties, read by the private ID properties and
 * written by SetDeviceDetailsInSettings.
 */
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using Plugin.DeviceInfo;
using Prism;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.ACServices;
using SmartAC.Interfaces.AddAcServices;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Models.ACServices;
using static SmartAC.Models.ACServices.CurrentACStateModel;
using SmartAC.Models.EnergyModels;
using SmartAC.Resx;
using SmartAC.Services.LoggerServices;
using SmartAC.Services.RESTServices;
using SmartAC.ViewModels;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using static SmartAC.common.Constants;

namespace SmartAC.Services.ACServices
{
    public class ACDeviceServices : IACServices
    {
        /// <summary>
        /// Public per-instance strings that callers may set. SetDeviceDetailsInSettings takes
        /// parameters with the same names, which shadow these fields, so it writes to the app
        /// properties and leaves these fields unchanged.
        /// </summary>
        public string hostName = string.Empty;
        public string acDeviceID = string.Empty;
        public string sharedAcessKey = string.Empty;
        /// <summary>
        /// Static, so it is shared by every instance. Each constructor call replaces it with a
        /// newly initialized client, so creating an instance anywhere, including inside the public
        /// MapACToUser, swaps the client used by all instances.
        /// </summary>
        public static AzureClientMobileServices azureClientMobileService;
        /// <summary>
        /// One static logger instance is shared by every method for info and exception events.
        /// </summary>
        static ILogger logger = AppCenterLogger.Instance;

        /// <summary>
        /// Number of provisioning checks IsACProvisioned makes when the caller's timeout is below
        /// one DELAY_AC_PROVISION interval; 30 checks at 5 s each is at least 150 s of waiting.
        /// </summary>
        private const int DEFAULT_RETRY_AC_PROVISION_COUNT = 30;
        /// <summary>
        /// Milliseconds between provisioning checks. It is also the divisor that turns
        /// IsACProvisioned's timeout into a check count.
        /// </summary>
        private const int DELAY_AC_PROVISION = 5000;
        private const int Internet_Retry_Count = 4;
        /// <summary>
        /// Number of retries for the consumer-to-AC mapping call, and separately the number of
        /// state polls after a mapping succeeds.
        /// </summary>
        private const int MAX_RETRY_AC_MAPING_COUNT = 10;
        /// <summary>
        /// Milliseconds to wait before each mapping retry and each state poll. ConfigureAC also
        /// waits this long, as a fixed pause, after probing the adapter.
        /// </summary>
        private const int DELAY_AC_MAPING = 10000;

        /// <summary>
        /// Method used to check whether the AC adapter is reachable
        /// </summary>
        /// <returns></returns>
        private async Task<bool> IsACAvailable()
        {
            // On iOS the reachability check runs asynchronously through the platform IPingDNS
            // service, so this method only starts it and reports false. ConfigureAC then reads
            // Constants.IsACavilableiOS instead of this return value.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Xamarin.Forms.DependencyService.Get<Interfaces.ACServices.IPingDNS>().StartPing(true);
                return false;
            }
            
            // A new HttpClient is created for each probe. The 5-second timeout keeps an
            // unreachable adapter from blocking onboarding for the default HttpClient timeout.
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = TimeSpan.FromSeconds(5);
            try
            {
                // GET on the adapter's device_info endpoint. Any response body counts as
                // reachable; the content is not parsed here.
                string data = await httpClient.GetStringAsync(SmartAC.Net.AdapterUri.GetAdapterUrl() + "/device_info");
                if (data != null)
                {
                    return true;

                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // A timeout, DNS failure or non-success status lands here and is logged without an
                // alert. The method reports false so ConfigureAC can return
                // UNABLE_TO_COMMUNICATE_WITH_WIFI_DEVICE.
                ex.HandleExceptionWithoutAlert();
                return false;
            }
        }
        /// <summary>
        /// Holds the most recent reachability result computed by ConfigureAC; on iOS that is the
        /// value copied from Constants.IsACavilableiOS.
        /// </summary>
        public bool isReachable = false;
        /// <summary>
        /// Maps the given AC to the consumer stored in app properties, retrying transient failures,
        /// then waits until the backend reports the AC's version info. Outcomes:
        /// AC_REGISTRATION_SUCCESS when both phases succeed; UNABLE_TO_MAP_AC_TO_USER if mapping
        /// succeeded but no version info appeared within 10 polls, or for an unrecognized status
        /// code; AC_MAPPED_TO_USER, AC_MAPPED_TO_MAXDEVICE or AC_MAPPED_TO_ANOTHER_USER for the
        /// three known refusal codes; and AC_REGISTRATION_FAILURE if mapping failed with a null
        /// StatusCode. With all delays, the worst case runs about 3 s + 10×10 s + 10×10 s.
        /// </summary>
        public async Task<ACRegistrationStatus> MapACToUser(String acdeviceId)
        {
            try
            {
                ACRegistrationStatus acRegistrationStatus = ACRegistrationStatus.AC_REGISTRATION_FAILURE;
                // Fixed 3-second pause before the first mapping attempt.
                await Task.Delay(3000);
                // call the service for registration with the device id
                RegisterMobileDeviceModel.ConsumerACMappingReqObj acMappingReqObj = new RegisterMobileDeviceModel.ConsumerACMappingReqObj();
                // ConsumerID and ConsumerMasterID come from Application.Current.Properties and can
                // be null if those keys were never stored.
                acMappingReqObj.ConsumerId = ConsumerID;
                acMappingReqObj.ConsumerMasterId = ConsumerMasterID;
                acMappingReqObj.ACId = acdeviceId;

                // Calls the private overload taking a request object, which performs the HTTP call
                // and normalizes the reply.
                RegisterMobileDeviceModel.ConsumerACMappingRespObj consumerMapping = await MapACToUser(acMappingReqObj);
                // Shared counter: it is reset to the same value before the state-polling loop
                // below.
                int nRetry_MapACToUser = MAX_RETRY_AC_MAPING_COUNT;
                // Because && binds tighter than ||, this reads as: failed with a non-empty status
                // code that is none of the three terminal refusals, OR failed with no status code
                // at all. Only these failures are treated as transient. An AC already mapped, at
                // its device limit, or owned by another consumer is never retried.
                if (consumerMapping.IsSuccess == false &&
                    !string.IsNullOrEmpty(consumerMapping.StatusCode) &&
                    !(consumerMapping.StatusCode.Equals(APIErrorStatus.APIError_ConsumerACMapExists) ||
                    consumerMapping.StatusCode.Equals(APIErrorStatus.APIError_MaxDeviceMap) ||
                    consumerMapping.StatusCode.Equals(APIErrorStatus.APIError_AnotherConsumerMappedToAC))
                    || consumerMapping.IsSuccess == false && string.IsNullOrEmpty(consumerMapping.StatusCode))
                {
                    // Do-while with a pre-decrement: starting from 10, the body runs 10 times (n =
                    // 10 down to 1) unless it breaks early. Each pass waits 10 s first.
                    do
                    {
                        await Task.Delay(DELAY_AC_MAPING);
                        consumerMapping = await MapACToUser(acMappingReqObj);
                        // Stops on success or on one of the three terminal refusal codes. Any
                        // other failure keeps retrying until the counter runs out, and the last
                        // response is kept for the checks below.
                        if (consumerMapping.IsSuccess == true || (consumerMapping.IsSuccess == false &&
                                !string.IsNullOrEmpty(consumerMapping.StatusCode) &&
                                (consumerMapping.StatusCode.Equals(APIErrorStatus.APIError_ConsumerACMapExists) ||
                                consumerMapping.StatusCode.Equals(APIErrorStatus.APIError_MaxDeviceMap) ||
            consumerMapping.StatusCode.Equals(APIErrorStatus.APIError_AnotherConsumerMappedToAC))))
                        {
                            break;
                        }
                    } while (--nRetry_MapACToUser > 0);
                }
                // A successful mapping is not yet reported as success. The result starts as
                // UNABLE_TO_MAP_AC_TO_USER and is upgraded only once the AC reports version
                // information.
                if (consumerMapping.IsSuccess == true)
                {
                    acRegistrationStatus = ACRegistrationStatus.UNABLE_TO_MAP_AC_TO_USER;
                    nRetry_MapACToUser = MAX_RETRY_AC_MAPING_COUNT;
                    do
                    {
                        await Task.Delay(DELAY_AC_MAPING);
                        CurrentACstateRequest currentACstateRequest = new CurrentACstateRequest();
                        currentACstateRequest.ACDeviceUniqueId = acdeviceId;
                        // A new ACDeviceServices is created for each poll. Its constructor
                        // reinitializes the shared static azureClientMobileService, so every poll
                        // replaces the client used by all instances.
                        ACDeviceServices acDeviceServices = new ACDeviceServices();
                        CurrentACstateResponse currentACStateObj = await acDeviceServices.GetCurrentACState(currentACstateRequest);
                        // Version info in the current state is taken as proof that the newly
                        // mapped AC is reporting to the backend. A null reply, a failed call or
                        // missing info simply leads to another poll, up to 10 polls 10 s apart.
                        if (currentACStateObj != null && currentACStateObj.IsSuccess == true && currentACStateObj.CurrentAcInfo != null
                            && currentACStateObj.CurrentAcInfo.VersionInfo != null)
                        {
                            // get the current ac state and ac version
                            acRegistrationStatus = ACRegistrationStatus.AC_REGISTRATION_SUCCESS;
                            break;
                        }
                    } while (--nRetry_MapACToUser > 0);
                }
                else
                {
                    // Logs the consumer, AC id, server message and status code of the final failed
                    // mapping attempt before mapping the status code to a registration status.
                    logger.LogEvent(EventLevel.Info, "ACServices:MapACToUser", "ConsumerId:" + ConsumerID + "AcId:" + acdeviceId + " " + consumerMapping.Message + " "+consumerMapping.StatusCode);
                    // With a null StatusCode the result stays AC_REGISTRATION_FAILURE. An empty
                    // but non-null code falls through to UNABLE_TO_MAP_AC_TO_USER.
                    if (consumerMapping.StatusCode != null)
                    {
                        if (consumerMapping.StatusCode.Equals(APIErrorStatus.APIError_ConsumerACMapExists))
                        {
                            acRegistrationStatus = ACRegistrationStatus.AC_MAPPED_TO_USER;

                        }
                        else if (consumerMapping.StatusCode.Equals(APIErrorStatus.APIError_MaxDeviceMap))
                        {
                            acRegistrationStatus = ACRegistrationStatus.AC_MAPPED_TO_MAXDEVICE;

                        }
                        else if (consumerMapping.StatusCode.Equals(APIErrorStatus.APIError_AnotherConsumerMappedToAC))
                        {
                            acRegistrationStatus = ACRegistrationStatus.AC_MAPPED_TO_ANOTHER_USER;

                        }
                        else
                        {
                            // Any other non-null status code that survived the retries ends here.
                            acRegistrationStatus = ACRegistrationStatus.UNABLE_TO_MAP_AC_TO_USER;
                        }
                    }
                }
                // The status reflects whichever branch above ran; the initial value is returned
                // only when mapping failed with a null status code.
                return acRegistrationStatus;
            }
            catch (Exception ex)
            {
                // Any exception, including the token-expired one thrown by the private overload on
                // a 401, propagates to the caller.
                throw ex;
            }
        }

        /// <summary>
        /// Onboards the adapter onto a Wi-Fi network. It checks that the adapter is reachable,
        /// reads its identity from the adapter, then posts the SSID and password together with the
        /// optional OTA, certificate and provisioning setup. The returned object is the adapter's
        /// own device-info response, so callers get device_id, device_model and device_name along
        /// with the status. If the adapter cannot be reached or returns no info, only a fresh
        /// object carrying the failure status comes back.
        /// </summary>
        public async Task<DeviceConfigModel.DeviceConfigGetResponse> ConfigureAC(string Ssid, string Password, DeviceConfigModel.OTASetup ota_data = null, DeviceConfigModel.CERTSetup cert_data = null, DeviceConfigModel.PROVISIONSetup prov_data = null)
        {
            DeviceConfigModel.DeviceConfigGetResponse deviceGetResponse = new DeviceConfigModel.DeviceConfigGetResponse();
            // WRONG_PARAMS is returned only when both SSID and password are null or empty. A
            // network with an empty password but a valid SSID, or the reverse, still proceeds.
            if (!string.IsNullOrEmpty(Ssid) || !string.IsNullOrEmpty(Password))
            {
                // Probes the adapter, then waits a fixed 10 s whatever the result. On iOS this
                // gives the asynchronous ping started by IsACAvailable time to set
                // Constants.IsACavilableiOS.
                isReachable = await IsACAvailable();
                await Task.Delay(DELAY_AC_MAPING);
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // On iOS the value IsACAvailable returned (always false there) is discarded in
                    // favour of the flag set by the platform ping.
                    isReachable = Constants.IsACavilableiOS;
                }
                if (!isReachable)
                {
                    deviceGetResponse.status = ACRegistrationStatus.UNABLE_TO_COMMUNICATE_WITH_WIFI_DEVICE;
                    return deviceGetResponse;
                }
                // Replaces the local response with the adapter's device-info reply; from here on,
                // status is set on that object.
                deviceGetResponse = await RESTServices.RestServices.GetACDetails();
                if (deviceGetResponse != null)
                {
                    // All three identity fields must be non-empty before credentials are sent. A
                    // partial reply is treated as not talking to a real adapter.
                    if (!string.IsNullOrEmpty(deviceGetResponse.device_id) && !string.IsNullOrEmpty(deviceGetResponse.device_model) && !string.IsNullOrEmpty(deviceGetResponse.device_name))
                    {
                        //Post the SSID and Password
                        DeviceConfigModel.DeviceConfigPostRequest req = new DeviceConfigModel.DeviceConfigPostRequest() { ssid = Ssid, password = Password };
                        // The optional setup objects are passed through unchanged; null means that
                        // section is omitted or left to RestServices' defaults.
                        DeviceConfigModel.DeviceConfigPostResponse durl = await RESTServices.RestServices.SetCredentialsOnAC(req, ota_data, cert_data, prov_data);
                        if (durl != null)
                        {
                            if (durl.IsSuccess)
                            {
                                deviceGetResponse.status = ACRegistrationStatus.AC_REGISTRATION_SUCCESS;
                            }
                            else
                            {
                                // The adapter was reached, but it rejected the credentials post or
                                // returned no reply; both cases report
                                // CONFIG_ADAPTER_TO_ROUTER_FAILURE.
                                deviceGetResponse.status = ACRegistrationStatus.CONFIG_ADAPTER_TO_ROUTER_FAILURE;
                            }
                        }
                        else
                        {
                            deviceGetResponse.status = ACRegistrationStatus.CONFIG_ADAPTER_TO_ROUTER_FAILURE;
                        }
                    }
                    else
                    {
                        deviceGetResponse.status = ACRegistrationStatus.UNABLE_TO_COMMUNICATE_WITH_WIFI_DEVICE;
                    }
                }
                else
                {
                    deviceGetResponse.status = ACRegistrationStatus.UNABLE_TO_COMMUNICATE_WITH_WIFI_DEVICE;
                }
            }
            else
            {
                // Reached only when both SSID and password are null or empty; no network call is
                // made.
                deviceGetResponse.status = ACRegistrationStatus.WRONG_PARAMS;
            }
            return deviceGetResponse;
        }

        /// <summary>
        /// Asks the backend to export energy data for the listed ACs and email it to exportToEmail.
        /// IsSuccess is true whenever the POST completes without throwing. The reply body is read
        /// but not parsed, so a server-side error returned with a success status still reports
        /// success.
        /// </summary>
        public async Task<EnergyExportResponse> ExportACEnergyData(string userName, Guid brandId, List<string> acDeviceUniqueIdList
          , SmartAC.Models.EnergyModels.GroupACEnergyConsumptionParams reqParams, string exportToEmail)
        {
            EnergyExportResponse energyResponse = new EnergyExportResponse();
            energyResponse.IsSuccess = false;
            try
            {
                // reqParams and its TimeParams are dereferenced here without a null check. A null
                // there throws inside the try and ends in the general catch with IsSuccess false.
                var objBody = new Dictionary<string, object>()
                          {
                                {"UserName", userName},
                                {"BrandId", brandId},
                                {"ACDeviceUniqueIdList", acDeviceUniqueIdList },
                                {"Timezone", reqParams.TimeParams.Timezone},
                                {"Type", reqParams.Type },
                                {"FromUtcTime", reqParams.TimeParams.FromUtcTime},
                                {"ToUtcTime", reqParams.TimeParams.ToUtcTime},
                                {"Email", exportToEmail},
                                {"IsEstia" , reqParams.IsEstia}
                          };
                // The request is built inside a lambda handed to QueryServiceWithRetryPolicy, so
                // each invocation serializes the body and creates its own StringContent. Passing
                // null means no caller cancellation source; the timeout token from
                // Utility.GetTimeoutToken is used instead.
                var res = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                {
                    return azureClientMobileService.client.InvokeApiAsync("/api/AC/ExportACEnergyData",
                                new StringContent(JsonConvert.SerializeObject(objBody), System.Text.Encoding.UTF8, "application/json"), HttpMethod.Post, Constants.ClientHeader,
                                null, Utility.GetTimeoutToken());
                }), null);
                var content = await res.Content.ReadAsStringAsync();
                // Reached only if the call and the body read did not throw.
                energyResponse.IsSuccess = true;
            }
            catch (MobileServiceInvalidOperationException mex)
            {
                // A 401 leaves the method as a plain Exception with the localized token-expired
                // text; every other service error becomes IsSuccess false.
                if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                energyResponse.IsSuccess = false;
            }
            catch (Exception ex)
            {
                // Any other failure, including a null reqParams, is handled without alert and
                // reported as IsSuccess false.
                ex.HandleExceptionWithoutAlert();
                energyResponse.IsSuccess = false;
            }
            return energyResponse;
        }

        /// <summary>
        /// Deletes stored energy data for the listed ACs over a time window. The range and type
        /// strings are forwarded unchanged, so their format is whatever the backend expects. As
        /// with the export, success means only that the POST did not throw; the reply body is not
        /// inspected.
        /// </summary>
        public async Task<EnergyClearResponse> ClearACEnergyData(List<string> acDeviceUniqueIdList, string type, string fromUtcTime, string toUtcTime, string timezone)
        {
            EnergyClearResponse energyResponse = new EnergyClearResponse();
            energyResponse.IsSuccess = false;
            try
            {
                // Unlike the export body, this one carries no user name, brand or email.
                var objBody = new Dictionary<string, object>()
                          {
                                {"ACDeviceUniqueIdList", acDeviceUniqueIdList },
                                {"Timezone", timezone},
                                {"Type", type },
                                {"FromUtcTime", fromUtcTime}, 
                                {"ToUtcTime", toUtcTime }
                          };
                var res = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                {
                    return azureClientMobileService.client.InvokeApiAsync("/api/AC/ClearACEnergyData",
                                new StringContent(JsonConvert.SerializeObject(objBody), System.Text.Encoding.UTF8, "application/json"), HttpMethod.Post, Constants.ClientHeader,
                                null, Utility.GetTimeoutToken());
                }), null);
                var content = await res.Content.ReadAsStringAsync();
                // Set only after the call and the body read complete without an exception.
                energyResponse.IsSuccess = true;
            }
            catch (MobileServiceInvalidOperationException mex)
            {
                if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                energyResponse.IsSuccess = false;
            }
            catch (Exception ex)
            {
                ex.HandleExceptionWithoutAlert();
                energyResponse.IsSuccess = false;
            }
            return energyResponse;
        }


        /// <summary>
        /// Reads the stored user name from Application.Current.Properties.
        /// </summary>
        private string UserName
        {
            get
            {
                string userId = string.Empty;
                try
                {
                    // A missing key leaves val null, and casting null to string gives null, so a
                    // missing entry returns null rather than empty. Only a stored value of another
                    // type throws, which the catch turns into an empty string.
                    Application.Current.Properties.TryGetValue("UserName", out object val);
                    userId = (string)val;
                }
                catch (Exception Ex)
                {
                    // Reached when the stored value is not a string, or when Application.Current
                    // is unavailable.
                    userId = string.Empty;

                    logger.LogEvent(EventLevel.Exception, "ACServices:UserName:" + Ex.Message,
                    Ex.StackTrace);
                }
                return userId;
            }
        }

        /// <summary>
        /// Consumer id read from Application.Current.Properties. It is null when the key is absent
        /// and empty when reading fails; it is sent as-is in MapACToUser.
        /// </summary>
        private string ConsumerID
        {
            get
            {
                string conID = string.Empty;
                try
                {
                    Application.Current.Properties.TryGetValue("ConsumerID", out object val);
                    conID = (string)val;
                }
                catch (Exception Ex)
                {
                    conID = string.Empty;

                    logger.LogEvent(EventLevel.Exception, "ACServices:ConsumerID:" + Ex.Message,
                    Ex.StackTrace);
                }
                return conID;
            }
        }
        /// <summary>
        /// Consumer master id from app properties, with the same null-versus-empty behaviour as
        /// ConsumerID.
        /// </summary>
        private string ConsumerMasterID
        {
            get
            {
                string conID = string.Empty;
                try
                {
                    Application.Current.Properties.TryGetValue("ConsumerMasterID", out object val);
                    conID = (string)val;
                }
                catch (Exception Ex)
                {
                    conID = string.Empty;

                    logger.LogEvent(EventLevel.Exception, "ACServices:ConsumerMasterID:" + Ex.Message,
                    Ex.StackTrace);
                }
                return conID;
            }
        }

        private string UniqueMobileID
        {
            get
            {
                // Platform device id from the DeviceInfo plugin. RegisterMobileDevice prefixes it
                // with the user name before sending it.
                return CrossDeviceInfo.Current.Id;
            }
        }

        /// <summary>
        /// Every construction reinitializes the shared static client. If initialization throws, the
        /// error is logged and construction still completes, leaving whatever client the static
        /// field holds at that point.
        /// </summary>
        public ACDeviceServices()
        {
            try
            {
                Initialize();
            }
            catch (Exception Ex)
            {
                logger.LogEvent(EventLevel.Exception, "ACServices:Initialize:" + Ex.Message,
                Ex.StackTrace);
                // The return only ends the constructor early; there is nothing after it to skip.
                return;
            }
        }

        /// <summary>
        /// Creates a new mobile-service client, stores it in the static field shared by all
        /// instances, and initializes it. Every backend method reads
        /// azureClientMobileService.client afterwards.
        /// </summary>
        private void Initialize()
        {
            // create the services
            azureClientMobileService = new AzureClientMobileServices();
            if (azureClientMobileService != null)
            {
                // Initialize must run before any InvokeApiAsync call. Methods that check client
                // for null return default responses if it never got a client.
                azureClientMobileService.Initialize();
            }
        }

        /// <summary>
        /// Methods used to store the AC device server credentialsin app settings param
        /// </summary>
        /// <returns></returns>
        private void SetDeviceDetailsInSettings(string hostName, string deviceID, string sharedAcessKey)
        {
            // Application.Current.Properties is an IDictionary, whose Add throws on an existing
            // key. Removing each key first lets a repeat registration overwrite the previous
            // values.
            if (Application.Current.Properties.Keys.Contains("HostName"))
            {
                Application.Current.Properties.Remove("HostName");
            }
            if (Application.Current.Properties.Keys.Contains("DeviceID"))
            {
                Application.Current.Properties.Remove("DeviceID");
            }
            if (Application.Current.Properties.Keys.Contains("SharedAceeskey"))
            {
                Application.Current.Properties.Remove("SharedAceeskey");
            }
            // The key spellings, including "SharedAceeskey", must match exactly wherever these
            // values are read back.
            Application.Current.Properties.Add("HostName", hostName);
            Application.Current.Properties.Add("DeviceID", deviceID);
            Application.Current.Properties.Add("SharedAceeskey", sharedAcessKey);
        }

        /// <summary>
        /// Method used to whether the mobile device has been registred or not
        /// </summary>
        /// <returns></returns>
        private bool IsMobileRegisterd()
        {
            // Registration is judged by the presence of the HostName key alone; DeviceID and the
            // access key are not checked.
            bool blnIsRegistered = false;
            //if dict contains the device then return true else return false
            if (Application.Current.Properties.ContainsKey("HostName"))
            {
                blnIsRegistered = true;
            }
            return blnIsRegistered;
        }
        /// <summary>
        /// Methods used to register mobile device
        /// </summary>
        /// <returns></returns>
        public async Task<RegisterMobileDeviceModel.RegisterMobileDeviceRespObj> RegisterMobileDevice()
        {
            // Registers this phone with the backend. On success, the returned HostName, DeviceId
            // and PrimaryKey are saved to app properties via SetDeviceDetailsInSettings.
            var objBody = new RegisterMobileDeviceModel.RegisterMobileDeviceReqObj
            {
                DeviceID = UniqueMobileID,
                DeviceType = "1",
                UserName = UserName
            };
            RegisterMobileDeviceModel.RegisterMobileDeviceRespObj mobileRegObj = new RegisterMobileDeviceModel.RegisterMobileDeviceRespObj();
            if (objBody != null)
            {
                // The device id sent is the lower-cased Constants.userName, an underscore, then
                // the platform id. For a user name "Alice" and platform id "abc123" the value is
                // "alice_abc123". The same dictionary is sent as the JSON body and as query
                // parameters.
                Dictionary<string, string> paramsObj = new Dictionary<string, string>() {
                { "DeviceID", common.Constants.userName.ToLower()+"_"+objBody.DeviceID },
                { "DeviceType", objBody.DeviceType},
                { "Username", objBody.UserName}
            };

                try
                {
                    logger.LogEvent(EventLevel.Info, "Before ACServices:RegisterMobileDevice : ",
                               "Device ID="+objBody.DeviceID+ "Username:=" + objBody.UserName);
                    // If the shared client was never created, the fresh response object is
                    // returned with IsSuccess left at its default.
                    if (azureClientMobileService.client != null)
                    {
                        string registerMobileConn = JsonConvert.SerializeObject(paramsObj);
                        // Goes through the retry wrapper with no caller cancellation source, so
                        // only the timeout token bounds each attempt.
                        var result = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                        {
                            return azureClientMobileService.client.InvokeApiAsync("Consumer/RegisterMobileDevice",
                                    new StringContent(registerMobileConn, System.Text.Encoding.UTF8, "application/json"), HttpMethod.Post, Constants.ClientHeader,
                                    paramsObj, Utility.GetTimeoutToken());
                        }), null);
                        var reply = await result.Content.ReadAsStringAsync();

                        // The reply is deserialized as-is. A non-null ResObj is the only signal
                        // used to decide whether registration produced credentials.
                        mobileRegObj = (RegisterMobileDeviceModel.RegisterMobileDeviceRespObj)JsonConvert.DeserializeObject(reply, typeof(RegisterMobileDeviceModel.RegisterMobileDeviceRespObj));
                        // Only when credentials are present are they persisted; IsSuccess is left
                        // as the server sent it.
                        if (mobileRegObj != null && mobileRegObj.ResObj != null)
                        {
                            //Save the hostname deviceID and sharedaceesskey to app settings
                            SetDeviceDetailsInSettings(mobileRegObj.ResObj.HostName,
                            mobileRegObj.ResObj.DeviceId, mobileRegObj.ResObj.PrimaryKey);
                        }
                        else
                        {
                            logger.LogEvent(EventLevel.Info, "After ACServices:RegisterMobileDevice : ",
                               "Unable to register mobile device");
                            // A null deserialization result is replaced so the caller always gets
                            // an object with IsSuccess false.
                            mobileRegObj = mobileRegObj ?? new RegisterMobileDeviceModel.RegisterMobileDeviceRespObj();
                            mobileRegObj.IsSuccess = false;
                        }
                    }
                }
                catch (MobileServiceInvalidOperationException mex)
                {

                    logger.LogEvent(EventLevel.Info, "ACServices:RegisterMobileDevice : " + mex.Message,
                                mex.StackTrace);
                    // 401 rethrows as the token-expired Exception; other service errors mark the
                    // response failed and return it.
                    if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new Exception(AppResources.TokenExpired);
                    }
                    // mobileRegObj may still be the empty object created before the call, or the
                    // deserialized reply if the failure came after parsing.
                    mobileRegObj.IsSuccess = false;

                }
                catch (Exception ex)
                {
                    logger.LogEvent(EventLevel.Info, "ACServices:RegisterMobileDevice : " + ex.Message,
                                ex.StackTrace);
                    mobileRegObj.IsSuccess = false;

                }
            }
            // Returned object is never null: every path either keeps the initial instance or
            // replaces a null reply.
            return mobileRegObj;
        }

        /// <summary>
        /// Method used to map AC to user
        /// </summary>
        /// <returns></returns>
        private async Task<RegisterMobileDeviceModel.ConsumerACMappingRespObj> MapACToUser(RegisterMobileDeviceModel.ConsumerACMappingReqObj consumerACMapReqObj)
        {
            // Sends the consumer-to-AC mapping request once and normalizes the reply. The public
            // MapACToUser calls this and branches on IsSuccess and StatusCode.
            RegisterMobileDeviceModel.ConsumerACMappingRespObj consumerACMapRespObj = new RegisterMobileDeviceModel.ConsumerACMappingRespObj();
            // A null request never reaches the network; callers get a fixed message with IsSuccess
            // false and no StatusCode.
            if (consumerACMapReqObj == null)
            {
                consumerACMapRespObj.Message = "Invalid request object";
                consumerACMapRespObj.IsSuccess = false;
                return consumerACMapRespObj;
            }
            // Without a client the initial object is returned unchanged, with no StatusCode, which
            // the public caller treats as a retryable failure.
            if (azureClientMobileService.client != null)
            {
                logger.LogEvent(EventLevel.Info, "Before ACServices:MapACToUser : ",
                              consumerACMapReqObj.ConsumerId + " " + consumerACMapReqObj.ACId);
                // The same three fields go both into the JSON body and, as a dictionary, into
                // query parameters.
                Dictionary<string, string> acMappingParameter = new Dictionary<string, string>() {
                { "ConsumerId", consumerACMapReqObj.ConsumerId },
                { "ConsumerMasterId", consumerACMapReqObj.ConsumerMasterId },
                { "DeviceUniqueId", consumerACMapReqObj.ACId},
            };

                string acMapPayLoad = JsonConvert.SerializeObject(acMappingParameter);
                try
                {
                    logger.LogEvent(EventLevel.Info, "ACServices:MapACToUser Request Object: ", consumerACMapReqObj.ConsumerId +" ACID="+ consumerACMapReqObj.ACId);
                    // Each invocation of the lambda creates new StringContent from the
                    // pre-serialized payload, so a retried attempt does not reuse a consumed body.
                    var result = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                    {
                        return azureClientMobileService.client.InvokeApiAsync("AC/AddConsumerACMapping",
                                new StringContent(acMapPayLoad, System.Text.Encoding.UTF8, "application/json"), HttpMethod.Post, Constants.ClientHeader,
                                acMappingParameter, Utility.GetTimeoutToken());
                    }), null);
                    var reply = await result.Content.ReadAsStringAsync();
                    // Deserialized as-is; IsSuccess and StatusCode here are what the public
                    // MapACToUser inspects for its retry and status decisions.
                    consumerACMapRespObj = (RegisterMobileDeviceModel.ConsumerACMappingRespObj)JsonConvert.DeserializeObject(reply, typeof(RegisterMobileDeviceModel.ConsumerACMappingRespObj));
                    // The reply is treated as a failure if it is missing, ResObj is false, or the
                    // Message field equals "MaxDeviceMap", regardless of the IsSuccess value the
                    // server sent.
                    if (consumerACMapRespObj == null || consumerACMapRespObj.ResObj == false || "MaxDeviceMap".Equals(consumerACMapRespObj.Message))
                    {
                        consumerACMapRespObj = consumerACMapRespObj ?? new RegisterMobileDeviceModel.ConsumerACMappingRespObj();
                        // This branch differs from the other only in its log text. Both force
                        // IsSuccess false and keep the server's StatusCode and Message, so the
                        // caller still sees the original status code.
                        if (consumerACMapRespObj.ResObj == false && "MaxDeviceMap".Equals(consumerACMapRespObj.StatusCode))
                        {
                            var msg = "AC is mapped to Max Devices";
                            msg += " ";
                            msg += "Message:=" + consumerACMapRespObj.Message;
                            logger.LogEvent(EventLevel.Info, "After ACServices:MapACToUser : ",
                              msg);
                            consumerACMapRespObj.IsSuccess = false;
                        }
                        else
                        {
                            var msg = "Unable to map AC to the User";
                            msg += " ";
                            msg += "Message:=" + consumerACMapRespObj.Message;
                            logger.LogEvent(EventLevel.Info, "After ACServices:MapACToUser : ",
                              msg);
                            consumerACMapRespObj.IsSuccess = false;
                        }
                    }
                }
                catch (MobileServiceInvalidOperationException mex)
                {

                    logger.LogEvent(EventLevel.Info, "ACServices:MapACToUser : " + mex.Message,
                                mex.StackTrace);
                    // 401 becomes the token-expired Exception, which the public MapACToUser lets
                    // propagate; other service errors return the current object marked failed.
                    if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new Exception(AppResources.TokenExpired);
                    }
                    consumerACMapRespObj.IsSuccess = false;
                    return consumerACMapRespObj;

                }
                catch (Exception ex)
                {
                    logger.LogEvent(EventLevel.Info, "ACServices:MapACToUser : " + ex.Message,
                                ex.StackTrace);
                    consumerACMapRespObj.IsSuccess = false;
                    return consumerACMapRespObj;
                }
            }
            // A successful reply (ResObj true and no "MaxDeviceMap" message) is returned with the
            // server's own IsSuccess and StatusCode.
            return consumerACMapRespObj;
        }

        /// <summary>
        /// Methods used to get all the consumer mappings
        /// </summary>
        public async Task<SolvimexACResponse> GetConsumerACMapping(SolvimexACRequest solvimexACRequest, CancellationTokenSource _policyCTS)
        {
            // A null request returns a fresh response without any call; IsSuccess is left at the
            // model's default.
            SolvimexACResponse solvimexACResponse = new SolvimexACResponse();
            if (solvimexACRequest == null)
            {
                return solvimexACResponse;
            }
            try
            {
                Dictionary<string, string> paramsObj = new Dictionary<string, string>() {
                { "consumerId", solvimexACRequest.consumerId }
                };
                // When the caller supplies a cancellation source, its token replaces the timeout
                // token for the call and the source is also passed to the retry wrapper.
                // Cancelling it therefore stops both the request and further retries.
                var res = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                {
                    return azureClientMobileService.client.InvokeApiAsync("/api/AC/GetConsumerACMapping",
                null, HttpMethod.Get, Constants.ClientHeader,
                paramsObj, _policyCTS != null ? _policyCTS.Token : Utility.GetTimeoutToken());
                }), _policyCTS
                );
                var reply = await res.Content.ReadAsStringAsync();
                // Json.NET returns null for an empty body, so callers can receive null from this
                // path.
                solvimexACResponse = (SolvimexACResponse)JsonConvert.DeserializeObject(reply, typeof(SolvimexACResponse));
                return solvimexACResponse;
            }
            catch (MobileServiceInvalidOperationException mex)
            {

                logger.LogEvent(EventLevel.Exception, "ACServices:GetConsumerACMapping:" + mex.Message,
                                  mex.StackTrace);
                if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                solvimexACResponse.IsSuccess = false;
                return solvimexACResponse;

            }
            catch (OperationCanceledException)
            {
                // Cancellation is reported as success with a fresh, otherwise empty response, so
                // callers that cancel a refresh do not treat it as an error.
                return new SolvimexACResponse
                { IsSuccess = true };
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, "ACServices:GetConsumerACMapping:" + ex.Message,
                    ex.StackTrace);
                solvimexACResponse.IsSuccess = false;
                return solvimexACResponse;
            }
        }

        /// <summary>
        /// Fetches the number of ACs mapped to the consumer. A null request yields a fresh response
        /// with no call. Failures are logged under the GetConsumerACMapping tag, so they appear
        /// alongside that method's entries.
        /// </summary>
        public async Task<ACCountResponse> GetConsumerACMappingCount(SolvimexACRequest solvimexACRequest)
        {
            try
            {
                ACCountResponse aCCount = new ACCountResponse();
                // Early return for a null request; IsSuccess keeps the model's default.
                if (solvimexACRequest == null)
                { return aCCount; }

                Dictionary<string, string> paramsObj = new Dictionary<string, string>() {
                    { "consumerId", solvimexACRequest.consumerId }
                };
                var res = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                {
                    return azureClientMobileService.client.InvokeApiAsync("/api/AC/GetConsumerACMappingCount",
                                            null, HttpMethod.Get, Constants.ClientHeader,
                                            paramsObj, Utility.GetTimeoutToken());
                }), null
                );
                var reply = await res.Content.ReadAsStringAsync();
                aCCount = (ACCountResponse)JsonConvert.DeserializeObject(reply, typeof(ACCountResponse));
                return aCCount;
            }
            catch (MobileServiceInvalidOperationException mex)
            {

                // 401 becomes the token-expired Exception; any other service error returns a new
                // response with IsSuccess false.
                logger.LogEvent(EventLevel.Exception, "ACServices:GetConsumerACMapping:" + mex.Message,
                                  mex.StackTrace);
                if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                ACCountResponse aCCount = new ACCountResponse();
                aCCount.IsSuccess = false;
                return aCCount;

            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, "ACServices:GetConsumerACMapping:" + ex.Message,
                    ex.StackTrace);
                return new ACCountResponse
                { IsSuccess = false };
            }
        }

        /// <summary>
        /// Methods used toget the curent state of the ACs
        /// </summary>
        /// <returns></returns>
        public async Task<CurrentACstateResponse> GetCurrentACState(CurrentACstateRequest currentACstateRequest)
        {
            // IsSuccess starts false, so a null request returns a failed response without any
            // call.
            CurrentACstateResponse solvimexACResponse = new CurrentACstateResponse();
            solvimexACResponse.IsSuccess = false;
            try
            {
                if (currentACstateRequest == null)
                {
                    return solvimexACResponse;
                }
                HttpResponseMessage res;

                // ACDeviceUniqueId takes precedence: when it is set, ACId is ignored and the
                // by-unique-id endpoint is used. MapACToUser relies on this path, since it sets
                // only the unique id.
                if (currentACstateRequest.ACDeviceUniqueId != null)
                {
                    Dictionary<string, string> paramsObj = new Dictionary<string, string>() {
                   { "ACDeviceUniqueId", currentACstateRequest.ACDeviceUniqueId }
                    };
                    res = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                    {
                        return azureClientMobileService.client.InvokeApiAsync("/api/AC/GetCurrentACStateByUniqueDeviceId",
                         null, HttpMethod.Get, Constants.ClientHeader,
                         paramsObj, Utility.GetTimeoutToken());
                    }), null
                    );
                }
                else
                {
                    // Fallback when no unique id is given. ACId is sent even if it is null.
                    Dictionary<string, string> paramsObj = new Dictionary<string, string>() {
                   { "ACId", currentACstateRequest.ACId }
                    };
                    res = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                    {

                        return azureClientMobileService.client.InvokeApiAsync("/api/AC/GetCurrentACState",
                       null, HttpMethod.Get, Constants.ClientHeader,
                       paramsObj, Utility.GetTimeoutToken());
                    }), null
                    );
                }
                var reply = await res.Content.ReadAsStringAsync();

                // The deserialized reply replaces the prepared object entirely, so IsSuccess comes
                // from the server, and an empty body gives null.
                solvimexACResponse = (CurrentACstateResponse)JsonConvert.DeserializeObject(reply, typeof(CurrentACstateResponse));

                return solvimexACResponse;
            }
            catch (MobileServiceInvalidOperationException mex)
            {

                logger.LogEvent(EventLevel.Info, "ACServices:GetCurrentACState : " + mex.Message,
                                  mex.StackTrace);
                if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                solvimexACResponse.IsSuccess = false;
                return solvimexACResponse;

            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Info, "ACServices:GetCurrentACState : " + ex.Message,
                    ex.StackTrace);
                solvimexACResponse.IsSuccess = false;
                return solvimexACResponse;
            }
        }

        /// <summary>
        /// Methods used to check and update AC firmware
        /// </summary>
        /// <param name="acInfo"></param>
        /// <returns></returns>
        public async Task<FirmwareResponse> CheckandUpdateACFirmware(CurrentAcInformation acInfo)
        {
            // Sends the AC's current firmware code and version and lets the backend decide whether
            // an update applies. A null acInfo throws while building the parameters and is
            // reported as IsSuccess false.
            FirmwareResponse firmwareResponse = new FirmwareResponse();
            firmwareResponse.IsSuccess = false;
            try
            {
                // The same dictionary is sent as JSON body and as query parameters to the V2
                // endpoint.
                Dictionary<string, string> paramsObj = new Dictionary<string, string>() {
                   { "ACDeviceUniqueId", acInfo.ACDeviceUniqueId },
                   { "FirmwareCode", acInfo.FirmwareCode },
                   { "FirmwareVersion", acInfo.FirmwareVersion }
                    };
                var mappingString = JsonConvert.SerializeObject(paramsObj);
                // Single POST through the retry wrapper with the timeout token; the reply is
                // deserialized into a FirmwareResponse whose fields come from the server.
                var res = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                {
                    return azureClientMobileService.client.InvokeApiAsync("/api/AC/CheckandUpdateACFirmwareV2",
                                   new StringContent(mappingString, System.Text.Encoding.UTF8, "application/json"), HttpMethod.Post, Constants.ClientHeader,
                                    paramsObj, Utility.GetTimeoutToken());
                }), null
                );
                var reply = await res.Content.ReadAsStringAsync();
                firmwareResponse = (FirmwareResponse)JsonConvert.DeserializeObject(reply, typeof(FirmwareResponse));
                return firmwareResponse;
            }
            catch (MobileServiceInvalidOperationException mex)
            {

                logger.LogEvent(EventLevel.Info, "ACServices:CheckandUpdateACFirmware : " + mex.Message,
                                  mex.StackTrace);
                if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                firmwareResponse.IsSuccess = false;
                return firmwareResponse;

            }
            catch (Exception ex)
            {
                // Any non-service failure, including a null acInfo, is logged and reported as
                // failed rather than thrown.
                logger.LogEvent(EventLevel.Info, "ACServices:CheckandUpdateACFirmware : " + ex.Message,
                    ex.StackTrace);
                firmwareResponse.IsSuccess = false;
                return firmwareResponse;
            }
        }

        /// <summary>
        /// Methods used to get thr latest firmware version by code
        /// </summary>
        /// <param name="firmwareCode"></param>
        /// <returns></returns>
        public async Task<FirmwareResponse> GetLatestFirmwareVersionByCode(string firmwareCode)
        {
            FirmwareResponse firmwareResponse = new FirmwareResponse();
            firmwareResponse.IsSuccess = false;
            try
            {
                // Looks up the latest firmware for one code via a GET with fwCode as the only
                // query parameter; a null code is sent as-is.
                Dictionary<string, string> paramsObj = new Dictionary<string, string>() {
                   { "fwCode", firmwareCode }
                    };
                var res = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                {
                    return azureClientMobileService.client.InvokeApiAsync("/api/AC/GetLatestFirmwareVersionByCode",
                                        null, HttpMethod.Get, Constants.ClientHeader,
                                         paramsObj, Utility.GetTimeoutToken());
                }), null
                );
                var reply = await res.Content.ReadAsStringAsync();
                firmwareResponse = (FirmwareResponse)JsonConvert.DeserializeObject(reply, typeof(FirmwareResponse));
                return firmwareResponse;
            }
            catch (MobileServiceInvalidOperationException mex)
            {

                logger.LogEvent(EventLevel.Info, "ACServices:GetLatestFirmwareVersionByCode : " + mex.Message,
                                  mex.StackTrace);
                if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                firmwareResponse.IsSuccess = false;
                return firmwareResponse;

            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Info, "ACServices:GetLatestFirmwareVersionByCode : " + ex.Message,
                    ex.StackTrace);
                firmwareResponse.IsSuccess = false;
                return firmwareResponse;
            }
        }

        public async Task<AddACManagementResponse> GetAddACManagement()
        {
            AddACManagementResponse addACResponse = new AddACManagementResponse();
            addACResponse.IsSuccess = false;
            try
            {
                // GET with no query parameters or body. The deserialized reply replaces the
                // prepared failed response, so IsSuccess reflects the server.
                var res = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                {
                    return azureClientMobileService.client.InvokeApiAsync("/api/AC/GetAddACManagement",
                                            null, HttpMethod.Get, Constants.ClientHeader,
                                            null, Utility.GetTimeoutToken());
                }), null
                );
                var reply = await res.Content.ReadAsStringAsync();
                addACResponse = (AddACManagementResponse)JsonConvert.DeserializeObject(reply, typeof(AddACManagementResponse));
                return addACResponse;
            }
            catch (MobileServiceInvalidOperationException mex)
            {

                logger.LogEvent(EventLevel.Info, "ACServices:GetAddACManagement : " + mex.Message,
                                  mex.StackTrace);
                if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                addACResponse.IsSuccess = false;
                return addACResponse;

            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Info, "ACServices:GetAddACManagement : " + ex.Message,
                    ex.StackTrace);
                addACResponse.IsSuccess = false;
                return addACResponse;
            }
        }

        /// <summary>
        /// Methods used to get the energy consumption
        /// </summary>
        /// <param name="reqParams"></param>
        /// <returns></returns>
        public async Task<GroupACEnergyConsumptionResponse> GetGroupACEnergyConsumption(List<string> acDeviceUniqueIdList, GroupACEnergyConsumptionParams reqParams, CancellationTokenSource _policyCTS)
        {
            // Loads energy consumption for a group of ACs over a time window. The optional
            // cancellation source works as in GetConsumerACMapping, but here cancellation is
            // reported as a failure tagged with a distinctive StatusCode.
            GroupACEnergyConsumptionResponse energyResponse = new GroupACEnergyConsumptionResponse();
            energyResponse.IsSuccess = false;
            try
            {
                // reqParams.TimeParams is dereferenced without a null check; a null throws inside
                // the try and ends as IsSuccess false.
                var objBody = new Dictionary<string, object>()
                          {
                                {"ACDeviceUniqueIdList", acDeviceUniqueIdList },
                                {"Timezone", reqParams.TimeParams.Timezone},
                                {"Type", reqParams.Type },
                                {"FromUtcTime", reqParams.TimeParams.FromUtcTime},
                                {"ToUtcTime", reqParams.TimeParams.ToUtcTime},
                                {"IsEstia", reqParams.IsEstia}
                          };

                var res = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                {
                    // The body is serialized inside the lambda, so each attempt sends its own
                    // StringContent. The caller's token, if any, is used in place of the timeout
                    // token.
                    return azureClientMobileService.client.InvokeApiAsync("/api/AC/GetGroupACEnergyConsumption",
                                new StringContent(JsonConvert.SerializeObject(objBody), System.Text.Encoding.UTF8, "application/json"), HttpMethod.Post, Constants.ClientHeader,
                                null, _policyCTS != null ? _policyCTS.Token : Utility.GetTimeoutToken());
                }), _policyCTS
                );
                var reply = await res.Content.ReadAsStringAsync();
                energyResponse.IsSuccess = true;
                // This assignment replaces the object, so the IsSuccess = true set just before is
                // overwritten by the server's value, and an empty body yields null.
                energyResponse = (GroupACEnergyConsumptionResponse)JsonConvert.DeserializeObject(reply, typeof(GroupACEnergyConsumptionResponse));
                return energyResponse;
            }
            catch (MobileServiceInvalidOperationException mex)
            {

                logger.LogEvent(EventLevel.Info, "ACServices:GetGroupACEnergyAndOutdoorTemp : " + mex.Message,
                                  mex.StackTrace);
                if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                energyResponse.IsSuccess = false;
                return energyResponse;

            }
            catch (OperationCanceledException oce)
            {
                // Catch order matters: MobileServiceInvalidOperationException is handled first,
                // then cancellation, then everything else.
                logger.LogEvent(EventLevel.Info, "ACServices:GetGroupACEnergyConsumption : " + oce.Message,
                   oce.StackTrace);
                energyResponse.IsSuccess = false;
                // Lets callers tell a deliberate cancellation apart from a genuine failure, since
                // both carry IsSuccess false.
                energyResponse.StatusCode = "OperationCanceledException";
                return energyResponse;
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Info, "ACServices:GetGroupACEnergyConsumption : " + ex.Message,
                    ex.StackTrace);
                energyResponse.IsSuccess = false;
                return energyResponse;
            }
        }

        public async Task<bool> IsACProvisioned(string acUniqueID, AdapterProvisioningBasedViewModel sender, int startProgress, int endProgress, int timeoutms, bool isOTA)
        {
            // Integer division happens before the conversion to double: a timeoutms of 60000 gives
            // 12 checks, while 4999 gives 0 and falls back to 30 checks.
            double tickModeRetryCount = timeoutms / DELAY_AC_PROVISION;
            if (tickModeRetryCount <= 0)
            {
                // Guards the progress division below against a zero divisor and gives a usable
                // count for short or non-positive timeouts.
                tickModeRetryCount = DEFAULT_RETRY_AC_PROVISION_COUNT;
            }
            int nRetryCount = (int)(tickModeRetryCount);
            // Progress is spread evenly over the checks. For startProgress 40, endProgress 100 and
            // 12 checks, each check adds 5.0; for 40 to 50 over 30 checks it adds about 0.33.
            // curProgress is truncated to int when shown.
            double incProgress = (endProgress - startProgress) / tickModeRetryCount;
            double curProgress = startProgress;
            try
            {
                RegisterMobileDeviceModel.RegisterMobileDeviceRespObj registerMobileDeviceRespObj = new RegisterMobileDeviceModel.RegisterMobileDeviceRespObj();
                // The adapter-connection service resets the network binding before polling. This
                // must happen before the backend calls below are made.
                DependencyService.Get<IConnectAdapter>().ResetNeworkBinding();

                // Counts consecutive checks made while the phone reported no network; it resets to
                // 0 whenever the network is available.
                int InterCheckTrInAddAC = 0;
                do
                {
                    // Waits 5 s before every check, including the first, so at least 5 s pass
                    // before the first result.
                    await Task.Delay(DELAY_AC_PROVISION);
                    logger.LogEvent(EventLevel.Info, "ACServices:Check if the device is provisioned", "Try " + nRetryCount.ToString());
                    // A 401 inside this call becomes an Exception that the catch below turns into
                    // false.
                    registerMobileDeviceRespObj = await GetACDeviceProvisioned(acUniqueID);
                    if (registerMobileDeviceRespObj.IsSuccess)
                    {
                        logger.LogEvent(EventLevel.Info, "ACServices:Check if the device is provisioned", "True");
                        return true;
                    }
                    // Four checks in a row without connectivity stop polling early with an offline
                    // alert. At 5 s per check this is roughly 20 s offline.
                    if (!Utility.IsNetworkAvilable())
                    {
                        if (++InterCheckTrInAddAC == 4)
                        {
                            Utility.ShowAlertMessageAysnc(AppResources.Alert, AppResources.DeviceisofflinePleasecheckinternetconnectivity);
                            return false;
                        }
                    }
                    else
                        InterCheckTrInAddAC = 0;

                    // Progress is reported only when a view model is attached, and the message
                    // varies with isOTA.
                    if (sender != null)
                    {
                        curProgress = curProgress + incProgress;
                        await sender.UpdateProgressDialog((int)curProgress, isOTA ? "Checking Firmware OTA and Adapter Provisioning Status" : "Checking Adapter Provisioning Status");
                    }
                } while (--nRetryCount > 0);

                // Reached after all checks ran without success. The last server message and status
                // code are logged with the AC id.
                logger.LogEvent(EventLevel.ACAdapterAddornot, "ACServices:Check if the device is provisioned" + registerMobileDeviceRespObj.Message + " Status code:" + registerMobileDeviceRespObj.StatusCode + "AcuniqueId:" + acUniqueID, "False");

                return false;
            }
            catch (Exception Ex)
            {
                // Any failure, including the token-expired Exception from GetACDeviceProvisioned,
                // is handled without alert and reported as not provisioned.
                Utility.HandleExceptionWithoutAlert(Ex);
                return false;
            }
        }

        /// <summary>
        /// Asks the backend whether an AC with the given unique id is registered. The result's
        /// IsSuccess is taken from the server reply, and IsACProvisioned polls on it.
        /// </summary>
        private async Task<RegisterMobileDeviceModel.RegisterMobileDeviceRespObj> GetACDeviceProvisioned(string acdeviceUniqueID)
        {
            try
            {
                RegisterMobileDeviceModel.RegisterMobileDeviceRespObj mobileRegObj = new RegisterMobileDeviceModel.RegisterMobileDeviceRespObj();
                mobileRegObj.IsSuccess = false;
                // A null id returns a failed response without any call.
                if (acdeviceUniqueID == null)
                {
                    return mobileRegObj;
                }
                Dictionary<string, string> paramsObj = new Dictionary<string, string>() {
                               { "ACUniqueId", acdeviceUniqueID }
                                };
                var res = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                {
                    return azureClientMobileService.client.InvokeApiAsync("/api/AC/GetRegisteredACByUniqueId",
                                        null, HttpMethod.Get, Constants.ClientHeader,
                                        paramsObj, Utility.GetTimeoutToken());
                }), null
                );
                var reply = await res.Content.ReadAsStringAsync();
                // The reply replaces the prepared object, so IsSuccess, Message and StatusCode all
                // come from the server.
                mobileRegObj = (RegisterMobileDeviceModel.RegisterMobileDeviceRespObj)JsonConvert.DeserializeObject(reply, typeof(RegisterMobileDeviceModel.RegisterMobileDeviceRespObj));

                return mobileRegObj;
            }
            catch (MobileServiceInvalidOperationException mex)
            {
                logger.LogEvent(EventLevel.Exception, "ACServices:GetACDeviceProvisioned:" + mex.Message,
                                 mex.StackTrace);
                RegisterMobileDeviceModel.RegisterMobileDeviceRespObj mobileRegObj = new RegisterMobileDeviceModel.RegisterMobileDeviceRespObj();
                // 401 is rethrown as the token-expired Exception; other service errors return a
                // fresh failed response.
                if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                mobileRegObj.IsSuccess = false;
                return mobileRegObj;

            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, "ACServices:GetACDeviceProvisioned:" + ex.Message,
                    ex.StackTrace);
                // Non-service failures are logged at exception level and reported as not
                // provisioned.
                return new RegisterMobileDeviceModel.RegisterMobileDeviceRespObj { IsSuccess = false };;
            }
        }

        /// <summary>
        /// Deletes one AC mapping by ACId or DeviceUniqueId for the given consumer master id. The
        /// three fields go both into the JSON body and the query string.
        /// </summary>
        public async Task<DeleteAcMappingModel.DeleteAcMappingResponse> DeleteACmapping(DeleteAcMappingModel.DeleteAcMappingRequest deleteAcMappingRequest)
        {
            DeleteAcMappingModel.DeleteAcMappingResponse DeleteAcMappingResponse = new DeleteAcMappingModel.DeleteAcMappingResponse();
            try
            {
                // A null request returns a failed response with a fixed explanatory message and
                // makes no call.
                if (deleteAcMappingRequest == null)
                {
                    DeleteAcMappingResponse.Message = "Both Id & Device Unique Id can't be present, Either provide Id or Device Unique Id";
                    DeleteAcMappingResponse.IsSuccess = false;
                    return DeleteAcMappingResponse;
                }
                // Without a client, the fresh response is returned with IsSuccess at its default.
                if (azureClientMobileService.client != null)
                {
                    // Null fields are still sent; the backend decides which identifier applies.
                    Dictionary<string, string> acMappingParameter = new Dictionary<string, string>() {
                { "ConsumerMasterId", deleteAcMappingRequest.ConsumerMasterId},
                { "ACId", deleteAcMappingRequest.ACId},
                { "DeviceUniqueId", deleteAcMappingRequest.DeviceUniqueId},
            };

                    var acMapPayLoad = JsonConvert.SerializeObject(acMappingParameter);
                    var result = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                    {
                        return azureClientMobileService.client.InvokeApiAsync("/api/AC/DeleteACByIdorDeviceUniqueId",
                                            new StringContent(acMapPayLoad, System.Text.Encoding.UTF8, "application/json"), HttpMethod.Post, Constants.ClientHeader,
                                            acMappingParameter, Utility.GetTimeoutToken());
                    }), null
                    );
                    // find the respsonce and send back the message on 
                    var toggleRespContent = await result.Content.ReadAsStringAsync();

                    DeleteAcMappingResponse = (DeleteAcMappingModel.DeleteAcMappingResponse)JsonConvert.DeserializeObject(toggleRespContent, typeof(DeleteAcMappingModel.DeleteAcMappingResponse));
                    // An empty reply deserializes to null and is replaced so callers always get an
                    // object with IsSuccess false.
                    if (DeleteAcMappingResponse == null)
                    {
                        DeleteAcMappingResponse = new DeleteAcMappingModel.DeleteAcMappingResponse { IsSuccess = false };
                    }
                }

            }
            catch (MobileServiceInvalidOperationException mex)
            {

                logger.LogEvent(EventLevel.Info, "ACServices:DeleteACmapping : " + mex.Message,
                                  mex.StackTrace);
                // The response is recreated before the 401 check, so on other service errors the
                // caller gets a clean failed object.
                DeleteAcMappingResponse = new DeleteAcMappingModel.DeleteAcMappingResponse();
                if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                DeleteAcMappingResponse.IsSuccess = false;

            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Info, "ACServices:DeleteACmapping : " + ex.Message,
                    ex.StackTrace);
                DeleteAcMappingResponse = new DeleteAcMappingModel.DeleteAcMappingResponse();
                DeleteAcMappingResponse.IsSuccess = false;


            }
            return DeleteAcMappingResponse;
        }

        /// <summary>
        /// Deletes several AC mappings in one call by serializing the whole request list as a JSON
        /// array. Outcomes and 401 handling match DeleteACmapping.
        /// </summary>
        public async Task<DeleteAcMappingModel.DeleteAcMappingResponse> DeleteMultipleACs(List<DeleteAcMappingModel.DeleteAcMappingRequest> deleteACList)
        {
            DeleteAcMappingModel.DeleteAcMappingResponse DeleteAcMappingResponse = new DeleteAcMappingModel.DeleteAcMappingResponse();
            try
            {
                // Both a null and an empty list are rejected before any network call, with the
                // same message as DeleteACmapping.
                if (deleteACList == null || deleteACList.Count == 0)
                {
                    DeleteAcMappingResponse.Message = "Both Id & Device Unique Id can't be present, Either provide Id or Device Unique Id";
                    DeleteAcMappingResponse.IsSuccess = false;
                    return DeleteAcMappingResponse;
                }
                // Without a client, the fresh response is returned without setting IsSuccess.
                if (azureClientMobileService.client != null)
                {
                    //converting the object to json
                    var acMapPayLoad = JsonConvert.SerializeObject(deleteACList);
                    // No query parameters are sent here; the list travels only in the body.
                    var result = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                    {
                        return azureClientMobileService.client.InvokeApiAsync("/api/AC/DeleteMultipleACsByIdorDeviceUniqueId",
                                            new StringContent(acMapPayLoad, System.Text.Encoding.UTF8, "application/json"), HttpMethod.Post, Constants.ClientHeader,
                                            null, Utility.GetTimeoutToken());
                    }), null
                    );
                    // find the respsonce and send back the message on 
                    var toggleRespContent = await result.Content.ReadAsStringAsync();

                    // The server's reply decides IsSuccess; a null reply is replaced by a failed
                    // response.
                    DeleteAcMappingResponse = (DeleteAcMappingModel.DeleteAcMappingResponse)JsonConvert.DeserializeObject(toggleRespContent, typeof(DeleteAcMappingModel.DeleteAcMappingResponse));
                    if (DeleteAcMappingResponse == null)
                    {
                        DeleteAcMappingResponse = new DeleteAcMappingModel.DeleteAcMappingResponse { IsSuccess = false };
                    }
                }

            }
            catch (MobileServiceInvalidOperationException mex)
            {

                logger.LogEvent(EventLevel.Info, "ACServices:DeleteMultipleACs : " + mex.Message,
                                  mex.StackTrace);
                DeleteAcMappingResponse = new DeleteAcMappingModel.DeleteAcMappingResponse();
                if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                DeleteAcMappingResponse.IsSuccess = false;

            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Info, "ACServices:DeleteMultipleACs : " + ex.Message,
                    ex.StackTrace);
                DeleteAcMappingResponse = new DeleteAcMappingModel.DeleteAcMappingResponse();
                DeleteAcMappingResponse.IsSuccess = false;


            }
            return DeleteAcMappingResponse;
        }

        /// <summary>
        /// Renames an AC by posting its Id and new Name. The response starts with IsSuccess false,
        /// so every early or failed path reports failure unless the server reply says otherwise.
        /// </summary>
        public async Task<ChangeAcNameResponse> ChangeACName(ACList userRegisterReqObj)
        {
            ChangeAcNameResponse ChangeAcnameRespObj = new ChangeAcNameResponse();
            ChangeAcnameRespObj.IsSuccess = false;
            // A null request returns a fixed message with IsSuccess false and makes no call.
            if (userRegisterReqObj == null)
            {
                ChangeAcnameRespObj.Message = "Invalid request object";
                return ChangeAcnameRespObj;
            }
            try
            {
                if (azureClientMobileService.client != null)
                {
                    // Only Id and Name are taken from the list item. They are sent both as the
                    // JSON body and as query parameters.
                    Dictionary<string, string> userRegistrationObject = new Dictionary<string, string>() {
                              {"Id", userRegisterReqObj.Id},
                              {"Name", userRegisterReqObj.Name},                  
                };
                    string userRegistrationConn = JsonConvert.SerializeObject(userRegistrationObject);

                    var result = await azureClientMobileService.QueryServiceWithRetryPolicy(new Func<Task<HttpResponseMessage>>(() =>
                    {
                        return azureClientMobileService.client.InvokeApiAsync("/api/AC/UpdateACName",
                                        new StringContent(userRegistrationConn, System.Text.Encoding.UTF8, "application/json"), HttpMethod.Post, Constants.ClientHeader,
                                        userRegistrationObject, Utility.GetTimeoutToken());
                    }), null
                    );
                    // A null result from the retry wrapper is logged, and the prepared failed
                    // response is returned.
                    if (result != null)
                    {
                        var reply = await result.Content.ReadAsStringAsync();

                        ChangeAcnameRespObj = (ChangeAcNameResponse)JsonConvert.DeserializeObject(reply, typeof(ChangeAcNameResponse));
                    }
                    else
                    {
                        // The error names the endpoint path so it can be matched with server-side
                        // logs.
                        logger.LogEvent(EventLevel.Error, "ACServices:ChangeACName : API failed to return the result :", "/api/AC/UpdateACName");
                    }
                }
                // Also returned unchanged, with IsSuccess false, when the shared client is null.
                return ChangeAcnameRespObj;
            }
            catch (MobileServiceInvalidOperationException mex)
            {
                logger.LogEvent(EventLevel.Exception, "ACServices:ChangeACName : " + mex.Message,
                            mex.StackTrace);
                if (mex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                ChangeAcnameRespObj.IsSuccess = false;
                return ChangeAcnameRespObj;
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, "ACServices:ChangeACName : " + ex.Message,
                    ex.StackTrace);
                ChangeAcnameRespObj.IsSuccess = false;
                return ChangeAcnameRespObj;
            }
        }
    }
}
