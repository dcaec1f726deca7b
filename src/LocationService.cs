/*
 * Reads the phone's position once through MAUI's Geolocation at best accuracy. It keeps the
 * position as App.Instance.CurrentLocation and returns it, or null when none comes.
 */
namespace SolbeTro
{
    /// <summary>
    /// The phone's own position from MAUI's Geolocation, kept as App.Instance.CurrentLocation.
    /// </summary>
    public class LocationService : ILocation
    {
        public async Task<Coordinates> MyLocation()
        {
            Location lLocation = await Geolocation.Default.GetLocationAsync(new GeolocationRequest(GeolocationAccuracy.Best));
            if (lLocation == null)
                return null;
            Coordinates lCoordinates = new Coordinates() { Latitude = lLocation.Latitude, Longitude = lLocation.Longitude };
            App.Instance.CurrentLocation = lCoordinates;
            return lCoordinates;
        }

        public bool StopMyLocation()
        {
            // Stops foreground listening and always reports true.
            Geolocation.Default.StopListeningForeground();
            return true;
        }
    }
}
