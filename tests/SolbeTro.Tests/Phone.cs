using Phone;

namespace SolbeTro.Tests
{
    /// <summary>
    /// The app started on the phone stand-in against a server stand-in, on its own data folder.
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        protected Server Server { get; }
        protected string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "solbetro-phone-" + Guid.NewGuid().ToString("N"));
        protected Host Phone { get; private set; }

        protected AppTest(Action<System.Text.Json.Nodes.JsonObject> Change = null, bool WithServer = true)
        {
            if (WithServer)
                Server = new Server(Change);
            CommunityToolkit.Maui.Shown.Texts.Clear();
        }

        /// <summary>
        /// The toasts and snackbars shown so far in this test.
        /// </summary>
        protected List<string> Toasts
        {
            get { return CommunityToolkit.Maui.Shown.Texts; }
        }

        protected Host Start()
        {
            Phone = Host.Start(DataFolder, Server?.Url, 51.5, -0.12);
            return Phone;
        }

        /// <summary>
        /// Starts the app and logs in as the sample account.
        /// </summary>
        protected Host LogIn(string Username = "demo", string Password = "demo1234")
        {
            Start();
            Phone.Type("txtUsername", Username);
            Phone.Type("txtPassword", Password);
            Phone.Click("loginbtn");
            Phone.WaitUntil(() => Phone.Shown is MapPage || Phone.Find<Label>("lblError").IsVisible);
            return Phone;
        }

        /// <summary>
        /// Waits for one of the app's calls, letting the UI thread run meanwhile.
        /// </summary>
        protected T Await<T>(Task<T> Task)
        {
            while (!Task.IsCompleted)
                Phone.Ui.Pump(TimeSpan.FromMilliseconds(5), TimeSpan.FromMilliseconds(5));
            return Task.Result;
        }

        /// <summary>
        /// What the server stand-in answers to a call made outside the app.
        /// </summary>
        protected string Ask(string Call, string Body)
        {
            using var lClient = new HttpClient();
            return lClient.PostAsync(Server.Url + Call, new StringContent(Body, System.Text.Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
        }

        public virtual void Dispose()
        {
            App.Api?.StopTracking();
            Server?.Dispose();
            if (Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
        }
    }
}
