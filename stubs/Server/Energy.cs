// The cloud stand-in's energy metering: each simulated unit adds up its energy by the UTC hour while it is on, at a
// power set by its power selection; GetGroupACEnergyConsumption sums the hours per day/week/month/year bucket in the
// request's time zone, ExportACEnergyData records the e-mail it would send, ClearACEnergyData and the IoT command
// CMD_ENERGY_CLEAR_TO_AC (answered with CMD_ENERGY_CLEAR_FROM_AC) drop a unit's readings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Server
{
    public partial class SimulatedAc
    {
        private DateTime _meteredUntil = DateTime.UtcNow;

        /// <summary>The unit's draw at 100 % power selection, in watts.</summary>
        public double RatedWatts { get; set; } = 1000;

        /// <summary>Energy used per UTC hour (the hour's start), in Wh.</summary>
        public SortedDictionary<DateTime, double> EnergyWh { get; } = new SortedDictionary<DateTime, double>();

        /// <summary>The draw now: the power selection field ("64" 100 %, "65" 75 %, "66" 50 %) of the rated power.</summary>
        public double Watts => RatedWatts * (State.Substring(10, 2) == "66" ? 0.5 : State.Substring(10, 2) == "65" ? 0.75 : 1.0);

        /// <summary>Adds the energy of running at the present draw from one UTC time to another, hour by hour.</summary>
        public void Run(DateTime fromUtc, DateTime toUtc)
        {
            for (var t = fromUtc; t < toUtc;)
            {
                var hour = new DateTime(t.Year, t.Month, t.Day, t.Hour, 0, 0, DateTimeKind.Utc);
                var end = hour.AddHours(1) < toUtc ? hour.AddHours(1) : toUtc;
                EnergyWh[hour] = EnergyWh.GetValueOrDefault(hour) + Watts * (end - t).TotalHours;
                t = end;
            }
        }

        /// <summary>Meters the time since the last reading at the state the unit had (called before it changes).</summary>
        public void Settle()
        {
            var now = DateTime.UtcNow;
            if (IsOn && _meteredUntil < now) Run(_meteredUntil, now);
            _meteredUntil = now;
        }
    }

    public partial class CloudServer
    {
        /// <summary>Makes a unit run at its present power selection for a period of the past (or now).</summary>
        public void RunAirConditioner(SimulatedAc ac, DateTime fromUtc, TimeSpan length)
        {
            lock (Sync) ac.Run(fromUtc.ToUniversalTime(), fromUtc.ToUniversalTime() + length);
        }

        /// <summary>The user's time zone id, as the settings hold it.</summary>
        private string TimeZoneOf(string userName) => UserTimeZones.TryGetValue(userName ?? "", out var id) ? id : TimeZones[1].Id;

        /// <summary>The standard offset of a time zone id: the service's own list, else the system's, else none.</summary>
        private TimeSpan OffsetOf(string timeZoneId)
        {
            var listed = TimeZones.FirstOrDefault(zone => zone.Id == timeZoneId);
            if (listed.Id != null) return TimeSpan.Parse(listed.Offset.TrimStart('+'), CultureInfo.InvariantCulture);
            try { return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId).BaseUtcOffset; }
            catch (Exception) { return TimeSpan.Zero; }
        }

        /// <summary>A unit's energy in the request's buckets (label, Wh): hours of a day, days of a week or month, months of a year.</summary>
        private List<(string Time, double Energy)> Buckets(SimulatedAc ac, JObject request)
        {
            var offset = OffsetOf((string)request["Timezone"]);
            var from = ParseUtc((string)request["FromUtcTime"]);
            var to = ParseUtc((string)request["ToUtcTime"]);
            Func<DateTime, DateTime> step;
            Func<DateTime, string> label;
            switch ((string)request["Type"])
            {
                case "EnergyWeek":
                    step = t => t.AddDays(1);
                    label = t => CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedDayName(t.DayOfWeek);
                    break;
                case "EnergyMonth":
                    step = t => t.AddDays(1);
                    label = t => t.Day.ToString(CultureInfo.InvariantCulture);
                    break;
                case "EnergyYear":
                    step = t => t.AddMonths(1);
                    label = t => CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(t.Month);
                    break;
                default:
                    step = t => t.AddHours(1);
                    label = t => t.Hour.ToString("00", CultureInfo.InvariantCulture);
                    break;
            }
            var sums = new Dictionary<string, double>();
            var labels = new List<string>();
            for (var t = from + offset; t <= to + offset && labels.Count < 400; t = step(t))
            {
                labels.Add(label(t));
                sums[label(t)] = 0;
            }
            ac.Settle();
            foreach (var reading in ac.EnergyWh.Where(r => r.Key >= from && r.Key <= to))
            {
                var key = label(reading.Key + offset);
                if (sums.ContainsKey(key)) sums[key] += reading.Value;
            }
            return labels.Select(l => (l, Math.Round(sums[l], 3))).ToList();
        }

        private static DateTime ParseUtc(string text) =>
            DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);

        /// <summary>The request's units that belong to the user.</summary>
        private List<SimulatedAc> RequestedUnits(CloudUser user, JObject request) =>
            (request["ACDeviceUniqueIdList"]?.Select(t => (string)t) ?? Enumerable.Empty<string>())
                .Select(id => UnitOf(user, id)).Where(ac => ac != null && ac.DeviceUniqueId != null).Distinct().ToList();

        /// <summary>A phone's CMD_ENERGY_CLEAR_TO_AC: each named unit drops its readings and answers CMD_ENERGY_CLEAR_FROM_AC.</summary>
        private void OnEnergyEvent(JObject message)
        {
            if ((string)message["cmd"] != "CMD_ENERGY_CLEAR_TO_AC") return;
            foreach (var target in message["targetId"]?.Select(t => (string)t) ?? Enumerable.Empty<string>())
            {
                SimulatedAc ac;
                lock (Sync)
                {
                    if (!AirConditioners.TryGetValue(target, out ac) || !ac.Connected) continue;
                    ac.Settle();
                    ac.EnergyWh.Clear();
                }
                CallPhones(ac.UserName, "smmobile", new JObject
                {
                    ["sourceId"] = ac.DeviceUniqueId,
                    ["messageId"] = (string)message["messageId"] ?? "",
                    ["targetId"] = new JArray(),
                    ["cmd"] = "CMD_ENERGY_CLEAR_FROM_AC",
                    ["payload"] = new JObject { ["command"] = (string)message["payload"]?["command"] },
                    ["timeStamp"] = DateTime.UtcNow.TimeOfDay.ToString(),
                });
            }
        }

        private void MapEnergy(WebApplication app)
        {
            app.MapPost("/api/AC/GetGroupACEnergyConsumption", context => WithBody(context, (user, body) =>
                Ok("Success", RequestedUnits(user, body).Select(ac => new
                {
                    ACDeviceUniqueId = ac.DeviceUniqueId,
                    EnergyConsumption = Buckets(ac, body).Select(b => new { b.Time, b.Energy }).ToList(),
                }).ToList())));
            app.MapPost("/api/AC/ExportACEnergyData", context => WithBody(context, (user, body) =>
            {
                var email = ((string)body["Email"])?.Trim();
                var units = RequestedUnits(user, body);
                if (email == null || !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
                    return Reply(false, "Not an e-mail address.", "InvalidInput", null, StatusCodes.Status400BadRequest);
                if (units.Count == 0) return Reply(false, "No units to export.", "InvalidInput", null, StatusCodes.Status400BadRequest);
                var text = new StringBuilder();
                text.AppendLine($"Energy ({body["Type"]}) from {body["FromUtcTime"]} to {body["ToUtcTime"]}, {body["Timezone"]}, kWh");
                foreach (var ac in units)
                {
                    text.AppendLine(ac.Name + ": " + string.Join(", ", Buckets(ac, body).Select(b => b.Time + "=" + (b.Energy / 1000).ToString("0.00", CultureInfo.InvariantCulture))));
                }
                SentMails.Add((email, text.ToString()));
                Log?.WriteLine("MAIL to " + email + ":\n" + text);
                return Ok("The energy data was sent.");
            }));
            app.MapPost("/api/AC/ClearACEnergyData", context => WithBody(context, (user, body) =>
            {
                var from = ParseUtc((string)body["FromUtcTime"]);
                var to = ParseUtc((string)body["ToUtcTime"]);
                foreach (var ac in RequestedUnits(user, body))
                {
                    ac.Settle();
                    foreach (var hour in ac.EnergyWh.Keys.Where(h => h >= from && h <= to).ToList()) ac.EnergyWh.Remove(hour);
                }
                return Ok("The energy data was cleared.");
            }));
        }
    }
}
