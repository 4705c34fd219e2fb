/*
 * Provides one shared manager for adding AC units. The Instance getter lazily creates both the
 * manager and the static ACDeviceServices that GetAddACManagement forwards to, so that getter must
 * have been read before GetAddACManagement is called. CompareVersion is a separate helper that
 * orders two dot-separated version strings segment by segment.
 */
using SmartAC.Helper;
using SmartAC.Models.ACServices;

namespace SmartAC.Services.ACServices
{
    internal class AddACManager
    {
        static AddACManager instance;
        public static AddACManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new AddACManager();
                    aCDeviceServices = new ACDeviceServices();
                }
                return instance;
            }
        }

        /// <summary>
        /// This is static and is assigned only inside the Instance getter, so it stays null until
        /// that getter has been read.
        /// </summary>
        static ACDeviceServices aCDeviceServices;

        public AddACManagementModel addACManagement { get; set; }        


        public async System.Threading.Tasks.Task<AddACManagementResponse> GetAddACManagement()
        {
            return await aCDeviceServices.GetAddACManagement();

        }

        /// <summary>
        /// Returns:
        /// - A negative integers if x[N] &lt; y[N]
        /// - A positive integer if x[N] &gt; y[N]
        /// - Zero if they're equal
        /// </summary>
        public int CompareVersion(string x, string y)
        {
            // Split always yields at least one segment, even for an empty string. A null x or y
            // throws here.
            string[] versionX = x.Split('.');
            string[] versionY = y.Split('.');

            int max = System.Math.Max(versionX.Length, versionY.Length);

            if (max > 0)
            {
                for (int i = 0; i < max; i++)
                {
                    // The string that runs out of segments first counts as smaller, even if its
                    // remaining segments would be zero: "1.2" against "1.2.0" returns -1.
                    if (versionX.Length <= i)
                        return -1;

                    if (versionY.Length <= i)
                        return 1;

                    string tempX = versionX[i];
                    string tempY = versionY[i];

                    // Empty segments count as zero, so "1..3" equals "1.0.3".
                    if (string.IsNullOrEmpty(tempX)) tempX = "0";
                    if (string.IsNullOrEmpty(tempY)) tempY = "0";

                    int xPart, yPart;
                    // If either segment is not an integer, the two are compared as text with
                    // string.CompareTo, and only the sign of that result matters. Equal text moves
                    // on to the next segment, so "1.a" against "1.b" is negative.
                    if (!int.TryParse(tempX, out xPart) || !int.TryParse(tempY, out yPart))
                    {
                        int r = tempX.CompareTo(tempY);
                        if (r != 0)
                            return r;
                    }
                    else if (xPart != yPart)
                    {
                        if (xPart < yPart)
                            return -1;
                        else
                            return 1;
                    }
                }

                return 0;
            }

            return x.CompareTo(y);
        }

    }
}
