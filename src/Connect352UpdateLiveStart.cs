/*
 * Sends request type 352 with a mid and a challenge level. StartConnection builds the two-entry
 * payload, sets it on a ConnectionBase created with useVerCheck, and returns the bool from
 * starting it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect352UpdateLiveStart
{
    public static int			IntConnectionDataType	=	352;
    public static bool StartConnection(int mid, short challenge_level, Action func = null, bool useVerCheck = true)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType, useVerCheck);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(mid, challenge_level));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(int mid, short challenge_level)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(2);
         json[ConnField.Mid] = mid;
         // challenge_level is a short and stays boxed as a short in the payload, while mid is an
         // int.
         json[ConnField.ChallengeLevel] = challenge_level;
		return json;
	}
	public class ConnField
	{
		public static string Mid = "mid";
		public static string ChallengeLevel = "challenge_level";
	}
}
