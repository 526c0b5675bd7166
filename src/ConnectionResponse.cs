/*
 * 通信時のレスポンス断片情報。
 * 最終的にはコネクションから ResponseReceiver を通じて個別シチュエーションに送られる
 */

public class ConnectionResponse
{
	/// <summary>
	/// Result kind of one connection step; INDEFINITE is the default for a response whose outcome
	/// has not been set.
	/// </summary>
	public enum STATUS_CODE
	{
		OK,
		WWW_ERROR,
		WWW_NULL,
		BUNDLE_NOT_FOUND,
		TIME_OUT,
		INDEFINITE
	}

	public const string	STATUS_MSG_OK					= "OK";
	public const string	STATUS_MSG_WWW_NULL				= "WWW null";
	public const string	STATUS_MSG_BUNDLE_NOT_FOUND		= "bundle not found";
	public const string	STATUS_MSG_TIME_OUT				= "Timeout";
	

	public STATUS_CODE	statusCode;
	public string		infoText;
	/// <summary>
	/// Opaque payload passed through unchanged; it is printed by ToString via its own string form.
	/// </summary>
	public object		userInfo;
	
	// STATUS_CODEはここで自分で決めることにしました。
	public ConnectionResponse(STATUS_CODE sc = STATUS_CODE.INDEFINITE, string it = "", object ui = null)
	{
		this.statusCode	= sc;
		this.infoText	= it;
		this.userInfo	= ui;
	}

	public override string ToString ()
	{
		return string.Format ("[ConnectionResponse: StatusCode={0}, InfoText={1}, UserInfo={2}]", statusCode, infoText, userInfo);
	}
}
