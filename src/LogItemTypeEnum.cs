/*
 * Categories of logged items, numbered explicitly from 0 to 3.
 */
namespace SolbeTro
{
	public enum LogItemTypeEnum
	{
		General = 0,
		Devices = 1,
		UserLocations = 2,
		DeviceIcons = 3
	}
}
