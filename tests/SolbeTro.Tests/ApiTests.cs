using Xunit;

namespace SolbeTro.Tests
{
    /// <summary>
    /// ApiAccess against the server stand-in.
    /// </summary>
    public class ApiTests : AppTest
    {
        public ApiTests()
        {
            Start();
        }

        /// <summary>
        /// The defaults match the demo account in the server's data, so Login() succeeds and
        /// Login("wrong") is refused with 401.
        /// </summary>
        LoginResult Login(string Password = "demo1234", bool RememberMe = true)
        {
            return Await(App.Api.Login("demo", Password, RememberMe));
        }

        [Fact]
        public void LoginKeepsTheAccountAndOneSavedLoginWhenRemembered()
        {
            // Logging in twice with RememberMe must still leave a single saved login.
            Assert.Equal(LoginResult.Success, Login());
            Assert.Equal(LoginResult.Success, Login());

            Assert.Equal("demo", App.Api.CurrentLogin.Username);
            Assert.Equal(new[] { 101, 102 }, App.Api.Devices.Select(d => d.dbID));
            Assert.Equal("demo1234", App.Api.Cache.Account.Password);
            Assert.Single(App.Api.Cache.Logins);

            // A login without RememberMe drops the remembered account.
            Assert.Equal(LoginResult.Success, Login(RememberMe: false));
            Assert.Null(App.Api.Cache.Account);
        }

        [Fact]
        public void RefusedAndUnreachableLoginsAreToldApart()
        {
            Assert.Equal(LoginResult.Invalid, Login("wrong"));
            Assert.Null(App.Api.CurrentLogin);

            // Nothing listens on port 1, so the call cannot connect and must be reported as
            // Network rather than Invalid.
            App.Api.ApiUrl = "http://127.0.0.1:1/";
            Assert.Equal(LoginResult.Network, Login());
        }

        [Fact]
        public void TrackingAppliesFreshDevicesToTheOnesHeld()
        {
            Login();
            CMDevice lVan = App.Api.Devices.First();
            Assert.True(Await(App.Api.StartTracking(true)));
            Assert.Equal(2, App.Api.Fences.Count);

            // The name is saved to the server and then spoiled locally. Only a refresh that copies
            // the server's values back into the held object restores it.
            lVan.Name = "Van One";
            Assert.True(Await(App.Api.UpdateDevice(lVan)));
            lVan.Name = "stale";
            Assert.True(Await(App.Api.RefreshDevices()));

            // Refresh must update the CMDevice already held rather than swap in a new instance.
            Assert.Same(lVan, App.Api.Devices.First());
            Assert.Equal("Van One", lVan.Name);

            bool? lRefreshed = null;
            App.Api.DevicesRefreshed += (s, ok) => lRefreshed = ok;
            // A failed refresh reports false through both its result and DevicesRefreshed, and it
            // keeps the two devices already held.
            App.Api.ApiUrl = "http://127.0.0.1:1/";
            Assert.False(Await(App.Api.RefreshDevices()));
            Assert.False(lRefreshed);
            Assert.Equal(2, App.Api.Devices.Count());
        }

        [Fact]
        public void DeviceCallsReadAndStoreTheDevicesData()
        {
            Login();
            CMDevice lVan = App.Api.Devices.First();
            App.Api.SelectedDevice = lVan;

            AlertContacts lContacts = Await(App.Api.GetDeviceAlertContacts(101));
            Assert.Equal("07700900001", lContacts.Contact1);
            Assert.Equal(4, lContacts.EnabledAlerts.Count);

            Assert.True(Await(App.Api.GetDeviceCommands()));
            Assert.Equal(3, App.Api.ActiveCommands.Count);
            // The server answers Success false with "Unknown command" for a CommandID not in the
            // device's list, as 9 is not. It records command 2, with its name, in the account's
            // SentCommands, which the raw call below reads.
            Assert.True(Await(App.Api.SendCommand(lVan, 2)).Success);
            CMResult lUnknown = Await(App.Api.SendCommand(lVan, 9));
            Assert.False(lUnknown.Success);
            Assert.Equal("Unknown command", lUnknown.Message);
            Assert.Contains("\"CommandName\":\"Arm\"", Ask("SentCommands", $"{{\"SessionID\":\"{App.Api.CurrentLogin.SessionID}\"}}"));

            // The server compares days only: it keeps the positions whose dt falls on the same day
            // as the date it is sent.
            Assert.True(Await(App.Api.History(lVan, new DateTime(2026, 12, 12, 15, 0, 0))));
            Assert.Equal(3, lVan.History.Count);

            // From and To are whole days and both ends count, so the 11th to the 13th takes in
            // everything dated on those three days.
            List<UserMessagesObj> lMessages = Await(App.Api.GetUserMessages(lVan, new DateTime(2026, 12, 11), new DateTime(2026, 12, 13)));
            Assert.Equal("Van 1 battery low", Assert.Single(lMessages).Message);
        }

        [Fact]
        public void AccountCallsChangeWhatTheServerKeeps()
        {
            Login();
            Assert.Equal("kph", App.Api.DistanceUnits);
            App.Api.CurrentLogin.DistanceUnits = DistanceUnits.Miles;
            App.Api.CurrentLogin.DateFormat = DateFormat.US;
            // The server stores DistanceUnits, DateFormat and Lang in the account object it clones
            // on each login, so Miles survives the relogin below.
            Assert.True(Await(App.Api.UpdateAccount()));
            Assert.Equal("mph", App.Api.DistanceUnits);
            Assert.Equal("MM/dd/yyyy HH:mm:ss", App.Api.DateTimeFormat);

            // A wrong old password gets 401 and leaves the password unchanged. After the change,
            // the default password is refused.
            Assert.False(Await(App.Api.UpdatePassword("wrong", "new")));
            Assert.True(Await(App.Api.UpdatePassword("demo1234", "new")));
            Assert.Equal(LoginResult.Invalid, Login());
            Assert.Equal(LoginResult.Success, Login("new"));
            Assert.Equal(DistanceUnits.Miles, App.Api.CurrentLogin.DistanceUnits);

            Assert.True(Await(App.Api.GetPushSettings()));
            Assert.Equal(3, App.Api.PushSettings.Value);
            Assert.True(Await(App.Api.SetPushSettings(5)));
            Assert.True(Await(App.Api.GetPushSettings()));
            Assert.Equal(5, App.Api.PushSettings.Value);

            // FriendlyName is keyed by SerialNo and needs no session. A serial with no stored name
            // answers an empty string.
            ApiAccess.SerialNo = "phone-1";
            Assert.Equal("", Await(App.Api.GetFriendlyName()));
            Assert.True(Await(App.Api.SetFriendlyName("Front desk")));
            Assert.Equal("Front desk", Await(App.Api.GetFriendlyName()));

            // The server trims and upper-cases both the text and its postcode keys, so the
            // lower-case postcode matches. An unknown text answers null.
            Assert.Equal(51.50101, Await(App.Api.SearchAddress("sw1a 1aa")).Latitude);
            Assert.Null(Await(App.Api.SearchAddress("nowhere")));
        }

        [Fact]
        public void FencesAreCreatedAndUpdatedWithTheirDevices()
        {
            Login();
            Fence lFence = new Fence() { Name = "Yard", Shape = "Circle", Devices = new List<int>() { 102 } };
            // The server numbers a new fence one past the highest DBID among every account's
            // fences. The expected 3 means the data holds fences up to DBID 2.
            Assert.True(Await(App.Api.CreateFenceApplications(lFence)));
            Assert.Equal(3, lFence.DBID);

            lFence.Devices.Add(101);
            Assert.True(Await(App.Api.UpdateFenceApplications(lFence)));
            Assert.True(Await(App.Api.GetFences()));
            // UpdateFence replaces the stored fence whole, so the device order sent, 102 then 101,
            // comes back from GetFences.
            Assert.Equal(new[] { 102, 101 }, App.Api.Fences.Last().Devices);

            // No fence has DBID 99, so the server answers 404 and the update reports false.
            Assert.False(Await(App.Api.UpdateFenceApplications(new Fence() { DBID = 99 })));
        }

        [Fact]
        public void IconsComeFromTheServerOnceAndThenFromTheCache()
        {
            // The first fetch reads the bytes from the server's icons route and records the icon
            // in Storage.IconCache.
            byte[] lIcon = Await(App.Api.GetImage("car.png", "icons/car.png"));
            Assert.NotEmpty(lIcon);
            Assert.Contains(App.Api.Storage.IconCache, x => x.DeviceIcon == "car.png");

            // With the server unreachable, the cached car icon still comes back, while bus, never
            // fetched, gives null.
            App.Api.ApiUrl = "http://127.0.0.1:1/";
            Assert.Equal(lIcon, Await(App.Api.GetImage("car.png", "icons/car.png")));
            Assert.Null(Await(App.Api.GetImage("bus.png", "icons/bus.png")));
        }
    }
}
