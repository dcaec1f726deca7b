/*
 * Maps each device model or source to a fixed integer code. Every member has an explicit value, so
 * adding or reordering members never shifts an existing code. Unknown is -1, below all the real
 * codes.
 */
using System;

namespace SolbeTro
{

	/// <summary>
	/// Enum for the device types known to the system.
	/// <remarks>Apr 2023: Switched Enum to INT seems to work fine</remarks> 
	/// </summary>
	public enum DeviceTypes
	{
		Unknown = -1,
		CalAmp = 0,
		QueclinkGL200 = 1,
		MicronPTLite = 2,
		API = 3,
		SigFox = 4,
		Pebble = 5,
		Teltonika = 6,
		QueclinkGL300 = 7,
		QueclinkGL500 = 8,
		Gator = 9,
		QueclinkGL300W = 10,
		QueclinkG7 = 11,
		OEMServer = 12,
		/// <summary>
		/// Code 13 is skipped, so Tech360 follows OEMServer at 14.
		/// </summary>
		Tech360 = 14,
		BRBSBD = 15,
		CalAmpAsset = 16,
		G7Protek = 17,
		TrustedTG7 = 18,
		TrustedTG9 = 19,
		TrustedT7 = 20,
		TrustedT7p = 21,
		TrustedT9 = 22,
		MicronATW = 23,
		JC100 = 24,
		MicronATA = 25,
		MicronATV = 26,
		MicronBolt4Ga = 27,
		DVR = 28,
		App = 29,
		TeltonikaDVR = 30,
		MicronP26 = 31,
		MicronP57 = 32,
		QueclinkGV600 = 33,
		QueclinkGV65 = 34,
		QueclinkGB100 = 35,
		QueclinkGV50M = 36,
		QueclinkGV75W = 37,
		QueclinkGV300W = 38,
		QueclinkGV500 = 39,
		MicronP51 = 40,
		QueclinkGT300MA = 41,
		QueclinkGL300MG = 42,
		MicronP22 = 43,
		CalAmpDVR = 44,
		DVRTrackingOnly = 45,
		CMSBLEGateway = 46,
		BLEK3ID = 47,
		BLEK3iBeacon = 48,
		BLENewOneTempW = 49,
		BLEIDMAC = 50,
		QueclinkGL320MG = 51,
		/// <summary>
		/// Codes 52, 54 and 55 are skipped. A stored int such as 52 still casts to DeviceTypes but
		/// matches no named member.
		/// </summary>
		GoSafe = 53,
		Siignals = 56,
		MicronP61 = 57,
		QueclinkGL501 = 58,
		QueclinkGL502 = 59,
		QueclinkGL521 = 60,
		LORA = 61,
		QueclinkGB100MG = 62,
		DMOyster4G = 63,
		DMG62 = 64,
		QueclinkGV53M = 65,
		QueclinkGL50B = 66,
		DMYabby4G = 67,
		DMRemora4G = 68,
		DMBolt2 = 69,
		DMOysterLORA = 70,
		DMG62LORA = 71
	}
}
