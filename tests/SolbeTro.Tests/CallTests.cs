using System.Collections.Specialized;
using System.Text;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Graphics;
using SolbeTro.Classes;
using SolbeTro.Controls;
using SolbeTro.Utils;
using SolbeTro.Views;
using SolbeTro.Views.Controls;
using Xunit;

namespace SolbeTro.Tests
{
    /// <summary>
    /// The public calls no screen reaches, on the phone stand-in without a server.
    /// </summary>
    public class CallTests : AppTest
    {
        public CallTests() : base(WithServer: false)
        {
            Start();
        }

        [Fact]
        public void ATranslatedLocationMeasuresBackTheSameDistance()
        {
            Location lStart = new Location(51.5, -0.12);
            // Moving 1000 m on bearing 90, due east, from 51.5,-0.12 must measure back as 1000 m
            // to three places and keep the latitude to four places, so the two calls must agree.
            Location lEnd = App.TranslateLocation(lStart, 90, 1000);

            Assert.Equal(1000, App.DistanceFromLocation(lStart, lEnd), 3);
            Assert.Equal(51.5, lEnd.Latitude, 4);
            // Parametric is expected to give the plain midpoint of the longitudes. For 179 and
            // -179 that average is 0.
            Location lMiddle = App.Parametric(lStart, lEnd);
            Assert.Equal((lStart.Longitude + lEnd.Longitude) / 2, lMiddle.Longitude, 9);
            Assert.Equal(0, App.Parametric(new Location(0, 179), new Location(0, -179)).Longitude);
        }

        [Fact]
        public void GetDistanceTakesTheShortWayAcross180()
        {
            // One degree of latitude at the equator comes out as about 111.3 kilometres. Longitude
            // 185 must count as -175, so both pairs are 10 degrees apart.
            Assert.Equal(111.3, CMMap.GetDistance(0, 0, 1, 0), 1);
            Assert.Equal(CMMap.GetDistance(0, 175, 0, 185), CMMap.GetDistance(0, 175, 0, -175), 9);
        }

        [Fact]
        public void UsedMapRecordsTheVisibleRegionOfItsMapAndSpansItBack()
        {
            UsedMap lView = new UsedMap();
            // The UsedMap content is a StackLayout holding a single CMMap.
            CMMap lMap = Assert.IsType<CMMap>(Assert.Single(Assert.IsType<StackLayout>(lView.Content).Children));
            // The span is centred on 42.7,23.3 and is 0.2 degrees tall and 0.4 degrees wide. The
            // click makes UsedMap record that visible region.
            lMap.MoveToRegion(new Microsoft.Maui.Maps.MapSpan(new Location(42.7, 23.3), 0.2, 0.4));
            lMap.SendMapClicked(new Location(42.7, 23.3));

            // The box is the centre minus and plus half the span: 42.7 - 0.1 = 42.6 for the south
            // edge and 23.3 + 0.2 = 23.5 for the east edge.
            BoundingBox lBox = UsedMap.RectPoints;
            Assert.Equal(42.6, lBox.LatitudeMin, 9);
            Assert.Equal(23.5, lBox.LongitudeMax, 9);
            // Converting back keeps the centre, but the latitude span comes back as 0.2 times the
            // fixed factor rather than the original 0.2.
            Microsoft.Maui.Maps.MapSpan lSpan = UsedMap.PolygonToMapSpan(lBox);
            Assert.Equal(42.7, lSpan.Center.Latitude, 9);
            Assert.Equal(0.2 * 1.5114590578819234, lSpan.LatitudeDegrees, 9);
        }

        [Fact]
        public void AnEncodedMarkerDecodesBack()
        {
            Pin lPin = new Pin() { Location = new Location(42.5, -3.25), Address = "1 High St", Label = "Home", Type = PinType.SavedPin };
            // EncodeMarker and DecodeMarker must round-trip the location, address, label and pin
            // type. Parse and ParseMarker read the same code into a Pin.
            string lCode = MarkerHelper.EncodeMarker(lPin);

            BlockMarker lBlock = MarkerHelper.DecodeMarker(lCode);
            Assert.Equal((42.5, -3.25, "1 High St", "Home", PinType.SavedPin), (lBlock.Location.Latitude, lBlock.Location.Longitude, lBlock.Address, lBlock.Label, lBlock.Type));
            foreach (Pin lBack in new[] { MarkerHelper.Parse(lCode), MarkerHelper.ParseMarker(lCode) })
                Assert.Equal((42.5, "1 High St", "Home", PinType.SavedPin), (lBack.Location.Latitude, lBack.Address, lBack.Label, lBack.Type));

            // An unset label decodes as null, not as an empty string.
            Assert.Null(MarkerHelper.DecodeMarker(MarkerHelper.EncodeMarker(new Pin() { Location = new Location(1, 2) })).Label);
            // These codes are Base64 of UTF-8 text. The first names pin type 7, which does not
            // exist. "1,2:a" has too few colon-separated parts. Each case fails with its own
            // message.
            Assert.Equal("Invalid PinType", Assert.Throws<Exception>(() => MarkerHelper.DecodeMarker(Convert.ToBase64String(Encoding.UTF8.GetBytes("1,2:a:b:7:")))).Message);
            Assert.Equal("Invalid marker string", Assert.Throws<Exception>(() => MarkerHelper.DecodeMarker(Convert.ToBase64String(Encoding.UTF8.GetBytes("1,2:a")))).Message);
            Assert.Throws<Exception>(() => MarkerHelper.Parse(Convert.ToBase64String(Encoding.UTF8.GetBytes("1,2:a"))));
        }

        [Fact]
        public void BulkChangesRaiseOneResetAtTheOutermostSuspension()
        {
            CollectionWithSuspend<int> lList = new CollectionWithSuspend<int>();
            List<NotifyCollectionChangedAction> lEvents = new List<NotifyCollectionChangedAction>();
            lList.CollectionChanged += (s, e) => lEvents.Add(e.Action);

            // Outside a suspension, each bulk call raises a single Reset, even when one of the
            // items to remove, 9, is not in the list.
            lList.AddRange(new[] { 1, 2, 3 });
            lList.RemoveRange(new[] { 2, 9 });
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset, NotifyCollectionChangedAction.Reset }, lEvents);

            lEvents.Clear();
            // While suspended, changes raise nothing. Resume raises the one held-back Reset, and
            // removing an absent item afterwards raises none.
            Assert.True(lList.Suspend());
            lList.AddRange(new[] { 4 });
            Assert.Empty(lEvents);
            Assert.True(lList.Resume());
            Assert.Single(lEvents);
            lList.RemoveRange(new[] { 9 });
            Assert.Single(lEvents);
        }

        [Fact]
        public void AUserKeepsItsDetailsAndDevicesAcrossARestart()
        {
            App.Save("");
            User lUser = User.Instance;
            int lFencesChanged = 0;
            lUser.FencesChanged += (s, e) => lFencesChanged++;
            AccountObj lAccount = new AccountObj() { SessionID = "s1", SearchText = "Find" };
            DeviceResponse lResponse = new DeviceResponse() { SessionID = "s2", Devices = new List<CMDevice>() { new CMDevice() { dbID = 7, Name = "Van" } } };

            // SetDetails with one device leaves two entries in Devices. The reload check below
            // therefore skips the first entry to reach the account's devices.
            lUser.SetDetails("a@example.com", "secret-pw", false, lAccount, lResponse);
            Assert.Equal(2, lUser.Devices.Count);
            // UpdateDevices takes the newer SessionID and adds the new device to the ones already
            // held.
            lUser.UpdateDevices(new DeviceResponse() { SessionID = "s3", Devices = new List<CMDevice>() { new CMDevice() { dbID = 8, Name = "Car" } } });
            Assert.Equal("s3", lUser.Account.SessionID);
            Assert.Equal(3, lUser.Devices.Count);
            // Passing the same fences twice raises FencesChanged only once.
            lUser.UpdateFences("[1]", new Fence[1]);
            lUser.UpdateFences("[1]", new Fence[1]);
            Assert.Equal(1, lFencesChanged);

            // Clearing the private static instance makes User.Instance build a new user from what
            // was saved, as after a restart.
            typeof(User).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            User lLoaded = User.Instance;
            Assert.NotSame(lUser, lLoaded);
            Assert.True(lLoaded.IsLoggedIn);
            Assert.Equal("Find", User.SearchText);
            Assert.Equal(new[] { "Car", "Van" }, lLoaded.Devices.Skip(1).Select(d => d.DevicePOCO.Name));
            // The password given to SetDetails must not appear in the saved user file.
            Assert.DoesNotContain("secret-pw", File.ReadAllText(Path.Combine(DataFolder, "data", "Storage", "UserInfo.json")));
            // After Clear(false), UpdateDevices starts from an empty list, and no TSStorage.json
            // has been written.
            lLoaded.Clear(false);
            lLoaded.UpdateDevices(new DeviceResponse() { SessionID = "s4", Devices = new List<CMDevice>() { new CMDevice() { dbID = 9, Name = "Bus" } } });
            Assert.Single(lLoaded.Devices);
            Assert.False(File.Exists(Path.Combine(DataFolder, "data", "Storage", "TSStorage.json")));
        }

        [Fact]
        public void HelperWritesTextLines()
        {
            // The optional flag drops the quotes around the value. Both forms end with a comma and
            // a newline.
            Assert.Equal("\"a\": \"1\",\n", Helper.ProduceTextLine("a", "1"));
            Assert.Equal("\"a\": 1,\n", Helper.ProduceTextLine("a", "1", false));
            StringBuilder lText = new StringBuilder();
            Helper.TextLineJson(lText, "b", "x");
            // TextNoJsonLine writes the name and value unquoted, with no trailing comma or
            // newline.
            Helper.TextNoJsonLine(lText, "c", "y");
            Assert.Equal("\"b\": \"x\",\nc: y", lText.ToString());
            Assert.Equal(7.5, Helper.StringToDouble("7.5"));
            // Both a negative number and a non-numeric text come back as 4.
            Assert.Equal(4, Helper.StringToDouble("-2"));
            Assert.Equal(4, Helper.StringToDouble("x"));
        }

        [Fact]
        public void ADeviceFormatsItsReadings()
        {
            // Readings are formatted using the current login's distance units and date format.
            App.Api.CurrentLogin = new AccountObj() { DistanceUnits = DistanceUnits.Kilometers, DateFormat = DateFormat.US };
            CMDevice lDevice = new CMDevice() { SpeedKPH = 100, Heading = 30, LastCommTime = "2026-12-13 08:15:00", PositionAccuracy = 500, PositionType = PositionTypes.GSM };
            Assert.Equal("100kph", lDevice.SpeedStr);
            // Heading 30 falls in the NE sector, and 340 falls in N.
            Assert.Equal("NE", lDevice.HeadingStr);
            Assert.Equal("12/13/2026 08:15:00", lDevice.LastCommTimeString);
            // The accuracy text is padded with four spaces before the position type and ends with
            // the accuracy in metres.
            Assert.Equal("    GSM 500m", lDevice.AccuracyStr);

            App.Api.CurrentLogin.DistanceUnits = DistanceUnits.Miles;
            lDevice.SpeedKPH = 100;
            lDevice.Heading = 340;
            // In miles, 100 kph becomes 62, from 100 × 0.621 rounded.
            Assert.Equal("62mph", lDevice.SpeedStr);
            Assert.Equal("N", lDevice.HeadingStr);

            // Battery levels 10, 30, 50, 70 and 90 each pick the next icon up. Setting a
            // BatteryLevelText such as a voltage switches to the voltage icon whatever the level.
            Assert.Equal(new[] { "lowbattery.png", "quarterbattery.png", "halfbattery.png", "threequartersbattery.png", "fullbattery.png" },
                new[] { 10, 30, 50, 70, 90 }.Select(b => new CMDevice() { BatteryLevel = b }.BatteryIcon));
            Assert.Equal("batteryvoltage.png", new CMDevice() { BatteryLevel = 10, BatteryLevelText = "3.7v" }.BatteryIcon);

            // "LIGHTS;On" shows On, "LIGHTS" alone gives an empty string, and "Door" hides the
            // reading.
            lDevice.AuxData = "LIGHTS;On";
            Assert.True(lDevice.AuxDataVisible);
            Assert.Equal("On", lDevice.AuxDataString);
            List<string> lRaised = new List<string>();
            lDevice.PropertyChanged += (s, e) => lRaised.Add(e.PropertyName);
            lDevice.AuxData = "LIGHTS";
            Assert.Equal("", lDevice.AuxDataString);
            lDevice.AuxData = "Door";
            Assert.False(lDevice.AuxDataVisible);
            lDevice.IntervalString = "5 min";
            lDevice.BatteryLevelText = "3.7v";
            // AuxData and IntervalString raise their derived properties before their own name,
            // while BatteryLevelText raises its own name first.
            Assert.Equal(new[] { "AuxDataString", "AuxData", "AuxDataVisible", "AuxData", "IntervalStringVisible", "IntervalString", "BatteryLevelText", "BatteryIcon", "ShowBatteryIcon" }, lRaised);

            CMMarker lMarker = new CMMarker() { PositionType = PositionTypes.GSM };
            Assert.Equal(new byte[] { 0x77, 0xF0, 0x91, 0x75 }, lMarker.AccuracyColors);

            DeviceItem lItem = new DeviceItem(lDevice);
            int lChanged = 0;
            lItem.Changed += (s, e) => lChanged++;
            // Assigning the same device raises nothing, and assigning a different device raises
            // Changed once.
            lItem.DevicePOCO = lDevice;
            lItem.DevicePOCO = new CMDevice();
            Assert.Equal(1, lChanged);
        }

        [Fact]
        public void APickedDateRaisesOkPressedAndOpenNeedsAPlatformView()
        {
            CustomDatePicker lPicker = new CustomDatePicker() { Date = new DateTime(2026, 1, 1) };
            DateTime? lPicked = null;
            lPicker.OkPressed += (s, e) => lPicked = e.NewDate;

            // Without a platform view, Open picks nothing. Setting Date is what raises OkPressed
            // with the new date.
            lPicker.Open();
            Assert.Null(lPicked);
            lPicker.Date = new DateTime(2026, 2, 3);
            Assert.Equal(new DateTime(2026, 2, 3), lPicked);
        }

        [Fact]
        public void AWidthSizesTheIconImageAt80Percent()
        {
            MapIconView lView = new MapIconView() { WidthRequest = 100 };
            // Arranging at width 100 sizes the image to 80% of it, which is 80, with its height
            // equal to its width.
            lView.Arrange(new Rect(0, 0, 100, 100));

            Assert.Equal(80, lView.ImgWidth);
            Image lImage = (Image)((IVisualTreeElement)lView).GetVisualChildren().Single();
            Assert.Equal(80, lImage.HeightRequest);
        }
    }
}
