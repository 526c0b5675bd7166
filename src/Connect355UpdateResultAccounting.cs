/*
 * Sends request type 355 with one key string. The key becomes the only payload entry under "key",
 * and the payload goes through a ConnectionBase created with useVerCheck, whose start result is
 * returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect355UpdateResultAccounting
{
    public static int			IntConnectionDataType	=	355;
    public static bool StartConnection(string key, Action func = null, bool useVerCheck = true)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType, useVerCheck);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(key));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(string key)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(2);
         // The key is forwarded unchanged, with no null or empty check.
         json[ConnField.Key] = key;
		return json;
	}
	public class ConnField
	{
		public static string Key = "key";
	}
}
