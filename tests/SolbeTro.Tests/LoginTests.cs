/*
 * Checks what login gives: the map page with the account's devices, their icons fetched from the
 * server, the push id from the SDK, or an error for a wrong password.
 */
using Xunit;

namespace SolbeTro.Tests
{
    public class LoginTests : AppTest
    {
        const string BusMap = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4z8AAAAMBAQDJ/pLvAAAAAElFTkSuQmCC";

        /// <summary>
        /// The first device of the first account gets busmap.png as its map icon, and the seed's
        /// Icons table gets the image, so the server can serve it.
        /// </summary>
        public LoginTests() : base(Data =>
        {
            Data["Accounts"][0]["Devices"][0]["IconLocationMapBase"] = "busmap.png";
            Data["Accounts"][0]["Devices"][0]["IconLocationMap"] = "icons/busmap.png";
            Data["Icons"]["busmap.png"] = BusMap;
        })
        {
        }

        [Fact]
        public void LoginShowsTheAccountsDevices()
        {
            LogIn();

            Assert.IsType<MapPage>(Phone.Shown);
            Assert.Contains("[Van 1 | Car 2]", Phone.Show());
        }

        [Fact]
        public void DevicesGetTheirIconsFromTheServer()
        {
            LogIn();

            CMDevice lVan = App.Api.Devices.First();
            Assert.NotNull(lVan.ListImageSource);
            Assert.NotNull(lVan.StatusImageSource);
            Assert.Equal(Convert.FromBase64String(BusMap), lVan.MapImage);
            // The icon cache holds one entry per icon name. The names are ordered so the
            // comparison does not depend on fetch order.
            Assert.Equal(new[] { "busmap.png", "car.png", "trail.png" }, App.Api.Storage.IconCache.Select(x => x.DeviceIcon).Order());
        }

        [Fact]
        public void TheStartSendsThePushIdTheSdkGave()
        {
            Start();

            Assert.Equal(OneSignalSDK.DotNet.OneSignal.User.PushSubscription.Id, App.OneSignalPlayerId);
            Assert.False(string.IsNullOrEmpty(App.OneSignalPlayerId));
            // No SetPushInfo call appears in the log.
            Assert.DoesNotContain(App.Api.Log, x => x.Message.Contains("SetPushInfo"));
        }

        [Fact]
        public void WrongPasswordShowsInvalidLogin()
        {
            // A wrong password leaves the login page open with the error label shown.
            LogIn(Password: "wrong");

            Assert.IsType<MainPage>(Phone.Shown);
            Assert.Contains("lblError: Label \"Invalid login details\"", Phone.Show());
        }
    }
}
