/*
 * Sends request type 401 with a restore code string. The code becomes the only payload entry,
 * under "restore_code", and is sent through a ConnectionBase for type 401, whose start result is
 * returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect401SignifyRestoreCode
{
    public static int			IntConnectionDataType	=	401;
    public static bool StartConnection(string restoreCode, Action func = null)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(restoreCode));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(string restoreCode)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(2);
         // The code is forwarded as given; no trimming or format check is done here.
         json[ConnField.RestoreCode] = restoreCode;
		return json;
	}
	public class ConnField
	{
		public static string RestoreCode = "restore_code";
	}
}
