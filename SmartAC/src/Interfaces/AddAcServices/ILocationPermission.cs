using System.Threading.Tasks;

namespace SmartAC.Interfaces.AddAcServices
{
    /// <summary>
    /// Interface to wrap cross platform mobile location permission.
    /// Used to 'register' platform specific implementations.
    /// </summary>
    public interface ILocationPermission
    {
        /// <summary>
        /// Provides permission granted or not to use location service.
        /// </summary>
        /// <returns></returns>
        Task<bool> LocationPermission();
    }
}
