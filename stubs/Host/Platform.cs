// Stand-in for what Forms.Init does on a phone: platform services, screen metrics, resources and the properties store.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    sealed class PlatformServices : IPlatformServices
    {
        readonly MainLoop _loop;
        readonly HashSet<Timer> _timers = new HashSet<Timer>();

        public PlatformServices(MainLoop loop)
        {
            _loop = loop;
        }

        public bool IsInvokeRequired => !_loop.IsLoopThread;

        /// <summary>
        /// The platform is fixed at Android and the theme at Light here, where a phone reports its
        /// own platform and the theme the user has chosen.
        /// </summary>
        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _loop.Post(action);

        public Ticker CreateTicker() => new LoopTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToHexString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            }
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Header: return 18;
                case NamedSize.Title: return 22;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        /// <summary>
        /// Every named colour gives Color.Default in this stub, where a phone resolves the name to
        /// a system colour.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Native views are not measured: the size is the constraint capped at 100 by 20, where a
        /// phone measures the real native control.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(Math.Min(widthConstraint, 100), Math.Min(heightConstraint, 20)));

        /// <summary>
        /// An empty stream comes back for any uri, with no download.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());

        /// <summary>
        /// This throws, where a phone returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("no isolated storage on this phone");

        public void OpenUriAction(Uri uri) => Phone.Current?.Print($"[phone] opens {uri}");

        public void QuitApplication() => Phone.Current?.Print("[phone] the app quits");

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Post(() =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    lock (_timers)
                    {
                        _timers.Remove(timer);
                    }
                    timer.Dispose();
                }
            }));
            lock (_timers)
            {
                _timers.Add(timer);
            }
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }
    }

    sealed class LoopTicker : Ticker
    {
        readonly MainLoop _loop;
        Timer _timer;

        public LoopTicker(MainLoop loop)
        {
            _loop = loop;
        }

        protected override void EnableTimer() =>
            _timer = new Timer(_ => _loop.Post(() => SendSignals()), null, 16, 16);

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    sealed class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    sealed class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    sealed class PropertiesFile : IDeserializer
    {
        readonly string _path;

        public PropertiesFile(string path)
        {
            _path = path;
        }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> properties = new Dictionary<string, object>();
            if (File.Exists(_path))
            {
                var saved = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(_path));
                foreach (var entry in saved)
                {
                    var type = Type.GetType(entry.Value[0]);
                    if (type != null)
                    {
                        properties[entry.Key] = type == typeof(DateTime)
                            ? DateTime.Parse(entry.Value[1], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
                            : type == typeof(byte[])
                            ? Convert.FromBase64String(entry.Value[1])
                            : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(entry.Value[1]);
                    }
                }
            }
            return Task.FromResult(properties);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            var saved = new Dictionary<string, string[]>();
            foreach (var entry in properties)
            {
                if (entry.Value != null)
                {
                    var type = entry.Value.GetType();
                    var text = entry.Value is DateTime time ? time.ToString("o")
                        : entry.Value is byte[] bytes ? Convert.ToBase64String(bytes)
                        : TypeDescriptor.GetConverter(type).ConvertToInvariantString(entry.Value);
                    saved[entry.Key] = new[] { type.Assembly == typeof(object).Assembly ? type.FullName : type.AssemblyQualifiedName, text };
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            File.WriteAllText(_path, JsonSerializer.Serialize(saved, new JsonSerializerOptions { WriteIndented = true }));
            return Task.CompletedTask;
        }
    }
}
