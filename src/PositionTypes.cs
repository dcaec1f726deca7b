/*
 * Sources a position can come from, numbered explicitly from 0 to 5.
 */
namespace SolbeTro
{
	public enum PositionTypes
	{
		GPS = 0,
		GSM = 1,
		Wifi = 2,
		Hybrid = 3,
		Triangulated = 4,
		Bluetooth = 5
	}
}
