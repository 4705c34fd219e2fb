using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SmartAC.common;

namespace SmartAC.Net
{
    /// <summary>
    /// JSON calls to the cloud service under BaseUri, with Constants.ClientHeader on every request.
    /// A failed call throws HttpRequestException whose message holds the status code (e.g. "401").
    /// </summary>
    public class NetHttpClient
    {
        private static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// GETs relUrl (path and query under the cloud root) and reads the reply as T.
        /// </summary>
        public async Task<T> GetHttpClientAsync<T>(string relUrl)
        {
            using (var request = CreateRequest(HttpMethod.Get, relUrl))
            {
                return await SendAsync<T>(request);
            }
        }

        /// <summary>
        /// POSTs body as JSON to relUrl and reads the reply as T.
        /// </summary>
        public async Task<T> PostHttpClientAsync<T>(string relUrl, object body)
        {
            using (var request = CreateRequest(HttpMethod.Post, relUrl))
            {
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                return await SendAsync<T>(request);
            }
        }

        private static HttpRequestMessage CreateRequest(HttpMethod method, string relUrl)
        {
            var request = new HttpRequestMessage(method, BaseUri.GetBaseUrl(Constants.BuildEnvironment.ENV_WAF_PROD) + relUrl);
            foreach (var header in Constants.ClientHeader)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return request;
        }

        private static async Task<T> SendAsync<T>(HttpRequestMessage request)
        {
            using (var response = await httpClient.SendAsync(request))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException("Response status code does not indicate success: " + (int)response.StatusCode + " (" + response.ReasonPhrase + ").");
                }
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
