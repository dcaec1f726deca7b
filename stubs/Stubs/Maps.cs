// Stand-in for the NuGet packages Microsoft.Maui.Maps and Microsoft.Maui.Controls.Maps, which the
// registry does not serve here: the members the app calls, keeping the map's state. Drawing the
// map is the platform renderer's work and is not rebuilt.
using System.Collections.ObjectModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Graphics;

namespace Microsoft.Maui.Maps
{
    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    /// <summary>
    /// Empty in this stub, unlike MAUI's IMap, which declares the members a map handler reads, such
    /// as the map type and the pins.
    /// </summary>
    public interface IMap
    {
    }

    public interface IMapPin
    {
        string Address { get; }
        string Label { get; }
        Location Location { get; }
    }

    public readonly struct Distance
    {
        const double MetersPerMile = 1609.344;

        public Distance(double Meters)
        {
            this.Meters = Meters;
        }

        public double Meters { get; }
        public double Kilometers => Meters / 1000;
        public double Miles => Meters / MetersPerMile;

        public static Distance FromMeters(double Meters) => new Distance(Meters);
        public static Distance FromKilometers(double Kilometers) => new Distance(Kilometers * 1000);
        public static Distance FromMiles(double Miles) => new Distance(Miles * MetersPerMile);
    }

    public class MapSpan
    {
        const double EarthCircumferenceKm = 40075.017;

        public MapSpan(Location Center, double LatitudeDegrees, double LongitudeDegrees)
        {
            this.Center = Center;
            this.LatitudeDegrees = Math.Min(LatitudeDegrees, 90);
            this.LongitudeDegrees = Math.Min(LongitudeDegrees, 180);
        }

        public Location Center { get; }
        public double LatitudeDegrees { get; }
        public double LongitudeDegrees { get; }

        /// <summary>
        /// A span twice the radius across: latitude degrees from the Earth's circumference, longitude
        /// degrees widened by the latitude's cosine.
        /// </summary>
        public static MapSpan FromCenterAndRadius(Location Center, Distance Radius)
        {
            double lLatitude = 2 * Radius.Kilometers / EarthCircumferenceKm * 360;
            double lLongitude = lLatitude / Math.Cos(Center.Latitude * Math.PI / 180);
            return new MapSpan(Center, lLatitude, lLongitude);
        }
    }
}

namespace Microsoft.Maui.Controls.Maps
{
    using Microsoft.Maui.Maps;

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public class Pin : Element, IMapPin
    {
        public string Address { get; set; }
        public string Label { get; set; }
        public Location Location { get; set; }
        public PinType Type { get; set; }
    }

    public class MapElement : Element
    {
    }

    public class Polyline : MapElement
    {
        public Color StrokeColor { get; set; }
        public float StrokeWidth { get; set; }
        public IList<Location> Geopath { get; } = new List<Location>();
    }

    public class Circle : MapElement
    {
        public Location Center { get; set; }
        public Distance Radius { get; set; }
        public Color StrokeColor { get; set; }
        public Color FillColor { get; set; }
    }

    public class MapClickedEventArgs : EventArgs
    {
        public MapClickedEventArgs(Location Location)
        {
            this.Location = Location;
        }

        public Location Location { get; }
    }

    public class PinClickedEventArgs : EventArgs
    {
        public PinClickedEventArgs(Pin Pin)
        {
            this.Pin = Pin;
        }

        public Pin Pin { get; }
    }

    public class SelectedPinChangedEventArgs : EventArgs
    {
        public SelectedPinChangedEventArgs(Pin SelectedPin)
        {
            this.SelectedPin = SelectedPin;
        }

        public Pin SelectedPin { get; }
    }

    public class Map : View, IMap
    {
        public event EventHandler<MapClickedEventArgs> MapClicked;
        public event EventHandler<PinClickedEventArgs> PinClicked;
        public event EventHandler<SelectedPinChangedEventArgs> SelectedPinChanged;

        public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public IList<MapElement> MapElements { get; } = new ObservableCollection<MapElement>();
        public MapType MapType { get; set; }
        public bool IsShowingUser { get; set; }
        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan Region)
        {
            // In this stub, VisibleRegion takes the asked region at once; in MAUI, MoveToRegion
            // only asks the platform map to move, and VisibleRegion changes when that map reports
            // the region it now shows.
            VisibleRegion = Region;
        }

        /// <summary>
        /// Takes a pin or a map element off the map.
        /// </summary>
        public void Remove(Element Item)
        {
            if (Item is Pin lPin)
                Pins.Remove(lPin);
            else if (Item is MapElement lElement)
                MapElements.Remove(lElement);
        }

        /// <summary>
        /// What the platform renderer calls when the map is tapped.
        /// </summary>
        public void SendMapClicked(Location Location)
        {
            MapClicked?.Invoke(this, new MapClickedEventArgs(Location));
        }

        /// <summary>
        /// What the platform renderer calls when a pin is tapped; the pin becomes the selected one.
        /// </summary>
        public void SendPinClicked(Pin Pin)
        {
            PinClicked?.Invoke(this, new PinClickedEventArgs(Pin));
            SelectedPinChanged?.Invoke(this, new SelectedPinChangedEventArgs(Pin));
        }
    }
}
