namespace SolbeTro.Classes
{
    /// <summary>
    /// A map's visible box: its centre as an invariant "lat,lon" string and its edges in degrees.
    /// </summary>
    public class BoundingBox
    {
        public string Center { get; set; }
        public double LatitudeMin { get; set; }
        public double LatitudeMax { get; set; }
        public double LongitudeMin { get; set; }
        public double LongitudeMax { get; set; }
    }
}
