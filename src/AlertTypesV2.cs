/*
 * Bit flags for alert kinds, so several can be combined in one value.
 */
using System;

namespace SolbeTro
{
    [Flags]
	public enum AlertTypesV2
	{
		None = 0,
		Motion = 1,
		SOS = 2,
		Power = 4,
		Fences = 8,
		Input = 16,
		Mode = 32,
		U64 = 64,
		U128 = 128,
		U256 = 256,
	}
}
