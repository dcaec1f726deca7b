/*
 * Builds a page with one row per push notification type, each pairing a description label with a
 * switch that starts on when that type's bit is set in the stored push value. On save, the
 * switches are read back in row order and the bits of the ones toggled on are ORed into one value,
 * which is sent to the API. Switches map to types by position, so row order must match the types
 * list.
 */
namespace SolbeTro;
        
public partial class PushSettingsPage : ContentPage
{
    public event EventHandler? PopupLoaded;

    public PushSettingsPage()
    {
        InitializeComponent();

        LoadPage();
    }

    private async void LoadPage()
    {
        AccountObj lAccount = App.Api.CurrentLogin;

        try
        {
            lblTitle.Text = lAccount.PushSettingsText;
            btnSave.Text = lAccount.SaveText;

            foreach (PushModel item in App.Api.PushSettings.types)
            {
                {
                    var a_grid = new Grid();
                    a_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    // The description column takes the remaining width and the switch column is a
                    // fixed 100 units.
                    a_grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100, GridUnitType.Absolute) });

                    var a_desc = new Label() { Text = item.Desc };
                    // On only when all bits of item.Bit are set in Value, e.g. Bit 4 with Value 6
                    // gives 4 & 6 = 4, so toggled.
                    var a_switch = new Switch() { IsToggled = ((item.Bit & App.Api.PushSettings.Value) == item.Bit) };

                    a_grid.Children.Add(a_desc);
                    a_grid.Children.Add(a_switch);

                    Grid.SetColumn(a_desc, 0);
                    Grid.SetColumn(a_switch, 1);

                    PushStack.Children.Add(a_grid);
                }
            }
        }
        catch (Exception ex)
        {
            App.Api.ErrorHandler($"{ex.Message} occurred while loading push settings", LogItemTypeEnum.General);
        }
    }
    
    private void Back_Tapped(object? sender, EventArgs e)
    {
        // Closes the page by popping the top modal from the main page's navigation.
        Application.Current!.MainPage!.Navigation.PopModalAsync();
    }

    private async void btnSave_Clicked(object sender, EventArgs e)
    {
        AccountObj lAccount = App.Api.CurrentLogin;

        int lValue = 0;

        // Indexes types in the order rows were added, assuming one switch per grid.
        int count = 0;

        foreach (View v in PushStack.Children)
        {
            foreach (View view in ((Grid)v).Children)
            {
                View uControl = view;
                if (uControl is Switch)
                {
                    if (((Switch)uControl).IsToggled)
                    {
                        // For example, switches on for bits 1 and 4 give lValue 5.
                        lValue |= App.Api.PushSettings.types[count].Bit;
                    }
                    count++;
                }
            }
        }

        if ( await App.Api.SetPushSettings(lValue))
        {
            await DisplayAlert("", "Settings Saved", lAccount.OKText);

            // Runs only when the server call reports success, then persists the cache.
            App.Api.Cache.Push = App.Api.PushSettings;
            await App.Api.Storage.SaveToStorage();
        }
    }

    private void ContentPage_Disappearing(object sender, EventArgs e)
    {

    }

    private void ContentPage_Appearing(object sender, EventArgs e)
    {
        // Raises PopupLoaded with null arguments each time the page appears, if any handler is
        // attached.
        if (PopupLoaded != null)
            PopupLoaded(this, null);
    }
}
