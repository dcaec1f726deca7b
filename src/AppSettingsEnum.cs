using System;

namespace SolbeTro
{
   /// <summary>
   /// Bit flags, so AltLogin | Fences gives 5.
   /// </summary>
   [Flags]
	public enum AppSettingsEnum
	{
        /// <summary>
        /// Allow username changes
        /// </summary>
        AltLogin = 1,
        /// <summary>
        /// Allow users to add message subscriptions
        /// </summary>
        UserMessages = 2,
        /// <summary>
        /// Allows fences controls in streetview
        /// </summary>
        Fences = 4
    }
}
