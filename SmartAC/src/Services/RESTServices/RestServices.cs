/*
 * Static helpers for setting up an AC device. Most of them call the /device_info and /wps_info
 * endpoints at the address from AdapterUri, and one calls the cloud API for device state. Each
 * builds a Uri, chooses a request shape depending on whether any OTA, certificate or provisioning
 * setup blocks were passed, and leaves the HTTP work to RestAPIservices.Request. Every method
 * except SetCredentialsOnAC catches exceptions, logs them and returns a response object marked as
 * failed instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using static SmartAC.Models.ACServices.DeviceConfigModel;
using Xamarin.Auth;
using System.Net.Http;
using Newtonsoft.Json;
using SmartAC.Models.ACServices;
using SmartAC.common;
using SmartAC.Net;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Services.LoggerServices;

namespace SmartAC.Services.RESTServices
{
    public class RestServices
    {
        private static ILogger logger = AppCenterLogger.Instance;
        /// <summary>
        /// Sends Wi-Fi credentials to the device. With setup blocks present, only ssid and password
        /// are copied from config into the larger request. There is no try/catch here, so
        /// exceptions reach the caller, and IsSuccess mirrors the bool returned by the request.
        /// </summary>
        public static async Task<DeviceConfigPostResponse> SetCredentialsOnAC(DeviceConfigPostRequest config, OTASetup ota_data = null,
            CERTSetup cert_data = null, PROVISIONSetup prov_data = null)
        {
            DeviceConfigPostResponse response = new DeviceConfigPostResponse();
            Uri uri = new Uri(AdapterUri.GetAdapterUrl() + "/device_info");
            bool result = false;
            // The plain request shape is used only when all three blocks are null; any single
            // non-null block switches to the setup request.
            if (ota_data == null && cert_data == null && prov_data == null)
                result = await Services.RestAPIservices.Request<object, bool>.SetCredentialsOnAC(uri, config);
            else
            {
                DeviceConfigWithSetupPostRequest setupRequest = new DeviceConfigWithSetupPostRequest();
                setupRequest.ssid = config.ssid;
                setupRequest.password = config.password;
                setupRequest.ota = ota_data;
                setupRequest.cert = cert_data;
                setupRequest.prov = prov_data;
                result = await Services.RestAPIservices.Request<object, bool>.SetCredentialsOnAC(uri, setupRequest);
            }
            response.IsSuccess = result;
            return response;
        }
        /// <summary>
        /// Reads the device's current info with a GET on /device_info. On any exception it returns
        /// a new response whose status is UNABLE_TO_COMMUNICATE_WITH_WIFI_DEVICE, so callers can
        /// branch on status rather than catch.
        /// </summary>
        public static async Task<DeviceConfigGetResponse> GetACDetails()
        {
            DeviceConfigGetResponse response = null;
            try
            {
                Uri uri = new Uri(AdapterUri.GetAdapterUrl() + "/device_info");
                response = await Services.RestAPIservices.Request<object, DeviceConfigGetResponse>.ExecuteGet(uri,false);
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, "RestServices:GetACDetails:" + ex.Message, ex.StackTrace);
                response = new DeviceConfigGetResponse();
                response.status = common.Constants.ACRegistrationStatus.UNABLE_TO_COMMUNICATE_WITH_WIFI_DEVICE;
                return response;
            }
            return response;


        }
        /// <summary>
        /// Posts the WPS value as the wps field to /wps_info, choosing between the plain and setup
        /// request shapes in the same way as SetCredentialsOnAC.
        /// </summary>
        public static async Task<WPSAckResponse> PostWpsDetails(string data,
            OTASetup ota_data = null, CERTSetup cert_data = null, PROVISIONSetup prov_data = null)
        {
            WPSAckResponse wpsResponse = null;
            try
            {
                Uri uri = new Uri(AdapterUri.GetAdapterUrl() + "/wps_info");
                if (ota_data == null && cert_data == null && prov_data == null)
                {
                    WPSRequest wpsContent = new WPSRequest();
                    wpsContent.wps = data;
                    wpsResponse = await Services.RestAPIservices.Request<object, WPSAckResponse>.ExecutePost(uri, wpsContent);
                }

                else
                {
                    WPSwithSetupRequest request = new WPSwithSetupRequest();
                    request.wps = data;
                    request.ota = ota_data;
                    request.cert = cert_data;
                    request.prov = prov_data;
                    wpsResponse = await Services.RestAPIservices.Request<object, WPSAckResponse>.ExecutePost(uri, request);

                }
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, "RestServices:PostWpsDetails:" + ex.Message,ex.StackTrace);
                wpsResponse = new WPSAckResponse();
                // The same status as GetACDetails uses on failure, so both setup routes report a
                // lost device identically.
                wpsResponse.status = common.Constants.ACRegistrationStatus.UNABLE_TO_COMMUNICATE_WITH_WIFI_DEVICE;
                return wpsResponse;
            }
            return wpsResponse;
            

        }

        public static async Task<ACStateModel> GetDeviceState(List<string> AcList)
        {
            try
            {
                // The environment is hardcoded to the WAF production value here rather than taken
                // from a setting, so this call always goes to that base URL.
                string buildEnvironment = Constants.BuildEnvironment.ENV_WAF_PROD;
                var url = BaseUri.GetBaseUrl(buildEnvironment) + "/api/AC/GetAllDeviceState";
                var uri = new Uri(url);
                // AcList is passed as the post body, and the service's ACStateModel is returned as
                // is.
                var response = await Services.RestAPIservices.Request<List<string>, ACStateModel>.ExecutePost(uri, AcList);
                return response;
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, "RestServices:GetDeviceState:" + ex.Message, ex.StackTrace);
                // On failure the caller gets IsSuccess false and a null ResObj, so ResObj must be
                // checked before use.
                return new ACStateModel { IsSuccess = false, ResObj = null };
            }

        }
    }
}
