/*
 * Queries the service-function API for service items by country, or by country and brand, through
 * an Azure Mobile Services client held in a static field. Constructing an instance creates and
 * initializes a new client and replaces that field, so the most recent construction decides which
 * client every instance uses. Each query wraps InvokeApiAsync in the client's retry policy, reads
 * the body as text and deserializes it into ServiceItemsResponse. Missing ids and most failures
 * yield a response with IsSuccess false, while an unauthorized reply is rethrown as an Exception
 * carrying the TokenExpired text.
 */
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Models.ServiceFunctionModels;
using SmartAC.Resx;
using SmartAC.Services.LoggerServices;
using SmartAC.Services.RESTServices;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SmartAC.Services.ServiceFunctionServices
{
    public class ServiceFunctionServices
    {
        private static ILogger logger = AppCenterLogger.Instance;

        /// <summary>
        /// Public and static: every constructor call writes it, and both query methods read it.
        /// </summary>
        public static AzureClientMobileServices azureClientMobileService;

        public ServiceFunctionServices()
        {
            // Setup errors are logged instead of thrown, so construction carries on even when the
            // shared client could not be set up.
            try
            {
                Initialize();

            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, @"ServiceFunctionServices:Initialize:" + ex.Message, ex.StackTrace);
            }
        }

        private void Initialize()
        {
            azureClientMobileService = new AzureClientMobileServices();

            if (azureClientMobileService != null)
            {
                azureClientMobileService.Initialize();
            }
        }

        public async Task<ServiceItemsResponse> GetServiceItemsByCountryId(string countryId, CancellationTokenSource _policyCTS)
        {
            // Starts as a failure, so every early exit reports IsSuccess false unless a server
            // reply replaces it.
            ServiceItemsResponse ServiceItemsResponse = new ServiceItemsResponse() { IsSuccess = false };

            try
            {
                // A null or empty country id returns that failure without any network call.
                if (string.IsNullOrEmpty(countryId))
                    return ServiceItemsResponse;

                // Passed as the parameters argument of InvokeApiAsync, which sends these entries
                // as query-string values on the GET.
                Dictionary<string, string> token = new Dictionary<string, string>()
                {
                    { "countryId", countryId }
                };
                // The lambda is handed to the retry policy so that each attempt issues a fresh
                // call. The caller's token source is used when one is given; otherwise a timeout
                // token from Utility is used.
                var HttpResult = await azureClientMobileService.QueryServiceWithRetryPolicy(async () =>
                {
                    return await azureClientMobileService.client.InvokeApiAsync("/api/ServiceFunction/GetServiceItemsByCountryId", null,
                    HttpMethod.Get, Constants.ClientHeader, token, _policyCTS != null ? _policyCTS.Token : Utility.GetTimeoutToken());
                }, _policyCTS);

                var Result = await HttpResult.Content.ReadAsStringAsync();

                // The result is whatever the JSON holds, so IsSuccess and the other fields now
                // come from the server rather than from the default above.
                ServiceItemsResponse = JsonConvert.DeserializeObject(Result, typeof(ServiceItemsResponse)) as ServiceItemsResponse;
                return ServiceItemsResponse;
            }

            catch (MobileServiceInvalidOperationException ex)
            {
                logger.LogEvent(EventLevel.Info, @"ServiceFunctionServices:GetServiceItemsByCountryId : " + ex.Message, ex.StackTrace);

                // An unauthorized reply escapes as a token-expired error; other mobile-service
                // errors become a failed response.
                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                ServiceItemsResponse.IsSuccess = false;
                return ServiceItemsResponse;
            }
            catch (Exception ex)
            {
                // Cancellations also land in this catch, where they look like any other failure.
                logger.LogEvent(EventLevel.Info, @"ServiceFunctionServices:GetServiceItemsByCountryId : " + ex.Message, ex.StackTrace);
                ServiceItemsResponse.IsSuccess = false;
                return ServiceItemsResponse;
            }
        }

        /// <summary>
        /// Like GetServiceItemsByCountryId, but it also filters by brand, requires both ids to be
        /// non-empty, and reports cancellation separately.
        /// </summary>
        public async Task<ServiceItemsResponse> GetServiceItems(string countryId, string brandId, CancellationTokenSource _policyCTS)
        {
            ServiceItemsResponse ServiceItemsResponse = new ServiceItemsResponse() { IsSuccess = false };

            try
            {
                if (string.IsNullOrEmpty(countryId) || string.IsNullOrEmpty(brandId))
                    return ServiceItemsResponse;

                Dictionary<string, string> token = new Dictionary<string, string>()
                {
                    { "countryId", countryId },
                    { "brandId", brandId }
                };
                var HttpResult = await azureClientMobileService.QueryServiceWithRetryPolicy(async () =>
                {
                    return await azureClientMobileService.client.InvokeApiAsync("/api/ServiceFunction/GetServiceItems", null,
                        HttpMethod.Get, Constants.ClientHeader, token, _policyCTS != null ? _policyCTS.Token : Utility.GetTimeoutToken());
                }, _policyCTS);

                var Result = await HttpResult.Content.ReadAsStringAsync();

                ServiceItemsResponse = JsonConvert.DeserializeObject(Result, typeof(ServiceItemsResponse)) as ServiceItemsResponse;
                return ServiceItemsResponse;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
                logger.LogEvent(EventLevel.Info, @"ServiceFunctionServices:GetServiceItemsByCountryId : " + ex.Message, ex.StackTrace);

                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new Exception(AppResources.TokenExpired);
                }
                ServiceItemsResponse.IsSuccess = false;
                return ServiceItemsResponse;
            }
            catch (OperationCanceledException)
            {
                //Is cancel
                ServiceItemsResponse.IsSuccess = false;
                // This marker lets callers tell a cancelled request apart from an ordinary
                // failure. The catch must stay after the mobile-service catch and before the
                // general one.
                ServiceItemsResponse.StatusCode = "OperationCanceledException";
                return ServiceItemsResponse;
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Info, @"ServiceFunctionServices:GetServiceItemsByCountryId : " + ex.Message, ex.StackTrace);
                ServiceItemsResponse.IsSuccess = false;
                return ServiceItemsResponse;
            }
        }
    }

}
