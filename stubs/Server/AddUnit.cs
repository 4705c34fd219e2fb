// The cloud stand-in's side of adding a unit: the add-unit setup the app reads first (the published adapter firmware,
// provisioning with its timeout, certificate), whether a unit is on the network, and mapping a unit to the signed-in
// user with the service's refusals (already the user's, another user's, the user at the maximum of units).
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public partial class CloudServer
    {
        /// <summary>How long (seconds) the app waits for a provisioned unit to come on the network.</summary>
        public int ProvisioningTimeoutSeconds { get; set; } = 150;

        /// <summary>The most units one user may have.</summary>
        public int MaxUnitsPerUser { get; set; } = 20;

        private void MapAddUnit(WebApplication app)
        {
            app.MapGet("/api/AC/GetAddACManagement", context => WithUser(context, user =>
            {
                return Ok("Success", new
                {
                    Firmwares = Firmwares.Values.Select(firmware => new { IsEnable = true, IsEncrypt = false, firmware.Code, firmware.Version, Url = FirmwareUrl, Filename = firmware.FileName, Port = "80" }).ToList(),
                    Provisioning = new { IsEnable = true, IsEncrypt = false, Url = HubHostName, Timeout = ProvisioningTimeoutSeconds, Port = "8883" },
                    Certificate = new { IsEnable = false, IsEncrypt = false, Url = "", Filename = "", Port = "" },
                    CreatedBy = "service",
                    UpdatedAt = "",
                    PartitionKey = "AddAC",
                });
            }));
            app.MapGet("/api/AC/GetRegisteredACByUniqueId", context => WithUser(context, user =>
            {
                AirConditioners.TryGetValue(context.Request.Query["ACUniqueId"].ToString(), out var ac);
                if (ac == null || !ac.Connected) return Fail("ACNotRegistered", "The unit is not on the network.");
                return Ok("Success", new { DeviceId = ac.DeviceUniqueId, HostName = HubHostName, RegisterDate = System.DateTime.UtcNow });
            }));
            app.MapPost("/api/AC/AddConsumerACMapping", context => WithFields(context, (user, fields) =>
            {
                AirConditioners.TryGetValue(fields["DeviceUniqueId"] ?? "", out var ac);
                if (ac == null || !ac.Connected) return Reply(false, "The unit is not on the network.", "InvalidInput", false);
                if (SameText(ac.UserName, user.UserName)) return Reply(false, "The unit is already mapped to this user.", "ConsumerACMapExists", false);
                if (ac.UserName != null) return Reply(false, "The unit is mapped to another user.", "AnotherConsumerMappedToAC", false);
                if (UnitsOf(user.UserName).Count >= MaxUnitsPerUser) return Reply(false, "The user has the maximum number of units.", "MaxDeviceMap", false);
                ac.UserName = user.UserName;
                ac.GroupId = AllGroup(user.UserName).GroupId;
                return Reply(true, "The unit was mapped.", "Success", true);
            }));
        }
    }
}
