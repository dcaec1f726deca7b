using CommunityToolkit.Maui; using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Maps;
using Newtonsoft.Json;
using System.Globalization;
using System.Timers;
#if ANDROID
using TrackServerTrack.Platforms.Android.Utils;
#endif
using SolbeTro.Classes;
using Map = Microsoft.Maui.Controls.Maps.Map;
using Timer = System.Timers.Timer;

namespace SolbeTro.Views;

public partial class UsedMap : ContentView
{
    // Native map
    Map theMap;

    public object XContent;
    public object MainBase;
    public StackLayout mapContainer;

    public static BoundingBox? RectPoints { get; set; }

    public UsedMap()
    {
        // The map comes from DependencyService. When it is null, no handlers are attached and
        // nothing is added to the container.
        Content = mapContainer = new StackLayout();
        theMap = DependencyService.Get<Microsoft.Maui.Maps.IMap>() as Map;
        if (theMap != null)
        {
            theMap.SelectedPinChanged += OnMapSelectionChanged;

            // Fix Map view
            theMap.SizeChanged += OnSizeChanged;
            theMap.PinClicked += OnPinClicked;
            theMap.Loaded += OnMapLoaded;
            // Every map tap recomputes RectPoints from the visible region.
            theMap.MapClicked += OnMapPanned;

            mapContainer.Children.Add(theMap);
        }
    }

    private void OnMapLoaded(object? sender, EventArgs e)
    {
        if (theMap != null)
        {
            OnMapLoc(sender, e);
            // Unsubscribes after the first load, so the initial region capture happens once.
            theMap.Loaded -= OnMapLoaded;
        }
    }

    private void OnMapSelectionChanged(object? sender, SelectedPinChangedEventArgs e)
    {

    }
    private void OnPinClicked(object? sender, PinClickedEventArgs e)
    {

    }
    private void OnMapPanned(object? sender, MapClickedEventArgs e)
    {
        if (theMap != null)
            OnMapLoc(sender, e);
    }
    public void setAppState(object State, object stParam)
    {

    }

    private void OnSizeChanged(object? sender, EventArgs e)
    {
        // Required fix for https://github.com/dotnet/maui/issues/13274
        theMap.HorizontalOptions = LayoutOptions.Fill;
        theMap.VerticalOptions = LayoutOptions.Fill;
    }




    /// <summary>
    /// On the map location
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The EventArgs</param>
    void OnMapLoc(object? sender, EventArgs e)
    {
        // VisibleRegion is null until the map has a region. RectPoints then keeps its previous
        // value.
        if (sender is Map map && map.VisibleRegion != null)
        {
            // The box is the centre plus or minus half of each span. For example, a centre
            // latitude of 42.7 with 0.2 degrees visible gives 42.6 to 42.8. The centre is stored
            // as an invariant "lat,lon" string for PolygonToMapSpan to parse back.
            var spot = new BoundingBox();
            spot.Center = map.VisibleRegion.Center.Latitude.ToString(CultureInfo.InvariantCulture) + "," + map.VisibleRegion.Center.Longitude.ToString(CultureInfo.InvariantCulture);
            spot.LatitudeMin = map.VisibleRegion.Center.Latitude - map.VisibleRegion.LatitudeDegrees / 2;
            spot.LongitudeMin = map.VisibleRegion.Center.Longitude - map.VisibleRegion.LongitudeDegrees / 2;
            spot.LongitudeMax = map.VisibleRegion.Center.Longitude + map.VisibleRegion.LongitudeDegrees / 2;
            spot.LatitudeMax = map.VisibleRegion.Center.Latitude + map.VisibleRegion.LatitudeDegrees / 2;

            RectPoints = spot;
        }
    }

    /// <summary>
    /// Expects Center as an invariant "lat,lon" string, as written by OnMapLoc. Both spans are the
    /// box extent times the same fixed factor, so 0.2 degrees of latitude becomes about 0.302.
    /// </summary>
    public static MapSpan PolygonToMapSpan(BoundingBox P)
    {
        var location = P.Center.Split(',');
        if (location == null) return null;

        // https://github.com/dotnet/maui/blob/75e2c8a262af121d6678ba50dae88b5955e43d40/src/Controls/src/Core/Map/Map.Android.cs#L119
        return new MapSpan(new Location(double.Parse(location[0], CultureInfo.InvariantCulture), double.Parse(location[1], CultureInfo.InvariantCulture)), Math.Abs(P.LatitudeMax - P.LatitudeMin) * 1.5114590578819234, Math.Abs(P.LongitudeMax - P.LongitudeMin) * 1.5114590578819234);
    }
}
