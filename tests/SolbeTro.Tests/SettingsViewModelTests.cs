/*
 * Unit tests for SettingsViewModel's commands, run without a server process. Each test starts the
 * app through AppTest.Start and builds a fresh view model. The tests cover panel switching, map
 * pins around a saved place, the distance reset measured against the archive folder, saving and
 * reading back settings, coordinate copying with offsets, the date-range message sent to
 * NotificationService, and the activity list written on exit. NotificationService holds static
 * state in IsRunning and Notified, so the constructor resets one and a test clears the other.
 * Tests set the culture themselves because parsing and formatting depend on it.
 */
using System.Globalization;
using SolbeTro.Classes;
using SolbeTro.Models;
using SolbeTro.Services;
using SolbeTro.ViewModels;
using Xunit;

namespace SolbeTro.Tests
{
    /// <summary>
    /// SettingsViewModel's commands, on the phone stand-in.
    /// </summary>
    public class SettingsViewModelTests : AppTest
    {
        /// <summary>
        /// Rebuilt for every test, after Start and the service reset.
        /// </summary>
        readonly SettingsViewModel mModel;

        public SettingsViewModelTests() : base(WithServer: false)
        {
            Start();
            // The service stand-in is one for the process; each test starts with it stopped.
            typeof(NotificationService).GetProperty("IsRunning").SetValue(null, false);
            mModel = new SettingsViewModel();
        }

        [Fact]
        public void APanelSwitchShowsItsPanelAlone()
        {
            // Both flags are set first so the test shows that Settings2PageCommand clears the
            // other panels, not just sets its own.
            mModel.IsRQ = mModel.IsDist2 = true;
            mModel.Settings2PageCommand.Execute(null);

            Assert.True(mModel.IsDist1 && mModel.IsArchVisible);
            Assert.False(mModel.IsDist2 || mModel.IsRQ);
            Assert.Equal(LocationType.checkpoint, mModel.mainState);
        }

        [Fact]
        public void RefreshMarksTheBoxAroundMyPlaceOnce()
        {
            // Invariant culture keeps dots as decimal separators, so GlobalLoc joins latitude and
            // longitude with a plain comma.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            mModel.MyPlaces = new Location(43.0, 23.0);
            mModel.mainState = LocationType.myPlace;

            // ContinueWith(t => true) yields a task that completes even if the command faults, so
            // Await does not throw. The second run checks that the pins are not added again and
            // stay at 4.
            Await(mModel.RefreshCommand.ExecuteAsync(null).ContinueWith(t => true));
            Await(mModel.RefreshCommand.ExecuteAsync(null).ContinueWith(t => true));

            Assert.Equal(4, mModel.MapElements.Pins.Count);
            // The first pin lies 0.001 below the place: 43.0 - 0.001 = 42.999, compared to 9
            // decimals.
            Assert.Equal(42.999, mModel.MapElements.Pins[0].Location.Latitude, 9);
            Assert.Equal("43,23", mModel.GlobalLoc);
            Assert.Equal(43.0, mModel.MapElements.VisibleRegion.Center.Latitude);
        }

        [Fact]
        public void TheDistanceResetNeedsArchivesAndTheByteBudget()
        {
            string lArchives = Path.Combine(DataFolder, "data", "Archives");
            Directory.CreateDirectory(lArchives);
            File.WriteAllText(Path.Combine(lArchives, "1.zip"), "x");
            // 1024 * 2048 = 2097152. At 2097169 (+17) the reset does nothing and DistanceSports
            // stays 0. At 2097168 (+16) it deletes the archives and sets every distance.
            mModel.Pref.BYTEthreshold = 1024 * 2048 + 17;
            mModel.SettingsDeletePageCommand.Execute(null);
            Assert.Equal(0, mModel.TSStorage.DistanceSports);

            File.WriteAllText(Path.Combine(lArchives, "1.zip"), "x");
            mModel.Pref.BYTEthreshold = 1024 * 2048 + 16;
            mModel.SettingsDeletePageCommand.Execute(null);
            Assert.Empty(Directory.GetFiles(lArchives));
            Assert.Equal(256, mModel.TSStorage.DistanceSports);
            Assert.Equal(256, mModel.TSStorage.DistanceMac);
            Assert.Equal(128, mModel.TSStorage.DistanceAgencies);
            Assert.Equal(128, mModel.TSStorage.DistanceForbidden);
            Assert.Equal(500, mModel.TSStorage.DistanceHome);

            // With IsRunning true and a zero threshold, the archives are still deleted and
            // UploadFromService keeps its earlier value.
            typeof(NotificationService).GetProperty("IsRunning").SetValue(null, true);
            File.WriteAllText(Path.Combine(lArchives, "1.zip"), "x");
            mModel.Pref.BYTEthreshold = 0;
            bool lUpload = mModel.Pref.UploadFromService;
            mModel.SettingsDeletePageCommand.Execute(null);
            Assert.Empty(Directory.GetFiles(lArchives));
            Assert.Equal(lUpload, mModel.Pref.UploadFromService);
        }

        [Fact]
        public void SavedSettingsAreReadBackByANewViewModel()
        {
            mModel.TSStorage.DistanceSports = 77;
            mModel.SettingsSaveCommand.Execute(null);

            // A second view model reads back 77, so the save outlives the first instance.
            Assert.Equal(77, new SettingsViewModel().TSStorage.DistanceSports);
        }

        [Fact]
        public void CopiedCoordinatesAddTheOffsetsWhenBothAreNumbers()
        {
            // de-DE uses a comma for decimals, yet the copied text shows 42.1. The coordinates are
            // therefore written independent of the current culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            mModel.GlobalLat = 42.1;
            mModel.GlobalLong = 23.2;
            mModel.GlobalLoc = "Sofia";
            mModel.InputViewQ.Text = "note";

            // With no offsets set, the label is GlobalLoc and the note reaches the service
            // prefixed with "start ".
            mModel.SettingsCoordCommand.Execute(null);
            Assert.Equal("Sofia: https://www.google.com/maps/@42.1,23.2,8z", Phone.Clipboard.Text);
            Assert.Equal("start note", NotificationService.Notified.Last());

            // These strings parse as numbers even under de-DE. EoffsetT's 0.5 is added to latitude
            // (42.1 + 0.5 = 42.6) and NoffsetT's 0.25 to longitude (23.2 + 0.25 = 23.45). TaNotes
            // replaces GlobalLoc as the label.
            mModel.EoffsetT = "0.5";
            mModel.NoffsetT = "0.25";
            mModel.TaNotes = "Home | Work";
            mModel.SettingsCoordCommand.Execute(null);
            Assert.Equal("Home | Work: https://www.google.com/maps/@42.6,23.45,8z", Phone.Clipboard.Text);
            // MyPlaces takes the shifted point. Rounding to 7 digits absorbs floating-point error
            // in the sums.
            Assert.Equal((42.6, 23.45), (Math.Round(mModel.MyPlaces.Latitude, 7), Math.Round(mModel.MyPlaces.Longitude, 7)));
        }

        [Fact]
        public void TheDateRangeNotificationGoesToTheService()
        {
            // Both the current and the default thread culture are invariant, so work on other
            // threads also reads the picker strings as month/day/year.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            NotificationService.Notified.Clear();
            mModel.GlobalLat = 1.5;
            mModel.SimpleDatePicker1_DateSelected = "12/01/2026";
            mModel.SimpleDatePicker2_DateSelected = "12/05/2026";

            Await(mModel.Settings4PageCommand.ExecuteAsync(null).ContinueWith(t => true));

            // Exactly one message must reach the service, carrying both dates in ISO form and the
            // latitude.
            string lSent = Assert.Single(NotificationService.Notified);
            Assert.Contains("\"StartingDate\":\"2026-12-01T00:00:00\",\"EndingDate\":\"2026-12-05T00:00:00\"", lSent);
            Assert.Contains("\"Latitude\":1.5", lSent);

            // The year-first string is rejected with a FormatException. Execute does not throw, so
            // the fault is read from ExecutionTask after waiting on it.
            mModel.SimpleDatePicker1_DateSelected = "2026-12-01";
            mModel.Settings4PageCommand.Execute(null);
            Await(mModel.Settings4PageCommand.ExecutionTask!.ContinueWith(t => true));
            Assert.IsType<FormatException>(mModel.Settings4PageCommand.ExecutionTask.Exception!.InnerException);
        }

        [Fact]
        public void ExitSavesTheActivitiesWithoutThisAppsFutures()
        {
            // The ref local aliases the list that Api returns by reference, so the added future
            // and the new activity are part of the data the exit command writes.
            ref List<Activity> lActivities = ref Api.ReadFolderActivities(true);
            lActivities.Single(x => x.UIDLine == Globals.AppUID).Futures.Add("later");
            lActivities.Add(new Activity() { UIDLine = "other", Futures = { "kept" } });

            mModel.SettingsExitCommand.Execute(null);

            List<Activity> lSaved = Api.ReadFolderActivities(true);
            // Exit clears futures only on the activity whose UIDLine equals Globals.AppUID, keeps
            // those of other activities, and unbinds the service.
            Assert.Empty(lSaved.Single(x => x.UIDLine == Globals.AppUID).Futures);
            Assert.Equal("kept", lSaved.Single(x => x.UIDLine == "other").Futures.Single());
            Assert.False(NotificationService.IsBound);
        }
    }
}
