using Microsoft.Maui.Controls.Maps; using Microsoft.Maui.Maps;
using CommunityToolkit.Maui.Storage;
using SolbeTro.Classes;
using SolbeTro.Models;
using SolbeTro.Utils;
using CommunityToolkit.Maui.Core;
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace SolbeTro.Interfaces
{
    /// <summary>
    /// Markers
    /// </summary>
    public interface IMarkerService
    {

        /// <summary>
        /// Removes a marker from the map <see cref="Pin"/>s
        /// </summary>
        /// <param name="marker"><see cref="Pin"/> to remove</param>
        public void RemoveMarker(Pin marker);

        /// <summary>
        /// Get all <see cref="Pin"/>s from the <see cref="Microsoft.Maui.Controls.Maps.Map"/>
        /// </summary>
        public IEnumerable<Pin> GetMarkers();

        /// <summary>
        /// Occurs when a <see cref="Pin"/> is clicked. Provides data via <see cref="MarkerClickedEventArgs"/>.
        /// </summary>
        public event EventHandler<MarkerClickedEventArgs> MarkerClicked;

        /// <summary>
        /// Adds markers to the Maps
        /// </summary>
        /// <param name="markers">Markers to add</param>
        /// <param name="moveToMarker">The marker to move to once the markers are added</param>
        /// <returns>Returns the collection of added <see cref="Pin"/>s</returns>
        public IEnumerable<Pin>? AddMarkers(IEnumerable<Pin?> markers, Marker? moveToMarker = null);
    }


    /// <summary>
    /// Map operations used by the view models. SettingsViewModel reaches OpenMapsTask through its
    /// State member.
    /// </summary>
    public interface IMapService
    {

        /// <summary>
        /// radius is a Distance, so callers choose the unit when building it.
        /// </summary>
        public void AddPOICircle(Location location, Distance radius);
        /// <summary>
        /// SettingsViewModel.SRefresh passes the four corners of a small box around MyPlaces as
        /// MarkSPlaces, plus its whole TSStorage as Srtj. SelectedUID may be null.
        /// </summary>
        public Task OpenMapsTask(List<Location> MarkSPlaces, Models.LocationType State, string Prof, TSStorage Srtj, string? SelectedUID);
    }
}
