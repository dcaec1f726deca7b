using Xunit;

namespace SolbeTro.Tests
{
    public class LoginTests : AppTest
    {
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
            Assert.NotEmpty(lVan.MapImage);
            Assert.Equal(new[] { "car.png", "trail.png" }, App.Api.Storage.IconCache.Select(x => x.DeviceIcon));
        }

        [Fact]
        public void TheStartSendsThePushIdTheSdkGave()
        {
            Start();

            Assert.Equal(OneSignalSDK.DotNet.OneSignal.User.PushSubscription.Id, App.OneSignalPlayerId);
            Assert.False(string.IsNullOrEmpty(App.OneSignalPlayerId));
            Assert.DoesNotContain(App.Api.Log, x => x.Message.Contains("SetPushInfo"));
        }

        [Fact]
        public void WrongPasswordShowsInvalidLogin()
        {
            LogIn(Password: "wrong");

            Assert.IsType<MainPage>(Phone.Shown);
            Assert.Contains("lblError: Label \"Invalid login details\"", Phone.Show());
        }
    }
}
