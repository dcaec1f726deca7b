/*
 * Holds the settings panel's bindable state and passes its map and notification work on. The
 * toolkit turns each [ObservableProperty] field into a property that raises change notifications.
 * TSStorage is read from stored JSON when the view model is built and written back by
 * SaveAppSettings. Map drawing goes through State, a MapService created on first use over
 * MapElements and attachedPins. The service helpers call NotificationService, turning their
 * arguments into one text, mostly JSON of the object given.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Maui.Controls.Maps;
using Newtonsoft.Json;
using SolbeTro.Classes;
using SolbeTro.Interfaces;
using SolbeTro.Models;
using SolbeTro.Services;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace SolbeTro.ViewModels
{
    /// <summary>
    /// The settings panel's state. The background notification service is NotificationService.
    /// </summary>
    public partial class SettingsViewModel
    {
        /// <summary>
        /// Each field yields a public property of the same name, capitalised, e.g. isRQ gives IsRQ.
        /// </summary>
        [ObservableProperty] private bool isRQ;
        [ObservableProperty] private bool isPT;
        [ObservableProperty] private bool isDist0;
        [ObservableProperty] private bool isDist000;
        [ObservableProperty] private bool isDist1;
        [ObservableProperty] private bool isDist2;
        [ObservableProperty] private bool isHour;
        [ObservableProperty] private bool isRQM;
        [ObservableProperty] private bool isGoRQ;
        [ObservableProperty] private bool isArchVisible;
        [ObservableProperty] private double globalLat;
        [ObservableProperty] private double globalLong;
        [ObservableProperty] private string globalLoc;
        [ObservableProperty] private Location myPlaces = new Location();
        [ObservableProperty] private string prof;
        [ObservableProperty] private string selectedUID;
        /// <summary>
        /// When nothing is stored, deserializing yields null and a fresh TSStorage is used.
        /// </summary>
        [ObservableProperty] private TSStorage tSStorage = JsonConvert.DeserializeObject<TSStorage>(App.Load("TSStorage") ?? "") ?? new TSStorage();
        [ObservableProperty] private object simpleDatePicker1_DateSelected;
        [ObservableProperty] private object simpleDatePicker2_DateSelected;
        [ObservableProperty] private int timeConst = 15;
        [ObservableProperty] private double progress;
        [ObservableProperty] private int totalobec;
        [ObservableProperty] private int nodeVal;
        [ObservableProperty] private int nodeThreshold;
        [ObservableProperty] private int pinsHiddenClicked;
        [ObservableProperty] private string addedHours;
        [ObservableProperty] private DateTime baseStartingDate;
        [ObservableProperty] private DateTime baseEndingDate;
        [ObservableProperty] private int sizeScreens;
        [ObservableProperty] private string eoffsetT;
        [ObservableProperty] private string noffsetT;
        [ObservableProperty] private string taNotes = "";

        public LocationType mainState { get; set; }
        public Editor InputViewQ { get; } = new Editor();
        public CMMap MapElements { get; } = new CMMap();
        /// <summary>
        /// MapService adds its pins here too, so the next refresh can take them off the map.
        /// </summary>
        public List<Pin> attachedPins { get; } = new List<Pin>();
        public ServicePreferences Pref { get; } = new ServicePreferences();

        IMapService mState;
        public IMapService State
        {
            // Built lazily, once, over the same map and pin list the view model exposes.
            get { return mState ??= new MapService(MapElements, attachedPins); }
        }

        /// <summary>
        /// Writes TSStorage to TSStorage.json, where a new view model reads it back.
        /// </summary>
        public void SaveAppSettings()
        {
            App.SaveStorage(JsonConvert.SerializeObject(TSStorage));
        }

        void GoMakeVisible()
        {
            MapElements.IsVisible = true;
            // Shows the map and sets IsGoRQ, which notifies bindings of both changes.
            IsGoRQ = true;
        }

        void SetCurrentPlace(Location Place)
        {
            MyPlaces = Place;
        }

        Task StartNotificationTask(Api.RNotificationPt Notification)
        {
            return NotificationService.Notify(JsonConvert.SerializeObject(Notification));
        }

        void StartNotificationService(object Notification, string Text)
        {
            // Without a notification object only Text is sent; otherwise its JSON, a space and
            // Text.
            NotificationService.Start(Notification == null ? Text : JsonConvert.SerializeObject(Notification) + " " + Text);
        }

        void ContinueExecutionService(int Minutes)
        {
            // Minutes become a TimeSpan, e.g. 15 gives 00:15:00.
            NotificationService.Continue(TimeSpan.FromMinutes(Minutes));
        }

        bool IsServiceRunning()
        {
            return NotificationService.IsRunning;
        }

        void doBindService(bool Bind)
        {
            NotificationService.Bind(Bind);
        }

        void doUnBindService()
        {
            // Same call as doBindService(false).
            NotificationService.Bind(false);
        }

        Task NotifyServiceAsync(ServicePreferences Preferences, bool Restart)
        {
            // The preferences go as JSON, followed by " restart" when Restart is set.
            return NotificationService.Notify(JsonConvert.SerializeObject(Preferences) + (Restart ? " restart" : ""));
        }
    }

    /// <summary>
    /// What the notification service is told of its uploads.
    /// </summary>
    public class ServicePreferences
    {
        /// <summary>
        /// Travels to the service in NotifyServiceAsync's JSON with the upload flag.
        /// </summary>
        public long BYTEthreshold { get; set; }
        public bool UploadFromService { get; set; }
    }
}
