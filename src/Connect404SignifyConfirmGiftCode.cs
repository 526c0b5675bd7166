/*
 * Sends request type 404 with a serial code string. The code becomes the only payload entry, under
 * "serial_code", and is sent through a ConnectionBase for type 404, whose start result is
 * returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect404SignifyConfirmGiftCode
{
    public static int			IntConnectionDataType	=	404;
    public static bool StartConnection(string serialCode, Action func = null)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(serialCode));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(string serialCode)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(2);
         // The code is forwarded unchanged; no case folding or trimming is applied.
         json[ConnField.SerialCode] = serialCode;
		return json;
	}
	public class ConnField
	{
		public static string SerialCode = "serial_code";
	}
}
