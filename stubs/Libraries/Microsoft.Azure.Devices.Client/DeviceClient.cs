// Stand-in for Microsoft.Azure.Devices.Client.DeviceClient: the device side of the IoT hub, over MQTT 5 to the hub stand-in (stubs/Server).
//
// Topic contract (the broker side, stubs/Server, follows the same):
//   Connection   MQTT 5 over plain TCP to the connection string's HostName ("host" or "host:port"; no port = 1883).
//                Client id = DeviceId, user name = DeviceId, password = SharedAccessKey. Clean start, keep-alive 30 s.
//                The TransportType asked for is ignored.
//   Open         After CONNACK the device subscribes to "$iothub/methods/POST/#" (QoS 1). A send or a method
//                registration before OpenAsync opens the connection itself; a second open while one is under way waits for it.
//   D2C event    SendEventAsync publishes (QoS 1, waits for the PUBACK) to "devices/{deviceId}/messages/events":
//                payload = the Message body; MQTT 5 user properties = every Message.Properties entry (name/value as is),
//                then "$.ct" = ContentType and "$.ce" = ContentEncoding when set.
//   Direct call  The hub publishes to "$iothub/methods/POST/{methodName}/?$rid={rid}", payload = the method's JSON (UTF-8).
//                The device answers by publishing (QoS 1) to "$iothub/methods/res/{status}/?$rid={rid}", payload = the
//                MethodResponse's result JSON (the app's MethodResponse(int) carries none: empty payload).
//                No handler for that name: status 501. Handler throws, returns a null Task or a null response: status 500.
//                Calls are handled one at a time, in arrival order, off the connection's read loop.
//                Every device subscribes to the same filter, so the hub must hand a call only to the called device
//                (MQTTnet.Server: InterceptingClientEnqueueAsync, AcceptEnqueue = ReceiverClientId == target), and takes
//                the answering device from the publishing client's id.
//   Status       Connected after OpenAsync (and after a successful reconnect); on loss Disconnected_Retrying while the
//                retry policy allows (ExponentialBackoff: its retryCount attempts with growing waits), then Disconnected;
//                NoRetry: Disconnected at once. CloseAsync: Disabled. OpenAsync throws when the broker can't be reached
//                or refuses the connection, and reports nothing.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Azure.Devices.Client
{
    public sealed class DeviceClient : IDisposable
    {
        private const string MethodTopicPrefix = "$iothub/methods/POST/";
        private const int DefaultPort = 1883;

        private enum State { Created, Open, Retrying, Disconnected, Closed, Disposed }

        private readonly object _sync = new object();
        private readonly string _host;
        private readonly int _port;
        private readonly string _deviceId;
        private readonly string _sharedAccessKey;
        private readonly Dictionary<string, KeyValuePair<MethodCallback, object>> _methods =
            new Dictionary<string, KeyValuePair<MethodCallback, object>>(StringComparer.Ordinal);
        private State _state = State.Created;
        private MqttLink _link;
        private CancellationTokenSource _retry;
        /// <summary>
        /// The SDK's default policy is also an ExponentialBackoff with these waits, but with a
        /// retry count of int.MaxValue; here retrying stops after five attempts and the status
        /// turns Disconnected.
        /// </summary>
        private IRetryPolicy _retryPolicy = new ExponentialBackoff(5, TimeSpan.FromMilliseconds(100), TimeSpan.FromSeconds(10), TimeSpan.FromMilliseconds(100));
        private ConnectionStatusChangesHandler _statusHandler;
        private Task _dispatchTail = Task.CompletedTask;
        private Task _opening;

        private DeviceClient(string host, int port, string deviceId, string sharedAccessKey)
        {
            _host = host;
            _port = port;
            _deviceId = deviceId;
            _sharedAccessKey = sharedAccessKey;
        }

        /// <summary>Time limit for OpenAsync and SendEventAsync, in milliseconds.</summary>
        public uint OperationTimeoutInMilliseconds { get; set; } = 60000;

        /// <summary>Reads "HostName=...;DeviceId=...;SharedAccessKey=..." (names case-insensitive); does not connect yet.</summary>
        public static DeviceClient CreateFromConnectionString(string connectionString, TransportType transportType)
        {
            if (string.IsNullOrWhiteSpace(connectionString)) throw new ArgumentNullException(nameof(connectionString));
            var parts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in connectionString.Split(';'))
            {
                int eq = item.IndexOf('=');
                if (eq <= 0) continue;
                parts[item.Substring(0, eq).Trim()] = item.Substring(eq + 1).Trim();
            }
            string Required(string name)
            {
                if (!parts.TryGetValue(name, out var value) || value.Length == 0)
                    throw new ArgumentException("The connection string has no " + name + ".", nameof(connectionString));
                return value;
            }
            // HostName, DeviceId and SharedAccessKey must all be present, and any other keys are
            // read but ignored. A connection string that gives a SharedAccessSignature or x509
            // instead of the key is accepted by the SDK but throws here.
            var (host, port) = SplitHost(Required("HostName"));
            return new DeviceClient(host, port, Required("DeviceId"), Required("SharedAccessKey"));
        }

        public Task OpenAsync()
        {
            lock (_sync)
            {
                ThrowIfDisposed();
                if (_state == State.Open || _state == State.Retrying) return Task.CompletedTask;
                if (_opening == null || _opening.IsCompleted) _opening = OpenLinkAsync();
                return _opening;
            }
        }

        private async Task OpenLinkAsync()
        {
            var link = await ConnectLinkAsync().ConfigureAwait(false);
            lock (_sync)
            {
                if (_state == State.Disposed || _state == State.Open || _state == State.Retrying)
                {
                    _ = link.CloseAsync();
                    ThrowIfDisposed();
                    return;
                }
                _link = link;
                _state = State.Open;
            }
            Report(ConnectionStatus.Connected, ConnectionStatusChangeReason.Connection_Ok);
        }

        public async Task CloseAsync()
        {
            MqttLink link;
            lock (_sync)
            {
                if (_state == State.Created || _state == State.Closed || _state == State.Disposed) return;
                link = TakeLinkAndStopRetrying();
                _state = State.Closed;
            }
            if (link != null) await link.CloseAsync().ConfigureAwait(false);
            Report(ConnectionStatus.Disabled, ConnectionStatusChangeReason.Client_Close);
        }

        /// <summary>Closes the connection without reporting a status change.</summary>
        public void Dispose()
        {
            MqttLink link;
            lock (_sync)
            {
                if (_state == State.Disposed) return;
                link = TakeLinkAndStopRetrying();
                _state = State.Disposed;
            }
            if (link != null) _ = link.CloseAsync();
        }

        public async Task SendEventAsync(Message message)
        {
            if (message == null) throw new ArgumentNullException(nameof(message));
            await OpenIfCreated().ConfigureAwait(false);
            MqttLink link;
            lock (_sync)
            {
                ThrowIfDisposed();
                if (_state != State.Open) throw new InvalidOperationException("The device client is not connected (" + _state + ").");
                link = _link;
            }
            var properties = new List<KeyValuePair<string, string>>(message.Properties);
            if (message.ContentType != null) properties.Add(new KeyValuePair<string, string>("$.ct", message.ContentType));
            if (message.ContentEncoding != null) properties.Add(new KeyValuePair<string, string>("$.ce", message.ContentEncoding));
            byte reason = await link.PublishAsync("devices/" + _deviceId + "/messages/events", message.Body, properties, 1, Timeout).ConfigureAwait(false);
            if (reason >= 0x80)
                throw new InvalidOperationException("The hub refused the event, reason code 0x" + reason.ToString("x2"));
        }

        /// <summary>Sets (or with a null handler removes) the handler of one direct method.</summary>
        public Task SetMethodHandlerAsync(string methodName, MethodCallback methodHandler, object userContext)
        {
            if (methodName == null) throw new ArgumentNullException(nameof(methodName));
            lock (_sync)
            {
                ThrowIfDisposed();
                if (methodHandler == null) _methods.Remove(methodName);
                else _methods[methodName] = new KeyValuePair<MethodCallback, object>(methodHandler, userContext);
            }
            return methodHandler == null ? Task.CompletedTask : OpenIfCreated();
        }

        private Task OpenIfCreated()
        {
            lock (_sync) return _state == State.Created ? OpenAsync() : Task.CompletedTask;
        }

        /// <summary>Sets (or with null removes) the handler told of every connection status change.</summary>
        public void SetConnectionStatusChangesHandler(ConnectionStatusChangesHandler statusChangesHandler)
        {
            lock (_sync) _statusHandler = statusChangesHandler;
        }

        public void SetRetryPolicy(IRetryPolicy retryPolicy)
        {
            if (retryPolicy == null) throw new ArgumentNullException(nameof(retryPolicy));
            lock (_sync) _retryPolicy = retryPolicy;
        }

        /// <summary>
        /// OperationTimeoutInMilliseconds defaults here to 60 s, where the SDK's default is 4
        /// minutes; a value of 0 is raised to 1 ms.
        /// </summary>
        private TimeSpan Timeout => TimeSpan.FromMilliseconds(Math.Max(1u, OperationTimeoutInMilliseconds));

        private async Task<MqttLink> ConnectLinkAsync()
        {
            MqttLink link = null;
            link = new MqttLink((topic, payload) => OnPublished(link, topic, payload), error => OnLost(link, error));
            try
            {
                await link.ConnectAsync(_host, _port, _deviceId, _deviceId, _sharedAccessKey, Timeout).ConfigureAwait(false);
                byte granted = await link.SubscribeAsync(MethodTopicPrefix + "#", 1, Timeout).ConfigureAwait(false);
                if (granted >= 0x80)
                    throw new InvalidOperationException("The hub refused the direct-method subscription, reason code 0x" + granted.ToString("x2"));
                return link;
            }
            catch (Exception e)
            {
                await link.CloseAsync().ConfigureAwait(false);
                if (e is InvalidOperationException) throw;
                throw new InvalidOperationException("Could not open the device connection to the hub at " + _host + ":" + _port + ": " + e.Message, e);
            }
        }

        private void OnLost(MqttLink link, Exception error)
        {
            CancellationTokenSource retry;
            lock (_sync)
            {
                if (_link != link || _state != State.Open) return;
                _link = null;
                _retry = retry = new CancellationTokenSource();
                _state = State.Retrying;
            }
            _ = Task.Run(() => ReconnectAsync(retry.Token));
        }

        private async Task ReconnectAsync(CancellationToken token)
        {
            for (int attempt = 0; ; attempt++)
            {
                TimeSpan wait = TimeSpan.Zero;
                bool again;
                lock (_sync)
                {
                    if (token.IsCancellationRequested) return;
                    // Only a policy that is also an IRetrySchedule is asked. Any other
                    // IRetryPolicy passed to SetRetryPolicy ends in Disconnected at once, where
                    // the SDK asks every IRetryPolicy through its ShouldRetry.
                    again = _retryPolicy is IRetrySchedule schedule && schedule.ShouldRetry(attempt, out wait);
                    if (!again) _state = State.Disconnected;
                }
                if (!again)
                {
                    Report(ConnectionStatus.Disconnected, attempt == 0 ? ConnectionStatusChangeReason.Communication_Error : ConnectionStatusChangeReason.Retry_Expired);
                    return;
                }
                if (attempt == 0) Report(ConnectionStatus.Disconnected_Retrying, ConnectionStatusChangeReason.Communication_Error);
                try
                {
                    await Task.Delay(wait, token).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                MqttLink link;
                try
                {
                    link = await ConnectLinkAsync().ConfigureAwait(false);
                }
                catch
                {
                    continue;
                }
                lock (_sync)
                {
                    if (token.IsCancellationRequested)
                    {
                        _ = link.CloseAsync();
                        return;
                    }
                    if (link.IsClosed) continue;
                    _link = link;
                    _state = State.Open;
                }
                Report(ConnectionStatus.Connected, ConnectionStatusChangeReason.Connection_Ok);
                return;
            }
        }

        private void OnPublished(MqttLink link, string topic, byte[] payload)
        {
            if (!topic.StartsWith(MethodTopicPrefix, StringComparison.Ordinal)) return;
            lock (_sync)
            {
                _dispatchTail = _dispatchTail.ContinueWith(_ => AnswerMethodAsync(link, topic, payload),
                    CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default).Unwrap();
            }
        }

        private async Task AnswerMethodAsync(MqttLink link, string topic, byte[] payload)
        {
            // "$iothub/methods/POST/{methodName}/?$rid={rid}"
            string rest = topic.Substring(MethodTopicPrefix.Length);
            int query = rest.IndexOf("/?", StringComparison.Ordinal);
            string name = query < 0 ? rest.TrimEnd('/') : rest.Substring(0, query);
            string rid = "";
            if (query >= 0)
                foreach (var pair in rest.Substring(query + 2).Split('&'))
                    if (pair.StartsWith("$rid=", StringComparison.Ordinal)) rid = pair.Substring(5);

            KeyValuePair<MethodCallback, object> handler;
            bool found;
            lock (_sync) found = _methods.TryGetValue(name, out handler);

            int status;
            byte[] result = new byte[0];
            if (!found)
            {
                status = 501;
            }
            else
            {
                try
                {
                    var task = handler.Key(new MethodRequest(name, payload), handler.Value);
                    var response = task == null ? null : await task.ConfigureAwait(false);
                    if (response == null)
                    {
                        status = 500;
                    }
                    else
                    {
                        status = response.Status;
                        result = response.Result;
                    }
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("[DeviceClient] direct method '" + name + "' threw: " + e.Message);
                    status = 500;
                }
            }
            try
            {
                await link.PublishAsync("$iothub/methods/res/" + status.ToString(CultureInfo.InvariantCulture) + "/?$rid=" + rid,
                    result, null, 1, Timeout).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[DeviceClient] could not answer direct method '" + name + "': " + e.Message);
            }
        }

        private MqttLink TakeLinkAndStopRetrying()
        {
            var link = _link;
            _link = null;
            if (_retry != null)
            {
                _retry.Cancel();
                _retry = null;
            }
            return link;
        }

        private void Report(ConnectionStatus status, ConnectionStatusChangeReason reason)
        {
            ConnectionStatusChangesHandler handler;
            lock (_sync) handler = _statusHandler;
            if (handler == null) return;
            try
            {
                handler(status, reason);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[DeviceClient] connection status handler threw: " + e.Message);
            }
        }

        private void ThrowIfDisposed()
        {
            if (_state == State.Disposed) throw new ObjectDisposedException(nameof(DeviceClient));
        }

        private static (string Host, int Port) SplitHost(string hostName)
        {
            if (hostName.StartsWith("[", StringComparison.Ordinal))
            {
                int close = hostName.IndexOf(']');
                if (close > 0)
                {
                    string inner = hostName.Substring(1, close - 1);
                    string after = hostName.Substring(close + 1);
                    if (after.StartsWith(":", StringComparison.Ordinal) && int.TryParse(after.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out int p6))
                        return (inner, p6);
                    return (inner, DefaultPort);
                }
            }
            int colon = hostName.LastIndexOf(':');
            if (colon > 0 && hostName.IndexOf(':') == colon
                && int.TryParse(hostName.Substring(colon + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int port))
                return (hostName.Substring(0, colon), port);
            return (hostName, DefaultPort);
        }
    }
}
