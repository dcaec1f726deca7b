/*
 * Platform contract for reading display DPI and the OS version string.
 */
namespace SolbeTro
{
	public interface IDeviceDisplay
	{
		int GetDisplayDpi();
		string GetOSVersion();
	}
}
