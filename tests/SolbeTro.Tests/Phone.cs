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

        protected AppTest(Action<System.Text.Json.Nodes.JsonObject> Change = null)
        {
            Server = new Server(Change);
        }

        protected Host Start()
        {
            Phone = Host.Start(DataFolder, Server.Url, 51.5, -0.12);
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
            return Phone;
        }

        public virtual void Dispose()
        {
            App.Api?.StopTracking();
            Server.Dispose();
            if (Directory.Exists(DataFolder))
                Directory.Delete(DataFolder, true);
        }
    }
}
