/*
 * Lets the user change the account password in a modal page. Labels come from the current login's
 * text at construction. Saving checks that the new and confirmation entries match, then calls the
 * password update, shows a toast for each outcome and closes the modal only on success. Appearing
 * raises PopupLoaded for subscribers.
 */
namespace SolbeTro;
using System;
using static SolbeTro.App;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ChangePassword : ContentPage
{
    public event EventHandler PopupLoaded;
    public ChangePassword()
    {
        InitializeComponent();

        LoadPage();
    }
    
    void LoadPage()
	{
		var tap = new TapGestureRecognizer();
		var lAccount = Api.CurrentLogin;

        lblTitle.Text = lAccount.ChangePassword;

        btnSave.Text = lAccount.ChangePassword;
    }


    // TAP BACK

    async void Back_Tapped(object sender, EventArgs e)
    {
        var lCount = Application.Current.MainPage.Navigation.ModalStack.Count;

        if (Application.Current.MainPage.Navigation.ModalStack.Count > 0)
        {
            await Navigation.PopModalAsync();
        }
    }

    async void CMBlue_Clicked(object sender, EventArgs e)
    {
        var lAccount = Api.CurrentLogin;

        // The mismatch check runs first, so no update request is sent when the two new entries
        // differ; two empty (null) entries compare as equal and go through.
        if (txtNew.Text != txtConfirm.Text)
        {
            await App.MakeToast(lAccount.TheNewandOldMatch, CommunityToolkit.Maui.Core.ToastDuration.Long);
        }
        else if (await Api.UpdatePassword(txtOld.Text, txtNew.Text))
        {
            await App.MakeToast(lAccount.PasswordChangedSuccessfully, CommunityToolkit.Maui.Core.ToastDuration.Long);
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
        else
        {
            await App.MakeToast(lAccount.FailedToChangePassword, CommunityToolkit.Maui.Core.ToastDuration.Long);
        }

    }
    void ContentPage_Disappearing(object sender, EventArgs e)
    { }

    void ContentPage_Appearing(object sender, EventArgs e)
    {
        // The null check skips raising when nothing has subscribed; the event arguments passed are
        // null.
        if (PopupLoaded != null)
        {
            PopupLoaded(this, null);
        } 
    }

}
