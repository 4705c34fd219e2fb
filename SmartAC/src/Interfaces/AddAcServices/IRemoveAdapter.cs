namespace SmartAC.Interfaces.AddAcServices
{
    /// <summary>
    /// Interface to wrap cross platform removes AC adapter from WiFi.
    /// Used to 'register' platform specific implementations.
    /// </summary>
    public interface IRemoveAdapter
    {
        /// <summary>
        /// Provides whether removed adapter from network or not.
        /// </summary>
        /// <param name="SSID"></param>
        /// <param name="Password"></param>
        void RemoveAdapter(string SSID, string Password);
    }
}
