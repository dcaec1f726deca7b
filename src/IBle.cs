namespace SolbeTro
{
	public interface IBle
	{
        /// <summary>
        /// Starts the advertising
        /// </summary>
		void Start(string UID, int Major, int Minor);
        /// <summary>
        /// Stops the advertising
        /// </summary>
        void Stop(bool FullStop=false);
        /// <summary>
        /// Returns true or false if the bluetooth device is advertising
        /// </summary>
        bool IsAdvertising { get; }
        /// <summary>
        /// 0 == BLEAdvertiseMode.LowPower
        /// 1 == BLEAdvertiseMode.Balanced
        /// 2 == BLEAdvertiseMode.LowLatency
        /// </summary>
        int AdvertisingMode { get; set; }
        /// <summary>
        /// 0 == BLEPowerLevel.UltraLow
        /// 1 == BLEPowerLevel.Low
        /// 2 == BLEPowerLevel.Medium
        /// 3 == BLEPowerLevel.High
        /// </summary>
        int PowerLevel { get; set; }
    }
}
