// Stand-in for the units' Wi-Fi adapters and the home routers around them: the adapter's local HTTP API on a port of
// its own (GET /device_info, POST /device_info, POST /wps_info), answered by the adapter in access-point mode that the
// phone joined, and the access point's side of a phone joining it (/wifi/join: the network name and key checked, as
// the radio would). Router details the stand-in knows put the unit on the network (the cloud then reports it); others
// send the adapter back to access-point mode.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>A unit's Wi-Fi adapter: its access point (the name and key its code shows), what it reports about the
    /// unit, and the router it last joined.</summary>
    public class SimulatedAdapter
    {
        public string ApSsid { get; set; }
        public string ApPassword { get; set; }
        public string DeviceId { get; set; }
        public string Name { get; set; }
        public string Model { get; set; } = "3";
        public bool Wps { get; set; }
        public string Firmware { get; set; } = "0001-0.1.00";
        public bool InApMode { get; set; } = true;
        public string RouterSsid { get; set; }
        /// <summary>The setup the phone sent last (ssid, password, ota, cert, prov), or the WPS request.</summary>
        public JObject LastSetup { get; set; }
    }

    /// <summary>A Wi-Fi router in the adapters' range.</summary>
    public class WifiRouter
    {
        public string Ssid { get; set; }
        public string Password { get; set; }
        public bool Wps { get; set; } = true;
    }

    public partial class CloudServer
    {
        private WebApplication _adapterApp;
        private SimulatedAdapter _joined;

        /// <summary>The adapters' local address (the app's SMARTAC_ADAPTER_URL), without a trailing slash.</summary>
        public string AdapterUrl { get; private set; }

        public List<SimulatedAdapter> Adapters { get; } = new List<SimulatedAdapter>();

        public List<WifiRouter> Routers { get; } = new List<WifiRouter>();

        /// <summary>A router in range; the adapters join it with these details.</summary>
        public WifiRouter AddRouter(string ssid, string password, bool wps = true)
        {
            lock (Sync)
            {
                var router = new WifiRouter { Ssid = ssid, Password = password, Wps = wps };
                Routers.Add(router);
                return router;
            }
        }

        /// <summary>An adapter in access-point mode: a new unit not yet on the network, or the given unit's adapter
        /// (set back to access-point mode to be pointed at another router).</summary>
        public SimulatedAdapter AddAdapter(string apSsid, string apPassword, bool wps = false, SimulatedAc unit = null)
        {
            lock (Sync)
            {
                var id = "ac" + Convert.ToHexString(RandomNumberGenerator.GetBytes(6)).ToLowerInvariant();
                var adapter = new SimulatedAdapter
                {
                    ApSsid = apSsid,
                    ApPassword = apPassword,
                    Wps = wps,
                    DeviceId = unit?.DeviceUniqueId ?? id,
                    Name = unit?.Name ?? "AC " + id.Substring(id.Length - 4),
                    Model = unit?.ModelId ?? "3",
                    Firmware = unit == null ? "0001-0.1.00" : unit.FirmwareCode + "-" + unit.FirmwareVersion,
                };
                if (unit != null) unit.Connected = false;
                Adapters.Add(adapter);
                return adapter;
            }
        }

        /// <summary>The adapter the phone reaches at the adapter address: the one it joined while that one is in
        /// access-point mode, else the last one in access-point mode.</summary>
        private SimulatedAdapter ReachedAdapter() =>
            _joined != null && _joined.InApMode ? _joined : Adapters.LastOrDefault(a => a.InApMode);

        private void StartAdapter(string url)
        {
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions
            {
                ApplicationName = typeof(CloudServer).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory,
            });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(url);
            var app = builder.Build();
            app.Use(async (context, next) =>
            {
                await next();
                var line = $"adapter: {context.Request.Method} {context.Request.Path} {context.Response.StatusCode}";
                lock (Sync) Log?.WriteLine(line);
            });
            app.MapPost("/wifi/join", context => WithAdapter(context, body =>
            {
                var ssid = (string)body["ssid"];
                var adapter = Adapters.LastOrDefault(a => a.InApMode && a.ApSsid == ssid);
                if (adapter == null) return Results.NotFound();
                if (adapter.ApPassword != (string)body["password"]) return Results.Unauthorized();
                _joined = adapter;
                return Results.Ok();
            }));
            app.MapGet("/device_info", context => WithAdapter(context, _ =>
            {
                var adapter = ReachedAdapter();
                if (adapter == null) return Results.StatusCode(503);
                return Results.Json(new
                {
                    device_id = adapter.DeviceId,
                    device_name = adapter.Name,
                    device_model = adapter.Model,
                    device_wps = adapter.Wps ? "WPS" : "none",
                    device_firmware = adapter.Firmware,
                });
            }));
            app.MapPost("/device_info", context => WithAdapter(context, body =>
            {
                var adapter = ReachedAdapter();
                if (adapter == null) return Results.StatusCode(503);
                var ssid = (string)body["ssid"];
                if (string.IsNullOrEmpty(ssid)) return Results.BadRequest();
                adapter.LastSetup = body;
                JoinRouter(adapter, Routers.FirstOrDefault(r => r.Ssid == ssid && r.Password == (string)body["password"]));
                return Results.Json(true);
            }));
            app.MapPost("/wps_info", context => WithAdapter(context, body =>
            {
                var adapter = ReachedAdapter();
                if (adapter == null) return Results.StatusCode(503);
                if ((string)body["wps"] != "start_wps") return Results.Json(new { wps = "WPS_invalid_request" });
                if (!adapter.Wps) return Results.Json(new { wps = "WPS_not_supported" });
                adapter.LastSetup = body;
                JoinRouter(adapter, Routers.FirstOrDefault(r => r.Wps));
                return Results.Json(new { wps = "WPS_started_sucessfully" });
            }));
            app.StartAsync().GetAwaiter().GetResult();
            _adapterApp = app;
            AdapterUrl = app.Services.GetRequiredService<IServer>().Features
                .Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
        }

        private void StopAdapter()
        {
            var app = _adapterApp;
            _adapterApp = null;
            if (app == null) return;
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        /// <summary>The adapter leaves access-point mode for the router: with one, the unit comes on the network (a new
        /// unit is registered, with no user yet; an offered firmware named in the setup is installed); without one it
        /// cannot connect and goes back to access-point mode.</summary>
        private void JoinRouter(SimulatedAdapter adapter, WifiRouter router)
        {
            AirConditioners.TryGetValue(adapter.DeviceId, out var unit);
            if (router == null)
            {
                if (unit != null) unit.Connected = false;
                return;
            }
            adapter.InApMode = false;
            adapter.RouterSsid = router.Ssid;
            if (unit == null)
            {
                var firmware = adapter.Firmware.Split('-');
                unit = new SimulatedAc
                {
                    Id = (_nextAcId++).ToString(),
                    DeviceUniqueId = adapter.DeviceId,
                    Name = adapter.Name,
                    ModelId = adapter.Model,
                    FirmwareCode = firmware[0],
                    FirmwareVersion = firmware.Length > 1 ? firmware[1] : "",
                };
                AirConditioners[unit.DeviceUniqueId] = unit;
            }
            if (Firmwares.TryGetValue(unit.FirmwareCode, out var offered) && (string)adapter.LastSetup?["ota"]?["file"] == offered.FileName)
            {
                unit.FirmwareVersion = offered.Version;
                adapter.Firmware = unit.FirmwareCode + "-" + unit.FirmwareVersion;
            }
            unit.Connected = true;
        }

        /// <summary>Runs an adapter request with its JSON body (empty when none) under the lock.</summary>
        private async Task WithAdapter(HttpContext context, Func<JObject, IResult> handle)
        {
            var text = await new System.IO.StreamReader(context.Request.Body).ReadToEndAsync();
            JObject body;
            try { body = string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text); }
            catch (Newtonsoft.Json.JsonException) { await Results.BadRequest().ExecuteAsync(context); return; }
            IResult result;
            lock (Sync) result = handle(body);
            await result.ExecuteAsync(context);
        }
    }
}
