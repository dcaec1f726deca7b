/*
 * Tests the fence editor reached from the settings page. Each test checks the form and then
 * reloads through App.Api.GetFences() to see what the server stored. The constructor logs in,
 * opens settings, clicks btnFences and waits until EditFencesPage is shown. A new fence starts
 * with a tap on imgNew, which asks questions that the host answers from Phone.Answers in queue
 * order, so each test queues its choices before the tap. The seed holds Depot and City, so new
 * fences appear from index 2.
 */
using Xunit;

namespace SolbeTro.Tests
{
    /// <summary>
    /// The fence editor, opened from the settings page.
    /// </summary>
    public class FenceTests : AppTest
    {
        public FenceTests()
        {
            LogIn();
            Phone.Tap("imgSettings");
            Phone.Click("btnFences");
            // The editor opens asynchronously, so the tests must not act before it is shown.
            Phone.WaitUntil(() => Phone.Shown is EditFencesPage);
        }

        [Fact]
        public void PickingAFenceFillsTheForm()
        {
            Assert.Contains("lvwFences: CollectionView [Depot | City]", Phone.Show());

            // Index 1 is City, with enter off and exit on, and both devices in its picker.
            Phone.Select("lvwFences", 1);

            Assert.Equal("City", Phone.Find<Entry>("txtName").Text);
            Assert.False(Phone.Find<Switch>("chkEnter").IsToggled);
            Assert.True(Phone.Find<Switch>("chkExit").IsToggled);
            Assert.Contains("cmbDevices: Picker [Van 1 | Car 2]", Phone.Show());
        }

        [Fact]
        public void AFenceWithoutANameIsNotSaved()
        {
            // Answers are used in order: first the shape, then where to place it.
            Phone.Answers.Enqueue("Marker");
            Phone.Answers.Enqueue("At the map centre");
            Phone.Tap("imgNew");
            // Saving with no name raises the alert and leaves the editor open.
            Phone.Click("Save");

            Assert.Contains("Alert: Name is required! [ / Ok]", Phone.Dialogs);
            Assert.IsType<EditFencesPage>(Phone.Shown);

            Phone.Type("txtName", "Pump");
            Phone.Click("Save");

            // No map centre is set in this test, and the marker lands at 0,0.
            Assert.True(Await(App.Api.GetFences()));
            Assert.Equal("Marker", App.Api.Fences.Last().Shape);
            Assert.Equal(new[] { (0.0, 0.0) }, App.Api.Fences.Last().Path.Select(x => (x.Latitude, x.Longitude)));
        }

        [Fact]
        public void APostcodePlacesANewPolygonWithFourCornersRoundIt()
        {
            foreach (string lAnswer in new[] { "Polygon", "Search for a postcode", "XX1 1XX" })
                Phone.Answers.Enqueue(lAnswer);
            Phone.Tap("imgNew");
            // An unknown postcode only raises the no-data dialog and creates no fence, so the
            // second attempt below gives the third fence.
            Assert.Equal(": No location data found [ / OK]", Phone.Dialogs.Last());

            foreach (string lAnswer in new[] { "Polygon", "Search for a postcode", "SW1A 1AA" })
                Phone.Answers.Enqueue(lAnswer);
            Phone.Tap("imgNew");
            Phone.Type("txtName", "Palace");
            Phone.Click("Save");

            Assert.True(Await(App.Api.GetFences()));
            Assert.Equal(new[] { "Depot", "City", "Palace" }, App.Api.Fences.Select(x => x.Name));
            Assert.Equal("Polygon", App.Api.Fences[2].Shape);
            // The corners form a box round the postcode centre 51.50101, -0.14156: ±0.0025 in
            // latitude and ±0.005 in longitude. The order is south-west, north-west, north-east,
            // south-east, which gives 51.49851 to 51.50351 and -0.14656 to -0.13656.
            Assert.Equal(new[] { (51.49851, -0.14656), (51.50351, -0.14656), (51.50351, -0.13656), (51.49851, -0.13656) },
                App.Api.Fences[2].Path.Select(x => (Math.Round(x.Latitude, 5), Math.Round(x.Longitude, 5))));
        }

        [Fact]
        public void InACommaCultureNewFencesArePlacedAtThePostcodeAndTheMapCentre()
        {
            System.Globalization.CultureInfo lCulture = System.Globalization.CultureInfo.CurrentCulture;
            // Setting both the current and the default thread culture to de-DE makes the comma the
            // decimal separator on every thread, including ones started later. Coordinates read or
            // written with the culture would then be misplaced.
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                foreach (string lAnswer in new[] { "Circle", "Search for a postcode", "SW1A 1AA" })
                    Phone.Answers.Enqueue(lAnswer);
                Phone.Tap("imgNew");
                Phone.Type("txtName", "Ring");
                Phone.Click("Save");
                // The map centre is set to the postcode centre, so the circle and the centred
                // marker should share one point.
                App.Api.MapPosition = new Location(51.50101, -0.14156);
                // A save returns to the settings page, so the editor is opened again for the
                // second fence.
                Phone.Click("btnFences");
                Phone.WaitUntil(() => Phone.Shown is EditFencesPage);
                Phone.Answers.Enqueue("Marker");
                Phone.Answers.Enqueue("At the map centre");
                Phone.Tap("imgNew");
                Phone.Type("txtName", "Pin");
                Phone.Click("Save");
            }
            finally
            {
                // Only the current culture was saved. Setting the default back to null makes new
                // threads use the system culture again.
                System.Globalization.CultureInfo.CurrentCulture = lCulture;
                System.Globalization.CultureInfo.DefaultThreadCurrentCulture = null;
            }

            Assert.True(Await(App.Api.GetFences()));
            // Skip(2) passes over the two seeded fences.
            Assert.Equal(new[] { ("Ring", 51.50101, -0.14156), ("Pin", 51.50101, -0.14156) },
                App.Api.Fences.Skip(2).Select(x => (x.Name, Math.Round(x.Path[0].Latitude, 5), Math.Round(x.Path[0].Longitude, 5))));
        }

        [Fact]
        public void ASavedFenceKeepsItsNewNameAndDevices()
        {
            Phone.Select("lvwFences", 0);
            Phone.Type("txtName", "Depot North");
            // The first click opens the add-device panel, and the panel's own button adds its
            // current choice. The second round picks index 1 first.
            Phone.Click("Add Device");
            Phone.Click("frmAddDevice/Add Device");
            Phone.Click("Add Device");
            Phone.Select("lvwAddDevice", 1);
            Phone.Click("frmAddDevice/Add Device");
            // Remove with nothing picked changes nothing. After picking index 0 (Van 1), remove
            // leaves only device 102.
            Phone.Tap("imgRemoveDevice");
            Assert.Contains("cmbDevices: Picker [Van 1 | Car 2]", Phone.Show());
            Phone.Select("cmbDevices", 0);
            Phone.Tap("imgRemoveDevice");
            Phone.Click("Save");

            // A successful save closes the editor and returns to the settings page.
            Assert.IsType<SettingsPage>(Phone.Shown);
            Assert.True(Await(App.Api.GetFences()));
            Fence lFence = App.Api.Fences[0];
            Assert.Equal("Depot North", lFence.Name);
            Assert.Equal(new[] { 102 }, lFence.Devices);
            Assert.Equal("Circle", lFence.Shape);
        }

        [Fact]
        public void CancelKeepsTheFenceUnchanged()
        {
            Phone.Select("lvwFences", 0);
            Phone.Type("txtName", "Renamed");
            // Cancel throws the rename away, so the server still holds Depot.
            Phone.Click("Cancel");

            Assert.True(Await(App.Api.GetFences()));
            Assert.Equal("Depot", App.Api.Fences[0].Name);
        }
    }
}
