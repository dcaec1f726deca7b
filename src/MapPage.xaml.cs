/*
 * Drives a map screen that switches between a searchable device list and a map of one or all
 * devices' pins. LoadPage wires the list, picker, search box and tap handlers, subscribes to the
 * API's device refresh event and applies the saved map tool states. Picking a device stores it as
 * the API's selected device and position, swaps the device grid for the map grid and replaces Pins
 * with that device's marker. Refresh events move existing pins to their devices' latest
 * coordinates, and tool toggles live in the shared App.Api.Cache, which is saved after each
 * change.
 */
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Maps;
using Microsoft.Maui.Devices.Sensors;
using System;
using System.Text.Json;

namespace SolbeTro;

public partial class MapPage : ContentPage
{
    /// <summary>
    /// The shown code replaces this list rather than adding to it, so every change goes through the
    /// Pins setter and its notification.
    /// </summary>
    List<CMMarker> mPins = new List<CMMarker>();

    /// <summary>
    /// The pins MainMap shows: the picked device's, or every device's.
    /// </summary>
    public List<CMMarker> Pins
    {
        get { return mPins; }
        set
        {
            mPins = value;
            // Only the setter raises this, so bindings on MainMap, whose context is this page, see
            // a new list but not changes made inside the old one.
            OnPropertyChanged(nameof(Pins));
        }
    }

    public bool ShowUser
    {
        // Write-only: the value goes straight to the map and the page keeps no copy.
        set { MainMap.IsShowingUser = value; }
    }

    /// <summary>
    /// Expects the page's BindingContext to be a MapPageModel and pins its Location.
    /// </summary>
    private async void OnAddPin(System.Object sender, System.EventArgs e) => await this.AddPin((this.BindingContext as MapPageModel).Location);

    public Task AddPin(Location Location)
    {
        // Copies the current pins and appends one with only a location, so the setter fires; two
        // pins become a new list of three.
        Pins = new List<CMMarker>(Pins) { new CMMarker() { Location = Location } };
        return Task.CompletedTask;
    }

    private void LoadPage()
    {
        // Lets MainMap's bindings read Pins from this page.
        MainMap.BindingContext = this;
        lvwDevices.ItemTemplate = CreateDeviceItemTemplate();
        lvwDevices.SelectionChanged += LvwDevices_SelectionChanged;
        cmbDevices.SelectedIndexChanged += CmbDevices_SelectedIndexChanged;
        // Every keystroke refilters the list.
        txtSearch.TextChanged += (s, e) => ShowDevices();

        AddTap(imgClearFilter, (s, e) => txtSearch.Text = "");
        AddTap(imgAllDevices, AllDevices_Tapped);
        AddTap(imgSettings, Settings_Tapped);
        AddTap(imgDevice, (s, e) => OpenPage(new DevicePage()));
        AddTap(imgHistory, (s, e) => OpenPage(new HistoryPage()));
        AddTap(imgCommands, (s, e) => OpenPage(new CommandsPage()));
        AddTap(imgMessages, (s, e) => OpenPage(new AlertHistoryPage()));
        AddTool(imgMapType, () => App.Api.Cache.Satellite = !App.Api.Cache.Satellite);
        AddTool(imgTraffic, () => App.Api.Cache.Traffic = !App.Api.Cache.Traffic);
        AddTool(imgFence, () => App.Api.Cache.Fences = !App.Api.Cache.Fences);
        AddTool(imgRoute, () => App.Api.Cache.Route = !App.Api.Cache.Route);
        // Follow flips between FollowOff and FollowOn; any value other than FollowOff is switched
        // off.
        AddTool(imgFollow, () => App.Api.Cache.Follow = App.Api.Cache.Follow == FollowEnum.FollowOff ? FollowEnum.FollowOn : FollowEnum.FollowOff);

        // Removed again in Settings_LoggedOut.
        App.Api.DevicesRefreshed += Api_DevicesRefreshed;
        // Applies the stored tool states to the map and icons before any tap.
        ShowTools();
    }

    static void AddTap(View Control, EventHandler<TappedEventArgs> Tapped)
    {
        TapGestureRecognizer lTap = new TapGestureRecognizer();
        lTap.Tapped += Tapped;
        Control.GestureRecognizers.Add(lTap);
    }

    /// <summary>
    /// A tap on a map tool toggles its state in the cache; the tools are shown again and the cache
    /// saved.
    /// </summary>
    void AddTool(Image Tool, Action Toggle)
    {
        AddTap(Tool, async (s, e) =>
        {
            // Toggling first lets ShowTools read the new state; the save runs after the map has
            // already changed.
            Toggle();
            ShowTools();
            await App.Api.Storage.SaveToStorage();
        });
    }

    void ShowTools()
    {
        CacheModel lCache = App.Api.Cache;
        MainMap.MapType = lCache.Satellite ? MapType.Satellite : MapType.Street;
        MainMap.IsTrafficVisible = lCache.Traffic;
        MainMap.Fences = App.Api.Fences;
        MainMap.ShowFences = lCache.Fences;
        MainMap.IsFollowingMe = lCache.Follow != FollowEnum.FollowOff;
        SetIcon(imgMapType, App.SatelliteBase64(lCache.Satellite));
        SetIcon(imgTraffic, App.EnabledBase64(lCache.Traffic));
        SetIcon(imgFence, App.EnabledBase64(lCache.Fences));
        SetIcon(imgFollow, App.EnabledBase64(MainMap.IsFollowingMe));
        SetIcon(imgRoute, App.EnabledBase64(lCache.Route));
    }

    static void SetIcon(Image Icon, string Base64)
    {
        // The factory decodes the string each time the image asks for a stream, giving a fresh
        // MemoryStream per call.
        Icon.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(Base64)));
    }

    private void ContentPage_Appearing(object sender, EventArgs e)
    {
        // Read on each appearance, so these flags can change between visits.
        imgMessages.IsVisible = App.Instance.UserMessagesEnabled;
        MapFences.IsVisible = App.Instance.FencesEnabled;
        ShowDevices();
    }

    /// <summary>
    /// Lists the devices whose name holds the search text.
    /// </summary>
    void ShowDevices()
    {
        // A null search box counts as empty, which matches every device and hides the clear icon.
        string lFilter = txtSearch.Text ?? "";
        imgClearFilter.IsVisible = lFilter.Length > 0;
        // Case-insensitive substring test: "van" matches "Van 2" and "caravan"; a null name
        // matches only an empty filter.
        lvwDevices.ItemsSource = App.Api.Devices.Where(x => (x.Name ?? "").Contains(lFilter, StringComparison.OrdinalIgnoreCase)).ToList();
        // The picker always lists every device, unfiltered.
        cmbDevices.ItemsSource = App.Api.Devices.ToList();
        cmbDevices.SelectedItem = App.Api.SelectedDevice;
    }

    private void Api_DevicesRefreshed(object sender, bool Success)
    {
        // All control updates run on the main thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            lblBanner.Text = User.FailToComText;
            lblBanner.IsVisible = !Success;
            // Reloads the lists only when the device count differs from the picker's, so refreshes
            // that just move devices keep the lists as they are; a failed refresh leaves them
            // alone.
            if (Success && App.Api.Devices.Count() != cmbDevices.ItemsSource?.Count)
                ShowDevices();
            foreach (CMMarker lPin in Pins)
            {
                // Pins are matched by database ID; a pin whose DBID matches no device keeps its
                // location.
                CMDevice lDevice = App.Api.Devices.FirstOrDefault(x => x.dbID == lPin.DBID);
                if (lDevice != null)
                    lPin.Location = new Location(lDevice.Lat, lDevice.Lon);
            }
        });
    }

    private void LvwDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        if (lvwDevices.SelectedItem is CMDevice lDevice)
            SelectDevice(lDevice);
    }

    private void CmbDevices_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The comparison stops the picker from re-running SelectDevice when code sets its
        // SelectedItem to the device already selected.
        if (cmbDevices.SelectedItem is CMDevice lDevice && lDevice != App.Api.SelectedDevice)
            SelectDevice(lDevice);
    }

    /// <summary>
    /// Shows the map view bound to the device, centred on its pin.
    /// </summary>
    void SelectDevice(CMDevice Device)
    {
        App.Api.SelectedDevice = Device;
        App.Api.MapPosition = new Location(Device.Lat, Device.Lon);
        MapGrid.BindingContext = Device;
        // Keeps the picker in step when the choice came from the list.
        cmbDevices.SelectedItem = Device;
        DeviceGrid.IsVisible = false;
        MapGrid.IsVisible = true;
        Pins = new List<CMMarker>() { Marker(Device) };
        MainMap.SetCenter(App.Api.MapPosition, 1);
    }

    static CMMarker Marker(CMDevice Device)
    {
        return new CMMarker()
        {
            DBID = Device.dbID,
            Label = Device.Name,
            Address = Device.Address,
            Location = new Location(Device.Lat, Device.Lon),
            Image = Device.MapImage,
            PositionType = Device.PositionType,
            Radius = Device.PositionAccuracy
        };
    }

    private void AllDevices_Tapped(object sender, EventArgs e)
    {
        // With no devices there is nothing to centre on, and First would throw.
        if (!App.Api.Devices.Any())
            return;
        // Centres on the selected device, or the first one, then swaps its single pin for every
        // device's marker.
        SelectDevice(App.Api.SelectedDevice ?? App.Api.Devices.First());
        Pins = App.Api.Devices.Select(Marker).ToList();
    }

    private void Back_Tapped(object sender, EventArgs e)
    {
        MapGrid.IsVisible = false;
        DeviceGrid.IsVisible = true;
        // Clearing the selection lets the same device be picked again later.
        lvwDevices.SelectedItem = null;
    }

    async void OpenPage(Page Page)
    {
        await Application.Current.MainPage.Navigation.PushModalAsync(Page);
    }

    private void Settings_Tapped(object sender, EventArgs e)
    {
        SettingsPage lSettings = new SettingsPage();
        lSettings.LoggedOut += Settings_LoggedOut;
        OpenPage(lSettings);
    }

    private void Settings_LoggedOut(object sender, EventArgs e)
    {
        App.Api.StopTracking();
        // Stops this page from handling refreshes after the login page replaces it.
        App.Api.DevicesRefreshed -= Api_DevicesRefreshed;
        App.Api.CurrentLogin = null;
        Application.Current.MainPage = App.Instance.LoginPage();
    }

    /// <summary>
    /// Nothing shows MapInstructions, and the app has no instructions to show.
    /// </summary>
    private void Instructions_Clicked(object sender, EventArgs e)
    {
    }

    private async void MapFences_Clicked(object sender, EventArgs e)
    {
        try
        {
            if (await App.Api.GetFences())
            {
                // Null when no map position is stored yet.
                Coordinates lPosition = App.Api.MapPosition == null ? null : new Coordinates { Latitude = App.Api.MapPosition.Latitude, Longitude = App.Api.MapPosition.Longitude };
                await Application.Current.MainPage.Navigation.PushModalAsync(new EditFencesPage(App.Api.Fences, lPosition));
            }
            else
            {
                await DisplayAlert("", "Unable to retrieve fences at the moment", "OK");
            }
        }
        catch (Exception ex)
        {
            // Errors are routed to the API's handler, since an async void handler has no caller to
            // catch them.
            App.Api.ErrorHandler(ex.Message + " occurred while attempting to edit fences", LogItemTypeEnum.General);
        }
    }
}

/// <summary>
/// Binding model whose Location is what OnAddPin pins.
/// </summary>
public class MapPageModel
{
    public Location Location { get; set; }
}
