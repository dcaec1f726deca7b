/*
 * Code-behind for a modal page that fetches device commands into a list, lets the user pick one
 * and sends it for App.Api.SelectedDevice, reporting each outcome as a long toast. Title, button
 * and message texts come from the current login. The loading spinner runs during each fetch or
 * send and is switched off in finally blocks.
 */
using CommunityToolkit.Maui.Core;

namespace SolbeTro;

public partial class CommandsPage : ContentPage
{
	public CommandsPage()
	{
		InitializeComponent();
		// LoadPage is async void, so the constructor returns before the commands arrive;
		// exceptions are caught inside LoadPage.
		LoadPage();
	}

	private async void LoadPage()
	{
		TapGestureRecognizer tapGestureRecognizer = new();

		AccountObj lAccount = App.Api.CurrentLogin;

		try
		{
			Loading.IsRunning = true;
			// The list is bound only when the fetch reports success, but the title and button
			// texts are set either way.
			if (await App.Api.GetDeviceCommands())
			{
				lvwCommands.ItemsSource = App.Api.ActiveCommands;
			}

			lblTitle.Text = lAccount.CommandHeaderText;
			btnSave.Text = lAccount.SendCommandText;
		}
		catch (Exception e1)
		{
			this.ErrorHandler(e1.Message + " occurred while attempting to load commands");
		}
        finally
        {
            Loading.IsRunning = false;
        }

	}

	private async void ErrorHandler(string Message)
	{
		await App.MakeToast(Message, ToastDuration.Long);
	}

	private void Back_Tapped(object sender, EventArgs e)
	{
        Application.Current.MainPage.Navigation.PopModalAsync();
    }
    private async void btnSave_Clicked(object sender, EventArgs e)
	{
		CMResult err;
        Commands lCommand = null;
        try
		{
            Loading.IsRunning = true;
            Loading.IsVisible = true;
            AccountObj lAccount = App.Api.CurrentLogin;
			// If the login is missing or the selection is not a Commands instance, lCommand stays
			// null and the prompt toast below is shown.
			if (lAccount != null && lvwCommands.SelectedItem is Commands)
			{
				lCommand = (Commands)lvwCommands.SelectedItem;
			}
			if (lCommand == null)
			{
                await App.MakeToast(lAccount.SelectCommandText, ToastDuration.Long);
                // Returning here still runs the finally block, which hides the spinner.
                return;
            }

            err = await App.Api.SendCommand(App.Api.SelectedDevice, lCommand.CommandID);
			Loading.IsRunning = false;	
			if (err.Success)
			{
				await App.MakeToast(lAccount.CommandSentText, ToastDuration.Long);
				return;
            }

			await App.MakeToast(err.Message, ToastDuration.Long);
		}
		catch (Exception ex)
		{
			ErrorHandler(ex.Message);
		}
        finally
        {
            Loading.IsRunning = false;
            Loading.IsVisible = false;
        }
    }

	private void ContentPage_Disappearing(object sender, EventArgs e)
	{
        // When IsIOSSwipe is set, this pops a page off the modal stack, but only if the stack is
        // not empty.
        if (ApiAccess.IsIOSSwipe && Application.Current.MainPage.Navigation.ModalStack.Count > 0)
        {
            Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
