/*
 * Sends request type 405 with an inviting code string. The code becomes the only payload entry,
 * under "inviting_code", and is sent through a ConnectionBase for type 405, whose start result is
 * returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect405SignifyConfirmInvitingCode
{
    public static int			IntConnectionDataType	=	405;
    public static bool StartConnection(string invitingCode, Action func = null)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(invitingCode));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(string invitingCode)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(2);
         // The code is forwarded unchanged, null or empty included; no checks are made before
         // sending.
         json[ConnField.InvitingCode] = invitingCode;
		return json;
	}
	public class ConnField
	{
		public static string InvitingCode = "inviting_code";
	}
}
