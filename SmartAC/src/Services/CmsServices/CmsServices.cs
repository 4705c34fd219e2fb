/*
 * Fetches CMS items for a country, or for a country and brand, from a mobile backend API and turns
 * the JSON reply into a CmsItemsResponse. The constructor builds and initializes a client and
 * stores it in a static field, so every CmsServices instance shares the client last created. Each
 * query passes its IDs as API parameters through the client's retry wrapper. Failures are logged
 * and come back as a response with IsSuccess false. An Unauthorized status is the one failure that
 * escapes, as an exception carrying the token-expired message.
 */
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using SmartAC.common;
using SmartAC.Helper;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Models.MessageServices;
using SmartAC.Resx;
using SmartAC.Services.LoggerServices;
using SmartAC.Services.RESTServices;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace SmartAC.Services.CmsServices
{
    public class CmsServices
    {
        public static AzureClientMobileServices azureClientMobileService;
        private static ILogger logger = AppCenterLogger.Instance;

        public CmsServices()
        {
            try
            {
                Initialize();
            }
            catch (Exception ex)
            {
                // Initialization errors are logged, not thrown. Later queries that reach a missing
                // or uninitialized client fail inside their own try and return an unsuccessful
                // response.
                logger.LogEvent(EventLevel.Exception, "CmsService:Initialize:" + ex.Message, ex.StackTrace);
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

        public async Task<CmsItemsResponse> GetCmsItemsByCountryId(string countryId, CancellationTokenSource _policyCTS)
        {
            CmsItemsResponse cmsItemsResponse = new CmsItemsResponse();
            // Starting as a failure means every early return and catch path reports IsSuccess
            // false, unless the server's JSON sets it otherwise.
            cmsItemsResponse.IsSuccess = false;
            try
            {
                // A null or empty countryId returns the failure response without any network call.
                if (string.IsNullOrEmpty(countryId))
                {
                    return cmsItemsResponse;
                }
                var token = new Dictionary<string, string>
                {
                    { "countryId", countryId }
                };
                // The lambda lets the wrapper reissue the call. The token expression is evaluated
                // on each invocation, using the caller's token when a source is given, otherwise a
                // new timeout token from Utility.
                HttpResponseMessage response = await azureClientMobileService.QueryServiceWithRetryPolicy(
                    () => azureClientMobileService.client.InvokeApiAsync("/api/CMS/GetCmsItemsByCountryId", null, HttpMethod.Get, Constants.ClientHeader, token,
                        _policyCTS != null ? _policyCTS.Token : Utility.GetTimeoutToken()),
                    _policyCTS);
                string content = await response.Content.ReadAsStringAsync();
                // The deserialized object replaces the prebuilt one, so IsSuccess now comes from
                // the reply body. A body that is the JSON literal null makes the method return
                // null.
                cmsItemsResponse = JsonConvert.DeserializeObject<CmsItemsResponse>(content);
                return cmsItemsResponse;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
                logger.LogEvent(EventLevel.Info, "CmsServices:GetCmsItemsByCountryId : " + ex.Message, ex.StackTrace);
                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // This throw is not caught by the general catch below, since sibling catch
                    // clauses of one try do not cover each other.
                    throw new Exception(AppResources.TokenExpired);
                }
                cmsItemsResponse.IsSuccess = false;
                return cmsItemsResponse;
            }
            catch (Exception ex)
            {
                // Any other exception, including a deserialization or null-client error, is logged
                // at Info level and yields the failure response.
                logger.LogEvent(EventLevel.Info, "CmsServices:GetCmsItemsByCountryId : " + ex.Message, ex.StackTrace);
                cmsItemsResponse.IsSuccess = false;
                return cmsItemsResponse;
            }
        }

        /// <summary>
        /// Same flow as the country-only query with brandId added. Only countryId is checked, so a
        /// null brandId is still sent in the parameter dictionary.
        /// </summary>
        internal async Task<CmsItemsResponse> GetCmsItems(string countryId, string brandId, CancellationTokenSource _policyCTS)
        {
            CmsItemsResponse cmsItemsResponse = new CmsItemsResponse();
            cmsItemsResponse.IsSuccess = false;
            try
            {
                if (string.IsNullOrEmpty(countryId))
                {
                    return cmsItemsResponse;
                }
                var token = new Dictionary<string, string>
                {
                    { "countryId", countryId },
                    { "brandId", brandId }
                };
                HttpResponseMessage response = await azureClientMobileService.QueryServiceWithRetryPolicy(
                    () => azureClientMobileService.client.InvokeApiAsync("/api/CMS/GetCmsItems", null, HttpMethod.Get, Constants.ClientHeader, token,
                        _policyCTS != null ? _policyCTS.Token : Utility.GetTimeoutToken()),
                    _policyCTS);
                string content = await response.Content.ReadAsStringAsync();
                cmsItemsResponse = JsonConvert.DeserializeObject<CmsItemsResponse>(content);
                return cmsItemsResponse;
            }
            catch (MobileServiceInvalidOperationException ex)
            {
                logger.LogEvent(EventLevel.Info, "CmsServices:GetCmsItems : " + ex.Message, ex.StackTrace);
                if (ex.Response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // As above, a 401 leaves the method as a plain Exception, while other service
                    // errors return the failure response.
                    throw new Exception(AppResources.TokenExpired);
                }
                cmsItemsResponse.IsSuccess = false;
                return cmsItemsResponse;
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Info, "CmsServices:GetCmsItems : " + ex.Message, ex.StackTrace);
                cmsItemsResponse.IsSuccess = false;
                return cmsItemsResponse;
            }
        }
    }
}
