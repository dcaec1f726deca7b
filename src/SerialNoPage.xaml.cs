/*
 * Shows the device serial number and lets the user edit its friendly name through App.Api, closing
 * the modal on a successful save.
 */
using System.Net.Http.Headers;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using CancellationToken = System.Threading.CancellationToken;

namespace SolbeTro;

public partial class SerialNoPage : ContentPage
{
    public SerialNoPage()
	{
		InitializeComponent();
        // Not awaited, so the constructor returns at once and txtName fills in whenever
        // GetFriendlyName completes.
        LoadPage();
    }
    private async void LoadPage()
    {
        lblSerial.Text = ApiAccess.SerialNo;
        txtName.Text = await App.Api.GetFriendlyName();
    }
    private async void Update_Clicked(object sender, EventArgs e)
    {
        // On a false result the page stays open with an error message, so the user can retry or
        // cancel.
        if (await App.Api.SetFriendlyName(txtName.Text))
        {
            await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PopModalAsync();
        }
        else
        {
            lblError.Text = "Unable to reach server. Please check your network settings.";
        }

    }

    private async void Cancel_Clicked(object sender, EventArgs e)
    {
        await Microsoft.Maui.Controls.Application.Current.MainPage.Navigation.PopModalAsync();
    }
}
