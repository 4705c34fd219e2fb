// The cloud stand-in's service functions: the service cards it offers per country (given at its start or by a test),
// each a web page it serves under /content/services/ or another app to launch.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    /// <summary>A service card of a country: LinkType "Web" (a page) or "App" (another app, by its id).</summary>
    public class ServiceItem
    {
        public string Id { get; set; }
        public int CountryId { get; set; }
        public string LinkType { get; set; }
        public string Title { get; set; }
        public string AppId { get; set; }
    }

    public partial class CloudServer
    {
        /// <summary>The service cards the service offers.</summary>
        public List<ServiceItem> ServiceItems { get; } = new List<ServiceItem>();

        /// <summary>A card for a country: a web page, or (appId given) another app launched by its scheme appId://.</summary>
        public ServiceItem AddServiceItem(int countryId, string title, string appId = null)
        {
            lock (Sync)
            {
                var item = new ServiceItem
                {
                    Id = (ServiceItems.Count + 1).ToString(), CountryId = countryId, Title = title, AppId = appId,
                    LinkType = appId == null ? "Web" : "App",
                };
                ServiceItems.Add(item);
                return item;
            }
        }

        private void MapServiceFunctions(WebApplication app)
        {
            app.MapGet("/api/ServiceFunction/GetServiceItems", context => WithUser(context, user => Cards(context.Request.Query["countryId"])));
            app.MapGet("/api/ServiceFunction/GetServiceItemsByCountryId", context => WithUser(context, user => Cards(context.Request.Query["countryId"])));
            app.MapGet("/content/services/{id}.html", (string id) =>
            {
                ServiceItem item;
                lock (Sync) item = ServiceItems.FirstOrDefault(card => card.Id == id && card.LinkType == "Web");
                return item == null
                    ? Results.NotFound()
                    : Results.Content("<html><head><title>" + WebUtility.HtmlEncode(item.Title) + "</title></head><body><h1>"
                        + WebUtility.HtmlEncode(item.Title) + "</h1></body></html>", "text/html");
            });
            IResult Cards(string countryId) =>
                Ok("Success", ServiceItems.Where(item => item.CountryId.ToString() == countryId).Select(item => new
                {
                    item.Title,
                    Excerpt = item.LinkType == "Web" ? "Opens " + item.Title : "Opens the app " + item.AppId,
                    ImageUrl = "",
                    item.LinkType,
                    WebUrl = item.LinkType == "Web" ? BaseUrl + "/content/services/" + item.Id + ".html" : null,
                    UriScheme = item.AppId == null ? null : item.AppId + "://",
                    BundleId = item.AppId,
                    IOSAppId = item.AppId,
                }).ToList());
        }
    }
}
