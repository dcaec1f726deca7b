/*
 * Platform contract that fetches current Coordinates asynchronously, with a stop call returning
 * bool.
 */
using Microsoft.Maui.Devices.Sensors;
using System.Threading.Tasks;

namespace SolbeTro
{
	public interface ILocation
	{
		Task<Coordinates> MyLocation();
		bool StopMyLocation();
    }
}
