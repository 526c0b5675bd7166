/*
 * Sends request type 357 with one crystal amount. StartConnection wraps the amount in a one-entry
 * payload and sends it through a ConnectionBase for type 357, returning the result of starting
 * that connection.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect357UpdateExpandGoodsBox
{
    public static int			IntConnectionDataType	=	357;
    public static bool StartConnection(int usePossessionCrystal, Action func = null)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(usePossessionCrystal));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(int usePossessionCrystal)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(2);
         // The payload has this shape and key in common with type 356; only the type number passed
         // to ConnectionBase tells the two requests apart.
         json[ConnField.UsePossessionCrystal] = usePossessionCrystal;
		return json;
	}
	public class ConnField
	{
		public static string UsePossessionCrystal = "use_possession_crystal";
	}
}
