using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SmartAC.common;

namespace SmartAC.Services.RestAPIservices
{
    /// <summary>
    /// Plain HTTP calls with JSON bodies (property names as written), for the Wi-Fi adapter and the
    /// few cloud calls that bypass the mobile service client.
    /// </summary>
    public static class Request<TRequest, TResponse>
    {
        private static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// GETs the uri and reads the reply as TResponse; withClientHeader adds Constants.ClientHeader.
        /// </summary>
        public static async Task<TResponse> ExecuteGet(Uri uri, bool withClientHeader)
        {
            using (var request = new HttpRequestMessage(HttpMethod.Get, uri))
            {
                if (withClientHeader)
                {
                    foreach (var header in Constants.ClientHeader)
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using (var response = await httpClient.SendAsync(request))
                {
                    response.EnsureSuccessStatusCode();
                    return JsonConvert.DeserializeObject<TResponse>(await response.Content.ReadAsStringAsync());
                }
            }
        }

        /// <summary>
        /// POSTs data as JSON and reads the reply as TResponse.
        /// </summary>
        public static async Task<TResponse> ExecutePost(Uri uri, TRequest data)
        {
            using (var response = await httpClient.PostAsync(uri, ToJsonContent(data)))
            {
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<TResponse>(await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// POSTs the router credentials to the adapter. For TResponse bool the result is whether the
        /// adapter accepted them (a success status); otherwise the reply is read as TResponse.
        /// </summary>
        public static async Task<TResponse> SetCredentialsOnAC(Uri uri, TRequest data)
        {
            using (var response = await httpClient.PostAsync(uri, ToJsonContent(data)))
            {
                if (typeof(TResponse) == typeof(bool))
                {
                    return (TResponse)(object)response.IsSuccessStatusCode;
                }
                response.EnsureSuccessStatusCode();
                return JsonConvert.DeserializeObject<TResponse>(await response.Content.ReadAsStringAsync());
            }
        }

        private static StringContent ToJsonContent(TRequest data)
        {
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        }
    }
}
