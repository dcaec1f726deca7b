/*
 * Lists three app platforms, numbered explicitly from 0 to 2.
 */
namespace SolbeTro
{
	public enum AppType
	{
		Android =0,
		iOS =1,
		Windows = 2
	}
}
