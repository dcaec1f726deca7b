namespace SolbeTro
{
	/// <summary>
	/// Depricated for now.
	/// </summary>
	public enum SubscriptionType
	{
		/// <summary>
		/// Unlimited is 0, the default.
		/// </summary>
		Unlimited=0,
		LimitedSMS = 1,
		Positions = 2
	}
}
