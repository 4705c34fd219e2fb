// Stand-in for Xam.Plugin.DeviceInfo: the phone's id (a GUID kept in a file, so it stays across runs), model and name.
using System;
using System.IO;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        private static readonly Lazy<IDeviceInfo> Instance = new Lazy<IDeviceInfo>(() => new DeviceInfoStandIn());

        public static IDeviceInfo Current => Instance.Value;
    }

    /// <summary>
    /// The plugin's interface has more members, such as Platform, Version and Idiom.
    /// </summary>
    public interface IDeviceInfo
    {
        /// <summary>A GUID made once and kept in SMARTAC_DEVICEID_FILE (default &lt;temp&gt;/SmartAC/device-id).</summary>
        string Id { get; }

        string Model { get; }

        /// <summary>This machine's name.</summary>
        string DeviceName { get; }
    }

    internal sealed class DeviceInfoStandIn : IDeviceInfo
    {
        private readonly Lazy<string> _id = new Lazy<string>(LoadOrCreateId);

        public string Id => _id.Value;

        /// <summary>
        /// This is fixed here, while the plugin reports the phone's own model.
        /// </summary>
        public string Model => "Phone stand-in";

        public string DeviceName => Environment.MachineName;

        /// <summary>
        /// The plugin gets the id from the platform, not from a file.
        /// </summary>
        private static string LoadOrCreateId()
        {
            string path = Environment.GetEnvironmentVariable("SMARTAC_DEVICEID_FILE");
            if (string.IsNullOrWhiteSpace(path))
                path = Path.Combine(Path.GetTempPath(), "SmartAC", "device-id");
            for (int attempt = 0; attempt < 3; attempt++)
            {
                string existing = ReadId(path);
                if (existing != null) return existing;
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                string id = Guid.NewGuid().ToString();
                try
                {
                    using (var stream = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.Read))
                    using (var writer = new StreamWriter(stream))
                        writer.Write(id);
                    return id;
                }
                catch (IOException) when (File.Exists(path))
                {
                    // another process made it first: read theirs
                    System.Threading.Thread.Sleep(50);
                }
            }
            string last = ReadId(path);
            if (last != null) return last;
            string fresh = Guid.NewGuid().ToString();   // an empty or unreadable file is replaced
            File.WriteAllText(path, fresh);
            return fresh;
        }

        private static string ReadId(string path)
        {
            try
            {
                if (!File.Exists(path)) return null;
                string text = File.ReadAllText(path).Trim();
                return text.Length > 0 ? text : null;
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
