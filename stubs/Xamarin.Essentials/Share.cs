// Stand-in for Xamarin.Essentials Share and Browser: print what the phone would share or open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            // Prints the request instead of opening the platform share sheet.
            StandIn.Print($"[share] {request.Title}: {request.Uri}");
            return Task.CompletedTask;
        }
    }

    public class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Uri { get; set; }
    }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            // Prints the address instead of launching a browser.
            StandIn.Print($"[browser] opens {uri}");
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred = 0
    }
}
