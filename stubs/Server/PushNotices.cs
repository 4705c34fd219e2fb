// The cloud stand-in's push notices: the maintenance and information notices the app reads at its start
// (given at the stand-in's start or by a test; an information notice may be for one country only).
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace Server
{
    /// <summary>A push notice: type "maintenance" or "information"; CountryId null for every country.</summary>
    public class PushItem
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public int? CountryId { get; set; }
    }

    public partial class CloudServer
    {
        /// <summary>The push notices the service publishes.</summary>
        public List<PushItem> PushItems { get; } = new List<PushItem>();

        public PushItem AddPushItem(string type, string subject, string body, int? countryId = null)
        {
            lock (Sync)
            {
                var item = new PushItem { Id = "push" + (PushItems.Count + 1), Type = type, Subject = subject, Body = body, CountryId = countryId };
                PushItems.Add(item);
                return item;
            }
        }

        private void MapPushNotices(WebApplication app)
        {
            // The notices of a type; with a countryId, an information notice of another country is left out.
            app.MapGet("/api/GetPushItems", (string type, string countryId) =>
            {
                lock (Sync)
                {
                    var items = PushItems.Where(item => item.Type == type
                        && (item.CountryId == null || string.IsNullOrEmpty(countryId) || item.CountryId.ToString() == countryId));
                    return Results.Content(JsonConvert.SerializeObject(items.Select(item => new
                    {
                        _id = item.Id, type = item.Type, subject = item.Subject, body = item.Body, url = "",
                    })), "application/json");
                }
            });
        }
    }
}
