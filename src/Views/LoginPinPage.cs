using SolbeTro.Services;

namespace SolbeTro.Views
{
    /// <summary>
    /// Asks for the PIN kept in SettingsService before the login page opens.
    /// </summary>
    public class LoginPinPage : ContentPage
    {
        private Entry txtPin;
        private Label lblError;
        private Button btnOK;
        private bool mChangePin;

        /// <summary>
        /// ChangePin is false when the page guards the start.
        /// </summary>
        public LoginPinPage(bool ChangePin)
        {
            mChangePin = ChangePin;

            txtPin = new Entry() { IsPassword = true, Keyboard = Keyboard.Numeric, Placeholder = "PIN" };
            lblError = new Label() { IsVisible = false, TextColor = Colors.Red };
            btnOK = new Button() { Text = "OK" };
            btnOK.Clicked += OK_Clicked;

            Content = new VerticalStackLayout() { Padding = new Thickness(20), Spacing = 10, Children = { txtPin, lblError, btnOK } };
        }

        private void OK_Clicked(object sender, EventArgs e)
        {
            if (txtPin.Text == SettingsService.Current.UserPin)
            {
                Application.Current.MainPage = App.Instance.LoginPage();
            }
            else
            {
                lblError.Text = "Incorrect PIN";
                lblError.IsVisible = true;
            }
        }
    }
}
