/*
 * Supplies the app's shared static helpers: base64 image strings for on-screen icons, two app-wide
 * settable values, geometry on a spherical earth using MAUI Location values, and the list of
 * selectable timeouts. The geometry methods keep no state and do not call each other. Both
 * TranslateLocation and DistanceFromLocation convert degrees with the same factor and use the same
 * radius in metres, so a point moved a given distance by one measures about that far by the other.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;

namespace SolbeTro;

public partial class App : Application
{
  /// <summary>
  /// Chooses between two embedded base64 image strings: true yields the first string, false the
  /// second.
  /// </summary>
  public static String EnabledBase64(bool IsEnabled)
  {
    if (IsEnabled)
      return "iVBORw0KGgoAAAANSUhEUgAAACAAAAAgCAYAAABzenr0AAAABmJLR0QA/wD/AP+gvaeTAAAACXBIWXMAAAsTAAALEwEAmpwYAAAAB3RJTUUH4QMCEgAqOHxuFAAAAopJREFUWMPtlk9Ik2Ecxz9P+oa1dFub0xSZVqBDWCsIAi+tUxHRIYSOSjgToUNQt0ADJRKbhv0RhKBDBytMo4sRJUULLCaWWR0aoaaUy79vJQt+HfYeLOZ01qzDvseX530+3+f3fvk+L6SUUkr/WCppO+dhoQw/GoVE6OMmdWt3rHwsnCBIK8J1hBak6lzV4VhL05Ni4AB+SvHgAtYBGWD/bi8VkYdKqdnknr6Sa1xE6EUIINxFnJecARE5JCK235ev++vwnVRQApiBabCOWUM9+3pagQmlVDh5BhbDNwOzoI1pel12XYu7xD0ODCS24RYseKlgB56Exh5EeIRwG/F1+BpEZL+IZCUG34WHGkKcQTiNOI46alYEH0B4gtCNlLWV3TC+e248VFrMp8cJ4KaQ3YAV9Az9oGura27yxWRgybE7gG/AF3COOJ8N1g5eAd4ppT7EMxA7A7lYyAc2AE5gGwxvH252VbtOLglfiBm6t8sNO3YPvKSeXPxoQKZhAhhWw81FlUVZoUjI+Qv8x+pDt2QV287bboWLw0dwABsNyCgQBjQgx4ADzACT4JvyNbYfa38MPF1p4cS9C0yXTW/0Ar2YbMAERAwjaYtmNx+Fe0Y8PcHaYAfQr5SaWGne4/aA3qTvSZ9In2cK+AqsBzI12GSOvmmELudjzisD/j4R+PJFFGLafM/s1UY1nXkjaBKByEzU0BSYxk2fevf2NgBhpdRQov21bBOG74SfW19bTzELzBkmFqKj18Y0vdHW2OAucX8G+pN6x+SdzbtAt1E0fQhdSPnV8pbVNd0qZfFb7tMVhXvaPN1G0xWs6R+Rt8lbb8+0mzurOx8YoRtirSUiBX968pRS+m/0EwHGBiCWvDOZAAAAAElFTkSuQmCC";
    else
      return "iVBORw0KGgoAAAANSUhEUgAAABAAAAAQCAYAAAAf8/9hAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAZdEVYdFNvZnR3YXJlAEFkb2JlIEltYWdlUmVhZHlxyWU8AAABVklEQVQ4T2NgoBb49u2bAhA3AHEBEAtgMxckDsTzgXg/FCeA1QE5Dh9fPv9/cfYEMAby76MbAuQHfHjx7P2Zvqb/Dw/tAak5D1cDMhWkcaEaLxgfaywGKVgPNRxka/+z86f+r3HQ+r/R1/I/yCCgmAHclegGgAyB2gLy0v1rK+b/X2YsA8Ygg0CuQfEizAsg02GuACkGeQvkGpgY1NACrOEONCQBpAHdEJhmkCtALsUbadgMARlwsCQFNdBwmULAgP2EbO9/fecmIS/g9P98UOiCAg7mZ1BYgMIEFO8gMaQYQEQfNJ6xaobGdQAowYACEGQIKB18eP4UNZGBogZmK8wmkM2gqEVKSPNB6kCu2BblDk9k4DCBORHNmZA0jgRAeQSWGkF6QAEOloaZjORHDM0wc0CuAnkNFD63Nq6AJGeQSUAM4oBwA96oAkoC1YByLSgjgdMGAMawzuFtEcQtAAAAAElFTkSuQmCC";
  }

  /// <summary>
  /// Blank placeholder art for the map type and history icons, which the app does not ship.
  /// </summary>
  const string BlankBase64 = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR4nGNgAAIAAAUAAXpeqz8AAAAASUVORK5CYII=";

  /// <summary>
  /// The argument is not read, so every call yields the blank image whatever the map type.
  /// </summary>
  public static String SatelliteBase64(bool IsSatellite)
  {
    return BlankBase64;
  }

  /// <summary>
  /// Each of these icon properties returns the same blank string, so every state shows identical
  /// art.
  /// </summary>
  public static String StartBase64 { get { return BlankBase64; } }
  public static String StopBase64 { get { return BlankBase64; } }
  public static String HeartbeatBase64 { get { return BlankBase64; } }
  public static String PluggedInBase64 { get { return BlankBase64; } }
  public static String UnpluggedBase64 { get { return BlankBase64; } }
  public static String PositionBase64 { get { return BlankBase64; } }

  public static BrandEnum Brand { get; set; }
  public static String? OneSignalAppID { get; set; }
  
  /// <summary>
  /// Moves Start by Metres along a great circle on a sphere of radius 6378100 m, with Heading in
  /// degrees, where 0 raises latitude and 90 raises longitude. For example, from (0,0) with heading
  /// 0 and 111318 m, the angular distance is about 0.017453 rad, which gives latitude 1. Longitude
  /// stays unchanged because the sine of the heading is zero.
  /// </summary>
  public static Location TranslateLocation(Location Start, double Heading, double Metres)
  {
    double EarthRadius = 6378100;

    // Degrees-to-radians multiplier; both geometry methods apply it to every input angle.
    double Factor = 0.017453292519943295;
    double RadHeading = Heading * Factor;

    Location ReturnLocation = new Location();

    double ResultLatitude = Start.Latitude * Factor;
    double ResultLongitude = Start.Longitude * Factor;

    // The ratio Metres / EarthRadius is the angular distance travelled in radians; the new
    // longitude below depends on this updated latitude, so this step must come first.
    double upd_Lat = Math.Asin(Math.Sin(ResultLatitude) * Math.Cos(Metres / EarthRadius) +
                                         Math.Cos(ResultLatitude) * Math.Sin(Metres / EarthRadius) * Math.Cos(RadHeading));
    double upd_Long = ResultLongitude +
                       Math.Atan2(Math.Sin(RadHeading) * Math.Sin(Metres / EarthRadius) * Math.Cos(ResultLatitude),
                                  Math.Cos(Metres / EarthRadius) - Math.Sin(ResultLatitude) * Math.Sin(upd_Lat));

    // Multiplies by the inverse of Factor to turn radians back into degrees.
    ReturnLocation.Latitude = upd_Lat * 57.29577951308232;
    ReturnLocation.Longitude = upd_Long * 57.29577951308232;

    return ReturnLocation;
  }

  /// <summary>
  /// Returns the haversine great-circle distance in metres; the result is the same in either
  /// direction and is 0 for equal points. For example, (0,0) to (0,1) gives an InternalA of about
  /// 7.615e-5 here and about 111318 m after the next step.
  /// </summary>
  public static double DistanceFromLocation(Location Start, Location End)
  {
    double EarthRadius = 6378100.0;
    double Factor = 0.017453292519943295;

    double InternalA = 0.0;

    double deltaLat;
    double deltaLon;

    double ResultLatitude;
    double ResultLongitude;
    double EndLatitude;
    double EndLongitude;

    ResultLatitude = Start.Latitude * Factor;
    ResultLongitude = Start.Longitude * Factor;
    EndLatitude = End.Latitude * Factor;
    EndLongitude = End.Longitude * Factor;

    deltaLat = EndLatitude - ResultLatitude;
    deltaLon = EndLongitude - ResultLongitude;

    InternalA = Math.Pow(Math.Sin(deltaLat / 2.0), 2.0) + Math.Cos(ResultLatitude) * Math.Cos(EndLatitude) * Math.Pow(Math.Sin(deltaLon / 2.0), 2.0);
    // Turns the haversine value into a central angle and then scales it by the radius, reusing the
    // same variable for the result.
    InternalA = EarthRadius * 2.0 * Math.Atan2(Math.Sqrt(InternalA), Math.Sqrt(1.0 - InternalA));

    return InternalA;
  }

  /// <summary>
  /// Averages latitude and longitude linearly instead of along a great circle; for example, (0,0)
  /// and (10,20) give (5,10).
  /// </summary>
  public static Location Parametric(Location Start, Location End)
  {
    return new Location() { Latitude = Start.Latitude + 0.5 * (End.Latitude - Start.Latitude),
      Longitude = Start.Longitude + 0.5 * (End.Longitude - Start.Longitude) };
  }

  /// <summary>
  /// Builds a new list on every read, so changes one caller makes to it never reach others; ID
  /// carries the timeout in seconds and Name its display label.
  /// </summary>
  public static List<FloatModel> AvailableTimeouts
  {
    get
    {
      return new List<FloatModel>()
      {
        new FloatModel() { ID = 1.0, Name = "1 second" },
        new FloatModel() { ID = 2.0, Name = "2 seconds" },
        new FloatModel() { ID = 5.0, Name = "5 seconds" },
        new FloatModel() { ID = 7.5, Name = "7.5 seconds" },
        new FloatModel() { ID = 10.0, Name = "10 seconds" },
        new FloatModel() { ID = 15.0, Name = "15 seconds" },
        new FloatModel() { ID = 20.0, Name = "20 seconds" },
        new FloatModel() { ID = 25.0, Name = "25 seconds" }
      };
    }
  }
}
