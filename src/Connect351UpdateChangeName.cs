/*
 * Sends request type 351 with a new user name. The name is put into a one-entry payload under
 * "uname" and sent through a ConnectionBase for type 351, whose start result is returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect351UpdateChangeName
{
    public static int			IntConnectionDataType	=	351;
    public static bool StartConnection(string uname, Action func = null)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(uname));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(string uname)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(2);
         // No trimming or length check happens here; the string goes into the payload unchanged.
         json[ConnField.Uname] = uname;
		return json;
	}
	public class ConnField
	{
		public static string Uname = "uname";
	}
}
