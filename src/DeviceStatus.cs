namespace SolbeTro
{
	/// <summary>
	/// CAN BE DEPRICATED AS NO LONGER USED WE USE DEVICE PARAM VALUES
	/// </summary>
	public enum DeviceStatus
	{
		/// <summary>
		/// BatterySave is 3, placed after Flight (4), and Moving is 9; the numbers are explicit,
		/// not sequential.
		/// </summary>
		DeviceOff = 0,
		DeviceOn = 1,
		Sleeping = 2,
		Flight = 4,
		BatterySave = 3,
		Moving = 9
	}

    /// <summary>
    /// CAN BE DEPRICATED AS NO LONGER USED
    /// </summary>
    public enum FollowEnum
    {
        FollowOff=0, FollowOn=1, FollowMe=2
    }

    /// <summary>
    /// We should Depricate on this one as it no longer used
    /// </summary>
    public enum Motion
    {
        /// <summary>
        /// Unknown is 0, so an unset value reads as Unknown.
        /// </summary>
        Motion=(int)2,
        Static=(int)1,
        Unknown=(int)0
    }

    /// <summary>
    /// We are moving to a system Param value but historically the OS types are not comparable so we need to start with just 3
    /// </summary>
    public enum OSTypeEnum
    {
        /// <summary>
        /// No member has the value 0, so a default OSTypeEnum matches neither Android nor iOS.
        /// </summary>
        Android=1,
        iOS=2
        
    }

    /// <summary>
    /// CAN BE DEPRICATED AS NO LONGER USED
    /// </summary>
    public enum PacketMode
    {
        Unknown=0,
        Normal=1,
        StoreandForward=2,
        EcoMode=3,
        StealthMode=4
    }
}
