// The cloud stand-in's air conditioners: simulated units holding the 38-hex state (19 two-character fields; "ff" in a
// command leaves a field as it is), their groups per user, the REST calls of the home screen, and the unit's side of
// the IoT hub: CMD_FCU_TO_AC merges a command into the state and CMD_GET_STATUS asks for it; both are answered with
// CMD_FCU_FROM_AC and the full state, through the direct method "smmobile" on every phone of the unit's user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>A simulated air conditioner with its Wi-Fi adapter.</summary>
    public partial class SimulatedAc
    {
        public string Id { get; set; }
        public string DeviceUniqueId { get; set; }
        public string Name { get; set; }
        public string UserName { get; set; }
        public string GroupId { get; set; }
        public string ModelId { get; set; } = "3";
        public string MeritFeature { get; set; } = "ff03";
        public string FirmwareCode { get; set; } = "0001";
        public string FirmwareVersion { get; set; } = "0.1.00";
        public bool Connected { get; set; } = true;
        /// <summary>Off, cool, 24 °C, fan auto, swing stopped, 100 %, no merit, pure off, 25 °C in, 30 °C out, no error,
        /// no timer, self-clean off, LED on, scheduler off.</summary>
        public string State { get; set; } = "314218413164001019" + "1e00000000100102ffff";

        /// <summary>The set temperature (hex) the unit keeps for each mode, by the mode's code; a mode chosen
        /// without a temperature takes its own.</summary>
        public Dictionary<string, string> ModeTemperatures { get; } = new[] { "41", "42", "43", "44", "45" }.ToDictionary(m => m, m => "18");

        /// <summary>Takes each field of a command that is not "ff".</summary>
        public void Merge(string command)
        {
            Settle();
            var state = State.ToCharArray();
            for (int i = 0; i + 1 < command.Length && i + 1 < state.Length; i += 2)
            {
                if (!IsUnchanged(command.Substring(i, 2)))
                {
                    state[i] = char.ToLowerInvariant(command[i]);
                    state[i + 1] = char.ToLowerInvariant(command[i + 1]);
                }
            }
            State = new string(state);
            var mode = State.Substring(2, 2);
            if (command.Length >= 6 && IsUnchanged(command.Substring(4, 2)) && !IsUnchanged(command.Substring(2, 2)) && ModeTemperatures.TryGetValue(mode, out var kept))
            {
                State = State.Substring(0, 4) + kept + State.Substring(6);
            }
            ModeTemperatures[mode] = State.Substring(4, 2);
        }

        private static bool IsUnchanged(string field) => string.Equals(field, "ff", StringComparison.OrdinalIgnoreCase);

        /// <summary>The modes' set temperatures as the REST state reads report them.</summary>
        public List<object> ModeValues() => ModeTemperatures.Select(p => (object)new { Mode = int.Parse(p.Key), Temp = p.Value }).ToList();

        public bool IsOn => State.StartsWith("30");
    }

    /// <summary>A user's group of units.</summary>
    public class AcGroup
    {
        public string GroupId { get; set; }
        public string Name { get; set; }
        public string UserName { get; set; }
    }

    public partial class CloudServer
    {
        private int _nextAcId = 101;

        /// <summary>The name of every user's all-units group, as the app compares it.</summary>
        public const string AllGroupName = "All";

        /// <summary>Simulated units by device unique id.</summary>
        public Dictionary<string, SimulatedAc> AirConditioners { get; } = new Dictionary<string, SimulatedAc>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The users' groups, their all-units group included.</summary>
        public List<AcGroup> Groups { get; } = new List<AcGroup>();

        /// <summary>A new simulated unit that belongs to the user (what the add-unit flow does).</summary>
        public SimulatedAc AddAirConditioner(string userName, string name)
        {
            lock (Sync)
            {
                var ac = new SimulatedAc
                {
                    Id = (_nextAcId++).ToString(),
                    DeviceUniqueId = "ac" + Convert.ToHexString(RandomNumberGenerator.GetBytes(6)).ToLowerInvariant(),
                    Name = name,
                    UserName = userName,
                };
                ac.GroupId = AllGroup(userName).GroupId;
                AirConditioners[ac.DeviceUniqueId] = ac;
                return ac;
            }
        }

        private AcGroup AllGroup(string userName)
        {
            var all = Groups.FirstOrDefault(g => g.Name == AllGroupName && SameText(g.UserName, userName));
            if (all == null)
            {
                all = new AcGroup { GroupId = Guid.NewGuid().ToString(), Name = AllGroupName, UserName = userName };
                Groups.Add(all);
            }
            return all;
        }

        private List<SimulatedAc> UnitsOf(string userName) =>
            AirConditioners.Values.Where(ac => SameText(ac.UserName, userName)).OrderBy(ac => int.Parse(ac.Id)).ToList();

        private SimulatedAc UnitOf(CloudUser user, string idOrUniqueId) =>
            UnitsOf(user.UserName).FirstOrDefault(ac => ac.Id == idOrUniqueId || SameText(ac.DeviceUniqueId, idOrUniqueId)) ?? EstiaOf(user, idOrUniqueId);

        private object AcRow(SimulatedAc ac) => new
        {
            ac.Id,
            ac.DeviceUniqueId,
            ac.Name,
            ACModelId = ac.ModelId,
            ac.MeritFeature,
            AdapterType = "0",
            ac.FirmwareCode,
            ac.FirmwareVersion,
            FirmwareUpgradeStatus = FirmwareStatus(ac),
            ACStateData = ac.State,
            On = ac.IsOn ? 1 : 0,
            ModeValues = ac.ModeValues(),
        };

        private object AcState(SimulatedAc ac) => new
        {
            Id = Guid.NewGuid(),
            ACId = ac.Id,
            ACDeviceUniqueId = ac.DeviceUniqueId,
            ACStateData = ac.State,
            OnOff = ac.IsOn ? 1 : 0,
            AdapterType = "0",
            ac.FirmwareCode,
            ac.FirmwareVersion,
            FirmwareUpgradeStatus = FirmwareStatus(ac),
            ac.MeritFeature,
            Model = ac.ModelId,
            Led = ac.State.Substring(30, 2),
            modeValues = ac.ModeValues(),
            URL = NewerFirmware(ac.FirmwareCode, ac.FirmwareVersion) != null ? FirmwareUrl : null,
            File = NewerFirmware(ac.FirmwareCode, ac.FirmwareVersion)?.FileName,
            NewFirmwareVersion = NewerFirmware(ac.FirmwareCode, ac.FirmwareVersion)?.Version,
            VersionInfo = ac.FirmwareCode + "-" + ac.FirmwareVersion,
            UpdatedDate = DateTime.UtcNow,
        };

        /// <summary>A phone's event: commands to the units it names.</summary>
        private void OnDeviceEvent(string phoneId, JObject message)
        {
            if (OnScheduleEvent(message)) return;
            var cmd = (string)message["cmd"];
            if (OnEstiaEvent(message)) return;
            var targets = message["targetId"]?.Select(t => (string)t).ToList() ?? new List<string>();
            foreach (var target in targets)
            {
                SimulatedAc ac;
                lock (Sync)
                {
                    if (!AirConditioners.TryGetValue(target, out ac) || !ac.Connected) continue;
                    if (cmd == "CMD_FCU_TO_AC")
                    {
                        var data = (string)message["payload"]?["data"];
                        if (string.IsNullOrEmpty(data) || data.Length != 38) continue;
                        ac.Merge(data);
                    }
                    else if (cmd == "CMD_OTA_UPDATE")
                    {
                        StartOta(ac, message);
                        continue;
                    }
                    else if (cmd != "CMD_GET_STATUS")
                    {
                        continue;
                    }
                }
                ReportState(ac, (string)message["messageId"]);
            }
        }

        /// <summary>The unit's reply: its full state to every phone of its user.</summary>
        private void ReportState(SimulatedAc ac, string messageId)
        {
            var reply = new JObject
            {
                ["sourceId"] = ac.DeviceUniqueId,
                ["messageId"] = messageId ?? "",
                ["targetId"] = new JArray(),
                ["cmd"] = "CMD_FCU_FROM_AC",
                ["payload"] = new JObject { ["data"] = ac.State },
                ["timeStamp"] = DateTime.UtcNow.TimeOfDay.ToString(),
            };
            CallPhones(ac.UserName, "smmobile", reply);
        }

        private void MapAirConditioners(WebApplication app)
        {
            app.MapGet("/api/AC/GetConsumerACMapping", context => WithUser(context, user =>
            {
                var all = AllGroup(user.UserName);
                var groups = Groups.Where(g => SameText(g.UserName, user.UserName)).OrderBy(g => g != all).ToList();
                return Ok("Success", groups.Select(g => new
                {
                    g.GroupId,
                    GroupName = g.Name,
                    TimeZone = TimeZoneOf(user.UserName),
                    user.ConsumerId,
                    user.ConsumerMasterId,
                    ACList = UnitsOf(user.UserName).Where(ac => ac.GroupId == g.GroupId).Select(AcRow).ToList(),
                }).ToList());
            }));
            app.MapGet("/api/AC/GetConsumerACMappingCount", context => WithUser(context, user =>
            {
                int count = UnitsOf(user.UserName).Count, estias = EstiasOf(user.UserName).Count;
                return Ok("Success", new { TotalCount = count + estias, TotalAC = count, TotalEstia = estias });
            }));
            app.MapGet("/api/AC/GetCurrentACStateByUniqueDeviceId", context => WithUser(context, user =>
            {
                var ac = UnitOf(user, context.Request.Query["ACDeviceUniqueId"]);
                return ac == null ? Fail("InvalidInput", "No such unit.") : Ok("Success", AcState(ac));
            }));
            app.MapGet("/api/AC/GetCurrentACState", context => WithUser(context, user =>
            {
                var ac = UnitOf(user, context.Request.Query["ACId"]);
                return ac == null ? Fail("InvalidInput", "No such unit.") : Ok("Success", AcState(ac));
            }));
            app.MapPost("/api/AC/GetAllDeviceState", async context =>
            {
                var body = await new System.IO.StreamReader(context.Request.Body).ReadToEndAsync();
                var ids = string.IsNullOrWhiteSpace(body) ? new List<string>() : JArray.Parse(body).Select(t => (string)t).ToList();
                object states;
                lock (Sync)
                    states = ids.Select(id => new
                    {
                        DeviceId = id,
                        ConnectionState = (AirConditioners.TryGetValue(id, out var ac) ? ac : EstiaUnits.GetValueOrDefault(id))?.Connected == true ? "Connected" : "Disconnected",
                    }).ToList();
                await Ok("Success", states).ExecuteAsync(context);
            });
            app.MapPost("/api/AC/UpdateACName", context => WithFields(context, (user, fields) =>
            {
                var ac = UnitOf(user, fields["Id"]);
                if (ac == null || string.IsNullOrWhiteSpace(fields["Name"])) return Fail("InvalidInput", "No such unit or no name.");
                ac.Name = fields["Name"].Trim();
                return Ok("The unit was renamed.");
            }));
            app.MapPost("/api/AC/DeleteACByIdorDeviceUniqueId", context => WithFields(context, (user, fields) =>
            {
                var ac = UnitOf(user, fields["DeviceUniqueId"]) ?? UnitOf(user, fields["ACId"]);
                if (ac == null) return Fail("InvalidInput", "No such unit.");
                ac.UserName = null;
                ac.GroupId = null;
                return Ok("The unit was deleted.");
            }));
            app.MapPost("/api/AC/AddGroup", context => WithFields(context, (user, fields) =>
            {
                var name = fields["Name"]?.Trim();
                if (string.IsNullOrEmpty(name)) return Fail("InvalidInput", "The group needs a name.");
                AllGroup(user.UserName);
                if (Groups.Any(g => SameText(g.UserName, user.UserName) && SameText(g.Name, name)))
                    return Fail("GroupNameExists", "A group with this name already exists.");
                var group = new AcGroup { GroupId = Guid.NewGuid().ToString(), Name = name, UserName = user.UserName };
                Groups.Add(group);
                return Ok("The group was added.", group.GroupId);
            }));
            app.MapPost("/api/AC/RenameGroup", context => WithFields(context, (user, fields) =>
            {
                var group = Groups.FirstOrDefault(g => g.GroupId == fields["Id"] && SameText(g.UserName, user.UserName) && g.Name != AllGroupName);
                var name = fields["Name"]?.Trim();
                if (group == null || string.IsNullOrEmpty(name)) return Fail("InvalidInput", "No such group or no name.");
                group.Name = name;
                return Ok("The group was renamed.");
            }));
            app.MapPost("/api/AC/AddandRemoveGroupACMapping", context => WithBody(context, (user, body) =>
            {
                var group = Groups.FirstOrDefault(g => g.GroupId == (string)body["GroupId"] && SameText(g.UserName, user.UserName));
                if (group == null) return Fail("InvalidInput", "No such group.");
                var chosen = body["ACIdList"]?.Select(t => (string)t).ToList() ?? new List<string>();
                var all = AllGroup(user.UserName);
                foreach (var ac in UnitsOf(user.UserName))
                {
                    if (chosen.Contains(ac.Id)) ac.GroupId = group.GroupId;
                    else if (ac.GroupId == group.GroupId) ac.GroupId = all.GroupId;
                }
                return Ok("The group's units were changed.");
            }));
            app.MapPost("/api/AC/DeleteGroup", context => WithBody(context, (user, body) =>
            {
                var ids = body["GroupIdList"]?.Select(t => (string)t).ToList() ?? new List<string>();
                var all = AllGroup(user.UserName);
                foreach (var ac in UnitsOf(user.UserName).Where(ac => ids.Contains(ac.GroupId))) ac.GroupId = all.GroupId;
                Groups.RemoveAll(g => ids.Contains(g.GroupId) && g != all && SameText(g.UserName, user.UserName));
                return Ok("The groups were deleted.");
            }));
        }

        /// <summary>Runs a request of a signed-in user under the lock; 401 without a valid token.</summary>
        private System.Threading.Tasks.Task WithUser(HttpContext context, Func<CloudUser, IResult> handle)
        {
            var user = Authorize(context);
            if (user == null) return Unauthorized().ExecuteAsync(context);
            IResult result;
            lock (Sync) result = handle(user);
            return result.ExecuteAsync(context);
        }

        private async System.Threading.Tasks.Task WithFields(HttpContext context, Func<CloudUser, RequestFields, IResult> handle)
        {
            var user = Authorize(context);
            if (user == null) { await Unauthorized().ExecuteAsync(context); return; }
            var fields = await ReadFields(context);
            IResult result;
            lock (Sync) result = handle(user, fields);
            await result.ExecuteAsync(context);
        }

        private async System.Threading.Tasks.Task WithBody(HttpContext context, Func<CloudUser, JObject, IResult> handle)
        {
            var user = Authorize(context);
            if (user == null) { await Unauthorized().ExecuteAsync(context); return; }
            var text = await new System.IO.StreamReader(context.Request.Body).ReadToEndAsync();
            var body = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
            IResult result;
            lock (Sync) result = handle(user, body);
            await result.ExecuteAsync(context);
        }
    }
}
