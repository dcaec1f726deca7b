/*
 * Tests the map page reached after login: filtering the device list, showing a picked device,
 * opening its pages, toggling map tools, logging out and the refresh banner. The constructor logs
 * in, so every test starts on the map with Van 1 and Car 2 listed. Render state is read from
 * Phone.Show(), whose lines end in "hidden" for invisible views.
 */
using Xunit;

namespace SolbeTro.Tests
{
    /// <summary>
    /// The device list and map screen after login.
    /// </summary>
    public class MapPageTests : AppTest
    {
        public MapPageTests()
        {
            LogIn();
        }

        [Fact]
        public void TheSearchFiltersTheListByName()
        {
            // "car" matches "Car 2" and not "Van 1", so the filter ignores case.
            Phone.Type("txtSearch", "car");
            Assert.Contains("lvwDevices: CollectionView [Car 2]", Phone.Show());
            Assert.True(Phone.Find<Image>("imgClearFilter").IsVisible);

            Phone.Tap("imgClearFilter");
            Assert.Contains("lvwDevices: CollectionView [Van 1 | Car 2]", Phone.Show());
        }

        [Fact]
        public void PickingADeviceShowsItsDetailsOnTheMap()
        {
            // Index 1 is the last device, Car 2.
            Phone.Select("lvwDevices", 1);

            Assert.Same(App.Api.Devices.Last(), App.Api.SelectedDevice);
            string lScreen = Phone.Show();
            Assert.Contains("Trafalgar Square, London", lScreen);
            Assert.Contains("45%", lScreen);
            Assert.Contains("DeviceGrid: Grid hidden", lScreen);
            MapPage lPage = (MapPage)Phone.Shown;
            Assert.Equal(51.507, Assert.Single(lPage.Pins).Location.Latitude);
            // The row-5 grid in MapGrid is measured and arranged at 400 by 30 by hand, so the
            // frames of its children can be read. Its second and third children start at x 33 and
            // 397.
            Grid lComm = Phone.Find<Grid>("MapGrid").Children.OfType<Grid>().Single(g => Grid.GetRow(g) == 5);
            ((Microsoft.Maui.ILayout)lComm).CrossPlatformMeasure(400, 30);
            ((Microsoft.Maui.ILayout)lComm).CrossPlatformArrange(new Rect(0, 0, 400, 30));
            Assert.Equal(new[] { 33.0, 397.0 }, lComm.Children.Skip(1).Take(2).Select(v => ((View)v).Frame.X));

            Phone.Tap("imgBack");
            Assert.Contains("MapGrid: Grid hidden", Phone.Show());
        }

        [Fact]
        public void HeaderLabelsOpenTheDevicesPages()
        {
            Phone.Select("lvwDevices", 0);
            Phone.Tap("imgCommands");

            Assert.IsType<CommandsPage>(Phone.Shown);
            Assert.Contains("[Locate now | Arm | Disarm]", Phone.Show());
        }

        [Fact]
        public void AMapToolTogglesItsCachedState()
        {
            Phone.Select("lvwDevices", 0);
            Phone.Tap("imgMapType");

            Assert.True(App.Api.Cache.Satellite);
            Assert.Equal(Microsoft.Maui.Maps.MapType.Satellite, Phone.Find<CMMap>("MainMap").MapType);
            // The toggle is written at once to the storage file in the data folder.
            Assert.Contains("\"Satellite\":true", File.ReadAllText(Path.Combine(DataFolder, "cache", "CMStorage", "CMStorage.json")));
        }

        [Fact]
        public void LogoutReturnsToTheLoginPage()
        {
            Phone.Tap("imgSettings");
            Phone.Click("btnLogout");

            Assert.IsType<MainPage>(Phone.Shown);
            Assert.Null(App.Api.CurrentLogin);
        }

        [Fact]
        public void AFailedRefreshShowsTheBanner()
        {
            App.Api.ApiUrl = "http://127.0.0.1:1/";
            Await(App.Api.RefreshDevices());
            // Settle lets the UI apply the refresh result before the screen is read.
            Phone.Settle();
            Assert.Contains("lblBanner: Label \"Failed to communicate with the server.\"", Phone.Show());

            // A successful refresh hides the banner, but its text stays in place.
            App.Api.ApiUrl = Server.Url;
            Await(App.Api.RefreshDevices());
            Phone.Settle();
            Assert.Contains("lblBanner: Label \"Failed to communicate with the server.\" hidden", Phone.Show());
        }
    }
}
