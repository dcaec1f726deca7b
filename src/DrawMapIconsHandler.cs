/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace SolbeTro
{
	public delegate void DrawMapIconsHandler();
}
