/*
 * Sends request type 381 with a mid and a challenge level. StartConnection builds the payload and
 * sends it through a ConnectionBase for type 381.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect381UpdateLiveError
{
    public static int			IntConnectionDataType	=	381;
    /// <summary>
    /// The payload keys and types match the type 352 request, but here there is no useVerCheck
    /// parameter, so the one-argument ConnectionBase constructor is used.
    /// </summary>
    public static bool StartConnection(int mid, short challenge_level, Action func = null)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(mid, challenge_level));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(int mid, short challenge_level)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(2);
         json[ConnField.Mid] = mid;
         // challenge_level stays boxed as a short.
         json[ConnField.ChallengeLevel] = challenge_level;
		return json;
	}
	public class ConnField
	{
		public static string Mid = "mid";
		public static string ChallengeLevel = "challenge_level";
	}
}
