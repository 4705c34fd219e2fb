/*
 * Returns true only for full internet access; Local, ConstrainedInternet, None or Unknown all
 * return false.
 */
using Xamarin.Essentials;

namespace SmartAC.Helper
{
    public class NetworkCheck
    {
        public NetworkCheck()
        {
        }
        public static bool IsNetworkReachable()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }
    }
}
