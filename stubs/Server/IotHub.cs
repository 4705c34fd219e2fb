// The cloud stand-in's IoT hub: an MQTT broker (MQTTnet.Server) on loopback for the phones registered through
// api/Consumer/RegisterMobileDevice. Topics as the DeviceClient stand-in uses them: a phone's events arrive on
// devices/{deviceId}/messages/events; a direct method to one phone goes out on $iothub/methods/POST/{name}/?$rid={rid}.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using MQTTnet;
using MQTTnet.Protocol;
using MQTTnet.Server;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>A phone registered to the hub: its device id and key, and the user it belongs to.</summary>
    public class HubDevice
    {
        public string DeviceId { get; set; }
        public string PrimaryKey { get; set; }
        public string UserName { get; set; }
    }

    public partial class CloudServer
    {
        private MqttServer _hub;
        private int _nextRid;

        /// <summary>The hub's address as the app's connection string names it (host:port).</summary>
        public string HubHostName { get; private set; }

        /// <summary>Phones registered to the hub, by device id.</summary>
        public Dictionary<string, HubDevice> HubDevices { get; } = new Dictionary<string, HubDevice>();

        private void StartHub()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var options = new MqttServerOptionsBuilder().WithDefaultEndpoint()
                .WithDefaultEndpointBoundIPAddress(IPAddress.Loopback).WithDefaultEndpointPort(port).Build();
            _hub = new MqttServerFactory().CreateMqttServer(options);
            _hub.ValidatingConnectionAsync += e =>
            {
                lock (Sync)
                {
                    // A phone gets in only when its client id is registered, its user name equals
                    // that id and its password equals the stored primary key; Azure IoT Hub,
                    // unlike this stub, expects a user name made of the hub host name, the device
                    // id and an API version, and a SAS token as password.
                    var known = HubDevices.TryGetValue(e.ClientId, out var device) && e.UserName == e.ClientId && e.Password == device.PrimaryKey;
                    e.ReasonCode = known ? MqttConnectReasonCode.Success : MqttConnectReasonCode.BadUserNameOrPassword;
                }
                return Task.CompletedTask;
            };
            _hub.InterceptingPublishAsync += e =>
            {
                var topic = e.ApplicationMessage.Topic;
                if (e.ClientId != null && topic == "devices/" + e.ClientId + "/messages/events")
                {
                    var text = Encoding.UTF8.GetString(e.ApplicationMessage.Payload);
                    lock (Sync) Log?.WriteLine("HUB event from " + e.ClientId + ": " + text);
                    try
                    {
                        OnDeviceEvent(e.ClientId, JObject.Parse(text));
                        OnEnergyEvent(JObject.Parse(text));
                    }
                    catch (Exception ex)
                    {
                        lock (Sync) Log?.WriteLine("HUB event not handled: " + ex.Message);
                    }
                }
                return Task.CompletedTask;
            };
            // A direct method is injected with the called phone as sender id; only that phone receives it.
            _hub.InterceptingClientEnqueueAsync += e =>
            {
                if (e.ApplicationMessage.Topic.StartsWith("$iothub/methods/POST/"))
                    e.AcceptEnqueue = e.ReceiverClientId == e.SenderClientId;
                return Task.CompletedTask;
            };
            _hub.StartAsync().GetAwaiter().GetResult();
            HubHostName = "127.0.0.1:" + port;
        }

        private void StopHub()
        {
            _hub?.StopAsync(new MqttServerStopOptions()).GetAwaiter().GetResult();
            _hub?.Dispose();
            _hub = null;
        }

        /// <summary>Calls a direct method on every phone of the user (the ones registered to the hub).</summary>
        public void CallPhones(string userName, string method, JObject message)
        {
            List<string> phones;
            lock (Sync) phones = HubDevices.Values.Where(d => SameText(d.UserName, userName)).Select(d => d.DeviceId).ToList();
            foreach (var phone in phones)
            {
                var rid = Interlocked.Increment(ref _nextRid);
                var payload = new MqttApplicationMessageBuilder().WithTopic($"$iothub/methods/POST/{method}/?$rid={rid}")
                    .WithPayload(message.ToString(Newtonsoft.Json.Formatting.None)).WithQualityOfServiceLevel(MqttQualityOfServiceLevel.AtLeastOnce).Build();
                // The method is sent and not waited on, since no reply under this rid is awaited;
                // Azure IoT Hub instead waits for the device's response status and payload, or a
                // timeout.
                _hub.InjectApplicationMessage(new InjectedMqttApplicationMessage(payload) { SenderClientId = phone }, CancellationToken.None).GetAwaiter().GetResult();
            }
        }

        private void MapHub(WebApplication app)
        {
            app.MapPost("/api/Consumer/RegisterMobileDevice", async context =>
            {
                var user = Authorize(context);
                if (user == null) { await Unauthorized().ExecuteAsync(context); return; }
                var fields = await ReadFields(context);
                var deviceId = fields["DeviceID"];
                if (string.IsNullOrEmpty(deviceId)) { await Fail("mandatoryfieldsmissing", "DeviceID is missing.").ExecuteAsync(context); return; }
                HubDevice device;
                lock (Sync)
                {
                    if (!HubDevices.TryGetValue(deviceId, out device))
                    {
                        device = new HubDevice { DeviceId = deviceId, PrimaryKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant() };
                        HubDevices[deviceId] = device;
                    }
                    device.UserName = user.UserName;
                }
                await Ok("Mobile device registered.", new
                {
                    DeviceId = device.DeviceId,
                    HostName = HubHostName,
                    PrimaryKey = device.PrimaryKey,
                    SecondaryKey = device.PrimaryKey,
                    SasToken = (string)null,
                    RegisterDate = DateTime.UtcNow,
                }).ExecuteAsync(context);
            });
        }
    }
}
