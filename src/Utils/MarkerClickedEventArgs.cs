/*
 * Event data for a tapped map marker. The generic class carries the marker and a hide-info-window
 * flag fixed at construction, and the non-generic class fixes the marker type to Pin.
 */
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;

namespace SolbeTro.Utils;

public class MarkerClickedEventArgs : MarkerClickedEventArgs<Pin>
{
    public MarkerClickedEventArgs(bool hideInfoWindow) : base(hideInfoWindow)
    {
    }
}

public class MarkerClickedEventArgs<TMarker> : EventArgs
    where TMarker : IMapPin
{
    public bool HideInfoWindow { get; }

    public MarkerClickedEventArgs(bool hideInfoWindow)
    {
        HideInfoWindow = hideInfoWindow;
    }
    public TMarker Marker { get; init; }
}
