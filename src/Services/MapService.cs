using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Maps;
using SolbeTro.Classes;
using SolbeTro.Interfaces;
using SolbeTro.Models;
using Location = Microsoft.Maui.Devices.Sensors.Location;
using Map = Microsoft.Maui.Controls.Maps.Map;

namespace SolbeTro.Services
{
    /// <summary>
    /// Draws the view models' places on their map; the pins it adds are kept in Attached so the
    /// next refresh can take them off.
    /// </summary>
    public class MapService : IMapService
    {
        Map mMap;
        List<Pin> mAttached;

        public MapService(Map Map, List<Pin> Attached)
        {
            mMap = Map;
            mAttached = Attached;
        }

        public void AddPOICircle(Location location, Distance radius)
        {
            mMap.MapElements.Add(new Circle() { Center = location, Radius = radius });
        }

        public Task OpenMapsTask(List<Location> MarkSPlaces, LocationType State, string Prof, TSStorage Srtj, string? SelectedUID)
        {
            foreach (Location lPlace in MarkSPlaces)
            {
                var lMarker = new Marker() { Location = lPlace, Label = Prof, Address = SelectedUID };
                mMap.Pins.Add(lMarker);
                mAttached.Add(lMarker);
            }
            return Task.CompletedTask;
        }
    }
}
