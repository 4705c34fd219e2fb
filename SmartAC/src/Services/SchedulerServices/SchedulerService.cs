/*
 * Fetches and saves air-conditioner schedule settings through an injected NetHttpClient: two GET
 * calls read a consumer's program settings from the AC or Estia routes, and two POST calls send
 * either one program setting or a list of group settings. Every method follows the same shape:
 * build a default response object, replace it with the server's reply, and fall back to that
 * default when an exception is caught. An unauthorized reply is the only error that escapes,
 * rethrown as a plain Exception carrying the TokenExpired resource text, so callers must be ready
 * to catch it.
 */
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Models.SchedulerModels;
using SmartAC.Models.SchedulerModels.ResponseModel;
using SmartAC.Net;
using SmartAC.Resx;
using SmartAC.Services.LoggerServices;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace SmartAC.Services.SchedulerServices
{
    public class SchedulerService : ISchedulerService
    {
        /// <summary>
        /// Shared by all instances; every caught error is logged here at Info level before the
        /// method decides whether to rethrow.
        /// </summary>
        private static ILogger logger = AppCenterLogger.Instance;
        /// <summary>
        /// Set only by the constructor, and all four calls go through it.
        /// </summary>
        private NetHttpClient _modernClient;

        public SchedulerService(NetHttpClient client)
        {
            _modernClient = client;
        }

        /// <summary>
        /// When the method returns, the ConsumerProgramSetting is not null: it is the server's
        /// ResObj on success, otherwise the freshly constructed default. ResponseMessage carries
        /// the server message whenever a reply object arrived.
        /// </summary>
        public async Task<ConsumerProgramSetting> GetConsumerProgramSettingsAsync(string consumerId)
        {
            ConsumerProgramSetting response = new ConsumerProgramSetting();

            try
            {
                // The consumer id is appended to the query string exactly as given.
                var requestUrl = "/api/AC/GetConsumerProgramSettings" + "?consumerId=" + consumerId;

                BaseResponse result = await _modernClient?.GetHttpClientAsync<BaseResponse>(requestUrl);
                if (result != null && result.IsSuccess)
                {
                    // A successful result with a null ResObj keeps the empty default response.
                    response = result?.ResObj ?? response;
                }

                // This runs for failed replies too, so a rejected request still passes the server
                // message to the caller on the default object. It is null when no reply object
                // came back.
                response.ResponseMessage = result?.Message;
            }
            catch (HttpRequestException httprex)
            {
                // Transport failures are logged. Only those whose message text contains 401 become
                // a token-expired error; the rest fall through, and the default response is
                // returned.
                logger.LogEvent(EventLevel.Info, @"SchedulerServices:GetConsumerProgramSettingsAsync : " + httprex.Message, httprex.StackTrace);

                if (httprex.Message.Contains("401"))
                {
                    throw new Exception(AppResources.TokenExpired);
                }
            }
            catch (MobileServiceInvalidOperationException ex)
            {
                logger.LogEvent(EventLevel.Info, @"SchedulerServices:GetConsumerProgramSettingsAsync : " + ex.Message, ex.StackTrace);

                // Mobile-service errors are checked by status code rather than by text. Any other
                // status is swallowed after logging.
                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
            }
            catch (Exception procx)
            {
                // Any other failure goes to the shared handler without showing an alert, and the
                // method still returns the default response.
                Utility.HandleExceptionWithoutAlert(procx);
            }

            return response;
        }

        /// <summary>
        /// Same flow as GetConsumerProgramSettingsAsync, but it calls the Estia route and returns
        /// the same model type.
        /// </summary>
        public async Task<ConsumerProgramSetting> GetConsumerEstiaProgramSettingsAsync(string consumerId)
        {
            ConsumerProgramSetting response = new ConsumerProgramSetting();

            try
            {
                var requestUrl = "/api/Estia/GetConsumerProgramSettings" + "?consumerId=" + consumerId;

                BaseResponse result = await _modernClient?.GetHttpClientAsync<BaseResponse>(requestUrl);
                if (result != null && result.IsSuccess)
                {
                    response = result?.ResObj ?? response;
                }

                response.ResponseMessage = result?.Message;
            }
            catch (HttpRequestException httprex)
            {
                logger.LogEvent(EventLevel.Info, @"SchedulerServices:GetConsumerProgramSettingsAsync : " + httprex.Message, httprex.StackTrace);

                if (httprex.Message.Contains("401"))
                {
                    throw new Exception(AppResources.TokenExpired);
                }
            }
            catch (MobileServiceInvalidOperationException ex)
            {
                logger.LogEvent(EventLevel.Info, @"SchedulerServices:GetConsumerProgramSettingsAsync : " + ex.Message, ex.StackTrace);

                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
            }
            catch (Exception procx)
            {
                Utility.HandleExceptionWithoutAlert(procx);
            }

            return response;
        }

        /// <summary>
        /// Sends one AcProgramSetting as the POST body. On a swallowed error the caller gets an
        /// empty PostBaseResponse rather than an exception.
        /// </summary>
        public async Task<PostBaseResponse> PostAcProgramSettingAsync(AcProgramSetting acProgram)
        {
            var _webServiceEnable = "/api/AC/SaveACProgramSetting";

            PostBaseResponse result = new PostBaseResponse();

            try
            {
                result = await _modernClient.PostHttpClientAsync<PostBaseResponse>(_webServiceEnable, acProgram);
            }
            catch (HttpRequestException httprex)
            {
                logger.LogEvent(EventLevel.Info, @"SchedulerServices:PostAcProgramSettingAsync : " + httprex.Message, httprex.StackTrace);

                if (httprex.Message.Contains("401"))
                {
                    throw new Exception(AppResources.TokenExpired);
                }
            }
            catch (MobileServiceInvalidOperationException ex)
            {
                logger.LogEvent(EventLevel.Info, @"SchedulerServices:PostAcProgramSettingAsync : " + ex.Message, ex.StackTrace);

                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
            }
            catch (Exception procx)
            {
                Utility.HandleExceptionWithoutAlert(procx);
            }

            return result;
        }

        /// <summary>
        /// Sends the whole group list in one POST. Error handling matches
        /// PostAcProgramSettingAsync, so only an unauthorized reply throws.
        /// </summary>
        public async Task<PostBaseResponse> PostGroupProgramSettingsAsync(List<AcGroupProgramSettings> groupList)
        {
            var _webServiceEnable = "/api/AC/SaveGroupProgramSetting";

            PostBaseResponse result = new PostBaseResponse();

            try
            {
                result = await _modernClient.PostHttpClientAsync<PostBaseResponse>(_webServiceEnable, groupList);
            }
            catch (HttpRequestException httprex)
            {
                logger.LogEvent(EventLevel.Info, @"SchedulerServices:PostGroupProgramSettingsAsync : " + httprex.Message, httprex.StackTrace);

                if (httprex.Message.Contains("401"))
                {
                    throw new Exception(AppResources.TokenExpired);
                }
            }
            catch (MobileServiceInvalidOperationException ex)
            {
                logger.LogEvent(EventLevel.Info, @"SchedulerServices:PostGroupProgramSettingsAsync : " + ex.Message, ex.StackTrace);

                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
            }
            catch (Exception procx)
            {
                Utility.HandleExceptionWithoutAlert(procx);
            }

            return result;
        }
    }
}
