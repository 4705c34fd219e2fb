/*
 * Declares a ping start call with flags to force IPv4 or IPv6.
 */
namespace SmartAC.Interfaces.ACServices
{
    public interface IPingDNS
    {
        void StartPing(bool forceIPv4, bool forceIPv6 = false);
    }
}
