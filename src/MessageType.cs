namespace SolbeTro
{
	/// <summary>
	/// AS OF 5TH DECEMBER WE LOOK TO DEPRICATE THIS SYSTEM - SHOULD NOT BE BE USED BY ANY APPS BASED OFF MAIN APP CODE BASE
	/// </summary>
	public enum MessageType
	{
		PowerUp = 0,
		PowerDown = 1,
		OnCharge = 2,
		OffCharge = 3,
		BatteryLow = 4,
		Start = 5,
		Stop = 6,
		FreeFall = 7,
		SOS = 8,
		Speed = 9,
		MotionAlarm = 10,
		EnterEcoMode = 11,
		ExitEcoMode = 12,
		EnterStealthMode = 13,
		ExitStealthMode = 14,
		LBS = 15,
		Unknown = 16,
		EnterStoreandForward = 17,
		ExitStoreandForward = 18,
		HistoryLog = 19,
		GenericAlarm = 20,
		Unplugged = 22,
		PluggedIn = 23,
		Information = 24,
		MastLocate = 25,
		GSMLevel = 26,
		BatteryLevel = 27,
		Position = 99,
		Locate = 95,
		CheckIn = 96,
		FenceBreach = 97,
		EcoModeUpdate = 98,
		StealthModeUpdate = 100,
		IO1ON = 101,
		IO2ON = 102,
		IO1OFF = 103,
		IO2OFF = 104,
		OUT1ON = 105,
		OUT1OFF = 106,
		/// <summary>
		/// Values are explicit and out of order, and 21 is unused; match on the number, not on the
		/// member's position.
		/// </summary>
		ICCID = 94,
		WifiLocate = 199,

		//These functions are for Queclink devices only and to do lookups against the inputs from these devices (unlike the option_bt etc or alerts which are pushed from server when states change the below are functions that must be polled to determine state)
		NothingUseful = 999,
		IGNON = 107,
		IGNOFF = 108,
		FenceIn = 999,
		FenceOut = 998		//Moved to extension alarms to match up with queclink spec

	}
}
