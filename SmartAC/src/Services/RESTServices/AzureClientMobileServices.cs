using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json.Linq;
using Polly;
using SmartAC.common;
using SmartAC.Net;

namespace SmartAC.Services.RESTServices
{
    /// <summary>
    /// The app's connection to the cloud service: one MobileServiceClient on the service root, and
    /// a small retry for calls that fail on the network or time out.
    /// </summary>
    public class AzureClientMobileServices
    {
        private const int Tries = 3;
        private static readonly TimeSpan RetryWait = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        public MobileServiceClient client { get; private set; }

        /// <summary>
        /// Creates the client on the service root (BaseUri, so the SMARTAC_CLOUD_URL setting applies).
        /// </summary>
        public void Initialize()
        {
            client = new MobileServiceClient(BaseUri.GetBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD));
        }

        /// <summary>
        /// Runs the call up to three times. Cancelling policyCTS stops the retries and ends in an
        /// OperationCanceledException; a status error (MobileServiceInvalidOperationException,
        /// e.g. 401) reaches the caller at once.
        /// </summary>
        public Task<HttpResponseMessage> QueryServiceWithRetryPolicy(Func<Task<HttpResponseMessage>> action, CancellationTokenSource policyCTS = null)
        {
            var token = policyCTS?.Token ?? CancellationToken.None;
            return RetryPolicy(token).ExecuteAsync(_ => action(), token);
        }

        /// <summary>
        /// The same retry for the calls that return the reply as JSON.
        /// </summary>
        public Task<JToken> QueryServiceWithRetryPolicyForJToken(Func<Task<JToken>> action)
        {
            return RetryPolicy(CancellationToken.None).ExecuteAsync(_ => action(), CancellationToken.None);
        }

        /// <summary>
        /// Retries a failed connection and a timed-out attempt, but not a cancellation by the caller.
        /// </summary>
        private static IAsyncPolicy RetryPolicy(CancellationToken token)
        {
            return Policy
                .Handle<HttpRequestException>()
                .Or<OperationCanceledException>(ex => !token.IsCancellationRequested)
                .WaitAndRetryAsync(Tries - 1, attempt => RetryWait);
        }
    }
}
