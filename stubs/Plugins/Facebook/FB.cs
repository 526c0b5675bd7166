// Stand-in for the Facebook SDK plug-in, written from the game's callers (FacebookConnector.cs;
// WWWManager.cs and TwitterConnector.cs import the namespace). Init completes, but nobody ever
// signs in: Login and Feed call back with an FBResult whose Error is set.
namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate(FBResult result);
}

public class FBResult
{
	public string Error { get; }
	internal FBResult(string error) { Error = error; }
}

public static class FB
{
	public static bool IsInitialized { get; private set; }

	public static void Init(Facebook.InitDelegate onInitComplete)
	{
		IsInitialized = true;
		onInitComplete?.Invoke();
	}

	public static void Login(string scope, Facebook.FacebookDelegate callback)
	{
		callback?.Invoke(new FBResult("Not logged in: no Facebook sign-in in this build"));
	}

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription,
		string picture, string mediaSource, string actionName, string actionLink, string reference,
		System.Collections.Generic.Dictionary<string, string[]> properties, Facebook.FacebookDelegate callback)
	{
		callback?.Invoke(new FBResult("Not logged in"));
	}
}
