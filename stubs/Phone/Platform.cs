// Part of the phone stand-in: the platform services MAUI asks the phone for (a UI thread with its
// dispatcher, the app's folders, the position, the launcher, the clipboard and the BLE advertiser).
using System.Collections.Concurrent;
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
        /// Runs posted work until none has come for Idle, or until Limit.
        /// </summary>
        public void Pump(TimeSpan Idle, TimeSpan Limit)
        {
            DateTime lEnd = DateTime.Now + Limit;
            while (DateTime.Now < lEnd && mQueue.TryTake(out Action lWork, Idle))
            {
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
