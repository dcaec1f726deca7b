using System;

namespace SolbeTro
{
    /// <summary>
    /// Account options for the app
    /// </summary>
    [Flags]
	public enum AppOptions
	{
        /// <summary>
        /// Should the used be able to arm stop alerts
        /// </summary>
        ArmButton = 1,
        /// <summary>
        /// Should the user see the enter the routing button on the device options
        /// </summary>
        Routing = 2,
        /// <summary>
        /// Allows them to show streetview
        /// </summary>
        StreetView = 4,
        /// <summary>
        /// Allows the ability to turn Traffic ON/OFF
        /// </summary>
        Traffic = 8,
        /// <summary>
        /// Allows the user to see the alerts view togle button (Only when landscape)
        /// </summary>
        AlertsButton = 16,
        /// <summary>
        /// Allow the user to see the satellite button
        /// </summary>
        SatelliteView = 32,
        /// <summary>
        /// Allows the user to see the Low Batt setting on the app
        /// </summary>
        SettingsLowBatt = 64,
        /// <summary>
        /// Allows the user to see the Max Speed setting on the app
        /// </summary>
        SettingsMaxSpeed = 128,
        /// <summary>
        /// Allows the user to see the alert contact settings on the apps alert screen
        /// </summary>
        SettingsAlertContacts = 256
    }
}
