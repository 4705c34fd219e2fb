// The cloud stand-in's consumer settings (the time zones it knows and each user's choice) and its messages (CMS items
// per country, given at the stand-in's start or by a test; each links to a page under /content/).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    /// <summary>A message the service publishes for a country: "News" or "Promotion".</summary>
    public class CmsItem
    {
        public string Id { get; set; }
        public int CountryId { get; set; }
        public string Title { get; set; }
        public string ContentType { get; set; }
    }

    public partial class CloudServer
    {
        /// <summary>The time zones the service offers (id, display name, offset).</summary>
        public List<(string Id, string DisplayName, string Offset)> TimeZones { get; } = new List<(string, string, string)>
        {
            ("GMT Standard Time", "(UTC+00:00) Dublin, Edinburgh, Lisbon, London", "+00:00"),
            ("W. Europe Standard Time", "(UTC+01:00) Amsterdam, Berlin, Bern, Rome, Stockholm, Vienna", "+01:00"),
            ("Romance Standard Time", "(UTC+01:00) Brussels, Copenhagen, Madrid, Paris", "+01:00"),
            ("Central European Standard Time", "(UTC+01:00) Sarajevo, Skopje, Warsaw, Zagreb", "+01:00"),
            ("GTB Standard Time", "(UTC+02:00) Athens, Bucharest", "+02:00"),
            ("FLE Standard Time", "(UTC+02:00) Helsinki, Kyiv, Riga, Sofia, Tallinn, Vilnius", "+02:00"),
        };

        /// <summary>Each user's chosen time zone id, by user name.</summary>
        public Dictionary<string, string> UserTimeZones { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The messages the service publishes.</summary>
        public List<CmsItem> CmsItems { get; } = new List<CmsItem>();

        public CmsItem AddMessage(int countryId, string contentType, string title)
        {
            lock (Sync)
            {
                var item = new CmsItem { Id = (CmsItems.Count + 1).ToString(), CountryId = countryId, ContentType = contentType, Title = title };
                CmsItems.Add(item);
                return item;
            }
        }

        private void MapSettingsAndMessages(WebApplication app)
        {
            app.MapGet("/api/Consumer/GetConsumerSetting", context => WithUser(context, user =>
            {
                var chosen = UserTimeZones.TryGetValue(user.UserName, out var id) ? id : TimeZones[1].Id;
                return Ok("Success", new
                {
                    TimeZoneDetails = TimeZones.Select(zone => new
                    {
                        zone.Id,
                        Name = zone.Id,
                        zone.DisplayName,
                        zone.Offset,
                        IsSelected = zone.Id == chosen,
                    }).ToList(),
                });
            }));
            app.MapPost("/api/Consumer/SaveConsumerSettings", context => WithFields(context, (user, fields) =>
            {
                var id = fields["TimeZoneId"];
                if (!TimeZones.Any(zone => zone.Id == id)) return Fail("InvalidInput", "Unknown time zone.");
                UserTimeZones[user.UserName] = id;
                return Ok("The time zone was saved.");
            }));
            app.MapGet("/api/CMS/GetCmsItems", context => WithUser(context, user => Messages(context.Request.Query["countryId"])));
            app.MapGet("/api/CMS/GetCmsItemsByCountryId", context => WithUser(context, user => Messages(context.Request.Query["countryId"])));
            Microsoft.AspNetCore.Http.IResult Messages(string countryId) =>
                Ok("Success", CmsItems.Where(item => item.CountryId.ToString() == countryId).Select(item => new
                {
                    item.Id,
                    item.Title,
                    Url = BaseUrl + "/content/messages/" + item.Id + ".pdf",
                    item.ContentType,
                }).ToList());
        }
    }
}
