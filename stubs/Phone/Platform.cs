// Part of the phone stand-in: the platform services MAUI asks the phone for (a UI thread with its
// dispatcher, the app's folders, the position, the launcher, the clipboard and the BLE advertiser).
using System.Collections.Concurrent;
using System.Diagnostics;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Dispatching;
using SolbeTro;

namespace Phone
{
    /// <summary>
    /// The UI thread: work posted to it runs when the host pumps it.
    /// </summary>
    public class UiThread : SynchronizationContext, IDispatcherProvider, IDispatcher
    {
        readonly BlockingCollection<Action> mQueue = new BlockingCollection<Action>();
        public Thread Thread { get; } = Thread.CurrentThread;

        public override void Post(SendOrPostCallback Callback, object State) => mQueue.Add(() => Callback(State));

        public override void Send(SendOrPostCallback Callback, object State)
        {
            if (Thread.CurrentThread == Thread)
                Callback(State);
            else
            {
                using var lDone = new ManualResetEventSlim();
                Post(s => { try { Callback(s); } finally { lDone.Set(); } }, State);
                lDone.Wait();
            }
        }

        /// <summary>
        /// Runs posted work until none has come for Idle while the network is quiet, or until
        /// Limit.
        /// </summary>
        public void Pump(TimeSpan Idle, TimeSpan Limit)
        {
            DateTime lEnd = DateTime.Now + Limit;
            DateTime lQuiet = DateTime.Now + Idle;
            while (DateTime.Now < lEnd && (DateTime.Now < lQuiet || Network.Busy))
            {
                if (!mQueue.TryTake(out Action lWork, TimeSpan.FromMilliseconds(10)))
                    continue;
                lQuiet = DateTime.Now + Idle;
                try
                {
                    lWork();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[phone] unhandled: " + ex.Message);
                }
            }
        }

        public IDispatcher GetForCurrentThread() => this;
        public bool IsDispatchRequired => Thread.CurrentThread != Thread;

        public bool Dispatch(Action Action)
        {
            mQueue.Add(Action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan Delay, Action Action)
        {
            Task.Delay(Delay).ContinueWith(t => mQueue.Add(Action));
            return true;
        }

        public IDispatcherTimer CreateTimer() => new UiTimer(this);

        class UiTimer : IDispatcherTimer
        {
            readonly UiThread mThread;
            Timer mTimer;

            public UiTimer(UiThread Thread) => mThread = Thread;
            public TimeSpan Interval { get; set; }
            public bool IsRepeating { get; set; } = true;
            public bool IsRunning => mTimer != null;
            public event EventHandler Tick;

            public void Start()
            {
                mTimer = new Timer(s => mThread.Dispatch(() =>
                {
                    Tick?.Invoke(this, EventArgs.Empty);
                    if (!IsRepeating)
                        Stop();
                }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
            }

            public void Stop()
            {
                mTimer?.Dispose();
                mTimer = null;
            }
        }
    }

    /// <summary>
    /// Counts the app's requests on the network, so the screen is read once their answers are in.
    /// </summary>
    public class Network : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int mInFlight;
        static IDisposable mSubscription;

        static long mLastAnswer;

        public static int InFlight => mInFlight;

        /// <summary>
        /// A request is on the network, or an answer came in the last half second and its body may
        /// still be on its way to the app.
        /// </summary>
        public static bool Busy => mInFlight > 0 || Environment.TickCount64 - Interlocked.Read(ref mLastAnswer) < 500;

        public static void Watch()
        {
            mSubscription ??= DiagnosticListener.AllListeners.Subscribe(new Network());
        }

        public void OnNext(DiagnosticListener Listener)
        {
            if (Listener.Name == "HttpHandlerDiagnosticListener")
                Listener.Subscribe(this);
        }

        public void OnNext(KeyValuePair<string, object> Event)
        {
            if (Event.Key == "System.Net.Http.Request")
                Interlocked.Increment(ref mInFlight);
            else if (Event.Key == "System.Net.Http.Response")
            {
                Interlocked.Exchange(ref mLastAnswer, Environment.TickCount64);
                Interlocked.Decrement(ref mInFlight);
            }
        }

        public void OnCompleted() { }
        public void OnError(Exception Error) { }
    }

    /// <summary>
    /// The sizes the phone gives to named font sizes.
    /// </summary>
    public class PhoneFontSizes : IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize Size, Type TargetElementType, bool UseOldSizes)
        {
            return Size switch
            {
                NamedSize.Micro => 10,
                NamedSize.Small => 12,
                NamedSize.Large => 20,
                NamedSize.Title => 24,
                _ => 14
            };
        }
    }

    /// <summary>
    /// The app's folders, under the data folder given to the phone, so they survive a restart.
    /// </summary>
    public class PhoneFileSystem : IFileSystem
    {
        readonly string mRoot;

        public PhoneFileSystem(string Root)
        {
            mRoot = Root;
            Directory.CreateDirectory(CacheDirectory);
            Directory.CreateDirectory(AppDataDirectory);
        }

        public string CacheDirectory => Path.Combine(mRoot, "cache");
        public string AppDataDirectory => Path.Combine(mRoot, "data");
        public Task<Stream> OpenAppPackageFileAsync(string Filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, Filename)));
        public Task<bool> AppPackageFileExistsAsync(string Filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, Filename)));
    }

    /// <summary>
    /// The phone's position, as given to the phone.
    /// </summary>
    public class PhoneGeolocation : IGeolocation
    {
        public Location Position { get; set; }
        public bool IsListeningForeground { get; private set; }
        public bool IsEnabled => true;
        public event EventHandler<GeolocationLocationChangedEventArgs> LocationChanged;
        public event EventHandler<GeolocationListeningFailedEventArgs> ListeningFailed;

        public Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Position);

        public Task<Location> GetLocationAsync(GeolocationRequest Request, CancellationToken Token)
        {
            IsListeningForeground = true;
            Console.WriteLine($"[phone] location {Position?.Latitude},{Position?.Longitude}");
            return Task.FromResult(Position);
        }

        public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest Request)
        {
            IsListeningForeground = true;
            return Task.FromResult(true);
        }

        public void StopListeningForeground()
        {
            IsListeningForeground = false;
            Console.WriteLine("[phone] location stopped");
        }
    }

    /// <summary>
    /// Opens nothing: prints the address the app asks to open.
    /// </summary>
    public class PhoneLauncher : ILauncher
    {
        public List<Uri> Opened { get; } = new List<Uri>();
        public Task<bool> CanOpenAsync(Uri Uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri Uri)
        {
            Opened.Add(Uri);
            Console.WriteLine($"[launcher] {Uri}");
            return Task.FromResult(true);
        }

        public Task<bool> OpenAsync(OpenFileRequest Request) => Task.FromResult(false);
        public Task<bool> TryOpenAsync(Uri Uri) => OpenAsync(Uri);
    }

    public class PhoneClipboard : IClipboard
    {
        public string Text { get; private set; }
        public bool HasText => Text != null;
        public event EventHandler<EventArgs> ClipboardContentChanged;
        public Task<string> GetTextAsync() => Task.FromResult(Text);

        public Task SetTextAsync(string Text)
        {
            this.Text = Text;
            Console.WriteLine($"[clipboard] {Text}");
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// What the phone says of itself: a stand-in, not one of MAUI's platforms.
    /// </summary>
    public class PhoneDeviceInfo : IDeviceInfo
    {
        public string Model => "Phone stand-in";
        public string Manufacturer => "SolbeTro";
        public string Name => "phone";
        public string VersionString => "1.0";
        public Version Version => new Version(1, 0);
        public DevicePlatform Platform => DevicePlatform.Create("Phone stand-in");
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Virtual;
    }

    /// <summary>
    /// The phone's BLE radio: prints what it is asked to advertise.
    /// </summary>
    public class PhoneBle : IBle
    {
        public static string Advertised { get; private set; }
        public bool IsAdvertising => Advertised != null;
        public int AdvertisingMode { get; set; }
        public int PowerLevel { get; set; }

        public void Start(string UID, int Major, int Minor)
        {
            Advertised = $"{UID} {Major} {Minor}";
            Console.WriteLine($"[ble] advertising {Advertised} mode {AdvertisingMode}");
        }

        public void Stop(bool FullStop = false)
        {
            Advertised = null;
            Console.WriteLine("[ble] stopped");
        }
    }
}
