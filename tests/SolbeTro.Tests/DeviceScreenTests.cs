/*
 * Drives the pages of the first listed device (settings, history, commands and alert messages) and
 * checks what each shows and what the server keeps. The constructor edits the seed data, logs in
 * and selects device 0, so every test starts on that device's map view and opens a page by tapping
 * its icon. Several tests set App.Api.ApiUrl to a URL they expect to fail, so the next call fails
 * and the error toast can be read through Toasts.Last().
 */
using System.Text.Json.Nodes;
using Microsoft.Maui.Controls.Maps;
using Xunit;

namespace SolbeTro.Tests
{
    /// <summary>
    /// The device's own pages, opened from the map view of the first device.
    /// </summary>
    public class DeviceScreenTests : AppTest
    {
        /// <summary>
        /// The delegate goes to the Server constructor and edits its seed JSON: the first two
        /// messages of device 101 are dated 10 days and 2 days before now, in the sortable "s"
        /// format. This puts one inside a seven-day window and one outside it, which
        /// AlertMessagesShowTheLastSevenDaysFirst depends on.
        /// </summary>
        public DeviceScreenTests() : base(Data =>
        {
            JsonArray lMessages = Data["Messages"]["101"].AsArray();
            lMessages[0]["DateAdded"] = DateTime.Now.AddDays(-10).ToString("s");
            lMessages[1]["DateAdded"] = DateTime.Now.AddDays(-2).ToString("s");
        })
        {
            LogIn();
            // Every tap on a device page below acts on the device selected here.
            Phone.Select("lvwDevices", 0);
        }

        [Fact]
        public void DeviceSettingsShowAFailedLoadAndDoNotSaveWithoutContacts()
        {
            // The settings load fails as the page opens. The form can still be edited, and saving
            // then gives a save-specific toast, not the communication one.
            App.Api.ApiUrl = "http://127.0.0.1:1/";
            Phone.Tap("imgDevice");
            Assert.Equal("Failed to communicate with the server.", Toasts.Last());

            Phone.Type("txtLowBatt", "15");
            Phone.Type("txtSpeed", "90");
            Phone.Click("btnSave");
            Assert.Equal("Failed to save the device settings", Toasts.Last());
        }

        [Fact]
        public void DeviceSettingsLoadAndSave()
        {
            Phone.Tap("imgDevice");
            Assert.Equal("07700900001", Phone.Find<Entry>("txtContact1").Text);
            // Each child of Contact1Stack is a Grid. Single throws unless the Grid holds exactly
            // one Switch, and the flags are compared in display order.
            Assert.Equal(new[] { true, true, false, false }, Phone.Find<StackLayout>("Contact1Stack").Children.Select(g => ((Grid)g).Children.OfType<Switch>().Single().IsToggled));

            Phone.Type("txtUID", "changed");
            // The UID keeps the device's value after typing, so the field does not take edits.
            Assert.Equal("860000000000101", Phone.Find<Entry>("txtUID").Text);
            // A non-numeric level is rejected by validation with its own toast.
            Phone.Type("txtLowBatt", "low");
            Phone.Click("btnSave");
            Assert.Equal("The Low Battery Level must be a number", Toasts.Last());

            Phone.Type("txtLowBatt", "15");
            Phone.Type("txtName", "Van One");
            Phone.Type("txtSpeed", "90");
            Phone.Type("txtContact3", "ops@example.com");
            Phone.Click("btnSave");
            Assert.Equal("Device settings saved", Toasts.Last());
            // The slider shows the saved speed of 90.
            Assert.Equal(90, Phone.Find<Slider>("sldSpeed").Value);

            // Reopening the page reloads the settings, so the values below come from the saved
            // record and not from the edited form.
            Phone.Back();
            Phone.Tap("imgDevice");
            Assert.Equal("Van One", Phone.Find<Entry>("txtName").Text);
            Assert.Equal("15", Phone.Find<Entry>("txtLowBatt").Text);
            Assert.Equal("90", Phone.Find<Entry>("txtSpeed").Text);
            Assert.Equal("ops@example.com", Phone.Find<Entry>("txtContact3").Text);
        }

        [Fact]
        public void HistoryListsAndDrawsThePickedDay()
        {
            Phone.Tap("imgHistory");
            // The seed has three points on this day. They give three list rows, three pins and one
            // polyline of three points.
            Phone.PickDate("dtpHistory", new DateTime(2026, 12, 12));

            CMMap lMap = Phone.Find<CMMap>("HistoryMap");
            Assert.Equal(3, ((IEnumerable<object>)Phone.Find<CollectionView>("lvwHistory").ItemsSource).Count());
            Assert.Equal(3, lMap.CustomPins.Count);
            Assert.Equal(3, Assert.IsType<Polyline>(Assert.Single(lMap.MapElements)).Geopath.Count);
            // The last argument is the decimal precision of the latitude comparison.
            Assert.Equal(51.50015, lMap.VisibleRegion.Center.Latitude, 9);

            Phone.Toggle("Switch");
            Assert.Contains("[Victoria Street | Buckingham Palace Road]", Phone.Show());

            // The report toggle shows the list and hides the map, while the same map object stays
            // reachable for the map-type tap.
            Phone.Tap("imgReport");
            Assert.True(Phone.Find<CollectionView>("lvwHistory").IsVisible);
            Assert.False(lMap.IsVisible);
            Phone.Tap("imgMapType");
            Assert.Equal(Microsoft.Maui.Maps.MapType.Satellite, lMap.MapType);

            // A day with no points gives a toast and no rows.
            Phone.PickDate("dtpHistory", new DateTime(2026, 12, 1));
            Assert.Equal("No history data", Toasts.Last());
        }

        [Fact]
        public void CommandsAreSentAndRecorded()
        {
            Phone.Tap("imgCommands");
            Phone.Click("btnSave");
            Assert.Equal("Please select a command", Toasts.Last());

            // Index 2 of the command list is Disarm, the third of "Locate now | Arm | Disarm".
            Phone.Select("lvwCommands", 2);
            Phone.Click("btnSave");
            Assert.Equal("Command sent", Toasts.Last());
            // The server is asked directly with the login's session id, and the recorded commands
            // contain the one just sent.
            Assert.Contains("\"CommandName\":\"Disarm\"", Ask("SentCommands", $"{{\"SessionID\":\"{App.Api.CurrentLogin.SessionID}\"}}"));

            App.Api.ApiUrl = "http://127.0.0.1:1/";
            Phone.Click("btnSave");
            Assert.Equal("Failed to communicate with the server.", Toasts.Last());
        }

        [Fact]
        public void AlertMessagesShowTheLastSevenDaysFirst()
        {
            // By default only the last seven days are listed, so only the message dated 2 days ago
            // appears.
            Phone.Tap("imgMessages");
            Assert.Contains("lvwHistory: ListView [Van 1 battery low]", Phone.Show());

            // Moving the start back 14 days also brings in the message dated 10 days ago, listed
            // before the newer one.
            Phone.PickDate("dtpFrom", DateTime.Today.AddDays(-14));
            Assert.Contains("lvwHistory: ListView [Van 1 left the Depot | Van 1 battery low]", Phone.Show());
        }
    }
}
