// Stand-in for the Partytrack ad-tracking plug-in, written from the game's callers (AppConstant.cs,
// launch.cs). Nothing is sent anywhere; each call is kept, in order, in Partytrack.Sent for tests,
// as "start 1 sample", "openDebugInfo", "sendEvent 5", "sendPayment crystal0001 1 JPY 120".
using System.Collections.Generic;
using System.Globalization;

public static class Partytrack
{
	static readonly List<string> sent = new List<string>();
	public static IReadOnlyList<string> Sent => sent;

	public static void start(int appId, string appKey) => sent.Add("start " + appId + " " + appKey);
	public static void openDebugInfo() => sent.Add("openDebugInfo");
	public static void sendEvent(int eventId) => sent.Add("sendEvent " + eventId);

	public static void sendPayment(string itemName, int itemNum, string itemPriceCurrency, double itemPrice)
		=> sent.Add(string.Format(CultureInfo.InvariantCulture, "sendPayment {0} {1} {2} {3}", itemName, itemNum, itemPriceCurrency, itemPrice));
}
