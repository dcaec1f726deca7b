using System;

namespace SolbeTro
{
	/// <summary>
	/// Values are powers of two, so several options can be combined in one integer and tested
	/// bitwise, even though there is no Flags attribute.
	/// </summary>
	public enum AccountOptions
	{
		AllowAdmin = 1,
		AllowCommands = 2,
		AllowZones = 4,
		AllowDelhist = 8,
		AllowHist = 16,
		LBSEnabled = 32,
		FallBackLBS = 64,
		LockAccount = 128,
		EnableTails = 256,
		UseServerIcons = 512,
		OnScreenAlerts = 1024,				//not used
		StopAlertsArmed = 2048,				//not used
		AppShowOtherUsers = 4096,
		HideMarkerLables = 8192,
		EnableSubsEmails = 16384,			//not used
		SimpleView = 32768,
		ShowSubsEnable = 65536,				//not used
		SMSOverSpeed = 131072,				//not used
		UsageTimes = 262144,				//not used
		ShowAccountNameInDevList = 524288,
		PreventEditAccount = 1048576,

		//These are used when Admin is sending updates to a specific user account
		EnableUpdateAll = 2097152,		//Action
		EnableDeviceHalt = 4194304,     //Action
		HideExtraMaps = 8388608,
		DisableChangeUsername = 16777216,
		DisableCamera = 33554432,

	}
}
