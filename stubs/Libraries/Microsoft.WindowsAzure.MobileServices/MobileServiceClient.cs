// Stand-in for Microsoft.WindowsAzure.MobileServices.MobileServiceClient: custom API calls as plain HTTP to the service root.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>
    /// Sends each call to the service root: an api starting with '/' is a path under the root, any
    /// other api is under "/api/". The parameters become the query string; a non-success status
    /// throws MobileServiceInvalidOperationException.
    /// </summary>
    public class MobileServiceClient
    {
        private const string ApiVersionHeader = "ZUMO-API-VERSION";
        private const string ApiVersion = "2.0.0";
        private static readonly HttpClient Http = new HttpClient();
        private readonly string _baseUrl;

        /// <summary>
        /// Only the URI is taken here. The library's constructor can also take HTTP message
        /// handlers that wrap each request.
        /// </summary>
        public MobileServiceClient(string mobileAppUri)
        {
            _baseUrl = (mobileAppUri ?? throw new ArgumentNullException(nameof(mobileAppUri))).TrimEnd('/');
        }

        public Task<HttpResponseMessage> InvokeApiAsync(string apiName, HttpContent content, HttpMethod method,
            IDictionary<string, string> requestHeaders, IDictionary<string, string> parameters)
        {
            return InvokeApiAsync(apiName, content, method, requestHeaders, parameters, CancellationToken.None);
        }

        public Task<HttpResponseMessage> InvokeApiAsync(string apiName, HttpContent content, HttpMethod method,
            IDictionary<string, string> requestHeaders, IDictionary<string, string> parameters, CancellationToken cancellationToken)
        {
            return SendAsync(apiName, content, method, requestHeaders, parameters, cancellationToken);
        }

        /// <summary>
        /// The body is sent as application/json; the reply body is parsed (empty gives null).
        /// </summary>
        public Task<JToken> InvokeApiAsync(string apiName, JToken body, HttpMethod method,
            IDictionary<string, string> parameters, CancellationToken cancellationToken)
        {
            var content = body == null ? null : new StringContent(body.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");
            return ReadJsonAsync(SendAsync(apiName, content, method, null, parameters, cancellationToken));
        }

        /// <summary>
        /// A POST without a body.
        /// </summary>
        public Task<JToken> InvokeApiAsync(string apiName)
        {
            return ReadJsonAsync(SendAsync(apiName, null, HttpMethod.Post, null, null, CancellationToken.None));
        }

        public Task<JToken> InvokeApiAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters)
        {
            return ReadJsonAsync(SendAsync(apiName, null, method, null, parameters, CancellationToken.None));
        }

        private async Task<HttpResponseMessage> SendAsync(string apiName, HttpContent content, HttpMethod method,
            IDictionary<string, string> requestHeaders, IDictionary<string, string> parameters, CancellationToken cancellationToken)
        {
            // The request is not disposed: that would dispose the caller's content, which a retry sends again.
            var request = new HttpRequestMessage(method ?? HttpMethod.Post, BuildUrl(apiName, parameters)) { Content = content };
            foreach (var header in (requestHeaders ?? new Dictionary<string, string>()).ToList())
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            // Only this version header is added here. The library's client also sends an
            // installation id header and, once a user is logged in, that user's auth token.
            request.Headers.TryAddWithoutValidation(ApiVersionHeader, ApiVersion);

            var response = await Http.SendAsync(request, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
            {
                var reply = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                throw new MobileServiceInvalidOperationException(ErrorMessage(reply) ?? response.ReasonPhrase, request, response);
            }
            return response;
        }

        private string BuildUrl(string apiName, IDictionary<string, string> parameters)
        {
            var url = _baseUrl + (apiName.StartsWith("/") ? apiName : "/api/" + apiName);
            if (parameters != null && parameters.Count > 0)
            {
                url += (url.Contains("?") ? "&" : "?") + string.Join("&", parameters.Select(p =>
                    Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            }
            return url;
        }

        private static async Task<JToken> ReadJsonAsync(Task<HttpResponseMessage> send)
        {
            var response = await send.ConfigureAwait(false);
            var reply = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return string.IsNullOrWhiteSpace(reply) ? null : JToken.Parse(reply);
        }

        /// <summary>
        /// The "message" or "Message" field of a JSON reply, if it has one.
        /// </summary>
        private static string ErrorMessage(string reply)
        {
            try
            {
                var json = string.IsNullOrWhiteSpace(reply) ? null : JToken.Parse(reply) as JObject;
                var message = json?["message"] ?? json?["Message"];
                return message?.Type == JTokenType.String ? (string)message : null;
            }
            catch (Newtonsoft.Json.JsonException)
            {
                return null;
            }
        }
    }
}
