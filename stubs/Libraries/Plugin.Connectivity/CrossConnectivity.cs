// Stand-in for Xam.Plugin.Connectivity: reachability as a real TCP connect from this machine.
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        /// <summary>
        /// A host given as a URL is reached at its host name, and at its own port when the URL names one.
        /// </summary>
        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (Uri.TryCreate(host, UriKind.Absolute, out var uri))
            {
                host = uri.Host;
                port = uri.IsDefaultPort ? port : uri.Port;
            }
            using (var client = new TcpClient())
            {
                try
                {
                    var connect = client.ConnectAsync(host, port);
                    return await Task.WhenAny(connect, Task.Delay(msTimeout)) == connect && client.Connected;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }
    }
}
