// Stand-in for the cloud service's weekly schedules ("program settings") of air conditioners and heat pumps: each unit's
// and each group's week as the phones saved it, read back per user; and CMD_SET_SCHEDULE_TO_AC / CMD_SET_SCHEDULE_TO_ESTIA
// through the hub: the service records the week sent to each unit, the unit keeps it, and the schedule switch in the unit's
// state takes the command's status.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>A unit as the schedule read lists it; Switch is the schedule field of its state.</summary>
    public class ScheduleUnit
    {
        public string Id { get; set; }
        public string UniqueId { get; set; }
        public string Name { get; set; }
        public string Model { get; set; }
        public string MeritFeature { get; set; }
        public string State { get; set; }
        public string Switch { get; set; }
    }

    /// <summary>A user's group with its units, for the schedule read.</summary>
    public class ScheduleGroup
    {
        public string GroupId { get; set; }
        public string Name { get; set; }
        public List<ScheduleUnit> Units { get; set; } = new List<ScheduleUnit>();
    }

    public partial class CloudServer
    {
        private static readonly string[] WeekDays = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday" };

        /// <summary>The weeks saved through the service, by unit unique id or group id.</summary>
        public Dictionary<string, JObject> SavedPrograms { get; } = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The scheduler status saved with each unit's week ("01" some program, "00" none), by unique id.</summary>
        public Dictionary<string, string> SavedSchedulerStatus { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The weeks the units hold, as the last schedule command through the hub carried them, by unique id.</summary>
        public Dictionary<string, JObject> UnitPrograms { get; } = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A user's heat-pump groups with their units; the heat pumps' stand-in sets it (none until then).</summary>
        public Func<string, List<ScheduleGroup>> EstiaScheduleGroups { get; set; } = userName => new List<ScheduleGroup>();

        /// <summary>Puts a schedule status into a heat pump's state and reports it (unique id, status); the heat pumps' stand-in sets it.</summary>
        public Action<string, string> EstiaScheduleSwitch { get; set; }

        /// <summary>The user's air-conditioner groups, the all-units group first, with their units.</summary>
        private List<ScheduleGroup> AcScheduleGroups(string userName)
        {
            var all = AllGroup(userName);
            return Groups.Where(g => SameText(g.UserName, userName)).OrderBy(g => g != all).Select(g => new ScheduleGroup
            {
                GroupId = g.GroupId,
                Name = g.Name,
                Units = UnitsOf(userName).Where(ac => ac.GroupId == g.GroupId).Select(ac => new ScheduleUnit
                {
                    Id = ac.Id, UniqueId = ac.DeviceUniqueId, Name = ac.Name, Model = ac.ModelId, MeritFeature = ac.MeritFeature,
                    State = ac.State, Switch = ac.State.Substring(32, 2),
                }).ToList(),
            }).ToList();
        }

        /// <summary>A week with no program on any day.</summary>
        private static JObject EmptyWeek() =>
            new JObject(WeekDays.Select(day => new JProperty(day, new JObject { ["P1"] = "", ["P2"] = "", ["P3"] = "", ["P4"] = "" })));

        /// <summary>The read's ResObj: every group with its saved week and its units with theirs.</summary>
        private object ProgramSettings(CloudUser user, List<ScheduleGroup> groups)
        {
            var timeZone = UserTimeZones.TryGetValue(user.UserName, out var zone) ? zone : "";
            return new
            {
                user.ConsumerId,
                TimeZoneName = timeZone,
                AcGroupProgramSettings = groups.Select(g => new
                {
                    g.GroupId,
                    GroupName = g.Name,
                    user.ConsumerId,
                    ProgramSetting = SavedPrograms.TryGetValue(g.GroupId, out var week) ? week : EmptyWeek(),
                    AcProgramSettingList = g.Units.Select(unit => new
                    {
                        unit.Id,
                        AcId = unit.Id,
                        AcName = unit.Name,
                        AcUniqueId = unit.UniqueId,
                        AcModel = unit.Model,
                        unit.MeritFeature,
                        // The unit's switch as its state reports it; before any, the status saved with its week.
                        SchedulerStatus = unit.Switch == "01" || unit.Switch == "02" ? unit.Switch
                            : SavedSchedulerStatus.TryGetValue(unit.UniqueId, out var status) ? status : "00",
                        ACStateDataForProgram = unit.State,
                        TimeZone = timeZone,
                        user.ConsumerId,
                        ProgramSetting = SavedPrograms.TryGetValue(unit.UniqueId, out var unitWeek) ? unitWeek : EmptyWeek(),
                    }).ToList(),
                }).ToList(),
            };
        }

        /// <summary>Keeps one unit's saved week, when the unit is the user's.</summary>
        private bool SaveUnitProgram(CloudUser user, JObject acProgram)
        {
            var uniqueId = (string)acProgram["AcUniqueId"];
            var known = AcScheduleGroups(user.UserName).Concat(EstiaScheduleGroups(user.UserName)).SelectMany(g => g.Units).Any(u => SameText(u.UniqueId, uniqueId));
            if (!known || !(acProgram["ProgramSetting"] is JObject week)) return false;
            SavedPrograms[uniqueId] = week;
            SavedSchedulerStatus[uniqueId] = (string)acProgram["SchedulerStatus"] ?? "00";
            return true;
        }

        /// <summary>A schedule command reaching the units it names: the week is recorded for each, the status goes into its state.</summary>
        private bool OnScheduleEvent(JObject message)
        {
            var cmd = (string)message["cmd"];
            if (cmd != "CMD_SET_SCHEDULE_TO_AC" && cmd != "CMD_SET_SCHEDULE_TO_ESTIA") return false;
            var week = message["payload"]?["programSetting"] as JObject;
            var status = (string)message["payload"]?["schedulerStatus"];
            if (week == null || status == null || status.Length != 2) return true;
            foreach (var target in message["targetId"]?.Select(t => (string)t).ToList() ?? new List<string>())
            {
                SimulatedAc ac = null;
                lock (Sync)
                {
                    if (cmd == "CMD_SET_SCHEDULE_TO_AC")
                    {
                        if (!AirConditioners.TryGetValue(target, out ac) || !ac.Connected) continue;
                        ac.State = ac.State.Substring(0, 32) + status.ToLowerInvariant() + ac.State.Substring(34);
                    }
                    SavedPrograms[target] = UnitPrograms[target] = week;
                    SavedSchedulerStatus[target] = status;
                }
                if (ac != null) ReportState(ac, (string)message["messageId"]);
                else EstiaScheduleSwitch?.Invoke(target, status);
            }
            return true;
        }

        private void MapSchedules(WebApplication app)
        {
            foreach (var (path, estia) in new[] { ("/api/AC/GetConsumerProgramSettings", false), ("/api/Estia/GetConsumerProgramSettings", true) })
            {
                app.MapGet(path, context => WithUser(context, user =>
                {
                    if (context.Request.Query["consumerId"] != user.ConsumerId) return Fail("InvalidInput", "No such consumer.");
                    return Ok("Success", ProgramSettings(user, estia ? EstiaScheduleGroups(user.UserName) : AcScheduleGroups(user.UserName)));
                }));
            }
            app.MapPost("/api/AC/SaveACProgramSetting", context => WithBody(context, (user, body) =>
                SaveUnitProgram(user, body) ? Ok("The schedule was saved.") : Fail("InvalidInput", "No such unit or no week.")));
            app.MapPost("/api/AC/SaveGroupProgramSetting", async context =>
            {
                var user = Authorize(context);
                if (user == null) { await Unauthorized().ExecuteAsync(context); return; }
                var text = await new System.IO.StreamReader(context.Request.Body).ReadToEndAsync();
                var groups = string.IsNullOrWhiteSpace(text) ? new JArray() : JArray.Parse(text);
                IResult result;
                lock (Sync)
                {
                    var own = AcScheduleGroups(user.UserName).Concat(EstiaScheduleGroups(user.UserName)).Select(g => g.GroupId).ToList();
                    var saved = groups.OfType<JObject>().All(group =>
                    {
                        if (!own.Contains((string)group["GroupId"]) || !(group["ProgramSetting"] is JObject week)) return false;
                        SavedPrograms[(string)group["GroupId"]] = week;
                        return (group["AcProgramSettingList"] as JArray ?? new JArray()).OfType<JObject>().All(ac => SaveUnitProgram(user, ac));
                    });
                    result = saved && groups.Count > 0 ? Ok("The schedules were saved.") : Fail("InvalidInput", "No such group or unit.");
                }
                await result.ExecuteAsync(context);
            });
        }
    }
}
