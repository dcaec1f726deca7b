/*
 * Map pin with an example flag and a marker type, defaulting to a non-example UserMarker.
 */
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;
using SolbeTro.Models;

namespace SolbeTro.Models
{
    public class Marker : Pin
    {
        public bool IsExample { get; set; } = false;
        public MarkerType Type { get; set; } = MarkerType.UserMarker;
    }
}
