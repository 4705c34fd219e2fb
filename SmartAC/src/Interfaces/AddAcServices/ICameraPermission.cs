using System.Threading.Tasks;

namespace SmartAC.Interfaces.AddAcServices
{
    /// <summary>
    /// Interface to wrap cross platform mobile camera permission.
    /// Used to 'register' platform specific implementations.
    /// </summary>
    public interface ICameraPermission
    {
        /// <summary>
        /// Provides permission granted or not to use camera service.
        /// </summary>
        /// <returns></returns>
        Task<bool> CameraPermission();
    }
}
