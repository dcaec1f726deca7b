/*
 * UI tests for the settings page and for the account, password and push pages it opens. Each test
 * drives these pages through Phone taps, clicks, typing and list selections after a login. Results
 * are checked in three places: the dialogs and toasts that appear, the values held in App.Api and
 * App.Instance, and in some tests what the server returns to a fresh request. FencesHiddenTests
 * passes the AppTest base an edit that sets CanEditFences to false on the first account, so its
 * single test sees an account without fence rights.
 */
using Xunit;

namespace SolbeTro.Tests
{
    /// <summary>
    /// The settings page and the account pages it opens.
    /// </summary>
    public class SettingsScreenTests : AppTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts logged in with the
        /// settings page open.
        /// </summary>
        public SettingsScreenTests()
        {
            LogIn();
            Phone.Tap("imgSettings");
        }

        [Fact]
        public void TheIconCacheClearsAndTheZoomIsKept()
        {
            // The icon file must exist after login. Clearing the cache is then observable as the
            // file being deleted.
            string lIcon = Path.Combine(DataFolder, "cache", "CMIconCache", "car.png.png");
            Assert.True(File.Exists(lIcon));
            Phone.Click("btnClearCache");
            Assert.Equal(": Cache cleared OK [ / OK]", Phone.Dialogs.Last());
            Assert.False(File.Exists(lIcon));

            // Index 3 of the icon list gives a zoom held as the percentage 150 in the cache and as
            // the factor 1.5 on the app. The fences button stays visible because the sample
            // account may edit fences.
            Phone.Select("cmbMapIcon", 3);
            Assert.Equal(150, App.Api.Cache.MapIconZoom);
            Assert.Equal(1.5, App.Instance.MapIconZoom);
            Assert.True(Phone.Find<Button>("btnFences").IsVisible);
        }

        [Fact]
        public void AccountSettingsSaveThePickedUnits()
        {
            // The device reference is taken before saving, so the later refresh shows that this
            // same object now formats its speed in the new unit.
            CMDevice lCar = App.Api.Devices.Last();
            Phone.Click("btnAccount");
            Phone.Tap("SpeedGrid");
            // kph is selected at first. Index 0 switches to mph, as the checks after saving show.
            Assert.Equal("kph", Phone.Find<ListView>("lvwSettings").SelectedItem.ToString());
            Phone.Select("lvwSettings", 0);
            Phone.Tap("imgBack");
            Assert.IsType<AccountSettings>(Phone.Shown);
            Phone.Tap("DateGrid");
            Phone.Select("lvwSettings", 1);
            Phone.Tap("imgBack");
            Phone.Click("btnSave");

            Assert.Equal("Account settings saved", Toasts.Last());
            // The server's login reply carries DistanceUnits 0 and DateFormat 1, which are the
            // list indices picked above.
            Assert.Contains("\"DistanceUnits\":0,\"DateFormat\":1", Ask("Login", "{\"Username\":\"demo\",\"Password\":\"demo1234\"}"));
            Assert.Equal("mph", App.Api.DistanceUnits);
            Assert.Equal("MM/dd/yyyy HH:mm:ss", App.Api.DateTimeFormat);
            // The refresh is awaited so SpeedStr is rebuilt with mph before it is read.
            Await(App.Api.RefreshDevices());
            Assert.Equal("20mph", lCar.SpeedStr);
            Assert.IsType<SettingsPage>(Phone.Shown);

            Phone.Click("btnAccount");
            Phone.Tap("LanguageGrid");
            Phone.Select("lvwSettings", 2);
            // Phone.Back leaves the list here instead of imgBack. The language pick at index 2
            // only takes effect at the next login, as the toast states.
            Phone.Back();
            Phone.Click("btnSave");
            Assert.Equal("The language changes at the next login", Toasts.Last());
        }

        [Fact]
        public void APasswordChangeNeedsMatchingEntriesAndTheOldPassword()
        {
            Phone.Click("btnPassword");
            Phone.Type("txtOld", "demo1234");
            Phone.Type("txtNew", "secret");
            Phone.Type("txtConfirm", "other");
            Phone.Click("btnSave");
            // The checks run in order: mismatched new entries are refused before the server is
            // asked, then a wrong old password fails, then the correct one succeeds.
            Assert.Equal("The new passwords do not match", Toasts.Last());

            Phone.Type("txtOld", "wrong");
            Phone.Type("txtConfirm", "secret");
            Phone.Click("btnSave");
            Assert.Equal("Failed to change the password", Toasts.Last());

            Phone.Type("txtOld", "demo1234");
            Phone.Click("btnSave");
            Assert.Equal("Password changed successfully", Toasts.Last());
            // Logging in again shows the server now accepts only the new password.
            Assert.Equal(LoginResult.Invalid, Await(App.Api.Login("demo", "demo1234", false)));
            Assert.Equal(LoginResult.Success, Await(App.Api.Login("demo", "secret", false)));
        }

        [Fact]
        public void PushSettingsSaveTheSwitchesAsABitMask()
        {
            Phone.Click("btnPush");
            // Each PushStack child is a Grid holding exactly one Switch. Single throws if a row
            // holds none or several.
            List<Switch> lSwitches = Phone.Find<StackLayout>("PushStack").Children.Select(g => ((Grid)g).Children.OfType<Switch>().Single()).ToList();
            Assert.Equal(new[] { true, true, false }, lSwitches.Select(s => s.IsToggled));

            lSwitches[0].IsToggled = false;
            lSwitches[2].IsToggled = true;
            Phone.Click("btnSave");

            Assert.Equal(": Settings Saved [ / OK]", Phone.Dialogs.Last());
            // After the change the switches read off, on, on. This gives 6 = 2 + 4, so the first,
            // second and third switches weigh 1, 2 and 4. The starting state on, on, off would be
            // 3.
            Assert.Equal(6, App.Api.Cache.Push.Value);
            // GetPushSettings reads the value back from the server, so getting 6 again shows the
            // save reached it.
            Assert.True(Await(App.Api.GetPushSettings()));
            Assert.Equal(6, App.Api.PushSettings.Value);
        }
    }

    public class FencesHiddenTests : AppTest
    {
        public FencesHiddenTests() : base(Data => Data["Accounts"][0]["Account"]["CanEditFences"] = false)
        {
        }

        [Fact]
        public void FencesAreHiddenWhenTheAccountMayNotEditThem()
        {
            LogIn();
            Phone.Tap("imgSettings");
            Assert.False(Phone.Find<Button>("btnFences").IsVisible);
        }
    }
}
