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
        public void WrongPasswordShowsInvalidLogin()
        {
            LogIn(Password: "wrong");

            Assert.IsType<MainPage>(Phone.Shown);
            Assert.Contains("lblError: Label \"Invalid login details\"", Phone.Show());
        }
    }
}
