/// <summary>
/// What the store has unlocked on this device. IAPManager sets it from the stored receipts at
/// start, and the store screens set it after a purchase completes; it starts locked.
/// </summary>
public static class IAPController
{
	/// <summary>
	/// The first expansion, the Locust pack.
	/// </summary>
	public static bool UnlockedDLC1 = false;
}
