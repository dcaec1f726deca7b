/*
 * Two distance units, with Miles as 0 and Kilometers as 1.
 */
namespace SolbeTro
{
	public enum DistanceUnits
	{
		Miles,
		Kilometers
	}
}
