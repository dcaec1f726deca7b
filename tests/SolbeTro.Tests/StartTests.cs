/*
 * Tests which page the app opens at start. Each test arranges this with files written into
 * DataFolder before Start: a CacheModel serialized with Newtonsoft.Json into
 * cache/CMStorage/CMStorage.json, or a PIN file under data/Storage. Saved logins lead to MainPage
 * showing them, a PIN file puts LoginPinPage in front of it, and AppSettings set to true opens
 * AltLoginPage.
 */
using Newtonsoft.Json;
using SolbeTro.Views;
using Xunit;

namespace SolbeTro.Tests
{
    /// <summary>
    /// The start: the window the host asks for opens the page the settings choose.
    /// </summary>
    public class StartTests : AppTest
    {
        /// <summary>
        /// Each test calls this before Start, so the file is in place when the app reads it.
        /// </summary>
        void Cache(CacheModel Cache)
        {
            string lFolder = Path.Combine(DataFolder, "cache", "CMStorage");
            Directory.CreateDirectory(lFolder);
            File.WriteAllText(Path.Combine(lFolder, "CMStorage.json"), JsonConvert.SerializeObject(Cache));
        }

        [Fact]
        public void TheLoginPageShowsTheCachedLogins()
        {
            Cache(new CacheModel() { Logins = new List<LoginDetails>() { new LoginDetails("demo", "demo1234"), new LoginDetails("ops", "pw") } });
            Start();

            Assert.IsType<MainPage>(Phone.Shown);
            string lScreen = Phone.Show();
            // Show returns the screen as text. The saved logins are listed by name, and the grid
            // that holds them must not be hidden.
            Assert.Contains("lvwLogins: CollectionView [demo | ops]", lScreen);
            Assert.DoesNotContain("savedlogingrid: Grid hidden", lScreen);

            // Index 1 fills the username with the second saved login. The clear tap then empties
            // the list.
            Phone.Select("lvwLogins", 1);
            Assert.Equal("ops", Phone.Find<Entry>("txtUsername").Text);
            Phone.Tap("clearsavedlogin");
            Assert.Contains("lvwLogins: CollectionView []", Phone.Show());
        }

        [Fact]
        public void APinGuardsTheLoginPage()
        {
            Directory.CreateDirectory(Path.Combine(DataFolder, "data", "Storage"));
            File.WriteAllText(Path.Combine(DataFolder, "data", "Storage", "UserPin.txt"), "2468");
            Start();
            Assert.IsType<LoginPinPage>(Phone.Shown);

            Phone.Type("txtPin", "1111");
            Phone.Click("btnOK");
            // A wrong PIN keeps the PIN page and shows the error label. The right PIN moves on to
            // MainPage.
            Assert.Contains("lblError: Label \"Incorrect PIN\"", Phone.Show());

            Phone.Type("txtPin", "2468");
            Phone.Click("btnOK");
            Assert.IsType<MainPage>(Phone.Shown);
        }

        [Fact]
        public void AppSettingsOpenTheAlternateLogin()
        {
            Cache(new CacheModel() { AppSettings = true });
            Start();

            Assert.IsType<AltLoginPage>(Phone.Shown);
            // With AppSettings set, both user messages and fences end up enabled on the app
            // instance.
            Assert.True(App.Instance.UserMessagesEnabled && App.Instance.FencesEnabled);
        }
    }
}
