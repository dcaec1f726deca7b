/*
 * Map modes, with checkpoint fixed at 0 and the next two at 1 and 2.
 */
namespace SolbeTro.Models
{
    public enum LocationType
    {
        checkpoint = 0,
        waypoint,
        myPlace
    }
}
