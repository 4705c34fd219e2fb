// The cloud stand-in's adapter firmware service: the firmware it publishes per firmware code, the REST calls that offer
// it (CheckandUpdateACFirmwareV2, GetLatestFirmwareVersionByCode) and the unit's side of an over-the-air upgrade:
// CMD_OTA_UPDATE starts it, and after OtaDuration the unit answers CMD_OTA_COMPLETED and reports its new version.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>A firmware file the service publishes for one firmware code.</summary>
    public class FirmwareRelease
    {
        public string Code { get; set; }
        public string Version { get; set; }
        public string FileName { get; set; }
    }

    public partial class CloudServer
    {
        private readonly HashSet<string> _upgrading = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The latest firmware published for each firmware code.</summary>
        public Dictionary<string, FirmwareRelease> Firmwares { get; } = new Dictionary<string, FirmwareRelease>(StringComparer.OrdinalIgnoreCase);

        /// <summary>How long a unit takes to install a firmware.</summary>
        public TimeSpan OtaDuration { get; set; } = TimeSpan.FromSeconds(1);

        /// <summary>Publishes a firmware version for a firmware code (it replaces the code's earlier one).</summary>
        public FirmwareRelease PublishFirmware(string code, string version)
        {
            lock (Sync)
            {
                var release = new FirmwareRelease { Code = code, Version = version, FileName = "fw_" + code + "_" + version + ".bin" };
                Firmwares[code] = release;
                return release;
            }
        }

        private string FirmwareUrl => BaseUrl + "/firmware/";

        /// <summary>Versions compare number by number ("0.10.00" is newer than "0.9.00").</summary>
        private static int CompareVersions(string a, string b)
        {
            var x = (a ?? "").Split('.');
            var y = (b ?? "").Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                int.TryParse(i < x.Length ? x[i] : "0", out var m);
                int.TryParse(i < y.Length ? y[i] : "0", out var n);
                if (m != n) return m.CompareTo(n);
            }
            return 0;
        }

        /// <summary>The code's published firmware when it is newer than the version.</summary>
        private FirmwareRelease NewerFirmware(string code, string version) =>
            code != null && Firmwares.TryGetValue(code, out var release) && CompareVersions(release.Version, version) > 0 ? release : null;

        /// <summary>"2" while the unit installs, "1" when a newer firmware waits for it, else "0".</summary>
        private string FirmwareStatus(SimulatedAc ac) =>
            _upgrading.Contains(ac.DeviceUniqueId) ? "2" : NewerFirmware(ac.FirmwareCode, ac.FirmwareVersion) != null ? "1" : "0";

        private object FirmwareInfo(FirmwareRelease release) =>
            release == null ? null : new { URL = FirmwareUrl, release.FileName, release.Version };

        private static IResult FirmwareReply(string message, object firmware) =>
            Results.Content(JsonConvert.SerializeObject(new { IsSuccess = firmware != null, Message = message, StatusCode = firmware != null ? "Success" : "NoFirmware", Firmware = firmware }), "application/json");

        /// <summary>The unit takes an upgrade: a file published for its code is installed, any other fails.</summary>
        private void StartOta(SimulatedAc ac, JObject message)
        {
            var url = (string)message["payload"]?["url"];
            var file = (string)message["payload"]?["file"];
            var release = Firmwares.Values.FirstOrDefault(r => SameText(r.Code, ac.FirmwareCode) && r.FileName == file && url == FirmwareUrl);
            _upgrading.Add(ac.DeviceUniqueId);
            Task.Run(async () =>
            {
                await Task.Delay(OtaDuration);
                lock (Sync)
                {
                    if (release != null) ac.FirmwareVersion = release.Version;
                    _upgrading.Remove(ac.DeviceUniqueId);
                }
                CallPhones(ac.UserName, "smmobile", new JObject
                {
                    ["sourceId"] = ac.DeviceUniqueId,
                    ["messageId"] = (string)message["messageId"] ?? "",
                    ["targetId"] = new JArray(),
                    ["cmd"] = "CMD_OTA_COMPLETED",
                    ["payload"] = new JObject { ["url"] = url, ["file"] = file, ["acIds"] = new JArray(ac.DeviceUniqueId), ["status"] = release != null ? "1" : "2" },
                    ["timeStamp"] = DateTime.UtcNow.TimeOfDay.ToString(),
                });
            });
        }

        private void MapFirmware(WebApplication app)
        {
            app.MapPost("/api/AC/CheckandUpdateACFirmwareV2", context => WithFields(context, (user, fields) =>
            {
                var ac = UnitOf(user, fields["ACDeviceUniqueId"]);
                if (ac == null) return FirmwareReply("No such unit.", null);
                var release = NewerFirmware(fields["FirmwareCode"], fields["FirmwareVersion"]);
                return FirmwareReply(release == null ? "The firmware is up to date." : "A newer firmware is available.", FirmwareInfo(release));
            }));
            app.MapGet("/api/AC/GetLatestFirmwareVersionByCode", context => WithUser(context, user =>
            {
                Firmwares.TryGetValue(context.Request.Query["fwCode"].ToString(), out var release);
                return FirmwareReply(release == null ? "No firmware for this code." : "Success", FirmwareInfo(release));
            }));
        }
    }
}
