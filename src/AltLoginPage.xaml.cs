/*
 * Shows the sign-in screen and gets the app ready for it, using settings held in App.Api.Cache and
 * written back through App.Api.Storage.SaveToStorage. When the page loads it restores the map icon
 * zoom, any remembered account, the API URL, the saved logins and the device serial, and it starts
 * or stops BLE advertising. A successful Login restarts BLE for the new account and starts
 * tracking. If tracking starts, the app's main page is replaced with MapPage. Tapping the logo
 * quickly many times in a row opens ServerUrlPage, which can change the API URL.
 */
using Microsoft.Maui.Maps;
using Microsoft.Maui.Controls.Maps;
using System.Text;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using static Microsoft.Maui.ApplicationModel.Permissions;
using Microsoft.Maui;
using Application = Microsoft.Maui.Controls.Application;
using System.Threading.Tasks;
using Microsoft.Maui.Networking;

namespace SolbeTro;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class AltLoginPage : ContentPage
{
    public AltLoginPage()
    {
        InitializeComponent();
        LoadPage();
    }
    private MapPage mMapPage;
    /// <summary>
    /// Counts consecutive logo taps that each came within 500 ms of the previous tap; a slower tap
    /// resets it to 0.
    /// </summary>
    private int mCount;

    /// <summary>
    /// Time of the last logo tap, used to measure the gap to the next one.
    /// </summary>
    private DateTime mTappedAt = DateTime.Now;
    /// <summary>
    /// Set by CMBlack_Clicked and cleared in Login's finally block, so clicks made while a login is
    /// running are ignored.
    /// </summary>
    private bool loginInProgress;
    protected override bool OnBackButtonPressed()
    {
        // Returning true consumes the hardware back button, so it cannot leave the login page.
        return true;
    }
    private async void LoadPage()
    {
        TapGestureRecognizer lTap = new TapGestureRecognizer();
        // Records whether any cached value changed, so storage is written once at the end.
        bool lSave = false;
        try
        {
            lTap.Tapped += LTap_Tapped;
            imgLogo.GestureRecognizers.Add(lTap);

            InitializeBLE();

            // The cache keeps zoom as a whole-number percentage, and 0 means unset; for example, a
            // zoom of 1.25 is stored as 125, and a cached 125 is restored as 1.25.
            if (App.Api.Cache.MapIconZoom == 0)
            {
                App.Api.Cache.MapIconZoom = (int)(App.Instance.MapIconZoom * 100);
                lSave = true;
            }
            else
            {
                App.Instance.MapIconZoom = (App.Api.Cache.MapIconZoom * 0.01);
            }
            if (mMapPage != null)
            {
                mMapPage = null;
            }

            if (App.Api.Cache.Account != null)
            {
                chkLogin.IsChecked = true;
                txtUsername.Text = App.Api.Cache.Account.Username;
                txtPassword.Text = App.Api.Cache.Account.Password;
            }
            else
            {
                chkLogin.IsChecked = false;
            }

            // When ForceAPIUrl is on, any other cached URL is replaced by the default and marked
            // for saving.
            if (ApiAccess.ForceAPIUrl && App.Api.Cache.ApiUrl != WebHelpers.DefaultUrl)
            {
                App.Api.Cache.ApiUrl = WebHelpers.DefaultUrl;
                lSave = true;
            }

            if (!string.IsNullOrEmpty(App.Api.Cache.ApiUrl))
            {
                App.Api.ApiUrl = App.Api.Cache.ApiUrl;
            }

            // Ensures the list view always binds to a non-null list.
            if (App.Api.Cache.Logins == null)
            {
                App.Api.Cache.Logins = new List<LoginDetails>();
            }

            lvwLogins.ItemsSource = App.Api.Cache.Logins;

            // The serial is created once and kept: an empty cached UID gets a new value that is
            // saved at once, and later loads reuse it.
            if (ApiAccess.SerialNo == null)
            {
                if (string.IsNullOrEmpty(App.Api.Cache.UID))
                {
                    App.Api.Cache.UID = GenerateUID();
                    await App.Api.Storage.SaveToStorage();
                }

                ApiAccess.SerialNo = App.Api.Cache.UID;
            }
            lblUID.Text = "Device Serial No: " + ApiAccess.SerialNo;

            if (lSave)
            {
                await App.Api.Storage.SaveToStorage();
            }
        }
        catch (Exception lEx)
        {
        }
    }
    /// <summary>
    /// Acts only when the cache's IsBleTag is set. It prefers the current login and falls back to
    /// the cached account. With a BLEUID it gets an IBle from DependencyService if none exists,
    /// then starts advertising; otherwise it stops any existing advertiser.
    /// </summary>
    private void InitializeBLE()
    {
        try
        {
            if (App.Api.Cache.IsBleTag)
            {
                IBle lBle = App.Api.BleAdvertising;

                AccountObj lAcc = App.Api.CurrentLogin;
                if (lAcc == null)
                {
                    lAcc = App.Api.Cache.Account;
                }

                if (lAcc != null && !string.IsNullOrEmpty(lAcc.BLEUID))
                {
                    if (lBle == null)
                    {
                        App.Api.BleAdvertising = DependencyService.Get<IBle>();
                        lBle = App.Api.BleAdvertising;
                    }
                    if (lBle != null)
                    {
                        lBle.AdvertisingMode = App.Api.Cache.BleMode;
                        lBle.Start(lAcc.BLEUID, lAcc.BLEMaj, lAcc.BLEMin);
                    }
                }
                else if (lBle != null)
                {
                    lBle.Stop(false);
                }
            }
        }
        catch (Exception lEx)
        {
        }
    }
    /// <summary>
    /// Hashes a new GUID string with MD5 and hex-encodes the result; returns an empty string if any
    /// step throws.
    /// </summary>
    private string GenerateUID()
    {
        string lUid;
        byte[] lHash;
        string lResult = "";

        try
        {
            lUid = Guid.NewGuid().ToString();
            var lMD5 = System.Security.Cryptography.MD5.Create();
            lHash = System.Text.Encoding.ASCII.GetBytes(lUid);
            lHash = lMD5.ComputeHash(lHash);

            // Each of the 16 hash bytes becomes two lowercase hex digits, giving 32 characters.
            for (int i = 0; i < lHash.Length; i++)
                lResult += lHash[i].ToString("x2");
        }
        catch
        { }

        return lResult;
    }

    private void lvwLogins_ItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
        LoginDetails lItem = null;

        try
        {
            // A cleared selection, or one that is not a LoginDetails, leaves lItem null and blanks
            // both fields.
            if (lvwLogins.SelectedItem is LoginDetails)
            {
                lItem = (LoginDetails)lvwLogins.SelectedItem;
            }

            if (lItem == null)
            {
                txtUsername.Text = "";
                txtPassword.Text = "";
            }
            else
            {
                txtUsername.Text = lItem.Username;
                txtPassword.Text = lItem.Password;
            }
        }
        catch (Exception lEx) { }
    }
    private void LTap_Tapped(object? sender, EventArgs e)
    {
        Console.WriteLine(mTappedAt.Subtract(DateTime.Now).TotalMilliseconds);

        // The first tap in a burst sets the count to 0, and each quick tap adds 1, so the eighth
        // tap reaches 7 and opens the page.
        if (DateTime.Now.Subtract(mTappedAt).TotalMilliseconds > 500)
        {
            mCount = 0;
        }
        else
        {
            mCount++;
        }
        if (mCount > 6)
        {
            ServerUrlPage lPage = new ServerUrlPage(App.Api.ApiUrl);
            lPage.OK += ServerUrl_OK;
            Application.Current.MainPage.Navigation.PushModalAsync(lPage);
        }
        // Updated after the check, so the next gap is measured from this tap.
        mTappedAt = DateTime.Now;
    }
    private async void ServerUrl_OK(object sender, EventArgs e)
    {
        // The URL is set on the live Api and in the cache, then saved, so it survives a restart;
        // LoadPage keeps it unless ForceAPIUrl is on.
        string lUrl = ((ServerUrlPage)sender).ServerUrl;

        try
        {
            App.Api.ApiUrl = lUrl;
            App.Api.Cache.ApiUrl = lUrl;
            await App.Api.Storage.SaveToStorage();
        }
        catch (Exception lEx)
        { }
    }
    private async void CMBlack_Clicked(object sender, EventArgs e)
    {
        if (!loginInProgress)
        {
            loginInProgress = true;
            await Login(txtUsername.Text, txtPassword.Text, chkLogin.IsChecked);
        }
    }
    /// <summary>
    /// Shows the spinner while App.Api.Login runs. On success it restarts BLE and starts tracking
    /// with the cached fences, and only a true result from tracking swaps in MapPage. A Network
    /// result and other failures show different messages.
    /// </summary>
    async Task Login(string Username, string Password, bool RememberMe = false)
    {
        try
        {
            Loading.IsVisible = true;
            Loading.IsRunning = true;
            lblError.IsVisible = false;
            LoginResult lLogin = await App.Api.Login(Username, Password, RememberMe);

            if (lLogin == LoginResult.Success)
            {
                InitializeBLE();

                if (await App.Api.StartTracking(App.Api.Cache.Fences))
                {
                    mMapPage = new MapPage();
                    App.Current.MainPage = mMapPage;
                }
            }
            else
            {
                if (lLogin == LoginResult.Network)
                {
                    lblError.Text = "Unable to reach server. Please check your network settings.";
                }
                else
                {
                    lblError.Text = "Invalid login details";
                }
                lblError.IsVisible = true;
            }
        }
        catch (Exception lEx)
        {
            lblError.Text = lEx.Message;
            lblError.IsVisible = true;
        }
        finally
        {
            // Always resets the spinner and loginInProgress, even after an exception, so the login
            // button works again.
            Loading.IsVisible = false;
            Loading.IsRunning = false;
            loginInProgress = false;
        }
    }
}
