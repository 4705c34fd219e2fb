/*
 * Fetches Estia data from a mobile backend: a consumer's Estia mapping, a device's current state
 * by unique id, and sensor information for a list of unique ids. Each method builds query
 * parameters or a JSON body, sends the call through the shared AzureClientMobileServices client
 * inside QueryServiceWithRetryPolicy, reads the body as a string and deserializes it with
 * Json.NET. The client sits in a static field set by the constructor, so an instance must exist
 * before any call. Failures become response objects with IsSuccess set, except HTTP 401, which is
 * rethrown as an exception.
 */
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Models.ACServices;
using SmartAC.Models.EstiaModels;
using SmartAC.Resx;
using SmartAC.Services.RESTServices;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Services.LoggerServices;

namespace SmartAC.Services.EstiaServices
{
    public class EstiaServices
    {
        /// <summary>
        /// One logger shared by every instance; entries are prefixed with the class and method
        /// name.
        /// </summary>
        private static ILogger logger = AppCenterLogger.Instance;

        /// <summary>
        /// Public and static, so every instance and caller uses the same client. It stays null
        /// until the first constructor runs, and the methods use it without a null check; the
        /// resulting exception ends in the general catch and yields IsSuccess false.
        /// </summary>
        public static AzureClientMobileServices azureClientMobileService;

        public EstiaServices()
        {
            try
            {
                // Errors from Initialize are logged under the "CmsService:Initialize:" prefix and
                // swallowed, so construction succeeds even when the client failed to set up.
                Initialize();
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, "CmsService:Initialize:" + ex.Message, ex.StackTrace);
            }
        }
        private void Initialize()
        {
            // Each construction replaces the client that all other instances are using.
            azureClientMobileService = new AzureClientMobileServices();
            if (azureClientMobileService != null)
            {
                azureClientMobileService.Initialize();
            }
        }


        public async Task<EstiaResponse> GetConsumerEstiaMapping(SolvimexACRequest solvimexACRequest, CancellationTokenSource _policyCTS)
        {
            try
            {
                EstiaResponse estiaResponse = new EstiaResponse();
                // A null request returns a new response without calling the service, and IsSuccess
                // is not set here.
                if (solvimexACRequest == null)
                    return estiaResponse;

                // For example, consumerId "c1" is sent on the GET as the query parameter
                // consumerId=c1.
                Dictionary<string, string> urlparams = new Dictionary<string, string>() { { "consumerId", solvimexACRequest.consumerId } };
                #region response
                // The inner await gets the HTTP response from the retry wrapper and the outer
                // await reads its body. The request uses the caller's token when a source is
                // given, otherwise Utility.GetTimeoutToken(), and the same source is handed to the
                // retry wrapper.
                estiaResponse = (EstiaResponse)JsonConvert.DeserializeObject(await (await azureClientMobileService.QueryServiceWithRetryPolicy(() =>
                        azureClientMobileService.client.InvokeApiAsync("/api/Estia/GetConsumerEstiaMapping", null, HttpMethod.Get, Constants.ClientHeader, urlparams, _policyCTS != null ? _policyCTS.Token : Utility.GetTimeoutToken()), _policyCTS)).Content.ReadAsStringAsync(),
                        typeof(EstiaResponse));
                #endregion
                return estiaResponse;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
                logger.LogEvent(EventLevel.Exception, $"EstiaServices:GetConsumerEstiaMapping:" + ex.Message, ex.StackTrace);

                var respObj = new EstiaResponse();

                // The 401 is thrown from inside a catch block, so the later catch clauses of this
                // method do not handle it and it reaches the caller with the token-expired text;
                // any other status code returns IsSuccess false.
                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                else
                {
                    respObj.IsSuccess = false;
                }
                return respObj;
            }
            catch (OperationCanceledException)
            {
                // User has stopped the operation..ignore
                EstiaResponse sendCommandResponse = new EstiaResponse();
                // Cancellation through the token is not logged and returns IsSuccess true with no
                // data.
                sendCommandResponse.IsSuccess = true;
                return sendCommandResponse;
            }
            catch (Exception ex)
            {
                // Every other failure, including deserialization errors, is logged and returns
                // IsSuccess false instead of throwing.
                logger.LogEvent(EventLevel.Exception, $"EstiaServices:GetConsumerEstiaMapping:" + ex.Message, ex.StackTrace);
                EstiaResponse sendCommandResponse = new EstiaResponse();
                sendCommandResponse.IsSuccess = false;
                return sendCommandResponse;
            }
        }


        public async Task<EstiaStateResponse> GetConsumerEstiaStateByUniqueId(string deviceUniqueId)
        {
            try
            {
                EstiaStateResponse estiaStateResponse = new EstiaStateResponse();
                if (deviceUniqueId == null)
                    return estiaStateResponse;

                // The parameter is sent under the name DeviceUniqueId.
                Dictionary<string, string> urlparams = new Dictionary<string, string>() { { "DeviceUniqueId", deviceUniqueId } };

                #region response
                // This call takes no caller token: it always uses Utility.GetTimeoutToken() and
                // passes null as the source to the retry wrapper.
                estiaStateResponse = (EstiaStateResponse)JsonConvert.DeserializeObject(await (await azureClientMobileService.QueryServiceWithRetryPolicy(() =>
                        azureClientMobileService.client.InvokeApiAsync("/api/Estia/GetCurrentEstiaStateByUniqueDeviceId", null, HttpMethod.Get, Constants.ClientHeader, urlparams, Utility.GetTimeoutToken()),null)).Content.ReadAsStringAsync(),
                        typeof(EstiaStateResponse));
                #endregion
                return estiaStateResponse;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
                logger.LogEvent(EventLevel.Exception, $"EstiaServices:GetConsumerEstiaStateByUniqueId:" + ex.Message, ex.StackTrace);

                var respObj = new EstiaStateResponse();

                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                else
                {
                    respObj.IsSuccess = false;
                }
                return respObj;
            }
            catch (OperationCanceledException)
            {
                // User has stopped the operation..ignore
                EstiaStateResponse sendCommandResponse = new EstiaStateResponse();
                sendCommandResponse.IsSuccess = true;
                return sendCommandResponse;
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, $"EstiaServices:GetConsumerEstiaStateByUniqueId:" + ex.Message, ex.StackTrace);
                EstiaStateResponse sendCommandResponse = new EstiaStateResponse();
                sendCommandResponse.IsSuccess = false;
                return sendCommandResponse;
            }
        }


        public async Task<EstiaSensorInformationResponse> GetEstiaSensorInformation(List<string> uniqueIdList, CancellationTokenSource _policyCTS)
        {
            try
            {
                EstiaSensorInformationResponse estiaStateResponse = new EstiaSensorInformationResponse();
                // Only a null list skips the call; an empty list is still posted, serialized as
                // [].
                if (uniqueIdList == null)
                    return estiaStateResponse;

                // For example, the list "A1", "B2" becomes the body ["A1","B2"], posted as UTF-8
                // application/json with no query parameters.
                var json = JsonConvert.SerializeObject(uniqueIdList);

                #region response
                estiaStateResponse = (EstiaSensorInformationResponse)JsonConvert.DeserializeObject(await (await azureClientMobileService.QueryServiceWithRetryPolicy(() =>
                        azureClientMobileService.client.InvokeApiAsync("/api/Estia/GetEstiaListSensorInformation", new StringContent(json, Encoding.UTF8, "application/json"), HttpMethod.Post, Constants.ClientHeader, null, _policyCTS != null ? _policyCTS.Token : Utility.GetTimeoutToken()) , _policyCTS)).Content.ReadAsStringAsync(),
                        typeof(EstiaSensorInformationResponse));
                #endregion
                return estiaStateResponse;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
                // Log entries from this method carry the GetConsumerEstiaMapping prefix, so look
                // for them under that name.
                logger.LogEvent(EventLevel.Exception, $"EstiaServices:GetConsumerEstiaMapping:" + ex.Message, ex.StackTrace);

                var respObj = new EstiaSensorInformationResponse();

                // As in the other methods, a 401 escapes to the caller and any other status gives
                // IsSuccess false.
                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                else
                {
                    respObj.IsSuccess = false;
                }
                return respObj;
            }
            catch (OperationCanceledException)
            {
                // User has stopped the operation..ignore
                EstiaSensorInformationResponse sendCommandResponse = new EstiaSensorInformationResponse();
                // A cancelled sensor request reports IsSuccess true with an empty result.
                sendCommandResponse.IsSuccess = true;
                return sendCommandResponse;
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, $"EstiaServices:GetConsumerEstiaMapping:" + ex.Message, ex.StackTrace);
                EstiaSensorInformationResponse sendCommandResponse = new EstiaSensorInformationResponse();
                sendCommandResponse.IsSuccess = false;
                return sendCommandResponse;
            }
        }
    }
}
