// The phone's web view: loads the page a WebView shows (its Source, or the app's CustomWebView.Uri) and,
// as the platform renderer does, reports the end of loading through the "WebViewLoading" message.
using System;
using System.Net.Http;
using System.Reflection;
using Xamarin.Forms;

namespace Host
{
    public sealed partial class Phone
    {
        static readonly HttpClient WebClient = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        void WatchWebView(Element element)
        {
            if (!(element is WebView webView))
            {
                return;
            }
            webView.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "Source" || e.PropertyName == "Uri")
                {
                    LoadWebPage(webView);
                }
            };
            LoadWebPage(webView);
        }

        /// <summary>
        /// Unlike a platform renderer, nothing is shown and Navigating/Navigated are never raised:
        /// the page is only fetched, then the message sent, even on failure.
        /// </summary>
        async void LoadWebPage(WebView webView)
        {
            var url = (webView.Source as UrlWebViewSource)?.Url
                ?? webView.GetType().GetProperty("Uri", BindingFlags.Public | BindingFlags.Instance)?.GetValue(webView) as string;
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            string result;
            try
            {
                using (var response = await WebClient.GetAsync(url))
                {
                    result = (int)response.StatusCode + " " + response.Content.Headers.ContentType;
                }
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }
            Print("[web] " + url + " -> " + result);
            MessagingCenter.Send<object, bool>(webView, "WebViewLoading", false);
        }
    }
}
