/*
 * Marker kinds; Globals.PinIsUserMarker tests for UserMarker.
 */
namespace SolbeTro.Models
{
    public enum MarkerType
    {
        UserMarker
    }
}
