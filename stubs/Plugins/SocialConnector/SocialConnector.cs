// Stand-in for the SocialConnector plug-in (the phone's share sheet), written from the game's
// callers (TwitterConnector.cs, Option.cs). Nothing is shared; the last message is kept in Last.
public static class SocialConnector
{
	public enum ServiceType { Twitter, Facebook }

	public static (ServiceType service, string text, string url, string imagePath)? Last { get; private set; }

	public static void PostMessage(ServiceType service, string text = "", string url = "", string imagePath = "")
	{
		Last = (service, text, url, imagePath);
	}
}
