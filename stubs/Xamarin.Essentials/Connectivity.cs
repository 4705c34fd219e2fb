// Stand-in for Xamarin.Essentials Connectivity: this machine reaches the loopback stand-ins, over Wi-Fi, and that never changes.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        /// <summary>
        /// Always Internet in this stub; Xamarin.Essentials reports the device's current access.
        /// </summary>
        public static NetworkAccess NetworkAccess => NetworkAccess.Internet;

        public static IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            // Handlers are dropped, so the event is never raised, unlike Xamarin.Essentials, which
            // raises it when connectivity changes.
            add { }
            remove { }
        }
    }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public enum NetworkAccess
    {
        Internet = 4
    }

    public enum ConnectionProfile
    {
        WiFi = 4
    }
}
