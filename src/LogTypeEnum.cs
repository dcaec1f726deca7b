/*
 * Two log kinds, with ErrorLog as 0 and CallLog as 1.
 */
namespace SolbeTro
{
	public enum LogTypeEnum
	{
		ErrorLog = 0,
		CallLog = 1
	}
}
