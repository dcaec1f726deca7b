namespace SolbeTro;

public partial class WebView 
{
	public WebView(string Uri, string Title)
	{
		InitializeComponent();
		
		// The handler is attached before Source is set, so the first navigation is already
		// checked.
		webview.Navigating += OnWebViewNavigating;
		lblTitle.Text = Title;
		webview.Source = new System.Uri(Uri);
    }

	/// <summary>
	/// Android intent links are cancelled here and reopened outside the page as https addresses;
	/// every other address loads normally in the embedded view.
	/// </summary>
	private async void OnWebViewNavigating(object sender, WebNavigatingEventArgs e) {
		if (e.Url.StartsWith("intent://")) {
			e.Cancel = true; // bloque la navigation interne

			try {
				var url = e.Url.Replace("intent://", "https://");
				var fallbackIndex = url.IndexOf("#Intent;");
				if (fallbackIndex > -1) {
					url = url.Substring(0, fallbackIndex);
				}
				await Launcher.Default.OpenAsync(url);
			} catch (Exception ex) {
				Console.WriteLine("Error opening intent URL: " + ex.Message);

			}
		}
	}
    private async void Back_Tapped(object sender, EventArgs e){		
		await Navigation.PopModalAsync();
		
	}

}
