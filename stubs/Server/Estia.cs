// The cloud stand-in's Estia heat pumps: simulated units holding the 72-hex state (36 two-character fields), the REST
// calls of the Estia tab and pages, and the unit's side of the IoT hub: CMD_HDU_TO_ESTIA (28 hex, 14 fields; "ff" leaves
// a field as it is) changes the state and CMD_GET_STATUS_ESTIA asks for it; both are answered with CMD_HDU_FROM_ESTIA
// and the full state, through the direct method "smmobile" on every phone of the unit's user.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>A simulated Estia heat pump with its Wi-Fi adapter; Id, name, owner and group as an air conditioner's.</summary>
    public class SimulatedEstia : SimulatedAc
    {
        /// <summary>Parts present: 01 hot water, 02 zone 1, 04 zone 2.</summary>
        public string Control { get; set; } = "07";
        /// <summary>80 = room-air control (else water); 01/02 the heat and cool buttons.</summary>
        public string WaterRoom { get; set; } = "03";

        /// <summary>Set-point limits in °C: hot water, zone 1/2 water heat, water cool, room heat, room cool.</summary>
        public int[] Limits { get; set; } = { 40, 65, 20, 55, 20, 55, 7, 25, 20, 55, 7, 25 };

        public SimulatedEstia()
        {
            MeritFeature = "3f";
            // Hot water on at 55 °C, zones 1 and 2 on in heat at 45 and 35 °C, auto off, no function, no lock, sensors
            // (room 20, TWI 33, TWO 40, THO 40, TO 10, TFI 28 °C), LED unknown, schedule off, no error, latest set points
            // (hot water 55, zone 1/2 water heat 45/35, water cool 18, room heat 21, room cool 25 °C).
            State = "0c8e0001" + "03027a7a010000" + "03026666000000" + "0000" + "587280804468" + "ff020000" + "8e7a66444a52";
        }

        public string Field(int number) => State.Substring((number - 1) * 2, 2);

        void Set(int number, string value) => State = State.Substring(0, (number - 1) * 2) + value.ToLowerInvariant() + State.Substring(number * 2);

        static int Byte(string field) => Convert.ToInt32(field, 16);

        bool RoomAir => (Byte(WaterRoom) & 0x80) != 0;

        /// <summary>Cool when bit 0 of the zone's mode is set, else heat.</summary>
        bool Cooling(int modeField) => (Byte(Field(modeField)) & 0x01) != 0;

        /// <summary>Applies the command's fields that are not "ff" to the state, the way the adapter does.</summary>
        public void Apply(string command)
        {
            string Cmd(int number) => command.Substring((number - 1) * 2, 2).ToLowerInvariant();
            bool Given(int number) => Cmd(number) != "ff";
            if (Given(1)) Set(1, Cmd(1));
            if (Given(2)) { Set(2, Cmd(2)); Set(31, Cmd(2)); }
            if (Given(3)) { Set(5, Cmd(3)); Set(12, Cmd(3)); }
            if (Given(4)) { Set(6, Cmd(4)); Set(13, Cmd(4)); }
            // A zone takes the temperature meant for its mode and control type; the latest slot of that kind keeps it.
            (int Cmd, int Latest, bool Cool, bool Room, int Zone)[] temps =
            {
                (5, 32, false, false, 1), (6, 33, false, false, 2), (7, 34, true, false, 0), (8, 35, false, true, 0), (9, 36, true, true, 0),
            };
            foreach (var t in temps.Where(t => Given(t.Cmd)))
            {
                Set(t.Latest, Cmd(t.Cmd));
                if (t.Room != RoomAir) continue;
                if (t.Zone != 2 && Cooling(6) == t.Cool) Set(7, Cmd(t.Cmd));
                if (t.Zone != 1 && Cooling(13) == t.Cool) Set(14, Cmd(t.Cmd));
            }
            if (Given(10))
            {
                // Bit 0 is the zones' auto switch; the other bits are the functions.
                var merit = Byte(Cmd(10));
                Set(19, (merit & ~0x01).ToString("x2"));
                Set(11, (merit & 0x01).ToString("x2"));
                Set(18, (merit & 0x01).ToString("x2"));
            }
            if (Given(11)) Set(27, Cmd(11));
            if (Given(12)) Set(28, Cmd(12));
            if (Given(13)) Set(29, Cmd(13));
            if (Given(14)) Set(30, Cmd(14));
        }
    }

    public partial class CloudServer
    {
        /// <summary>Simulated heat pumps by device unique id.</summary>
        public Dictionary<string, SimulatedEstia> EstiaUnits { get; } = new Dictionary<string, SimulatedEstia>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A new simulated heat pump that belongs to the user (what the add-unit flow does).</summary>
        public SimulatedEstia AddEstia(string userName, string name)
        {
            lock (Sync)
            {
                var estia = new SimulatedEstia
                {
                    Id = (_nextAcId++).ToString(),
                    DeviceUniqueId = "es" + Convert.ToHexString(RandomNumberGenerator.GetBytes(6)).ToLowerInvariant(),
                    Name = name,
                    UserName = userName,
                    GroupId = AllGroup(userName).GroupId,
                };
                EstiaUnits[estia.DeviceUniqueId] = estia;
                return estia;
            }
        }

        private List<SimulatedEstia> EstiasOf(string userName) =>
            EstiaUnits.Values.Where(e => SameText(e.UserName, userName)).OrderBy(e => int.Parse(e.Id)).ToList();

        private SimulatedEstia EstiaOf(CloudUser user, string idOrUniqueId) =>
            EstiasOf(user.UserName).FirstOrDefault(e => e.Id == idOrUniqueId || SameText(e.DeviceUniqueId, idOrUniqueId));

        /// <summary>The unit's capabilities and limits (set-point bytes, °C×2+32), as the mapping and the state give them.</summary>
        private static Dictionary<string, object> EstiaFields(SimulatedEstia e)
        {
            var names = new[]
            {
                "DHW_min", "DHW_max", "Zone1_wt_heat_min", "Zone1_wt_heat_max", "Zone2_wt_heat_min", "Zone2_wt_heat_max",
                "Zone1_2_wt_cool_min", "Zone1_2_wt_cool_max", "Zone1_2_rt_heat_min", "Zone1_2_rt_heat_max", "Zone1_2_rt_cool_min", "Zone1_2_rt_cool_max",
            };
            var fields = new Dictionary<string, object>
            {
                ["ACStateData"] = e.State, ["Control"] = e.Control, ["WaterRoom"] = e.WaterRoom, ["AdapterType"] = "0",
                ["FirmwareCode"] = e.FirmwareCode, ["FirmwareVersion"] = e.FirmwareVersion, ["FirmwareUpgradeStatus"] = "1",
            };
            for (int i = 0; i < names.Length; i++) fields[names[i]] = (e.Limits[i] * 2 + 32).ToString("x2");
            return fields;
        }

        private static Dictionary<string, object> EstiaSensors(SimulatedEstia e) => new Dictionary<string, object>
        {
            ["ACDeviceUniqueId"] = e.DeviceUniqueId, ["RoomWater_temp"] = e.Field(21), ["TWI_Temp"] = e.Field(22),
            ["TWO_Temp"] = e.Field(23), ["THO_Temp"] = e.Field(24), ["TO_Temp"] = e.Field(25), ["TFI_Temp"] = e.Field(26),
        };

        /// <summary>A phone's event for heat pumps; false when it is not one.</summary>
        private bool OnEstiaEvent(JObject message)
        {
            var cmd = (string)message["cmd"];
            if (cmd != "CMD_HDU_TO_ESTIA" && cmd != "CMD_GET_STATUS_ESTIA") return false;
            foreach (var target in message["targetId"]?.Select(t => (string)t) ?? Enumerable.Empty<string>())
            {
                SimulatedEstia estia;
                lock (Sync)
                {
                    if (!EstiaUnits.TryGetValue(target, out estia) || !estia.Connected) continue;
                    if (cmd == "CMD_HDU_TO_ESTIA")
                    {
                        var data = (string)message["payload"]?["data"];
                        if (string.IsNullOrEmpty(data) || data.Length != 28) continue;
                        estia.Apply(data);
                    }
                }
                ReportEstia(estia, (string)message["messageId"] ?? "");
            }
            return true;
        }

        /// <summary>The unit's report: its full state to every phone of its user, under the id of the phone's command it
        /// answers, or under an id of its own for a change made at the unit.</summary>
        public void ReportEstia(SimulatedEstia estia, string messageId = null)
        {
            string state;
            lock (Sync) state = estia.State;
            var reply = new JObject
            {
                ["sourceId"] = estia.DeviceUniqueId,
                ["messageId"] = messageId ?? "HD_" + estia.DeviceUniqueId + "-" + DateTime.UtcNow.Ticks,
                ["targetId"] = new JArray(),
                ["cmd"] = "CMD_HDU_FROM_ESTIA",
                ["payload"] = new JObject { ["data"] = state },
                ["timeStamp"] = DateTime.UtcNow.TimeOfDay.ToString(),
            };
            CallPhones(estia.UserName, "smmobile", reply);
        }

        private void MapEstia(WebApplication app)
        {
            // The weekly schedules list the heat pumps as the mapping groups them; a schedule command's status goes into field 28.
            EstiaScheduleGroups = userName =>
            {
                var all = AllGroup(userName);
                var estias = EstiasOf(userName);
                return Groups.Where(g => g == all || (SameText(g.UserName, userName) && estias.Any(e => e.GroupId == g.GroupId)))
                    .OrderBy(g => g != all).Select(g => new ScheduleGroup
                    {
                        GroupId = g.GroupId,
                        Name = g.Name,
                        Units = estias.Where(e => e.GroupId == g.GroupId).Select(e => new ScheduleUnit
                        {
                            Id = e.Id, UniqueId = e.DeviceUniqueId, Name = e.Name, Model = e.ModelId, MeritFeature = e.MeritFeature,
                            State = e.State, Switch = e.Field(28),
                        }).ToList(),
                    }).ToList();
            };
            EstiaScheduleSwitch = (uniqueId, status) =>
            {
                SimulatedEstia estia;
                lock (Sync)
                {
                    if (!EstiaUnits.TryGetValue(uniqueId, out estia) || !estia.Connected) return;
                    estia.Apply(new string('f', 22) + status + "ffff");
                }
                ReportEstia(estia);
            };
            app.MapGet("/api/Estia/GetConsumerEstiaMapping", context => WithUser(context, user =>
            {
                var all = AllGroup(user.UserName);
                var estias = EstiasOf(user.UserName);
                var groups = Groups.Where(g => g == all || (SameText(g.UserName, user.UserName) && estias.Any(e => e.GroupId == g.GroupId)))
                    .OrderBy(g => g != all).ToList();
                return Ok("Success", groups.Select(g => new
                {
                    g.GroupId,
                    GroupName = g.Name,
                    TimeZone = "",
                    user.ConsumerId,
                    user.ConsumerMasterId,
                    ACList = estias.Where(e => e.GroupId == g.GroupId).Select(e =>
                    {
                        var row = EstiaFields(e);
                        row["Id"] = e.Id;
                        row["DeviceUniqueId"] = e.DeviceUniqueId;
                        row["Name"] = e.Name;
                        row["ACModelId"] = e.ModelId;
                        row["MeritFeature"] = e.MeritFeature;
                        return row;
                    }).ToList(),
                }).ToList());
            }));
            app.MapGet("/api/Estia/GetCurrentEstiaStateByUniqueDeviceId", context => WithUser(context, user =>
            {
                var estia = EstiaOf(user, context.Request.Query["DeviceUniqueId"]);
                if (estia == null) return Fail("InvalidInput", "No such unit.");
                var state = EstiaFields(estia).Concat(EstiaSensors(estia)).ToDictionary(p => p.Key, p => p.Value);
                state["Id"] = Guid.NewGuid().ToString();
                state["ACId"] = estia.Id;
                state["Merit"] = estia.MeritFeature;
                state["Model"] = estia.ModelId;
                state["UpdatedDate"] = DateTime.UtcNow;
                return Ok("Success", state);
            }));
            app.MapPost("/api/Estia/GetEstiaListSensorInformation", async context =>
            {
                var user = Authorize(context);
                if (user == null) { await Unauthorized().ExecuteAsync(context); return; }
                var text = await new System.IO.StreamReader(context.Request.Body).ReadToEndAsync();
                var ids = string.IsNullOrWhiteSpace(text) ? new List<string>() : JArray.Parse(text).Select(t => (string)t).ToList();
                object sensors;
                lock (Sync) sensors = ids.Select(id => EstiaOf(user, id)).Where(e => e != null).Select(EstiaSensors).ToList();
                await Ok("Success", sensors).ExecuteAsync(context);
            });
            app.MapPost("/api/AC/DeleteMultipleACsByIdorDeviceUniqueId", async context =>
            {
                var user = Authorize(context);
                if (user == null) { await Unauthorized().ExecuteAsync(context); return; }
                var text = await new System.IO.StreamReader(context.Request.Body).ReadToEndAsync();
                var requests = string.IsNullOrWhiteSpace(text) ? new JArray() : JArray.Parse(text);
                lock (Sync)
                {
                    foreach (var request in requests)
                    {
                        var unit = UnitOf(user, (string)request["DeviceUniqueId"]) ?? UnitOf(user, (string)request["ACId"]);
                        if (unit == null) continue;
                        unit.UserName = null;
                        unit.GroupId = null;
                    }
                }
                await Ok("The units were deleted.").ExecuteAsync(context);
            });
        }
    }
}
