using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Extensions;
using Microsoft.Maui;

#if ANDROID
using TrackServerTrack.Platforms.Android.Utils;
#endif
using SolbeTro.Classes;
using SolbeTro.Models;
using SolbeTro.Utils;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Graphics;
using System.Collections.Immutable;
using System.Globalization;
using Microsoft.Maui.Controls.Maps;
using Map = Microsoft.Maui.Controls.Maps.Map;
using Location = Microsoft.Maui.Devices.Sensors.Location;
using Newtonsoft.Json;
using CommunityToolkit.Maui.ImageSources;
using CommunityToolkit.Mvvm.Input;
#if ANDROID
using Xamarin.Google.Crypto.Tink.Prf;
using Android.Media.Browse;
using SolbeTro.Platforms.Android.Interfaces;
using Android.Locations;
using Kotlin.Properties;
using static Xamarin.Google.Crypto.Tink.Hybrid.HpkeParamsKem;
#endif
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Alerts;
#if ANDROID
using AndroidX.AppCompat.Graphics.Drawable;
using Bumptech.Glide.Manager;
#endif
using Microsoft.Maui.Hosting;
#if ANDROID
using SolbeTro.Platforms.Android.Utils;
#endif
using SolbeTro.Interfaces;
#if ANDROID
using SolbeTro.Platforms.Android;
#endif
using Microsoft.Maui.Platform;
#if ANDROID
using Android.Icu.Number;
using AndroidX.Core.View;
#endif

namespace SolbeTro.ViewModels
{
    public partial class SettingsViewModel : BaseViewModel
    {
        bool IsNotifyService;
        public IAsyncRelayCommand RefreshCommand { get; }
        public IRelayCommand Settings0PageCommand { get; }
        public IRelayCommand Settings1PageCommand { get; }
        public IRelayCommand Settings2PageCommand { get; }
        public IRelayCommand Settings3PageCommand { get; }
        public IAsyncRelayCommand Settings4PageCommand { get; }
        public IAsyncRelayCommand Settings10PageCommand { get; }
        public IRelayCommand Settings5PageCommand { get; }
        public IRelayCommand Settings6PageCommand { get; }
        public IRelayCommand SettingsMotoPageCommand { get; }
        public IRelayCommand SettingsDeletePageCommand { get; }
        public IRelayCommand SettingsSaveCommand { get; }
        public IRelayCommand SettingsDeleteCommand { get; }
        public IRelayCommand SettingsExitCommand { get; }
        public IRelayCommand SettingsBackCommand { get; }
        public IRelayCommand SettingsCoordCommand { get; }
        SnackbarOptions snackbarOptions;
        public SettingsViewModel()
        {
            Title = "Settings";
            RefreshCommand = new AsyncRelayCommand(SRefresh);

            Settings0PageCommand = new RelayCommand(PreferencesRQ);
            Settings1PageCommand = new RelayCommand(PreferencesDist000);
            Settings2PageCommand = new RelayCommand(PreferencesDist01);
            Settings3PageCommand = new RelayCommand(PreferencesDist02);
            // Both date-range commands read the two picker values when the command runs and pass
            // them on as objects. A failure ends in the command's ExecutionTask.
            Settings4PageCommand = new AsyncRelayCommand(async () => await Task.Run(() => PreferencesDateRange(SimpleDatePicker1_DateSelected, SimpleDatePicker2_DateSelected)), AsyncRelayCommandOptions.FlowExceptionsToTaskScheduler);
            Settings5PageCommand = new RelayCommand(PreferencesNotifyPeriod);
            Settings6PageCommand = new RelayCommand(PreferencesPinsHidden);
            SettingsMotoPageCommand = new RelayCommand(PreferencesContinueService);
            SettingsDeletePageCommand = new RelayCommand(PreferencesResetDistances);
            Settings10PageCommand = new AsyncRelayCommand(async () => await Task.Run(() => PreferencesReSyncTS(SimpleDatePicker1_DateSelected, SimpleDatePicker2_DateSelected)), AsyncRelayCommandOptions.FlowExceptionsToTaskScheduler);
            SettingsSaveCommand = new RelayCommand(SaveAppSettings);
            SettingsDeleteCommand = new RelayCommand(DeleteStorage);
            SettingsExitCommand = new RelayCommand(Exit);
            SettingsBackCommand = new RelayCommand(SettingsBack);
            SettingsCoordCommand = new RelayCommand(Settings_CopyCoordinates);

            // Starting values. The distance reset writes 256 into most distances and 128
            // into two of them.
            Totalobec = 256;

            NodeVal = 128;


            // Styling shared by every snackbar that DismissSnackbarIfAny shows.
            snackbarOptions = new SnackbarOptions
            {
                BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#FF3300"),
                TextColor = Microsoft.Maui.Graphics.Colors.Green,
                ActionButtonTextColor = Microsoft.Maui.Graphics.Colors.Yellow,
                CornerRadius = new CornerRadius(25),
                Font = Microsoft.Maui.Font.SystemFontOfSize(11),

                CharacterSpacing = 0.5
            };
        }
        #region practicly moved From XMAML.CS
        public async Task SRefresh()
        {
            // A refresh that starts while another runs returns at once. The finally block clears
            // IsBusy even if OpenMapsTask throws.
            if (IsBusy)
                return;
            IsBusy = true;

            try
            {
                // Pins from the previous refresh are removed first, so repeated refreshes do not
                // stack them.
                attachedPins.ForEach(marker =>
                {
                    MapElements.Remove(marker);
                });
                attachedPins.Clear();

                // Corners run bottom-left, bottom-right, top-right, top-left, at ±0.001 latitude
                // and ±0.002 longitude. Latitude is clamped to 42.7708335 to 43.3826912. At
                // latitude 42.7712, the lower corners sit at 42.7708335 instead of 42.7702.
                List<Location> corners = new List<Location>
                {
                    new Location(Math.Max(42.7708335d,MyPlaces.Latitude-0.001), MyPlaces.Longitude - 0.002),
                    new Location(Math.Max(42.7708335, MyPlaces.Latitude - 0.001), MyPlaces.Longitude + 0.002),
                    new Location(Math.Min(MyPlaces.Latitude + 0.001, 43.3826912), MyPlaces.Longitude + 0.002),
                    new Location(Math.Min(MyPlaces.Latitude + 0.001, 43.3826912), MyPlaces.Longitude - 0.002)
                };

                await State.OpenMapsTask(corners, mainState, Prof, TSStorage, SelectedUID);

                // Rounded to three decimals, e.g. 42.69751,23.32416 gives "42.698,23.324". The
                // numbers are formatted with the current culture.
                GlobalLoc = Math.Round(MyPlaces.Latitude, 3) + "," + Math.Round(MyPlaces.Longitude, 3);

                // Checkpoint mode keeps the current view. Other modes zoom to MyPlaces with spans
                // of about 0.000262 by 0.000245 degrees, and a missing altitude becomes 0.
                if (mainState != LocationType.checkpoint)
                    MapElements.MoveToRegion(new MapSpan(new Location(MyPlaces.Latitude, MyPlaces.Longitude, MyPlaces.Altitude ?? 0), 0.00052420402492136834D / 2, 0.00048964543221390565D / 2));
            }

            finally
            {
                IsBusy = false;
            }
        }
        public async void DismissSnackbarIfAny()
        {
            // Acts only while a snackbar already exists. It then shows another one for ten
            // seconds.
            if (Snackbar.Exists())
            {
                var snackbar = Snackbar.Make("Set Up on every 10 sec", null, "OK", TimeSpan.FromSeconds(10), snackbarOptions);
                if (snackbar != null)
                    await snackbar.Show(new CancellationToken());
            }
        }
        private void PreferencesRQ()
        {
            mainState = LocationType.waypoint;
            IsRQ = true;
            // Chained assignment sets every listed flag to false in one statement. The Preferences
            // methods below use the same pattern to switch panels.
            IsNotifyService = IsPT = IsDist1 = IsDist2 = IsHour = IsRQM = IsGoRQ = IsDist0 = false;
            DismissSnackbarIfAny();
        }
        private void PreferencesDist000()
        {
            IsArchVisible = IsNotifyService = IsPT = IsDist1 = IsDist2 = IsRQ = IsHour = IsRQM = IsGoRQ = false;
            DismissSnackbarIfAny();
        }
        private void PreferencesDist01()
        {
            mainState = LocationType.checkpoint;
            IsArchVisible = IsDist1 = true;
            IsNotifyService = IsPT = IsDist2 = IsRQ = IsHour = IsRQM = IsGoRQ = IsDist0 = false;
            DismissSnackbarIfAny();
        }
        private void PreferencesDist02()
        {
            IsArchVisible = IsDist2 = true;
            IsNotifyService = IsPT = IsDist1 = IsRQ = IsHour = IsRQM = IsGoRQ = IsDist0 = false;
            DismissSnackbarIfAny();
        }
        /// <summary>
        /// The pickers' text must match the current culture's short date pattern, or ParseExact
        /// throws. A null picker leaves that date at its default.
        /// </summary>
        private async Task PreferencesDateRange(object? StartD, object? EndD)
        {
            IsArchVisible = IsNotifyService = IsDist1 = IsDist2 = IsRQ = IsHour = IsRQM = IsGoRQ = IsDist0 = false;
            Api.RNotificationPt notification = new();
            if (StartD != null)
                notification.StartingDate = DateTime.ParseExact(StartD.ToString(), CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture.DateTimeFormat);
            if (EndD != null)
                notification.EndingDate = DateTime.ParseExact(EndD.ToString(), CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture.DateTimeFormat);
            notification.Timestamp = DateTime.Now;
            // Only the device's own position is sent.
            notification.Checkpoints = new List<Checkpoint>() { new Checkpoint { Latitude = GlobalLat, Longitude = GlobalLong } };
            await StartNotificationTask(notification);
            // Stamped only after the notification task has completed.
            TSStorage.Datetime = DateTime.Now;
            DismissSnackbarIfAny();
        }
        private void PreferencesNotifyPeriod()
        {
            IsPT = IsDist1 = IsDist2 = IsRQ = IsHour = IsRQM = IsGoRQ = IsDist0 = false;
            IsNotifyService = true;


            // The window runs from now to now plus TimeConst minutes.
            var notification = new Api.RNotificationPt();
            notification.StartingDate = DateTime.Now;
            notification.EndingDate = DateTime.Now.AddMinutes(TimeConst);
            notification.Timestamp = DateTime.Now;
            notification.Checkpoints = new List<Checkpoint>() { new Checkpoint { Latitude = GlobalLat, Longitude = GlobalLong } };
            // With Progress above 10 and more than one selected user, the positions of user
            // markers are added as well.
            if (Progress > 10 && Globals.SelectedUsers > 1)
            {
                // Found by value, so this is the entry added above unless a user marker has
                // identical coordinates.
                var self = notification.Checkpoints.FirstOrDefault(user => { return user.Latitude == GlobalLat && user.Longitude == GlobalLong; });
                notification.Checkpoints.AddRange(MapElements.Pins.Where(pin =>
                {
                    if (pin is Marker marker)
                    {
                        // Keeps user markers, or markers bound to a TSUser, that are not examples.
                        return (Globals.PinIsUserMarker(marker) || marker.BindingContext.GetType() == typeof(TSUser)) && !marker.IsExample;
                    }
                    return false;
                }).Select(user => { return new Checkpoint { Latitude = user.Location.Latitude, Longitude = user.Location.Longitude }; }).ToList());

                // Removing and re-adding moves the own position to the end of the list.
                notification.Checkpoints.Remove(self);
                notification.Checkpoints.Add(self);

                // The window shifts one period later. With TimeConst 15 at 10:00 it becomes 10:15
                // to 10:30.
                notification.StartingDate = notification.EndingDate;
                notification.EndingDate = DateTime.Now.AddMinutes(TimeConst * 2);
            }
            // Not awaited: ContinueExecutionService and the flag reset run without waiting for the
            // notification.
            StartNotificationTask(notification);
            ContinueExecutionService(TimeConst);

            IsNotifyService = false;
            TSStorage.Datetime = DateTime.Now;
            DismissSnackbarIfAny();
        }
        private async void PreferencesPinsHidden()
        {
            // Successive taps go 1: set up panels, 2 to 4: GoMakeVisible, 5: counter back to 0 and
            // SettingsBack.
            PinsHiddenClicked = (PinsHiddenClicked + 1) % 10;
            if (PinsHiddenClicked == 1)
            {
                AddedHours = string.Empty;
                IsPT = IsDist1 = IsDist2 = IsRQM = IsGoRQ = IsDist0 = false;
                if (IsNotifyService)
                {
                    // This return skips the flag reset and the navigation below.
                    IsNotifyService = !IsNotifyService;
                    return;
                }
                IsRQ = IsHour = true;
                IsRQM = IsGoRQ = true;
            }
            else if (PinsHiddenClicked == 0)
                SettingsBack();
            else if (PinsHiddenClicked > 4)
            {
                PinsHiddenClicked = 0;
                SettingsBack();
            }
            else
                GoMakeVisible();

            IsArchVisible = IsNotifyService = IsDist1 = IsDist2 = false;
            // The first tap keeps the panels it set up.
            if (PinsHiddenClicked != 1)
                IsRQ = IsHour = false;

            // Every path except the early return ends on DebugPage.
            await Shell.Current.GoToAsync(nameof(DebugPage));
        }
        private void PreferencesContinueService()
        {
            ContinueExecutionService(TimeConst);
        }
        private void PreferencesResetDistances()
        {
            var deletedArchives = Archivator.DeleteArchives(this);
            // The budget is 0 while the service runs. Otherwise it is 2 MiB plus 1 KiB per contact
            // plus 16 plus 256 per selected user. With 10 contacts and 2 users that is 2,107,920.
            // The reset needs BYTEthreshold at or below the budget and a nonzero result from
            // DeleteArchives.
            if (!(Pref.BYTEthreshold > (IsServiceRunning() ? 0 : 1024 * 2048 + 1024 * Globals.Contacts.Count + 16 + Globals.SelectedUsers * 256)) &&
                    deletedArchives != 0)
            {
                // While the service runs, it is rebound with UploadFromService flipped, then the
                // setting is restored.
                if (IsServiceRunning())
                {
                    var uploadFromService = Pref.UploadFromService;
                    Pref.UploadFromService = !uploadFromService;
                    doBindService(true);
                    Pref.UploadFromService = uploadFromService;
                }
                // Every distance gets 256 except DistanceAgencies and DistanceForbidden, which get
                // 128. Distanceучилища and DistanceHome are not touched. A new distance property
                // needs its own line here.
                Totalobec = 256;
                NodeThreshold = 128;
                TSStorage.DistanceSports = Totalobec;
                TSStorage.DistanceBeaches = Totalobec;
                TSStorage.DistanceMarinas = Totalobec;
                TSStorage.DistanceCamping = Totalobec;
                TSStorage.DistanceParking = Totalobec;
                TSStorage.DistancePOI = Totalobec;
                TSStorage.DistanceDogParks = Totalobec;
                TSStorage.DistanceEBike = Totalobec;
                TSStorage.DistanceAirports = Totalobec;
                TSStorage.DistanceRestaurants = Totalobec;
                TSStorage.DistanceBars = Totalobec;
                TSStorage.DistancePlaces = Totalobec;
                TSStorage.DistanceBusStops = Totalobec;
                TSStorage.DistanceDiving = Totalobec;
                TSStorage.DistancePharmacy = Totalobec;
                TSStorage.DistanceSights = Totalobec;
                TSStorage.DistanceHospitals = Totalobec;
                TSStorage.DistanceChurches = Totalobec;
                TSStorage.DistanceClinics = Totalobec;
                TSStorage.DistanceSchools = Totalobec;
                TSStorage.DistanceMuseums = Totalobec;
                TSStorage.DistanceCinemas = Totalobec;
                TSStorage.DistanceTrains = Totalobec;
                TSStorage.DistanceMetros = Totalobec;
                TSStorage.DistanceMotorcycle = Totalobec;
                TSStorage.DistanceAgencies = NodeThreshold;
                TSStorage.DistanceGasStations = Totalobec;
                TSStorage.DistanceSupermarkets = Totalobec;
                TSStorage.DistanceWineTasting = Totalobec;
                TSStorage.DistanceCarChargeStation = Totalobec;
                TSStorage.DistanceSprayCarDepo = Totalobec;
                TSStorage.DistanceAlcohol = Totalobec;
                TSStorage.DistanceGayVenue = Totalobec;
                TSStorage.DistanceGiftShop = Totalobec;
                TSStorage.DistanceTickets = Totalobec;
                TSStorage.DistanceStairs = Totalobec;
                TSStorage.DistanceElevator = Totalobec;
                TSStorage.DistancePublicWC = Totalobec;
                TSStorage.DistanceDeadEnd = Totalobec;
                TSStorage.DistanceSushi = Totalobec;
                TSStorage.DistancePizza = Totalobec;
                TSStorage.DistanceBreakfast = Totalobec;
                TSStorage.DistanceBurger = Totalobec;
                TSStorage.DistanceItalian = Totalobec;
                TSStorage.DistanceGreek = Totalobec;
                TSStorage.DistanceIndian = Totalobec;
                TSStorage.DistanceChinese = Totalobec;
                TSStorage.DistanceHealthy = Totalobec;
                TSStorage.DistanceGrillRozhen = Totalobec;
                TSStorage.DistanceGrillMangal = Totalobec;
                TSStorage.DistanceMexican = Totalobec;
                TSStorage.DistanceAsian = Totalobec;
                TSStorage.DistanceSelfySpot = Totalobec;
                TSStorage.DistancePiramids = Totalobec;
                TSStorage.DistanceRozhen = Totalobec;
                TSStorage.DistanceFamousHouse = Totalobec;
                TSStorage.DistanceCivic50 = Totalobec;
                TSStorage.DistanceSegway = Totalobec;
                TSStorage.DistanceSegwayTour = Totalobec;
                TSStorage.DistanceMovingGuru = Totalobec;
                TSStorage.DistanceMall = Totalobec;
                TSStorage.DistancePets = Totalobec;
                TSStorage.DistanceCoffee = Totalobec;
                TSStorage.DistanceBagel = Totalobec;
                TSStorage.DistanceHmm = Totalobec;
                TSStorage.DistanceBarTerrace = Totalobec;
                TSStorage.DistanceATMmachine = Totalobec;
                TSStorage.DistanceBigPhoto = Totalobec;
                TSStorage.DistanceBusStation = Totalobec;
                TSStorage.DistanceParks = Totalobec;
                TSStorage.DistanceStadium = Totalobec;
                TSStorage.DistanceHotels = Totalobec;
                TSStorage.DistanceFriends = Totalobec;
                TSStorage.DistanceFriendPlaces = Totalobec;
                TSStorage.DistanceForbidden = NodeThreshold;
                TSStorage.DistanceRedPanic = Totalobec;
                TSStorage.DistanceUnknow = Totalobec;
                TSStorage.DistanceUnknowBike = Totalobec;
                TSStorage.DistanceWC = Totalobec;
                TSStorage.DistanceInterestingPlace = Totalobec;
                TSStorage.DistanceCoke = Totalobec;
                TSStorage.DistanceHolidays = Totalobec;
                TSStorage.DistanceBeeetle = Totalobec;
                TSStorage.DistanceCoolest = Totalobec;
                TSStorage.DistanceGo = Totalobec;
                TSStorage.DistanceStarbucks = Totalobec;
                TSStorage.DistanceMac = Totalobec;
                if (IsServiceRunning())
                {
                    // Not awaited. It runs only when the service is up after the reset.
                    NotifyServiceAsync(Pref, false);
                }
            }
        }
        public async Task PreferencesReSyncTS(object? StartDate, object? EndDate)
        {
            IsDist000 = IsArchVisible = IsDist1 = IsDist2 = IsRQ = IsHour = IsRQM = IsGoRQ = IsDist0 = false;

            await Task.Run(async () =>
            {
                // The first picker goes into BaseEndingDate and the second into BaseStartingDate.
                // They are then read back crosswise, so the net effect is first picker as
                // StartingDate and second as EndingDate. A null picker keeps the previous Base
                // value.
                if (StartDate != null)
                    BaseEndingDate = DateTime.ParseExact(StartDate.ToString(), CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture.DateTimeFormat);
                if (EndDate != null)
                    BaseStartingDate = DateTime.ParseExact(EndDate.ToString(), CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture.DateTimeFormat);
                // Activities are reread before the notification is sent.
                Api.ReadFolderActivities(false, false);
                var notification = new Api.RNotificationPt();
                notification.StartingDate = BaseEndingDate;
                notification.EndingDate = BaseStartingDate;
                notification.Checkpoints = new List<Checkpoint>() { new Checkpoint { Latitude = GlobalLat, Longitude = GlobalLong } };
                await StartNotificationTask(notification);
                DismissSnackbarIfAny();
            });
        }

        private void DeleteStorage()
        {
            // The flag is cleared before deletion, then the shell is laid out again.
            App.CorruptedStorageFlag = false;
            AppSettingsService.DeleteStorage();
            Shell.Current.ForceLayout();
        }
        private void Exit()
        {
            ExitApplication();
        }

        private void SettingsBack()
        {
            IsDist1 = IsDist2 = IsRQ = IsHour = IsRQM = IsGoRQ = IsDist0 = false;
            IsNotifyService = IsArchVisible = false;
            MapElements.IsVisible = true;
            SizeScreens = 0;
            // The result is exactly Globals.baseWindow. Any other bits are dropped.
            SizeScreens = SizeScreens | Globals.baseWindow;
        }

        private void Settings_CopyCoordinates()
        {
            string mapLink;
            Location place;
            // Offsets are parsed with the invariant culture. EoffsetT is added to the latitude and
            // NoffsetT to the longitude, rounded to 7 decimals. Zero offsets give the same link as
            // no offsets.
            if (double.TryParse(EoffsetT, NumberStyles.Float, CultureInfo.InvariantCulture, out double top2) && double.TryParse(NoffsetT, NumberStyles.Float, CultureInfo.InvariantCulture, out double right2))
            {
                mapLink = right2 != 0 || top2 != 0 ? "https://www.google.com/maps/@" + Math.Round(GlobalLat + top2, 7).ToString(CultureInfo.InvariantCulture) + "," + Math.Round(GlobalLong + right2, 7).ToString(CultureInfo.InvariantCulture) + ",8z" : "https://www.google.com/maps/@" + Math.Round(GlobalLat, 7).ToString(CultureInfo.InvariantCulture) + "," + Math.Round(GlobalLong, 7).ToString(CultureInfo.InvariantCulture) + ",8z";
            }
            else
                mapLink = "https://www.google.com/maps/@" + Math.Round(GlobalLat, 7).ToString(CultureInfo.InvariantCulture) + "," + Math.Round(GlobalLong, 7).ToString(CultureInfo.InvariantCulture) + ",8z";

            place = new Location(GlobalLat, GlobalLong);
            // When both parse, SetCurrentPlace receives GlobalLat and GlobalLong plus the offsets,
            // as the link does.
            if (double.TryParse(EoffsetT, NumberStyles.Float, CultureInfo.InvariantCulture, out double edgeA) && double.TryParse(NoffsetT, NumberStyles.Float, CultureInfo.InvariantCulture, out double edgeB))
            {
                place = new Location(GlobalLat + edgeA, GlobalLong + edgeB);
            }
            // TaNotes prefixes the copied map link only when it is under 256 characters and
            // contains " | ". Otherwise GlobalLoc is used. The clipboard call is not awaited.
            Clipboard.SetTextAsync((TaNotes.Length < 256 && TaNotes.Contains(" | ") ? TaNotes : GlobalLoc) + ": " + mapLink);
            SetCurrentPlace(place);
            StartNotificationService(null, InputViewQ.Text);
        }
        #endregion
        private void ExitApplication()
        {
            // The shutdown flag is written only when the service is running. Unbinding happens in
            // every case.
            if (IsServiceRunning())
                Preferences.Default.Set("IsShutDown", true);
            doUnBindService();

            ref var activities = ref Api.ReadFolderActivities(false);
            // The row is matched by Globals.AppUID. Its Futures are cleared before
            // SaveAppActivities, so the saved activities carry none for this app.
            var row = activities.FirstOrDefault(row => { return row.UIDLine == Globals.AppUID; });
            row.Futures.Clear();

            Api.SaveAppActivities();
            // The process exits with code -1 only on Android and WinUI. Elsewhere the method
            // returns after saving.
            if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.Android)
            {
                System.Environment.Exit(-1);
            }
            else if (Microsoft.Maui.Devices.DeviceInfo.Platform == Microsoft.Maui.Devices.DevicePlatform.WinUI)
            {
                System.Environment.Exit(-1);
            }
        }
    }
}
