/*
 * Fetches push notification items (maintenance and information lists) over HTTP, first from a
 * primary host and then, if that fails, from a backup host. Each public getter queries the primary
 * endpoint through QueryServiceWithRetryPolicy with plain retries. Only when that call throws does
 * it log the error and query the backup endpoint with retries plus a canned fallback response. All
 * requests share one HttpClient and the endpoint URLs built once in the constructor. Errors inside
 * the request paths are logged rather than thrown, so callers get whatever list was deserialized,
 * or an empty list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Polly;
using Polly.Timeout;
using System.Threading.Tasks;
using SmartAC.Models.PushServices;
using SmartAC.common;
using SmartAC.Net;
using SmartAC.Interfaces.LoggingService;
using SmartAC.Services.LoggerServices;

namespace SmartAC.Services.PushServices
{
    class RestService : IRestService
    {
        /// <summary>
        /// Primary base URL; both primary endpoint URLs below are derived from it in the
        /// constructor.
        /// </summary>
        String PushBasedUrl;
        String PushMaintenanceItemsUrl;
        String PushInformationItemsUrl;

        /// <summary>
        /// Backup base URL and its endpoints, used only after the primary request has thrown.
        /// </summary>
        String PushBasedBackupUrl;
        String PushMaintenanceItemsBackupUrl;
        String PushInformationItemsBackupUrl;

        /// <summary>
        /// A single HttpClient instance is reused for every primary and backup request made by this
        /// service.
        /// </summary>
        HttpClient _client;
        private static readonly ILogger logger = AppCenterLogger.Instance;

        /// <summary>
        /// Five retries means six attempts in all; with waits of 2^n seconds that is 2+4+8+16+32 =
        /// 62 seconds of backoff, plus jitter, before the last failure surfaces.
        /// </summary>
        const int numberOfTimesToRetry = 5;

        // Fallback Items armored by ContentType
        readonly List<PushItemModel> fallbackItem =
            new List<PushItemModel>() { new PushItemModel { type = "maintenance", subject = "System Maintenance",
                body = "Our system is temporarily unavailable due to technical reasons.\n" +
                "Please try again later. \n" +
                "If the problem persists, please contact customer support.", url = "" } };

        public RestService()
        {
            _client = new HttpClient();

            PushBasedUrl = BaseUri.GetPushBaseUrl("https://push-primary.example");
            PushBasedBackupUrl = BaseUri.GetPushBaseUrl("https://push-backup.example");

            // These endpoint strings already carry a query string, so later code appends further
            // parameters with "&".
            PushMaintenanceItemsUrl = PushBasedUrl + "/api/GetPushItems?type=maintenance";
            PushInformationItemsUrl = PushBasedUrl + "/api/GetPushItems?type=information";
            PushMaintenanceItemsBackupUrl = PushBasedBackupUrl + "/api/GetPushItems?type=maintenance";
            PushInformationItemsBackupUrl = PushBasedBackupUrl + "/api/GetPushItems?type=information";
        }

        /// <summary>
        /// Runs the request under a retry policy that fires only on HttpRequestException; responses
        /// with error status codes return normally from GetAsync and are not retried. With
        /// isFallback set, a fallback policy wraps the retry, so once retries are exhausted the
        /// caller receives a synthetic 200 OK response whose JSON body is the serialized
        /// fallbackItem list instead of an exception.
        /// </summary>
        private async Task<HttpResponseMessage> QueryServiceWithRetryPolicy(Func<Task<HttpResponseMessage>> action, bool isFallback = false)
        {
            // A new Random on each call supplies the 0–99 ms jitter added to every wait.
            Random jitterer = new Random();
            // Serialized on every call, even when the fallback path is not taken.
            var fallbackMessage = JsonConvert.SerializeObject(fallbackItem);

            // retryAttempt starts at 1, so for example the third retry waits 2^3 = 8 seconds plus
            // 0–99 ms.
            var jitterRetry = Policy
                .Handle<HttpRequestException>(ex =>
                {
                    // Retry HttpRequestException exception
                    return true;
                })
                .WaitAndRetryAsync(numberOfTimesToRetry, retryAttempt =>
                {
                    // Double timeout and random backoff
                    return TimeSpan.FromSeconds(Math.Pow(2, retryAttempt)) + TimeSpan.FromMilliseconds(jitterer.Next(0, 100));
                }, (exception, timeSpan, retryCount, context) =>
                {
                    // Called on retry
                });

            // FallbackAsync(...).WrapAsync(jitterRetry) puts the fallback outside the retry, so
            // the canned response is produced only after all retries have failed.
            if (isFallback)
            {
                var responseFallback = await Policy<HttpResponseMessage>.Handle<HttpRequestException>()
                    .FallbackAsync(new HttpResponseMessage(HttpStatusCode.OK)
                    {
                        Content = new StringContent(fallbackMessage, Encoding.UTF8, "application/json"),
                    }).WrapAsync(jitterRetry)
                    .ExecuteAsync(async () =>
                    {
                        return await action();
                    })
                   .ConfigureAwait(false);

                return responseFallback;
            }

            // Without fallback, an HttpRequestException from the final attempt propagates to the
            // caller, and that is what sends the getters to the backup host.
            var response = await jitterRetry.ExecuteAsync(async () =>
            {
                return await action();
            })
                .ConfigureAwait(false);

            return response;
        }

        public async Task<List<PushItemModel>> GetPushMaintenanceAsync()
        {
            List<PushItemModel> Items = new List<PushItemModel>();

            Uri uri = new Uri(string.Format(PushMaintenanceItemsUrl, string.Empty));

            try
            {
                // behave similar to Androi/IOS using primary and backup
                var response = await QueryServiceWithRetryPolicy(() => _client.GetAsync(uri));

                // A non-success status leaves the list empty and does not move on to the backup
                // host; only exceptions do.
                if (response.IsSuccessStatusCode)
                {
                    Items = JsonConvert.DeserializeObject<List<PushItemModel>>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, "Request:GetPushMaintenanceBasedUrl:" + ex.Message, ex.StackTrace);
                // The backup call uses the fallback policy, so if it keeps failing with
                // HttpRequestException the result is the single canned maintenance item rather
                // than an empty list.
                try
                {
                    var backupUri = new Uri(string.Format(PushMaintenanceItemsBackupUrl, string.Empty));

                    var responseBackup = await QueryServiceWithRetryPolicy(() => _client.GetAsync(backupUri), true);

                    if (responseBackup.IsSuccessStatusCode)
                    {
                        var jsonData = await responseBackup.Content.ReadAsStringAsync();
                        Items = JsonConvert.DeserializeObject<List<PushItemModel>>(jsonData);
                    }
                }
                catch (Exception backupEx)
                {
                    // Reached for errors the fallback does not cover, such as a body that is not
                    // valid JSON; Items then keeps its earlier value.
                    logger.LogEvent(EventLevel.Exception, "Request:GetPushMaintenanceBackupUrl:" + backupEx.Message, backupEx.StackTrace);
                }
            }

            return Items;
        }


        /// <summary>
        /// Same primary-then-backup flow as GetPushMaintenanceAsync, with the request scoped by
        /// Constants.countryId.
        /// </summary>
        public async Task<List<PushItemModel>> GetPushInformationAsync()
        {
            List<PushItemModel> Items = new List<PushItemModel>();

            // Pass countryId
            Uri uri = new Uri(PushInformationItemsUrl + "&countryId=" + Constants.countryId);

            try
            {
                // behave similar to Androi/IOS using primary and backup
                var response = await QueryServiceWithRetryPolicy(() => _client.GetAsync(uri));

                if (response.IsSuccessStatusCode)
                {
                    Items = JsonConvert.DeserializeObject<List<PushItemModel>>(await response.Content.ReadAsStringAsync());
                }
            }
            catch (Exception ex)
            {
                logger.LogEvent(EventLevel.Exception, "Request:GetPushInformationBasedUrl:" + ex.Message, ex.StackTrace);

                try
                {
                    // The backup fallback body is the maintenance fallbackItem, so this
                    // information request can return that maintenance item.
                    var backupUri = new Uri(PushInformationItemsBackupUrl + "&countryId=" + Constants.countryId);

                    var responseBackup = await QueryServiceWithRetryPolicy(() => _client.GetAsync(backupUri), true);

                    if (responseBackup.IsSuccessStatusCode)
                    {
                        var jsonData = await responseBackup.Content.ReadAsStringAsync();
                        Items = JsonConvert.DeserializeObject<List<PushItemModel>>(jsonData);
                    }
                }
                catch (Exception backupEx)
                {
                    logger.LogEvent(EventLevel.Exception, "Request:GetPushInformationBackupUrl:" + backupEx.Message, backupEx.StackTrace);
                }
            }

            return Items;
        }
    }
}
