/*
 * Covers the pages shown before login and what the app keeps in its data folder between launches.
 * Each call to Start() relaunches the app on the same DataFolder, so anything saved by one run is
 * read by the next. OpenServerPage reaches the server settings by tapping the logo. Other tests
 * set values on App.Api.Cache and write them with Storage.SaveToStorage() before relaunching.
 */
using Newtonsoft.Json;
using Phone;
using Xunit;

namespace SolbeTro.Tests
{
    /// <summary>
    /// The login pages, the hidden server pages, the life cycle and what survives a restart.
    /// </summary>
    public class LoginScreenTests : AppTest
    {
        void OpenServerPage()
        {
            Thread.Sleep(600);
            // The logo is tapped at most seven times, stopping once ServerUrlPage is shown. The
            // assert fails if it never appears.
            for (int i = 0; i < 7 && Phone.Shown is not ServerUrlPage; i++)
                Phone.Tap("imgLogo");
            Assert.IsType<ServerUrlPage>(Phone.Shown);
        }

        [Fact]
        public void TheServerPickedIsUsedAndSurvivesARestart()
        {
            Start();
            OpenServerPage();
            Phone.Select("cmbServers", 1);
            // Cancel discards the picked server, so the URL stays the test server's.
            Phone.Click("Cancel");
            Assert.Equal(Server.Url, App.Api.ApiUrl);

            OpenServerPage();
            Phone.Toggle("chkAppSettings");
            Phone.Type("txtCustom", "http://127.0.0.1:1/");
            Phone.Click("OK");
            Assert.Equal("http://127.0.0.1:1/", App.Api.ApiUrl);

            // The relaunch keeps the custom URL and opens AltLoginPage, the page the toggle turned
            // on.
            Start();
            Assert.IsType<AltLoginPage>(Phone.Shown);
            Assert.Equal("http://127.0.0.1:1/", App.Api.ApiUrl);
            Phone.Type("txtUsername", "demo");
            Phone.Type("txtPassword", "demo1234");
            Phone.Click("loginbtn");
            Assert.Contains("Unable to reach server", Phone.Find<Label>("lblError").Text);
        }

        [Fact]
        public void TheFriendlyNameLoadsAndSaves()
        {
            Start();
            OpenServerPage();
            // Tapping the UID label opens the name page, which shows the app's serial number.
            Phone.Tap("lblUID");
            Assert.Equal(ApiAccess.SerialNo, Phone.Find<Label>("lblSerial").Text);
            Phone.Type("txtName", "Front desk");
            Phone.Click("Update");
            Assert.IsType<ServerUrlPage>(Phone.Shown);

            Phone.Tap("lblUID");
            Assert.Equal("Front desk", Phone.Find<Entry>("txtName").Text);
            // The update fails here, and the error stays on this page.
            App.Api.ApiUrl = "http://127.0.0.1:1/";
            Phone.Click("Update");
            Assert.Equal("Unable to reach server. Please check your network settings.", Phone.Find<Label>("lblError").Text);
        }

        [Fact]
        public void ARememberedLoginFillsTheFieldsAfterARestart()
        {
            Start();
            Phone.Toggle("chkLogin");
            Phone.Type("txtUsername", "demo");
            Phone.Type("txtPassword", "demo1234");
            Phone.Click("loginbtn");
            // With remember checked, the relaunch fills both fields and the box from storage.
            Start();

            Assert.Equal("demo", Phone.Find<Entry>("txtUsername").Text);
            Assert.Equal("demo1234", Phone.Find<Entry>("txtPassword").Text);
            Assert.True(Phone.Find<CheckBox>("chkLogin").IsChecked);
        }

        [Fact]
        public void ForgotPasswordOpensTheWebPageAndIntentLinksGoOutside()
        {
            Start();
            App.Api.Cache.ForgotPasswordUrl = "https://reset.example/";
            // SaveToStorage returns a plain Task. ContinueWith wraps it in a Task<bool>, so the
            // generic Await can pump the UI until the write ends.
            Await(App.Api.Storage.SaveToStorage().ContinueWith(t => true));
            Start();

            Phone.Tap("lblForgotPassword");
            Assert.IsType<WebView>(Phone.Shown);
            Assert.Contains("webview: WebView https://reset.example/" + Environment.NewLine, Phone.Show());
            // An intent link is not loaded in the web view. Its path is opened outside with the
            // scheme given in the intent, and normal https links still load inside.
            Phone.Link("webview", "intent://reset.example/go#Intent;scheme=https;end");
            Assert.Contains("webview: WebView https://reset.example/" + Environment.NewLine, Phone.Show());
            Phone.Link("webview", "https://reset.example/sent");
            Assert.Contains("webview: WebView https://reset.example/sent" + Environment.NewLine, Phone.Show());

            Assert.Equal("https://reset.example/go", Phone.Launcher.Opened.Single().ToString());
        }

        [Fact]
        public void TheAlternateLoginAdvertisesTheAccountsBleUid()
        {
            Start();
            App.Api.Cache.AppSettings = true;
            // Before login the stored short BLEUID is advertised with major 1 and minor 7. After
            // login a full UUID with the same major and minor replaces it.
            App.Api.Cache.Account = new AccountObj() { Username = "demo", Password = "demo1234", BLEUID = "e2c5" , BLEMaj = 1, BLEMin = 7 };
            Await(App.Api.Storage.SaveToStorage().ContinueWith(t => true));
            Start();

            Assert.IsType<AltLoginPage>(Phone.Shown);
            Assert.Equal("e2c5 1 7", PhoneBle.Advertised);
            Assert.Equal("Device Serial No: " + ApiAccess.SerialNo, Phone.Find<Label>("lblUID").Text);
            Phone.Click("loginbtn");
            Assert.IsType<MapPage>(Phone.Shown);
            Assert.Equal("e2c56db5-dffb-48d2-b060-d0f5a71096e0 1 7", PhoneBle.Advertised);
        }

        [Fact]
        public void SleepAndResumeStopAndRestartTheLocation()
        {
            LogIn();
            CMMap lMap = Phone.Find<CMMap>("MainMap");

            // Sleep stops foreground location and hides the user on the map, and Resume restarts
            // both. The location comes from the latitude given to Host.Start.
            Phone.Sleep();
            Assert.False(Phone.Geolocation.IsListeningForeground);
            Assert.False(lMap.IsShowingUser);

            Phone.Resume();
            Assert.True(Phone.Geolocation.IsListeningForeground);
            Assert.True(lMap.IsShowingUser);
            Assert.Equal(51.5, App.Instance.CurrentLocation.Latitude);
        }

        [Fact]
        public void TheIconCacheSurvivesARestart()
        {
            Start();
            // The first run downloads the icon and caches it.
            byte[] lIcon = Await(App.Api.GetImage("car.png", "icons/car.png"));

            Start();
            // After the relaunch the server cannot be reached, so the same bytes must come from
            // the saved cache, which holds one entry.
            App.Api.ApiUrl = "http://127.0.0.1:1/";
            Assert.Equal(lIcon, Await(App.Api.GetImage("car.png", "icons/car.png")));
            Assert.Single(Await(App.Api.Storage.LoadIconCache()));
        }
    }
}
