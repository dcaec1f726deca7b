/*
 * Holds app-wide state behind a static Instance: the API client, a location provider, the current
 * location and map icon zoom (each raising its own change event), and feature flags read as bits
 * of mAppSettings. The constructor applies a brand theme, then creates the API client and location
 * provider before publishing Instance. OnSleep and OnResume stop and restart location tracking and
 * toggle the user marker on a MapPage. Load and Save read and write JSON text under the app data
 * Storage folder. Toasts appear only after LogAppStatus has marked the app as open.
 */
using System.Runtime.CompilerServices;
using OneSignalSDK.DotNet;
using OneSignalSDK.DotNet.Core;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;

namespace SolbeTro
{


    public partial class App : Application
    {
        /// <summary>
        /// Backing field for CurrentLocation, whose setter raises CurrentLocationChanged.
        /// </summary>
        Coordinates mLocation;
        /// <summary>
        /// Bit flags read by AltLoginEnabled (1), UserMessagesEnabled (2) and FencesEnabled (4);
        /// for example 5 enables alternate login and fences but not user messages.
        /// </summary>
        int mAppSettings;

        public event CurrentLocationChangedHandler CurrentLocationChanged;
        public event EventHandler ZoomUpdated;
        /// <summary>
        /// Starts false, so MakeToast shows nothing until LogAppStatus receives a status containing
        /// "Resumed" or "Activated".
        /// </summary>
        private static bool isAppOpen = false;

         public static void LogAppStatus(string status)
        {
            // Any other status, such as "Stopped", marks the app closed; Contains is
            // case-sensitive, so "resumed" also counts as closed.
            isAppOpen = status.Contains("Resumed") || status.Contains("Activated");
            Console.WriteLine($"App Status: {status}, Is App Open: {isAppOpen}");
        }
        

    /// <summary>
    /// Returns true whether or not a toast was shown; 14 is passed as the toast text size.
    /// </summary>
    public static async Task<bool> MakeToast(string Text, ToastDuration duration)
    {
        if (isAppOpen)
        {
            var toast = Toast.Make(Text, duration, 14);

            await toast.Show();
        }
        return true;
       
    }

        public static IServiceProvider Services { get; set; }
       


        /// <summary>
        /// Starts at 1; MapIconZoom raises ZoomUpdated only when a different value is assigned.
        /// </summary>
        double mZoom = 1;

        public App()
        {
            InitializeComponent();

            // Ensure the application uses light mode
            Current.UserAppTheme = AppTheme.Light;

            SetTheme(Brand.ToString());

            Api = new ApiAccess();
            LocationProvider = new LocationService();

            // Assigned after Api and LocationProvider are created, so callers reaching
            // App.Instance find both already set.
            Instance = this;
            
      

        }

        public void SetTheme(string theme)
        {
           // Clearing first keeps repeated calls from stacking old theme dictionaries; the shared
           // Styles dictionary is then re-added after the theme on every branch.
           Application.Current.Resources.MergedDictionaries.Clear();

           
            // Unknown or empty brand names fall through to the GardaRix theme.
            if (theme == "GardaRix")
            {

               
                var trackTheme = new Resources.Styles.GardaRixTheme();
                Current.Resources.MergedDictionaries.Add(trackTheme);
            }
            else if (theme == "Selrano" || theme == "Brarivan")
            {
                var trackTheme = new Resources.Styles.SelranoTheme();
                Current.Resources.MergedDictionaries.Add(trackTheme);

            }
            else if (theme == "BrarivanLite")
            {
                var trackTheme = new Resources.Styles.TI247LiteTheme();
                Current.Resources.MergedDictionaries.Add(trackTheme);
            }
            else
            {
                var trackTheme = new Resources.Styles.GardaRixTheme();
                Current.Resources.MergedDictionaries.Add(trackTheme);
            }
            
             var styles = new Resources.Styles.Styles();
             Current.Resources.MergedDictionaries.Add(styles);

        }

       

        /// <summary>
        /// Marks the app paused, stops location updates and hides the user marker if a MapPage is
        /// the main page; any exception is swallowed so sleeping is not interrupted.
        /// </summary>
        protected override void OnSleep()
        {
            try
            {
                IsPaused = true;
                if (LocationProvider != null)
                {
                    LocationProvider.StopMyLocation();
                }
                if (Application.Current.MainPage is MapPage currentPage)
                {
                   currentPage.ShowUser = false;
                }
              
            }
            catch (Exception ex)
            {
              // do nothing
            }
        }


        /// <summary>
        /// Reverses OnSleep: clears the pause flag, restarts location updates and shows the user
        /// marker again on a MapPage.
        /// </summary>
        protected override void OnResume()
        {
            try
            {
                IsPaused = false;
                if (LocationProvider != null)
                {
                    LocationProvider.MyLocation();
                }
                if (Application.Current.MainPage is MapPage currentPage)
                {
                    currentPage.ShowUser = true;
                }
            }
            catch (Exception ex)
            {
               // do nothing
            }
        }

        public ILocation LocationProvider { get; set; }
        public bool IsPaused { get; set; }

        public static App Instance { get; set; }

        public Coordinates CurrentLocation { 
            get
            {
                return mLocation;
            }
            set
            {
                mLocation = value;
                // Raised on every assignment, even when the value is unchanged, unlike
                // MapIconZoom.
                if (CurrentLocationChanged != null)
                {
                    CurrentLocationChanged(mLocation);
                }
            }
        }

        public bool HideDeviceInfo
        {
            get; set;
        }

        public bool AltLoginEnabled
        {
            // Masks a single bit; with mAppSettings = 6, 6 & 1 is 0, so this is false.
            get { return (mAppSettings & 1) == 1; }
        }

        public bool UserMessagesEnabled
        {
            get { return ((mAppSettings & 2) == 2); }
        }

        public bool FencesEnabled
        {
            get { return ((mAppSettings & 4) == 4); }
        }


        /// <summary>
        /// Stores the push user ID and token on the shared User instance.
        /// </summary>
        private void IdsAvailable(string userID, string pushToken)
        {
            User.Instance.PlayerUserID = userID;
            User.Instance.PlayerToken = pushToken;
        }

        public double MapIconZoom { 
            get
            {
                return mZoom;
            }
            set
            {
                if (mZoom != value)
                {
                    mZoom = value;

                    if (ZoomUpdated != null)
                    {
                        // Event arguments are passed as null, so handlers must not rely on them.
                        ZoomUpdated(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Runs LoadInternal on the thread pool and blocks for its result; Load("X") reads
        /// Storage/X.json, returning its text, an empty string if it is missing, or null on any
        /// failure.
        /// </summary>
        public static string Load(string name)
        {
            try
            {
                return Task.Run(() => { return LoadInternal(name); }).Result;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Writes the User's details to UserInfo.json beside TSStorage.json, where Load reads them.
        /// </summary>
        public static async void Save(string value)
        {
            try
            {
                // CreateDirectory does nothing if the folder exists, and WriteAllText replaces any
                // earlier file contents.
                var storageFolder = Path.Combine(FileSystem.AppDataDirectory, "Storage");
                Directory.CreateDirectory(storageFolder);
                File.WriteAllText(Path.Combine(storageFolder, "UserInfo.json"), value);
            }
            catch (Exception ex)
            {
                // Errors are reported only when Api has been set; otherwise they are dropped.
                Api?.ErrorHandler(ex.ToString(), LogItemTypeEnum.General);
            }
        }

        public static bool CorruptedStorageFlag { get; set; }

        async static Task<string> LoadInternal(string name)
        {
            // Starts empty so that a missing file yields "" rather than null.
            string json = "";
            CacheModel user = new CacheModel();

            try
            {
                var documentsDirectory = Path.Combine(FileSystem.AppDataDirectory, "Storage");

                var filePath = Path.Combine(documentsDirectory, name + ".json");

                // A missing file returns an empty string, distinct from the null returned on
                // failure.
                if (File.Exists(filePath))
                {
                    json = File.ReadAllText(filePath);
                }

            }
            catch (Exception ex)
            {
                ex.ToString();
                json = null;
            }

            return json;
        }

        public static ApiAccess Api { get; set; }


        public static string On { get; set; }
        public static string Off { get; set; }
       

     
    }

}
