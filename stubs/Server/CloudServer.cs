// Stand-in for the cloud service the app talks to: its REST API under /api/... and its content files under
// /content/..., with in-memory state, on a loopback address only. Each area adds its endpoints in a file of its
// own (a part of CloudServer with a Map... method called from Start) and its state next to Users and Tokens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Server
{
    /// <summary>A consumer account, as the app registered it.</summary>
    public class CloudUser
    {
        public string ConsumerId { get; set; }
        public string ConsumerMasterId { get; set; }
        public string UserName { get; set; }
        public string EmailId { get; set; }
        public string Password { get; set; }
        public int CountryId { get; set; }
        public string BrandId { get; set; }
    }

    /// <summary>A signed-in session: the user a bearer token belongs to and when the token expires (UTC).</summary>
    public class CloudSession
    {
        public string UserName { get; set; }
        public DateTime ExpiresUtc { get; set; }
    }

    public partial class CloudServer : IDisposable
    {
        private WebApplication _app;
        private int _nextMasterId = 1000;

        /// <summary>The address the server listens on, with the real port, without a trailing slash.</summary>
        public string BaseUrl { get; private set; }

        /// <summary>Lifetime of a new access token in seconds (login's expires_in). Set it short to see a token expire.</summary>
        public int TokenLifetimeSeconds { get; set; } = 3600;

        /// <summary>Where each request's line goes (method, path, status).</summary>
        public TextWriter Log { get; set; } = Console.Out;

        /// <summary>Lock this while reading or changing the state below from outside a request.</summary>
        public object Sync { get; } = new object();

        /// <summary>Registered users by user name (case-insensitive).</summary>
        public Dictionary<string, CloudUser> Users { get; } = new Dictionary<string, CloudUser>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Access tokens handed out at login.</summary>
        public Dictionary<string, CloudSession> Tokens { get; } = new Dictionary<string, CloudSession>();

        /// <summary>The countries the service offers at registration.</summary>
        public List<(int Id, string Name)> Countries { get; } = new List<(int, string)>
        {
            (1, "Austria"), (2, "Belgium"), (3, "Denmark"), (4, "Finland"), (5, "France"), (6, "Germany"),
            (7, "Greece"), (8, "Ireland"), (9, "Italy"), (10, "Netherlands"), (11, "Norway"), (12, "Poland"),
            (13, "Portugal"), (14, "Spain"), (15, "Sweden"), (16, "Switzerland"), (17, "United Kingdom"),
        };

        /// <summary>E-mails the service would have sent (to, text), e.g. a reset password; also printed to Log.</summary>
        public List<(string To, string Text)> SentMails { get; } = new List<(string, string)>();

        /// <summary>Starts the server on a loopback URL, and the adapters' local API on another; port 0 picks a free port
        /// (see BaseUrl, AdapterUrl).</summary>
        public static CloudServer Start(string url = "http://127.0.0.1:0", string adapterUrl = "http://127.0.0.1:0")
        {
            var uri = new Uri(url);
            if (!uri.IsLoopback || !new Uri(adapterUrl).IsLoopback)
                throw new ArgumentException("The cloud stand-in binds to a loopback address only: " + url);
            var server = new CloudServer();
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
                var line = $"{context.Request.Method} {context.Request.Path} {context.Response.StatusCode}";
                lock (server.Sync) server.Log?.WriteLine(line);
            });
            server.MapAccounts(app);
            server.MapContent(app);
            server.StartHub();
            server.MapHub(app);
            server.MapAirConditioners(app);
            server.MapFirmware(app);
            server.MapEstia(app);
            server.MapSettingsAndMessages(app);
            server.MapEnergy(app);
            server.MapServiceFunctions(app);
            server.MapPushNotices(app);
            server.MapSchedules(app);
            server.MapAddUnit(app);
            server.StartAdapter(adapterUrl);
            app.StartAsync().GetAwaiter().GetResult();
            server._app = app;
            server.BaseUrl = app.Services.GetRequiredService<IServer>().Features
                .Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/');
            return server;
        }

        public void Stop()
        {
            var app = _app;
            _app = null;
            if (app == null) return;
            StopHub();
            StopAdapter();
            app.StopAsync().GetAwaiter().GetResult();
            app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        public void Dispose() => Stop();

        /// <summary>Adds a user (what RegisterConsumer stores); tests may call it to start with an account.</summary>
        public CloudUser AddUser(string userName, string emailId, string password, int countryId, string brandId)
        {
            lock (Sync)
            {
                var user = new CloudUser
                {
                    ConsumerId = Guid.NewGuid().ToString(),
                    ConsumerMasterId = (_nextMasterId++).ToString(),
                    UserName = userName, EmailId = emailId, Password = password, CountryId = countryId, BrandId = brandId,
                };
                Users[userName] = user;
                return user;
            }
        }

        /// <summary>A fresh random bearer token for the user, valid for TokenLifetimeSeconds.</summary>
        public string IssueToken(CloudUser user)
        {
            var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            lock (Sync)
                Tokens[token] = new CloudSession { UserName = user.UserName, ExpiresUtc = DateTime.UtcNow.AddSeconds(TokenLifetimeSeconds) };
            return token;
        }

        /// <summary>The user of a valid, unexpired "Authorization: Bearer" token, or null (the caller answers 401).</summary>
        public CloudUser Authorize(HttpContext context)
        {
            string header = context.Request.Headers.Authorization;
            if (header == null || !header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) return null;
            var token = header.Substring(7).Trim();
            lock (Sync)
            {
                if (!Tokens.TryGetValue(token, out var session)) return null;
                if (DateTime.UtcNow >= session.ExpiresUtc) { Tokens.Remove(token); return null; }
                return Users.TryGetValue(session.UserName, out var user) ? user : null;
            }
        }

        /// <summary>Brands match when either side gives none (the legacy forms send no BrandId).</summary>
        public static bool SameBrand(string a, string b) =>
            !Guid.TryParse(a, out var ga) || !Guid.TryParse(b, out var gb) || ga == Guid.Empty || gb == Guid.Empty || ga == gb;

        public static bool SameText(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        /// <summary>The service's reply envelope: {IsSuccess, Message, StatusCode, ResObj}, ResObj's names kept as given.</summary>
        public static IResult Reply(bool isSuccess, string message, string statusCode, object resObj = null, int httpStatus = 200)
        {
            var json = JsonConvert.SerializeObject(new { IsSuccess = isSuccess, Message = message, StatusCode = statusCode, ResObj = resObj });
            return Results.Content(json, "application/json", null, httpStatus);
        }

        public static IResult Ok(string message, object resObj = null) => Reply(true, message, "Success", resObj);

        public static IResult Fail(string statusCode, string message) => Reply(false, message, statusCode);

        public static IResult Unauthorized() =>
            Reply(false, "Authorization has been denied for this request.", "Unauthorized", null, (int)HttpStatusCode.Unauthorized);

        /// <summary>The request's fields: the JSON body first, then the query string (names case-insensitive).</summary>
        public static async Task<RequestFields> ReadFields(HttpContext context)
        {
            JObject body = null;
            using (var reader = new StreamReader(context.Request.Body))
            {
                var text = await reader.ReadToEndAsync();
                if (!string.IsNullOrWhiteSpace(text))
                {
                    try { body = JToken.Parse(text) as JObject; } catch (JsonException) { }
                }
            }
            return new RequestFields(body, context.Request.Query);
        }

        public class RequestFields
        {
            private readonly JObject _body;
            private readonly IQueryCollection _query;

            public RequestFields(JObject body, IQueryCollection query) { _body = body; _query = query; }

            public string this[string name]
            {
                get
                {
                    var token = _body?.GetValue(name, StringComparison.OrdinalIgnoreCase);
                    if (token != null && token.Type != JTokenType.Null) return token.ToString();
                    var value = _query.FirstOrDefault(q => string.Equals(q.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
                    return value.Count > 0 ? value.ToString() : null;
                }
            }

            public int? Int(string name) => int.TryParse(this[name], out var n) ? n : (int?)null;
        }

        public static int Main(string[] args)
        {
            // --urls URL (default http://127.0.0.1:5080), --token-lifetime SECONDS (default 3600),
            // --units USER:N (N simulated air conditioners that belong to USER once USER registers),
            // --estia USER:N (N simulated Estia heat pumps that belong to USER),
            // --message COUNTRYID:TYPE:TITLE (a message the service publishes; TYPE News or Promotion),
            // --ran USER:HOURS (USER's units ran, on, for the last HOURS hours),
            // --firmware CODE:VERSION (an adapter firmware the service publishes for a firmware code),
            // --service COUNTRYID:TITLE[:APPID] (a service card: a web page, or the app APPID to launch),
            // --push TYPE:SUBJECT:BODY (a push notice for every country; TYPE maintenance or information),
            // --adapter-urls URL (the adapters' local API, default http://127.0.0.1:5081), --router SSID:PASSWORD (a Wi-Fi
            // router in range), --adapter SSID:PASSWORD[:wps[:USER]] (an adapter in access-point mode: a new unit's, or
            // with USER the adapter of that user's last unit, to point it at another router)
            string url = "http://127.0.0.1:5080", lifetime = null, adapterUrl = "http://127.0.0.1:5081";
            var units = new List<string>();
            var messages = new List<string>();
            var ran = new List<string>();
            var firmwares = new List<string>();
            var services = new List<string>();
            var pushes = new List<string>();
            var estias = new List<string>();
            var routers = new List<string>();
            var adapters = new List<string>();
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--urls") url = args[++i];
                else if (args[i] == "--token-lifetime") lifetime = args[++i];
                else if (args[i] == "--units") units.Add(args[++i]);
                else if (args[i] == "--estia") estias.Add(args[++i]);
                else if (args[i] == "--message") messages.Add(args[++i]);
                else if (args[i] == "--ran") ran.Add(args[++i]);
                else if (args[i] == "--firmware") firmwares.Add(args[++i]);
                else if (args[i] == "--service") services.Add(args[++i]);
                else if (args[i] == "--push") pushes.Add(args[++i]);
                else if (args[i] == "--adapter-urls") adapterUrl = args[++i];
                else if (args[i] == "--router") routers.Add(args[++i]);
                else if (args[i] == "--adapter") adapters.Add(args[++i]);
            }
            using var server = Start(url.Split(';')[0], adapterUrl.Split(';')[0]);
            if (lifetime != null) server.TokenLifetimeSeconds = int.Parse(lifetime);
            foreach (var unit in units)
            {
                var parts = unit.Split(':');
                for (int n = 1; n <= int.Parse(parts[1]); n++) server.AddAirConditioner(parts[0], "Unit " + n);
            }
            foreach (var estia in estias)
            {
                var parts = estia.Split(':');
                for (int n = 1; n <= int.Parse(parts[1]); n++) server.AddEstia(parts[0], "Heat pump " + n);
            }
            foreach (var parts in ran.Select(r => r.Split(':')))
            {
                foreach (var ac in server.AirConditioners.Values.Where(ac => SameText(ac.UserName, parts[0])).ToList())
                    server.RunAirConditioner(ac, DateTime.UtcNow.AddHours(-double.Parse(parts[1])), TimeSpan.FromHours(double.Parse(parts[1])));
            }
            foreach (var message in messages)
            {
                var parts = message.Split(':', 3);
                server.AddMessage(int.Parse(parts[0]), parts[1], parts[2]);
            }
            foreach (var firmware in firmwares) server.PublishFirmware(firmware.Split(':')[0], firmware.Split(':')[1]);
            foreach (var service in services)
            {
                var parts = service.Split(':', 3);
                server.AddServiceItem(int.Parse(parts[0]), parts[1], parts.Length > 2 ? parts[2] : null);
            }
            foreach (var push in pushes)
            {
                var parts = push.Split(':', 3);
                server.AddPushItem(parts[0], parts[1], parts[2]);
            }
            foreach (var router in routers)
            {
                var parts = router.Split(':', 2);
                server.AddRouter(parts[0], parts[1]);
            }
            foreach (var adapter in adapters)
            {
                var parts = adapter.Split(':');
                var unit = parts.Length > 3 ? server.AirConditioners.Values.LastOrDefault(ac => SameText(ac.UserName, parts[3])) : null;
                server.AddAdapter(parts[0], parts[1], parts.Length > 2 && parts[2] == "wps", unit);
            }
            Console.WriteLine("Cloud stand-in listening on " + server.BaseUrl + ", the adapters on " + server.AdapterUrl + " (Ctrl+C to stop)");
            server._app.WaitForShutdownAsync().GetAwaiter().GetResult();
            return 0;
        }
    }
}
