// Stand-in for Xam.Plugin.Badge: the app icon's badge number, printed to standard error as "[badge] N".
using System;
using Plugin.Badge.Abstractions;

namespace Plugin.Badge
{
    public static class CrossBadge
    {
        private static readonly IBadge Instance = new BadgeStandIn();

        public static IBadge Current => Instance;
    }

    internal sealed class BadgeStandIn : IBadge
    {
        public void SetBadge(int badgeNumber)
        {
            Console.Error.WriteLine("[badge] " + badgeNumber);
        }
    }
}

namespace Plugin.Badge.Abstractions
{
    /// <summary>The type of CrossBadge.Current (this also makes the namespace the app's usings name exist).</summary>
    public interface IBadge
    {
        void SetBadge(int badgeNumber);
    }
}
