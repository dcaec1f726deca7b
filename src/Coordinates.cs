/*
 * Holds a latitude/longitude pair; the validity check treats only the exact point 0,0 as unset.
 */
namespace SolbeTro
{
    public class Coordinates
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public bool ValidCoordinates
        {
            get
            {
                return Latitude != 0 || Longitude != 0;
            }
        }
    }
}
