/*
 * Login screen. Each time the page appears, LoadPage reloads the persisted App.Api.Cache and
 * reconciles timeout, API URL and device UID between the cache and App.Api, saving only if
 * something changed. It then fills the form from a remembered account and lists saved logins, and
 * afterwards initializes OneSignal push and requests location permission. Picking a saved login
 * copies its credentials into the fields, and rapid taps on the logo open a server-URL editor
 * whose result goes to both App.Api and the cache. The login button runs Login behind the
 * loginInProgress flag, and a successful login with tracking started replaces the app's main page
 * with MapPage.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography;
using Microsoft.Maui.Controls;
using OneSignalSDK.DotNet;
using CommunityToolkit.Maui.Core;

namespace SolbeTro
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Counts consecutive logo taps that each come within 500 ms of the previous one.
        /// </summary>
        int mCount = 0;
        /// <summary>
        /// Time of the previous logo tap, compared against in LTap_Tapped.
        /// </summary>
        DateTime mTappedAt = DateTime.Now;
        /// <summary>
        /// Set before Login starts and cleared in its finally block, so repeated button presses
        /// during a login are ignored.
        /// </summary>
        bool loginInProgress = false;

        public MainPage()
        {
            InitializeComponent();
            Console.WriteLine("MainPage.LoadPage");
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the hardware back press, so it cannot navigate away from the
            // login screen.
            return true;
        }
        private async void LoadPage()
        {
            try
            {
                TapGestureRecognizer lTap = new TapGestureRecognizer();
                // Set whenever a cache value is changed below, so storage is written once at the
                // end and only when needed.
                bool lSave = false;
                App.Api.Cache = await App.Api.Storage.LoadFromStorage();


                // Removing before adding keeps a single subscription, since LoadPage runs on every
                // appearance.
                lvwLogins.SelectionChanged -= LvwLogins_SelectionChanged;
                lvwLogins.SelectionChanged += LvwLogins_SelectionChanged;

                lTap.Tapped += LTap_Tapped;
                // Cleared for the same reason, so repeated loads do not stack tap recognizers on
                // the logo.
                imgLogo.GestureRecognizers.Clear();
                imgLogo.GestureRecognizers.Add(lTap);
                Console.WriteLine("MainPage.LoadStorage");
                lblForgotPassword.IsVisible = !string.IsNullOrEmpty(App.Api.Cache.ForgotPasswordUrl);
                // A cached timeout of 20 is raised to 60 and saved, while 45 is used as is; zero
                // or negative takes App.Api's current timeout into the cache instead.
                if (App.Api.Cache.Timeout > 0d)
                {
                    if (App.Api.Cache.Timeout < 30d)
                    {
                        App.Api.Cache.Timeout = 60d;
                        lSave = true;
                    }
                    App.Api.ApiTimeout = App.Api.Cache.Timeout;

                }
                else
                {
                    App.Api.Cache.Timeout = App.Api.ApiTimeout;
                    lSave = true;
                }
                App.Instance.MapIconZoom = 1d;
                if (App.Api.Cache.Account != null)
                {
                    //remember me chceked..load account details
                    chkLogin.IsChecked = true;
                    txtUsername.Text = App.Api.Cache.Account.Username;
                    txtPassword.Text = App.Api.Cache.Account.Password;
                }
                else
                {
                    chkLogin.IsChecked = false;
                }
                // An empty cached URL is filled from App.Api's value; otherwise the cached URL
                // wins, which is how a URL set through the logo taps survives restarts.
                if (string.IsNullOrEmpty(App.Api.Cache.ApiUrl))
                {
                    App.Api.Cache.ApiUrl = App.Api.ApiUrl;
                    lSave = true;
                }
                else
                {
                    App.Api.ApiUrl = App.Api.Cache.ApiUrl;
                }

                if (App.Api.Cache.Logins == null)
                {
                    App.Api.Cache.Logins = new List<LoginDetails>();
                }
                lvwLogins.ItemsSource = App.Api.Cache.Logins;
                // The saved-login list is shown only when there are at least two entries; zero or
                // one hides it.
                if (App.Api.Cache.Logins.Count > 1)
                {
                    savedlogingrid.IsVisible = true;
                }
                else
                {
                    savedlogingrid.IsVisible = false;
                }
                // The UID is generated once, persisted, and reused afterwards, so the serial
                // number stays the same across launches.
                if (ApiAccess.SerialNo == null)
                {
                    if (string.IsNullOrEmpty(App.Api.Cache.UID))
                    {
                        App.Api.Cache.UID = GenerateUID();
                        lSave = true;
                    }

                    ApiAccess.SerialNo = App.Api.Cache.UID;
                }
                if (lSave)
                {
                    await App.Api.Storage.SaveToStorage();
                }
            }
            catch (Exception lException)
            {
                // Errors are logged, and the push and location steps below still run because they
                // sit outside this try.
                App.Api.ErrorHandler($"{lException.Message} occurred during MainPage load", LogItemTypeEnum.General);
            }
            Console.WriteLine("MainPage.OneSignal");
            try
            {
                OneSignal.Initialize(App.OneSignalAppID);
                await OneSignal.Notifications.RequestPermissionAsync(false);
                App.Api.SetPushInfo();
            }
            catch (Exception lEx)
            {
                App.MakeToast(lEx.ToString(), ToastDuration.Short);
            }
            await App.Api.RequestLocationPermissionAsync(false);
        }

        private void LvwLogins_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoginDetails lDetails = default;

            try
            {
                if (lvwLogins.SelectedItem is LoginDetails)
                {
                    lDetails = (LoginDetails)lvwLogins.SelectedItem;
                }
                if (lDetails == null)
                {
                    txtUsername.Text = "";
                    txtPassword.Text = "";
                }
                else
                {
                    txtUsername.Text = lDetails.Username;
                    txtPassword.Text = lDetails.Password;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// LoadPage is async void and is not awaited, so this method continues once LoadPage
        /// reaches its first await.
        /// </summary>
        protected async override void OnAppearing()
        {
            base.OnAppearing();
            LoadPage();
            await App.Api.RequestLocationPermissionAsync(false);
        }

        /// <summary>
        /// Hashes a fresh GUID string with MD5 and writes the 16 hash bytes as two lowercase hex
        /// digits each, giving 32 characters.
        /// </summary>
        private string GenerateUID()
        {
            string lText;
            byte[] lHash;
            string lReturn = "";
            try
            {
                lText = Guid.NewGuid().ToString();
                //gen md5
                MD5 md5 = MD5.Create();
                lHash = Encoding.ASCII.GetBytes(lText);
                lHash = md5.ComputeHash(lHash);
                // Convert to a string of hexadecimal characters
                for (int i = 0; i < lHash.Length; i++)
                {
                    lReturn += lHash[i].ToString("x2");
                }
            }
            catch { }
            return lReturn;

        }

        /// <summary>
        /// A tap after a gap of more than 500 ms resets the count to 0, so the page opens on the
        /// seventh tap when each tap follows the previous one within 500 ms. Because the check is
        /// an exact match, taps after that do not reopen it.
        /// </summary>
        private void LTap_Tapped(object sender, EventArgs e)
        {
            TimeSpan lSpan;

            try
            {
                lSpan = DateTime.Now.Subtract(mTappedAt);
                if (lSpan.TotalMilliseconds > 500)
                {
                    mCount = 0;
                }
                else
                {
                    mCount++;
                }
                if (mCount == 6)
                {
                    ServerUrlPage vPage = new ServerUrlPage(App.Api.ApiUrl);
                    vPage.OK += ServerUrl_OK;
                    Application.Current.MainPage.Navigation.PushModalAsync(vPage);
                }
                // Updated on every tap, so each gap is measured from the previous tap rather than
                // from the first.
                mTappedAt = DateTime.Now;
            }
            catch (Exception)
            {
            }
        }
        private async void ServerUrl_OK(object sender, EventArgs e)
        {
            // Both the live API URL and the cached one are set, so the current session and the
            // next LoadPage agree.
            string lUrl = ((ServerUrlPage)sender).ServerUrl;
            try
            {
                App.Api.ApiUrl = lUrl;
                App.Api.Cache.ApiUrl = lUrl;
                await App.Api.Storage.SaveToStorage();
            }
            catch (Exception)
            {
            }
        }

        private async void Clear_Clicked(object sender, EventArgs e)
        {
            try
            {
                App.Api.Cache.Logins.Clear();
                await App.Api.Storage.SaveToStorage();
                // The list instance is unchanged and a plain List gives no change notification, so
                // the source is detached and reattached to make the view redraw.
                lvwLogins.ItemsSource = null;
                lvwLogins.ItemsSource = App.Api.Cache.Logins;
            }
            catch (Exception)
            {
            }
        }

        private async void CMBlack_Clicked(object sender, EventArgs e)
        {
            if (!loginInProgress)
            {
                loginInProgress = true;
                // The flag is set before awaiting, and Login's finally block clears it on every
                // path.
                await Login(txtUsername.Text, txtPassword.Text, chkLogin.IsChecked);
            }
        }
        private async Task Login(string Username, string Password, bool RememberMe = false)
        {
            LoginResult lResult;

            try
            {
                Loading.IsVisible = true;
                Loading.IsRunning = true;
                lblError.IsVisible = false;
                lResult = await App.Api.Login(Username, Password, RememberMe);
                if (lResult == LoginResult.Success)
                {
                    // Navigation happens only if tracking starts with the cached fences. Replacing
                    // MainPage, rather than pushing, removes the login page from the navigation
                    // history.
                    if (await App.Api.StartTracking(App.Api.Cache.Fences))
                    {
                        MapPage lMap = new MapPage();
                        Application.Current.MainPage = lMap;
                    }
                }
                else
                {
                    // Network failures get their own message; any other non-success result is
                    // reported as invalid details.
                    if (lResult == LoginResult.Network)
                    {
                        lblError.Text = "Unable to reach server. Please check your network settings.";
                    }
                    else
                    {
                        lblError.Text = "Invalid login details";
                    }
                    LoginStack.IsVisible = true;
                    lblError.IsVisible = true;
                }
            }
            catch (Exception lException)
            {
                lblError.Text = lException.Message;
                lblError.IsVisible = true;
                App.Api.ErrorHandler($"{lException.Message} occurred while attempting to execute Login", LogItemTypeEnum.General);
            }
            finally
            {
                Loading.IsVisible = false;
                Loading.IsRunning = false;
                loginInProgress = false;
            }
        }

        private async void ContentPage_Appearing(object sender, EventArgs e)
        {
        }

        private async void ForgotPassword_Tapped(object sender, EventArgs e)
        {
            // Opens the cached forgot-password URL modally; the link that triggers this is shown
            // only when that URL is non-empty.
            WebView lWebView = new WebView(App.Api.Cache.ForgotPasswordUrl, "Forgot Password");
            await Application.Current.MainPage.Navigation.PushModalAsync(lWebView);
        }
    }
}
