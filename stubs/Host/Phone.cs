// Stand-in for the phone: starts the app on a headless Forms platform and takes typed touches, one command a line.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public sealed partial class Phone : IDisposable
    {
        const string Help = "commands: tap N | type N TEXT | toggle N | pick N I | row N | back | arrow | outside | answer TEXT | scan TEXT | wait S | screen | quit";
        static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(150);

        readonly object _printLock = new object();
        readonly List<string> _printed = new List<string>();
        MainLoop _loop;
        Dialogs _dialogs;
        string _shown;
        long _printCount;
        volatile bool _dirty;
        long _seenWork;
        DateTime _rendered;
        volatile bool _closing;

        public static Phone Current { get; private set; }

        public TextWriter Output { get; set; } = Console.Out;

        public string Language { get; set; } = "en-US";

        public string PropertiesPath { get; set; } = Environment.GetEnvironmentVariable("SMARTAC_PROPERTIES")
            ?? Path.Combine(Path.GetTempPath(), "SmartAC", "properties.json");

        public TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(5);

        public Application App { get; private set; }

        public string LastScan { get; private set; }

        public bool Closed { get; private set; }

        public IReadOnlyList<string> Printed
        {
            get
            {
                lock (_printLock)
                {
                    return _printed.ToList();
                }
            }
        }

        public void Start(Func<Application> createApp)
        {
            if (Current != null && Current != this)
            {
                Current.Dispose();
            }
            Current = this;
            Closed = _closing = false;
            _loop = new MainLoop(Crashed, Idle);
            Device.PlatformServices = new PlatformServices(_loop);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.info = new PhoneDeviceInfo();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            // Application.Properties reads and saves through the registered IDeserializer, so here
            // it goes through PropertiesFile given PropertiesPath rather than a phone's app
            // storage.
            DependencyService.RegisterSingleton<IDeserializer>(new PropertiesFile(PropertiesPath));
            // A new process: no page or view model of an earlier app still hears the app's messages.
            typeof(MessagingCenter).GetMethod("ClearSubscribers", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
            _dialogs = new Dialogs(this);
            UserDialogs.Instance = _dialogs;
            Xamarin.Essentials.StandIn.Print = Print;
            AppServices.Register(this);
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                }
            }
            var operations = _loop.Operations;
            _loop.Invoke(() =>
            {
                // A new phone shows no popup of an earlier one.
                if (PopupNavigation.Instance.PopupStack.Count > 0)
                {
                    PopupNavigation.Instance.PopAllAsync(false);
                }
                App = createApp();
                App.DescendantAdded += (sender, e) => { Enable(e.Element); WatchWebView(e.Element); };
                App.SendStart();
            });
            Settle(operations);
            Show(false);
        }

        public string Screen() => _loop.Invoke(Render);

        public void Do(string command)
        {
            var parts = (command ?? "").Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || Closed)
            {
                return;
            }
            var verb = parts[0].ToLowerInvariant();
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            var operations = _loop.Operations;
            var printCount = Interlocked.Read(ref _printCount);
            switch (verb)
            {
                case "screen":
                    Show(true);
                    return;
                case "quit":
                    Quit();
                    return;
                case "wait":
                    if (!double.TryParse(rest, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var seconds))
                    {
                        Print("wait S: seconds, e.g. wait 2");
                        return;
                    }
                    Thread.Sleep(TimeSpan.FromSeconds(seconds));
                    break;
                default:
                    try
                    {
                        _loop.Invoke(() => Run(verb, rest));
                    }
                    catch (Exception e)
                    {
                        Crashed(e.InnerException ?? e);
                    }
                    break;
            }
            Settle(operations);
            if (_closing)
            {
                Quit();
                return;
            }
            Show(false);
            if (Interlocked.Read(ref _printCount) == printCount)
            {
                Print("(screen unchanged)");
            }
        }

        /// <summary>The app ends itself: the phone closes it once the touch that asked for it is done.</summary>
        internal void CloseApp() => _closing = true;

        public string WaitFor(string text, double seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                var screen = Screen();
                if (screen.Contains(text))
                {
                    return screen;
                }
                if (clock.Elapsed.TotalSeconds > seconds)
                {
                    throw new TimeoutException($"\"{text}\" is not on the screen after {seconds} s:\n{screen}");
                }
                Thread.Sleep(50);
            }
        }

        public T Invoke<T>(Func<T> func) => _loop.Invoke(func);

        public void Invoke(Action action) => _loop.Invoke(action);

        public void Print(string line)
        {
            lock (_printLock)
            {
                _printed.Add(line);
                _printCount++;
                Output?.WriteLine(line);
                Output?.Flush();
            }
        }

        public void Dispose()
        {
            _dialogs?.Unsubscribe();
            _loop?.Stop();
            if (Current == this)
            {
                Current = null;
            }
        }

        internal void Changed() => _dirty = true;

        void Run(string verb, string rest)
        {
            var args = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (!Help.Contains(" " + verb + " "))
            {
                Print(Help);
                return;
            }
            if (_dialogs.HasPending && verb != "answer" && verb != "scan")
            {
                Print("a dialog is open: answer it first");
                return;
            }
            switch (verb)
            {
                case "tap":
                    Use(_items, "item", args, item => item.Tap);
                    break;
                case "type":
                    Use(_items, "item", args, item => item.Type == null ? null : () => item.Type(args.Length > 1 ? args[1] : ""));
                    break;
                case "toggle":
                    Use(_items, "item", args, item => item.Toggle);
                    break;
                case "pick":
                    Use(_items, "item", args, item => item.Pick == null || args.Length < 2 || !int.TryParse(args[1], out var index) ? null : () => item.Pick(index));
                    break;
                case "row":
                    Use(_rows ?? new List<Item>(), "row", args, item => item.Tap);
                    break;
                case "back":
                    Back();
                    break;
                case "arrow":
                    // The navigation bar's back arrow pops the page without asking it, unlike the phone's back button.
                    VisiblePage(out _);
                    if (_arrow == null || PopupNavigation.Instance.PopupStack.Count > 0)
                    {
                        Print("no back arrow on the screen");
                    }
                    else
                    {
                        _arrow.PopAsync();
                    }
                    break;
                case "outside":
                    var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                    if (popup == null)
                    {
                        Print("no popup is open");
                    }
                    else
                    {
                        popup.SendBackgroundClick();
                    }
                    break;
                case "answer":
                    _dialogs.Answer(rest);
                    break;
                case "scan":
                    LastScan = rest;
                    Print($"[camera] reads: {rest}");
                    var camera = (Element)PopupNavigation.Instance.PopupStack.LastOrDefault() ?? VisiblePage(out _);
                    foreach (var scanner in camera?.Descendants().OfType<SmartAC.CustomControls.BarcodeScanner>() ?? Enumerable.Empty<SmartAC.CustomControls.BarcodeScanner>())
                    {
                        // The typed text is handed through ReceiveBarcode to each BarcodeScanner
                        // on the top popup or visible page, in place of camera frames.
                        scanner.ReceiveBarcode(rest);
                    }
                    break;
            }
        }

        void Use(List<Item> items, string what, string[] args, Func<Item, Action> action)
        {
            if (args.Length == 0 || !int.TryParse(args[0], out var number) || number < 1 || number > items.Count)
            {
                Print($"no {what} {(args.Length > 0 ? args[0] : "")} on the screen");
                return;
            }
            var item = items[number - 1];
            var run = action(item);
            if (run == null)
            {
                Print($"{what} {number} cannot do that: {item.Text}");
            }
            else if (!item.Enabled)
            {
                Print($"{what} {number} is disabled: {item.Text}");
            }
            else
            {
                run();
            }
        }

        void Back()
        {
            var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
            if (popup != null)
            {
                var handler = popup.GetType().GetMethod("OnBackButtonPressed", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (handler.DeclaringType == typeof(Page) || !popup.SendBackButtonPressed())
                {
                    PopupNavigation.Instance.PopAsync();
                }
                return;
            }
            var main = App.MainPage;
            if (main == null)
            {
                return;
            }
            var modals = main.Navigation.ModalStack;
            var top = modals.Count > 0 ? modals[modals.Count - 1] : main;
            if (top is FlyoutPage flyout && flyout.IsPresented)
            {
                flyout.IsPresented = false;
            }
            else if (!top.SendBackButtonPressed())
            {
                if (modals.Count > 0)
                {
                    main.Navigation.PopModalAsync();
                }
                else
                {
                    // Only a message: unlike a phone, the app is not sent to sleep and keeps
                    // taking commands.
                    Print("[phone] back on the first page: the app goes to the background");
                }
            }
        }

        void Quit()
        {
            Task save = null;
            _loop.Invoke(() =>
            {
                App.SendSleep();
                save = App.SavePropertiesAsync();
            });
            // A save still running after SettleTimeout is not waited for.
            save.Wait(SettleTimeout);
            Print("[phone] the app is closed");
            Closed = true;
            Dispose();
        }

        void Settle(int operations)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed < SettleTimeout)
            {
                Thread.Sleep(20);
                if (_loop.IsQuiet(Quiet) && (_loop.Operations <= operations || _dialogs.HasPending))
                {
                    return;
                }
            }
        }

        void Show(bool always)
        {
            _loop.Invoke(() =>
            {
                var screen = Render();
                if (always || screen != _shown)
                {
                    _shown = screen;
                    Print(screen);
                }
            });
        }

        void Idle()
        {
            var worked = _loop.Worked;
            if (App == null || (!_dirty && worked == _seenWork && DateTime.UtcNow - _rendered < TimeSpan.FromSeconds(1)))
            {
                return;
            }
            _dirty = false;
            _seenWork = worked;
            _rendered = DateTime.UtcNow;
            Show(false);
        }

        void Crashed(Exception e)
        {
            Print($"[crash] {e}");
        }

        /// <summary>
        /// With no renderers here, nothing else sets IsPlatformEnabled, which Xamarin.Forms
        /// platform code sets when a renderer is attached to an element.
        /// </summary>
        static void Enable(Element element)
        {
            if (element is VisualElement visual && !visual.IsPlatformEnabled)
            {
                visual.IsPlatformEnabled = true;
            }
        }
    }
}
