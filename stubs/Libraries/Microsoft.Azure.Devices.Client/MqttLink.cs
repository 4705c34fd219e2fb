// Stand-in part of Microsoft.Azure.Devices.Client: the MQTT 5 connection DeviceClient uses (plain TCP; CONNECT, SUBSCRIBE, PUBLISH QoS 0/1, PING, DISCONNECT).
// Written here because MQTTnet 5.x ships only net8.0/net10.0 builds and this assembly is netstandard2.0.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Azure.Devices.Client
{
    /// <summary>One MQTT 5 session to a broker. Lost is raised once when the link fails while not being closed.</summary>
    internal sealed class MqttLink
    {
        private const byte Connect = 1, ConnAck = 2, Publish = 3, PubAck = 4, Subscribe = 8, SubAck = 9,
            PingReq = 12, PingResp = 13, Disconnect = 14;
        private const int KeepAliveSeconds = 30;

        private readonly Action<string, byte[]> _received;
        private readonly Action<Exception> _lost;
        private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
        private readonly Dictionary<ushort, TaskCompletionSource<byte>> _pending = new Dictionary<ushort, TaskCompletionSource<byte>>();
        private readonly CancellationTokenSource _stop = new CancellationTokenSource();
        private TcpClient _tcp;
        private NetworkStream _stream;
        private int _nextId;
        private int _ended;
        private long _lastReceivedTicks;

        public MqttLink(Action<string, byte[]> received, Action<Exception> lost)
        {
            _received = received;
            _lost = lost;
        }

        /// <summary>True once the link was closed or lost.</summary>
        public bool IsClosed => Volatile.Read(ref _ended) != 0;

        public async Task ConnectAsync(string host, int port, string clientId, string userName, string password, TimeSpan timeout)
        {
            _tcp = new TcpClient { NoDelay = true };
            try
            {
                await WithTimeout(_tcp.ConnectAsync(host, port), timeout, "connecting to " + host + ":" + port).ConfigureAwait(false);
                _stream = _tcp.GetStream();

                var body = new PacketWriter();
                body.String("MQTT");
                body.Byte(5);                                   // protocol version 5
                body.Byte(0x80 | 0x40 | 0x02);                  // user name, password, clean start
                body.UInt16(KeepAliveSeconds);
                body.VarInt(0);                                 // no properties
                body.String(clientId);
                body.String(userName);
                body.Binary(Encoding.UTF8.GetBytes(password ?? ""));
                await WriteAsync(Connect << 4, body).ConfigureAwait(false);

                var first = await WithTimeout(ReadPacketAsync(CancellationToken.None), timeout, "waiting for CONNACK").ConfigureAwait(false);
                if (first.Type != ConnAck || first.Body.Length < 2)
                    throw new IOException("broker answered CONNECT with packet type " + first.Type);
                // CONNACK properties are not read, so a Server Keep Alive or Receive Maximum sent
                // by an MQTT 5 broker has no effect: pings stay on the 30 s keep-alive, and the
                // number of QoS 1 messages in flight is not limited.
                if (first.Body[1] != 0)
                    throw new UnauthorizedAccessException("broker refused the connection, reason code 0x" + first.Body[1].ToString("x2"));
            }
            catch
            {
                _tcp.Dispose();
                throw;
            }
            Interlocked.Exchange(ref _lastReceivedTicks, DateTime.UtcNow.Ticks);
            _ = Task.Run(ReadLoop);
            _ = Task.Run(PingLoop);
        }

        /// <summary>Subscribes one filter with the given maximum QoS; returns the broker's reason code (&lt; 0x80 = granted).</summary>
        public async Task<byte> SubscribeAsync(string topicFilter, int qos, TimeSpan timeout)
        {
            ushort id = NextId();
            var body = new PacketWriter();
            body.UInt16(id);
            body.VarInt(0);
            body.String(topicFilter);
            body.Byte((byte)qos);
            return await SendAndAwaitAck(id, (Subscribe << 4) | 0x02, body, timeout, "SUBACK").ConfigureAwait(false);
        }

        /// <summary>Publishes; with QoS 1 waits for the PUBACK and returns its reason code (&lt; 0x80 = accepted).</summary>
        public async Task<byte> PublishAsync(string topic, byte[] payload, IEnumerable<KeyValuePair<string, string>> userProperties, int qos, TimeSpan timeout)
        {
            ushort id = qos > 0 ? NextId() : (ushort)0;
            var body = new PacketWriter();
            body.String(topic);
            if (qos > 0) body.UInt16(id);
            var props = new PacketWriter();
            if (userProperties != null)
                foreach (var p in userProperties)
                {
                    props.Byte(0x26);
                    props.String(p.Key);
                    props.String(p.Value ?? "");
                }
            body.VarInt(props.Length);
            body.Raw(props.ToArray());
            body.Raw(payload ?? new byte[0]);
            int header = (Publish << 4) | (qos << 1);
            if (qos == 0)
            {
                await WriteAsync(header, body).ConfigureAwait(false);
                return 0;
            }
            return await SendAndAwaitAck(id, header, body, timeout, "PUBACK").ConfigureAwait(false);
        }

        /// <summary>Sends DISCONNECT (best effort) and closes the socket without raising Lost.</summary>
        public async Task CloseAsync()
        {
            if (Interlocked.Exchange(ref _ended, 1) != 0) return;
            try
            {
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(2)))
                    await WriteAsync(Disconnect << 4, new PacketWriter(), cts.Token).ConfigureAwait(false);
            }
            catch
            {
                // the link may already be gone
            }
            Shutdown(new ObjectDisposedException("MQTT link closed"));
        }

        private async Task<byte> SendAndAwaitAck(ushort id, int header, PacketWriter body, TimeSpan timeout, string what)
        {
            var tcs = new TaskCompletionSource<byte>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (_pending) _pending[id] = tcs;
            try
            {
                await WriteAsync(header, body).ConfigureAwait(false);
                return await WithTimeout(tcs.Task, timeout, "waiting for " + what).ConfigureAwait(false);
            }
            finally
            {
                lock (_pending) _pending.Remove(id);
            }
        }

        private ushort NextId()
        {
            while (true)
            {
                var id = (ushort)Interlocked.Increment(ref _nextId);
                if (id != 0) return id;
            }
        }

        private async Task ReadLoop()
        {
            try
            {
                while (true)
                {
                    var packet = await ReadPacketAsync(_stop.Token).ConfigureAwait(false);
                    Interlocked.Exchange(ref _lastReceivedTicks, DateTime.UtcNow.Ticks);
                    switch (packet.Type)
                    {
                        case Publish:
                            await OnPublish(packet).ConfigureAwait(false);
                            break;
                        case PubAck:
                        case SubAck:
                            OnAck(packet);
                            break;
                        case PingResp:
                            break;
                        case Disconnect:
                            throw new IOException("broker sent DISCONNECT" + (packet.Body.Length > 0 ? ", reason code 0x" + packet.Body[0].ToString("x2") : ""));
                        default:
                            throw new IOException("unexpected MQTT packet type " + packet.Type);
                    }
                }
            }
            catch (Exception e)
            {
                Fail(e);
            }
        }

        private async Task OnPublish(Packet packet)
        {
            int qos = (packet.Flags >> 1) & 3;
            var r = new PacketReader(packet.Body);
            string topic = r.String();
            ushort id = qos > 0 ? r.UInt16() : (ushort)0;
            r.Skip(r.VarInt());                                 // properties are not needed on this side
            byte[] payload = r.Rest();
            if (qos == 1)
            {
                var ack = new PacketWriter();
                ack.UInt16(id);
                await WriteAsync(PubAck << 4, ack).ConfigureAwait(false);
            }
            else if (qos > 1)
            {
                throw new IOException("QoS 2 PUBLISH received, but only QoS 1 was subscribed");
            }
            _received(topic, payload);
        }

        private void OnAck(Packet packet)
        {
            var r = new PacketReader(packet.Body);
            ushort id = r.UInt16();
            byte reason = 0;
            if (packet.Type == PubAck)
            {
                if (packet.Body.Length > 2) reason = packet.Body[2];
            }
            else
            {
                r.Skip(r.VarInt());
                reason = r.Byte();
            }
            TaskCompletionSource<byte> tcs;
            lock (_pending) _pending.TryGetValue(id, out tcs);
            tcs?.TrySetResult(reason);
        }

        private async Task PingLoop()
        {
            try
            {
                while (!_stop.IsCancellationRequested)
                {
                    await Task.Delay(TimeSpan.FromSeconds(KeepAliveSeconds / 2), _stop.Token).ConfigureAwait(false);
                    var silent = DateTime.UtcNow - new DateTime(Interlocked.Read(ref _lastReceivedTicks), DateTimeKind.Utc);
                    if (silent > TimeSpan.FromSeconds(KeepAliveSeconds * 1.5))
                        throw new TimeoutException("no answer from the broker for " + (int)silent.TotalSeconds + " s");
                    await WriteAsync(PingReq << 4, new PacketWriter(), _stop.Token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException) when (_stop.IsCancellationRequested)
            {
            }
            catch (Exception e)
            {
                Fail(e);
            }
        }

        private void Fail(Exception e)
        {
            if (Interlocked.Exchange(ref _ended, 1) != 0)
            {
                Shutdown(e);
                return;
            }
            Shutdown(e);
            _lost(e);
        }

        private void Shutdown(Exception e)
        {
            if (!_stop.IsCancellationRequested)
            {
                try { _stop.Cancel(); } catch (ObjectDisposedException) { }
            }
            try { _tcp?.Dispose(); } catch { }
            List<TaskCompletionSource<byte>> waiting;
            lock (_pending) waiting = new List<TaskCompletionSource<byte>>(_pending.Values);
            foreach (var t in waiting) t.TrySetException(new IOException("MQTT link lost: " + e.Message, e));
        }

        private async Task WriteAsync(int header, PacketWriter body, CancellationToken token = default(CancellationToken))
        {
            var packet = new PacketWriter();
            packet.Byte((byte)header);
            packet.VarInt(body.Length);
            packet.Raw(body.ToArray());
            byte[] bytes = packet.ToArray();
            var stream = _stream ?? throw new IOException("not connected");
            await _writeLock.WaitAsync(token).ConfigureAwait(false);
            try
            {
                await stream.WriteAsync(bytes, 0, bytes.Length, token).ConfigureAwait(false);
                await stream.FlushAsync(token).ConfigureAwait(false);
            }
            finally
            {
                _writeLock.Release();
            }
        }

        private async Task<Packet> ReadPacketAsync(CancellationToken token)
        {
            byte first = (await ReadExactly(1, token).ConfigureAwait(false))[0];
            int length = 0;
            for (int shift = 0; ; shift += 7)
            {
                if (shift > 21) throw new IOException("bad MQTT remaining length");
                byte b = (await ReadExactly(1, token).ConfigureAwait(false))[0];
                length |= (b & 0x7f) << shift;
                if ((b & 0x80) == 0) break;
            }
            byte[] body = await ReadExactly(length, token).ConfigureAwait(false);
            return new Packet { Type = (byte)(first >> 4), Flags = (byte)(first & 0x0f), Body = body };
        }

        private async Task<byte[]> ReadExactly(int count, CancellationToken token)
        {
            var buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = await _stream.ReadAsync(buffer, read, count - read, token).ConfigureAwait(false);
                if (n == 0) throw new IOException("the broker closed the connection");
                read += n;
            }
            return buffer;
        }

        private static async Task<T> WithTimeout<T>(Task<T> task, TimeSpan timeout, string what)
        {
            await WithTimeout((Task)task, timeout, what).ConfigureAwait(false);
            return await task.ConfigureAwait(false);
        }

        private static async Task WithTimeout(Task task, TimeSpan timeout, string what)
        {
            if (task != await Task.WhenAny(task, Task.Delay(timeout)).ConfigureAwait(false))
            {
                _ = task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                throw new TimeoutException("timed out " + what + " after " + (int)timeout.TotalMilliseconds + " ms");
            }
            await task.ConfigureAwait(false);
        }

        private struct Packet
        {
            public byte Type;
            public byte Flags;
            public byte[] Body;
        }

        private sealed class PacketWriter
        {
            private readonly MemoryStream _buffer = new MemoryStream();

            public int Length => (int)_buffer.Length;
            public byte[] ToArray() => _buffer.ToArray();
            public void Byte(int b) => _buffer.WriteByte((byte)b);
            public void Raw(byte[] bytes) => _buffer.Write(bytes, 0, bytes.Length);

            public void UInt16(int value)
            {
                Byte(value >> 8);
                Byte(value & 0xff);
            }

            public void VarInt(int value)
            {
                do
                {
                    int b = value & 0x7f;
                    value >>= 7;
                    Byte(value > 0 ? b | 0x80 : b);
                } while (value > 0);
            }

            public void Binary(byte[] bytes)
            {
                if (bytes.Length > 0xffff) throw new ArgumentException("MQTT field longer than 65535 bytes");
                UInt16(bytes.Length);
                Raw(bytes);
            }

            public void String(string s) => Binary(Encoding.UTF8.GetBytes(s ?? ""));
        }

        private sealed class PacketReader
        {
            private readonly byte[] _data;
            private int _pos;

            public PacketReader(byte[] data) { _data = data; }

            public byte Byte()
            {
                if (_pos >= _data.Length) throw new IOException("MQTT packet too short");
                return _data[_pos++];
            }

            public ushort UInt16() => (ushort)((Byte() << 8) | Byte());

            public int VarInt()
            {
                int value = 0;
                for (int shift = 0; ; shift += 7)
                {
                    if (shift > 21) throw new IOException("bad MQTT variable integer");
                    byte b = Byte();
                    value |= (b & 0x7f) << shift;
                    if ((b & 0x80) == 0) return value;
                }
            }

            public string String()
            {
                int n = UInt16();
                if (_pos + n > _data.Length) throw new IOException("MQTT packet too short");
                var s = Encoding.UTF8.GetString(_data, _pos, n);
                _pos += n;
                return s;
            }

            public void Skip(int n)
            {
                if (_pos + n > _data.Length) throw new IOException("MQTT packet too short");
                _pos += n;
            }

            public byte[] Rest()
            {
                var rest = new byte[_data.Length - _pos];
                Array.Copy(_data, _pos, rest, 0, rest.Length);
                _pos = _data.Length;
                return rest;
            }
        }
    }
}
