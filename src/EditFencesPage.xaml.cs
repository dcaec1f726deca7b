/*
 * Edits geofences on a map that runs as a script page inside a WebView. The constructor puts the
 * fence list and a centre point into a bundled HTML page, and every later map action calls a
 * JavaScript function in that page through EvaluateJavaScriptAsync. Each of those calls first
 * checks mPageReady, which the Navigated handler sets only when navigation succeeds, so until the
 * page loads they do nothing. Picking a fence in lvwFences fills the form and asks the map to edit
 * that fence. Tapping imgNew asks for a shape and a placement, then NewFence draws a starter
 * shape; mNewFence and mEditFence hold the fence being created or edited, and setting one clears
 * the other.
 */
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using Newtonsoft.Json.Linq;
using CommunityToolkit.Maui.Alerts;
using System.Threading.Tasks;
using System.IO;
using Location = Microsoft.Maui.Devices.Sensors.Location;
using System.Collections.ObjectModel;

namespace SolbeTro;

public partial class EditFencesPage : ContentPage
{
    /// <summary>
    /// False until the WebView reports a successful navigation, and a later failed navigation sets
    /// it back to false; the map helpers skip their script while it is false.
    /// </summary>
    private bool mPageReady;
    private Fence? mNewFence;
    private Fence? mEditFence;
    /// <summary>
    /// The centre given to the constructor; New_Tapped falls back to it when the map centre cannot
    /// be read, and to 0,0 when this is null too.
    /// </summary>
    private Coordinates? mPosition;
    /// <summary>
    /// TranslationY of the panel when a pan starts; each Running update adds the total drag to this
    /// value, so the panel moves relative to where the gesture began.
    /// </summary>
    private double mPanStart;
    private List<string> _devices = new List<string>();
    private ObservableCollection<CMDevice> _allDevices = new ObservableCollection<CMDevice>();
    /// <summary>
    /// The devices from _allDevices whose dbID is in the selected fence's Devices list, rebuilt on
    /// every selection.
    /// </summary>
    private ObservableCollection<CMDevice> _applicableDevices = new ObservableCollection<CMDevice>();
    private List<MapElement> _polylines = new List<MapElement>();
    private Microsoft.Maui.Controls.Maps.Map FenceMap;
    private bool _is_new;
    private bool _has_fence;
    private Location? _center_location;

    /// <summary>
    /// True once the web map holds a new shape to edit.
    /// </summary>
    public bool IsEditing { get; set; }

    /// <summary>
    /// The fences lvwFences lists.
    /// </summary>
    public ObservableCollection<Fence> Items { get; } = new ObservableCollection<Fence>();

    /// <summary>
    /// Opens the editor on the account's fences, with the web map centred on Position when given.
    /// </summary>
    public EditFencesPage(List<Fence> Fences, Coordinates Position) : this()
    {
        mPosition = Position;
        lvwFences.ItemsSource = Items;
        lvwFences.SelectionChanged += LvwFences_SelectionChanged;

        TapGestureRecognizer lNewTap = new TapGestureRecognizer();
        lNewTap.Tapped += New_Tapped;
        imgNew.GestureRecognizers.Add(lNewTap);
        TapGestureRecognizer lRemoveTap = new TapGestureRecognizer();
        lRemoveTap.Tapped += RemoveDevice_Clicked;
        imgRemoveDevice.GestureRecognizers.Add(lRemoveTap);

        // The handler is attached before Source is set, so the first load is seen; it runs on
        // every navigation, so the flag reflects the latest result.
        webMap.Navigated += (s, e) => mPageReady = e.Result == WebNavigationResult.Success;
        webMap.Source = new HtmlWebViewSource() { Html = MapHtml(Fences, Position) };
    }

    /// <summary>
    /// The web map the scripts run in, shipped with the app, given the fences and the centre.
    /// </summary>
    private static string MapHtml(List<Fence> Fences, Coordinates? Position)
    {
        // If the resource name does not match an embedded resource, the stream is null and the
        // StreamReader constructor throws, so the page constructor fails.
        using var lStream = typeof(EditFencesPage).Assembly.GetManifestResourceStream("fencemap.html")!;
        string lHtml = new StreamReader(lStream).ReadToEnd();
        // With no Position the centre is written as {"lat":0,"lng":0}; for example, 51.5 and -0.1
        // become {"lat":51.5,"lng":-0.1}.
        string lCentre = Newtonsoft.Json.JsonConvert.SerializeObject(new { lat = Position?.Latitude ?? 0, lng = Position?.Longitude ?? 0 });
        // The placeholders stay valid script as an empty array and an empty object if they are not
        // replaced, and a null fence list is written as [].
        return lHtml.Replace("/*FENCES*/[]", Newtonsoft.Json.JsonConvert.SerializeObject(Fences ?? new List<Fence>())).Replace("/*CENTRE*/{}", lCentre);
    }

    /// <summary>
    /// One row of the fence list, showing the bound item's Name.
    /// </summary>
    private object LoadFenceItemTemplate()
    {
        Label lName = new Label() { FontSize = 16, Padding = new Thickness(10, 8) };
        lName.SetBinding(Label.TextProperty, "Name");
        return lName;
    }

    /// <summary>
    /// Binds to the item itself, so a string item shows as its own text.
    /// </summary>
    private object LoadDeviceItemTemplate()
    {
        Label lName = new Label() { FontSize = 16, Padding = new Thickness(10, 8) };
        lName.SetBinding(Label.TextProperty, ".");
        return lName;
    }

    /// <summary>
    /// The panel below the map follows the finger while it is dragged.
    /// </summary>
    private void LPan_PanUpdated(object? sender, PanUpdatedEventArgs e)
    {
        if (sender is not View lPanel)
            return;
        // Completed and Canceled updates leave the panel wherever the drag left it.
        if (e.StatusType == GestureStatus.Started)
            mPanStart = lPanel.TranslationY;
        else if (e.StatusType == GestureStatus.Running)
            lPanel.TranslationY = mPanStart + e.TotalY;
    }

    /// <summary>
    /// A fence picked in the list fills the form and is shown for editing on the web map.
    /// </summary>
    private void LvwFences_SelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        // Setting SelectedItem to null, as New_Tapped does, also raises this event and ends here,
        // so the new fence is not overwritten.
        if (lvwFences.SelectedItem is not Fence lFence)
            return;

        _is_new = false;
        mNewFence = null;
        mEditFence = lFence;
        txtName.Text = lFence.Name;
        txtDescription.Text = lFence.Description;
        // Only a flag value of 1 shows the toggle as on.
        chkEnter.IsToggled = lFence.AlertEnter == 1;
        chkExit.IsToggled = lFence.AlertExit == 1;
        chkCircle.IsToggled = lFence.Shape == "Circle";
        _applicableDevices.Clear();
        foreach (CMDevice lDevice in _allDevices.Where(d => lFence.Devices.Contains(d.dbID)))
            _applicableDevices.Add(lDevice);
        // The picker gets a new list of names rather than the observable collection, so it shows
        // changes to _applicableDevices only when ItemsSource is reassigned.
        cmbDevices.ItemsSource = _applicableDevices.Select(d => d.Name).ToList();
        grdFence.IsVisible = true;
        // EditFence is async void and is not awaited, so the map may still be switching fences
        // when this handler returns.
        EditFence(lFence);
    }

    /// <summary>
    /// Asks the new fence's shape and where it goes, then starts it on the web map.
    /// </summary>
    private async void New_Tapped(object? sender, TappedEventArgs e)
    {
        // The action sheet returns the pressed button's text, "Cancel", or null when dismissed;
        // any answer other than the three shapes ends the handler here.
        string lShape = await DisplayActionSheet("New fence", "Cancel", null, "Circle", "Polygon", "Marker");
        if (lShape != "Circle" && lShape != "Polygon" && lShape != "Marker")
            return;
        // This answer is not checked here; NewFence cancels the edit on "Cancel" or an empty
        // answer.
        string lUsePostcode = await DisplayActionSheet("Place the fence", "Cancel", null, "Search for a postcode", "At the map centre");

        // The map centre is read before any state is reset; GetPosition returns null when the page
        // is not ready or the reply cannot be parsed.
        Location lCentre = await GetPosition() ?? new Location(mPosition?.Latitude ?? 0, mPosition?.Longitude ?? 0);
        mEditFence = null;
        // The new fence starts as a single point at the centre with a 100 m radius; NewFence may
        // move that point or grow it into a polygon.
        mNewFence = new Fence() { Shape = lShape, RadiusMetres = 100, Path = new List<Location>() { lCentre } };
        _center_location = lCentre;
        _is_new = true;
        lvwFences.SelectedItem = null;
        txtName.Text = "";
        txtDescription.Text = "";
        chkEnter.IsToggled = false;
        chkExit.IsToggled = false;
        chkCircle.IsToggled = lShape == "Circle";
        _applicableDevices.Clear();
        cmbDevices.ItemsSource = new List<string>();
        grdFence.IsVisible = true;
        NewFence(lShape, lUsePostcode);
    }

    private async Task<Location?> GetPosition()
    {
        string? lGet = null;
        Location? lPoint = null;

        try
        {
            if (mPageReady)
            {
                lGet = await webMap.EvaluateJavaScriptAsync("GetCenter()");
            }
            // The reply is expected as "lat,lng" and only the first two parts are used, so
            // "51.5,-0.12" gives latitude 51.5 and longitude -0.12; any parse failure is caught
            // and yields null.
            if (!string.IsNullOrEmpty(lGet) && lGet.Contains(","))
            {
                string[] lParts = lGet.Split(",");
                lPoint = new Location() { Latitude = Convert.ToDouble(lParts[0], System.Globalization.CultureInfo.InvariantCulture), Longitude = Convert.ToDouble(lParts[1], System.Globalization.CultureInfo.InvariantCulture) };
            }
        }
        catch (Exception)
        {
        }

        return lPoint;
    }

    /// <summary>
    /// NewFence passes ID 0 to move the map to a searched location before it draws the new shape.
    /// </summary>
    private async Task SetPosition(int ID, double Latitude, double Longitude)
    {
        try
        {
            if (mPageReady)
            {
                // The doubles are written with the invariant culture, so a comma decimal separator
                // cannot change the script's argument count.
                await webMap.EvaluateJavaScriptAsync(FormattableString.Invariant($"SelectFence({ID}, {Latitude}, {Longitude})"));
            }
        }
        catch (Exception)
        {
        }

    }
    /// <summary>
    /// Async void, so callers cannot await it. A failure is reported and cancels the edit, and
    /// IsEditing is only set when the script returns a non-empty result.
    /// </summary>
    private async void NewFence(string Shape, string UsePostcode)
    {
        string? lResult = null;

        try
        {
            // If the page is not ready or there is no new fence, nothing is drawn and the form
            // stays open with IsEditing unchanged.
            if (mPageReady && mNewFence is not null)
            {

                if (UsePostcode == "Search for a postcode")
                {
                    string? lPromptResult = await DisplayPromptAsync("Search for a postcode", "", "OK", "Cancel");

                    if (string.IsNullOrEmpty(lPromptResult) == true)
                    {
                        CancelEdit();
                        return;
                    }

                    // A found location replaces the centre point and the map is moved to it before
                    // the shape is drawn; an empty prompt or no result cancels the edit.
                    Location? lLocation = await App.Api.SearchAddress(lPromptResult);

                    if (lLocation == null)
                    {
                        await DisplayAlert("", "No location data found", "OK");
                        CancelEdit();
                        return;
                    }

                    mNewFence.Path[0] = lLocation;
                    await SetPosition(0, lLocation.Latitude, lLocation.Longitude);
                }
							else if (string.IsNullOrEmpty(UsePostcode) == true || UsePostcode == "Cancel")
                {
                    CancelEdit();
                    return;
                }

                if (Shape == "Circle")
                {
                    lResult = await webMap.EvaluateJavaScriptAsync(FormattableString.Invariant($"NewCircle({mNewFence.Path[0].Latitude}, {mNewFence.Path[0].Longitude}, {mNewFence.RadiusMetres}, 0)"));
                }
                else if (Shape == "Polygon")
                {
                    mNewFence.Radius = 0;
                    // Path[0] becomes the south-west corner and each Add reads that shifted point,
                    // so a centre of (51.5, -0.1) gives (51.4975, -0.105), (51.5025, -0.105),
                    // (51.5025, -0.095) and (51.4975, -0.095): a box 0.005° of latitude tall and
                    // 0.01° of longitude wide around the original centre.
                    mNewFence.Path[0] = new Location() { Latitude = mNewFence.Path[0].Latitude - 0.0025, Longitude = mNewFence.Path[0].Longitude - 0.005 };
                    mNewFence.Path.Add(new Location() { Latitude = mNewFence.Path[0].Latitude + 0.005, Longitude = mNewFence.Path[0].Longitude });
                    mNewFence.Path.Add(new Location() { Latitude = mNewFence.Path[0].Latitude + 0.005, Longitude = mNewFence.Path[0].Longitude + 0.01 });
                    mNewFence.Path.Add(new Location() { Latitude = mNewFence.Path[0].Latitude, Longitude = mNewFence.Path[0].Longitude + 0.01 });

                    // JSON always writes numbers with '.' as the decimal separator, so this call
                    // needs no invariant formatting.
                    string lData = Newtonsoft.Json.JsonConvert.SerializeObject(mNewFence.Path);
                    lResult = await webMap.EvaluateJavaScriptAsync($"NewPolygon({lData}, 0)");
                }
                else if (Shape == "Marker")
                {
                    lResult = await webMap.EvaluateJavaScriptAsync(FormattableString.Invariant($"NewMarker({mNewFence.Path[0].Latitude}, {mNewFence.Path[0].Longitude}, 0)"));
                }

                if (!string.IsNullOrEmpty(lResult))
                {
                    IsEditing = true;
                }
            }
        }
        catch (Exception ex)
        {
            App.Api.ErrorHandler(ex.Message + " occurred while creating a fence", LogItemTypeEnum.General);
            CancelEdit();
        }
    }

    /// <summary>
    /// Asks the map to edit the fence with this DBID; the reply is ignored and any failure is
    /// dropped.
    /// </summary>
    private async void EditFence(Fence f)
    {
        try
        {
            if (mPageReady)
            {

                string lResult = await webMap.EvaluateJavaScriptAsync($"EditFence({f.DBID})");
            }
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// Both fence fields are cleared even when the page is not ready, because only the script call
    /// is gated; the form and grdFence are left as they are.
    /// </summary>
    private async void CancelEdit()
    {
        try
        {
            mNewFence = null;
            mEditFence = null;
            if (mPageReady)
            {
                string lResult = await webMap.EvaluateJavaScriptAsync("CancelEdit()");
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Asks the map to remove every fence it shows, and does nothing before the page is ready.
    /// </summary>
    private async void ClearFences()
    {
        try
        {
            if (mPageReady)
            {
                string lResult = await webMap.EvaluateJavaScriptAsync("ClearFences()");
            }
        }
        catch (Exception)
        {
        }

    }

    /// <summary>
    /// Acts only on a new fence, passing its first point to the map.
    /// </summary>
    private async void SwitchShape()
    {
        try
        {
            if (mPageReady && mNewFence is not null )
            {
                string lResult = await webMap.EvaluateJavaScriptAsync(FormattableString.Invariant($"SwitchShape({mNewFence.Path[0].Latitude}, {mNewFence.Path[0].Longitude})"));
            }
        }
        catch (Exception)
        {
        }

    }

    /// <summary>
    /// Reads the fence being edited from the map as JSON; it returns null if the page is not ready,
    /// the reply is empty, or parsing fails.
    /// </summary>
    private async Task<Fence?> GetActiveFence()
    {
        Fence? lResult = null;

        try
        {
            if (mPageReady)
            {
                string? lGet = await webMap.EvaluateJavaScriptAsync("GetActiveFence()");

                if (!string.IsNullOrEmpty(lGet))
                {
                    // Every backslash in the reply is removed so that an escaped JSON string can
                    // be deserialized.
                    lGet = lGet.Replace("\\", "");
                    lResult = Newtonsoft.Json.JsonConvert.DeserializeObject<Fence>(lGet);

                }
            }
        }
        catch (Exception)
        {
        }

        return lResult;
    }
}
