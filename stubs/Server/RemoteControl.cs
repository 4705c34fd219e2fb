// The units' own remote controls: a change made at the unit, not through the app, that the unit reports to the phones.
using System.Threading;

namespace Server
{
    public partial class CloudServer
    {
        private int _nextRemoteMessage;

        /// <summary>A press on the unit's remote control: the unit takes the command (38 hex, "ff" leaves a field) and
        /// reports its state under a message id of its own.</summary>
        public void PressRemote(SimulatedAc ac, string command)
        {
            lock (Sync) ac.Merge(command);
            ReportState(ac, $"AC_{ac.DeviceUniqueId}-{Interlocked.Increment(ref _nextRemoteMessage):D8}");
        }
    }
}
