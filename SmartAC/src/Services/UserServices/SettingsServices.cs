/*
 * Wraps three consumer-settings calls to a mobile-services backend: listing time zones for a
 * country, reading a consumer's settings and saving a chosen time zone. Initialize must run first,
 * since it creates the static client wrapper that every call shares across all instances. Each
 * call packs its arguments into a string dictionary, hands a request delegate to the wrapper's
 * retry helper, and deserializes the reply body with Json.NET into the matching response model. On
 * failure it logs, hides any loading dialog on the UI thread and rethrows a plain Exception
 * carrying the message, turning an unauthorized reply into the token-expired text.
 */
using Acr.UserDialogs;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Prism.Navigation;
using SmartAC.common;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Interfaces.SettingsServices;
using SmartAC.Models.Userservices;
using static SmartAC.Models.Userservices.UserSettingsModel;

using SmartAC.Services.LoggerServices;
using SmartAC.Services.RESTServices;

using SmartAC.ViewModels;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials;


using Xamarin.Forms;

using SmartAC.Resx;


namespace SmartAC.Services.UserServices
{
    public class SettingsServices : ISettingsServices
    {

        /// <summary>
        /// Both fields are static, so every SettingsServices instance logs to the same AppCenter
        /// sink and sends through whichever client the latest Initialize call created.
        /// </summary>
        private static ILogger logger = AppCenterLogger.Instance;
        private static AzureClientMobileServices azureClientMobileService;

        /// <summary>
        /// Replaces the shared client and initializes it. Before this has run, each request method
        /// hits a null field inside its try block and surfaces the failure as the generic rethrown
        /// Exception.
        /// </summary>
        public void Initialize()
        {
            azureClientMobileService = new AzureClientMobileServices();

            if (azureClientMobileService != null)
            {
                azureClientMobileService.Initialize();
            }
        }

        public async Task<GetTimeZoneListResponse> GetTimeZoneList(string countryId)
        {

            GetTimeZoneListResponse response = new GetTimeZoneListResponse();

            try
            {

                // A null country short-circuits to an empty response object, not null, without
                // contacting the server.
                if (countryId == null)
                    return response;

                // These pairs become query-string values on the GET, so countryId "42" is sent as
                // countryId=42.
                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    { "countryId",countryId },

                };

                // Passed as a delegate rather than a started task, so the retry helper decides
                // when, and how often, the request is issued.
                Func<Task<HttpResponseMessage>> funcRequest = () =>
                {

                    return azureClientMobileService.client.InvokeApiAsync("/api/Common/GetTimeZoneListByCountry",
                        null,
                        HttpMethod.Get,
                        common.Constants.ClientHeader,
                        parameters);

                };

                var responseContent = await (azureClientMobileService.QueryServiceWithRetryPolicy(funcRequest)).ConfigureAwait(false);

                // Json.NET maps the body onto the model; a body of literal null leaves response
                // null, and it is returned as is.
                response = JsonConvert.DeserializeObject(await responseContent.Content.ReadAsStringAsync(), typeof(GetTimeZoneListResponse)) 
                    as GetTimeZoneListResponse;

                return response;

            }
            catch (MobileServiceInvalidOperationException ex)
            {

                // Server-side failures land here. The throws below are not caught by the general
                // catch that follows, so callers receive exactly one wrapped exception.
                logger.LogEvent(EventLevel.Info, "SettingsServices:GetTimeZoneList : " + ex.Message, ex.StackTrace);
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.HideLoading();
                });

                // A 401 is replaced by the localized token-expired text; any other status passes
                // on only the server's message.
                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }

                throw new Exception(ex.Message);

            }
            catch (Exception e)
            {

                // Any other failure, such as a null client before Initialize or a JSON parse
                // error, is logged, printed to debug output and rethrown with only its message,
                // dropping the original type and stack trace.
                logger.LogEvent(EventLevel.Info, "SettingsServices:GetTimeZoneList : " + e.Message, e.StackTrace);
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.HideLoading();
                });
                Debug.WriteLine("Exception in GetTimeZoneList():" + e.Message + e.StackTrace);
                throw new Exception(e.Message);
            }
        }

        public async Task<SaveConsumerSettingsResponse> SaveUserSettings(SaveConsumerSettingsRequest userSettingsReqObj)
        {
            SaveConsumerSettingsResponse response = new SaveConsumerSettingsResponse();

            // Unlike the two read methods, a null request yields null rather than an empty
            // response object.
            if (userSettingsReqObj == null)
            {

                return null;

            }

            try
            {
                // With no client the call is skipped and the empty response created above is
                // returned.
                if (azureClientMobileService.client != null)
                {


                    // The same two values go both as query-string parameters and, serialized, as
                    // the JSON body, for example {"ConsumerMasterId":"7","TimeZoneId":"3"}.
                    Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    { "ConsumerMasterId", userSettingsReqObj.ConsumerMasterId },

                    { "TimeZoneId", userSettingsReqObj.TimeZoneId }
                };

                    string json = JsonConvert.SerializeObject(parameters);

                    // Each retry attempt builds its own content from the same JSON.

                    Func<Task<HttpResponseMessage>> funcRequest = () =>
                    {

                        return azureClientMobileService.client.InvokeApiAsync("/api/Consumer/SaveConsumerSettings",
                            new StringContent(json, Encoding.UTF8, "application/json"),
                            HttpMethod.Post,
                            common.Constants.ClientHeader,
                            parameters);

                    };

                    // The awaited result comes from the retry helper, which receives the delegate
                    // rather than a single request object.
                    var responseContent = await (azureClientMobileService.QueryServiceWithRetryPolicy(funcRequest)).ConfigureAwait(false);

                    response = JsonConvert.DeserializeObject(await responseContent.Content.ReadAsStringAsync(), typeof(SaveConsumerSettingsResponse)) 
                        as SaveConsumerSettingsResponse;
                }


                return response;

            }
            catch (MobileServiceInvalidOperationException ex)
            {

                logger.LogEvent(EventLevel.Info, "SettingsServices:SaveUserSettings : " + ex.Message, ex.StackTrace);
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.HideLoading();
                });

                // Same 401 mapping as in GetTimeZoneList: the expired-token text replaces the
                // server message.
                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }

                throw new Exception(ex.Message);

            }
            catch (Exception e)
            {

                logger.LogEvent(EventLevel.Info, "SettingsServices:SaveUserSettings : " + e.Message, e.StackTrace);

                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.HideLoading();
                });

                Debug.WriteLine("Exception in SaveUserSettings():" + e.Message + e.StackTrace);

                throw new Exception(e.Message);

            }

        }

        public async Task<GetConsumerSettingResponse> GetConsumerSetting(string consumerMasterId)
        {
            GetConsumerSettingResponse response = new GetConsumerSettingResponse();

            try
            {

                // A null id returns the empty model without a server call, matching
                // GetTimeZoneList.
                if (consumerMasterId == null)
                    return response;

                Dictionary<string, string> parameters = new Dictionary<string, string>()
                {
                    { "consumerMasterId",consumerMasterId },

                };

                Func<Task<HttpResponseMessage>> funcRequest = () =>
                {

                    return azureClientMobileService.client.InvokeApiAsync("/api/Consumer/GetConsumerSetting",
                        null,
                        HttpMethod.Get,
                        common.Constants.ClientHeader,
                        parameters);

                };

                // ConfigureAwait(false) lets the rest of the method continue off the UI thread,
                // which is why the dialog calls in the catch blocks are marshalled back with
                // BeginInvokeOnMainThread.
                var responseContent = await (azureClientMobileService.QueryServiceWithRetryPolicy(funcRequest)).ConfigureAwait(false);

                // As above, a literal null body makes the returned response null rather than an
                // empty model.
                response = JsonConvert.DeserializeObject(await responseContent.Content.ReadAsStringAsync(), typeof(GetConsumerSettingResponse))
                    as GetConsumerSettingResponse;

                return response;

            }
            catch (MobileServiceInvalidOperationException ex)
            {

                logger.LogEvent(EventLevel.Info, "SettingsServices:GetConsumerSetting : " + ex.Message, ex.StackTrace);
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.HideLoading();
                });

                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }

                throw new Exception(ex.Message);

            }
            catch (Exception e)
            {

                logger.LogEvent(EventLevel.Info, "SettingsServices:GetConsumerSetting : " + e.Message, e.StackTrace);
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.HideLoading();
                });

                Debug.WriteLine("Exception in GetConsumerSetting():" + e.Message + e.StackTrace);
                throw new Exception(e.Message);
            }
        }
    }
}
