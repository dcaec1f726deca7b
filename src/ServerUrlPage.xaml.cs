/*
 * Shows a modal page for choosing the server URL, either typed or picked from a fixed list, with a
 * switch that persists an app-settings flag. Only the URL-taking constructor fills the list and
 * wires up the switch state and the serial label, while the parameterless one only builds the
 * XAML.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace SolbeTro;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ServerUrlPage : ContentPage
{
	/// <summary>
	/// Raised only by the confirm button, just before the page closes, so handlers can read
	/// ServerUrl at that point.
	/// </summary>
	public event EventHandler OK;

    /// <summary>
    /// Create Page
    /// </summary>
    public ServerUrlPage()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Create Page with "current" URL
    /// </summary>
    public ServerUrlPage(string CustomUrl)
    {
        InitializeComponent();

        // The text box holds the working value; picking a list entry overwrites it.
        txtCustom.Text = CustomUrl;
        string[] ServerList = new string[] { "https://api.fleetlink.example/", "https://p1.fleetlink.example/api/", "https://p2.fleetlink.example/api/", "https://p3.fleetlink.example/api/", "https://p4.fleetlink.example/api/", "https://p5.fleetlink.example/api/", "https://p6.fleetlink.example/api/", "https://p7.fleetlink.example/api/", "https://p8.fleetlink.example/api/", "https://p9.fleetlink.example/api/", "https://p10.fleetlink.example/api/", WebHelpers.DefaultUrl };
        cmbServers.ItemsSource = ServerList;

        LoadPage();
    }

    async void LoadPage()
    {
        try
        {
            // Setting IsToggled here can fire chkAppSettings_Toggled, which writes the same flag
            // back and saves storage.
            chkAppSettings.IsToggled = (App.Api.Cache.AppSettings);
             
            //Labels
            lblUID.Text = "Device Serial No: " + ApiAccess.SerialNo;

            var tapGestureRecognizerSerial = new TapGestureRecognizer();
            tapGestureRecognizerSerial.Tapped += Serial_Tapped;
            lblUID.GestureRecognizers.Add(tapGestureRecognizerSerial);
        }
        catch (Exception)
        {
        }
    }

    private void Serial_Tapped(object sender, EventArgs e)
    {
        var newPage = new SerialNoPage();
        Application.Current.MainPage.Navigation.PushModalAsync(newPage);
    }

    void CmbServers_SelectedIndexChanged(System.Object sender, System.EventArgs e)
    {
        // Copies the chosen entry into the text box, so ServerUrl returns whichever was changed
        // last: a pick or an edit.
        txtCustom.Text = cmbServers.SelectedItem.ToString();
    }

    void CMBlue_Clicked(System.Object sender, System.EventArgs e)
    {
        // Skips raising the event when nothing has subscribed.
        if (OK != null)
        OK(this, new EventArgs()); // raise event

        // Close this page
        Application.Current.MainPage.Navigation.PopModalAsync();
    }

    /// <summary>
    /// Closes without raising OK, so callers see a cancel as no event at all.
    /// </summary>
    void CMBlack_Clicked(System.Object sender, System.EventArgs e)
    {
        // Close this page
        Application.Current.MainPage.Navigation.PopModalAsync();
    }

    public string ServerUrl{
        get { return txtCustom.Text; }
        set { txtCustom.Text = value; }
    }

    void ContentPage_Disappearing(System.Object sender, System.EventArgs e)
    {
        // View is closing
    }

    async void chkAppSettings_Toggled(System.Object sender, ToggledEventArgs e)
    {
        try
        {
            // The flag is updated in the cache before saving; a failed save is swallowed, leaving
            // the cache changed but storage unchanged.
            App.Api.Cache.AppSettings = chkAppSettings.IsToggled;
            await App.Api.Storage.SaveToStorage();
        }
        catch (Exception)
        {
        }
    }
}
