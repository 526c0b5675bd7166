/*
 * Sends request type 318 carrying a flag type and a flag value. StartConnection builds the
 * two-entry payload, sets it on a ConnectionBase created for the same type number, and returns
 * whatever starting the connection returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect318UpdateUserFlag
{
    public static int			IntConnectionDataType	=	318;
    public static bool StartConnection(int typeFlag, int valueFlag, Action func = null, bool useVerCheck = true)
    {
         // useVerCheck defaults to true and is passed unchanged as the second ConnectionBase
         // constructor argument.
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType, useVerCheck);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(typeFlag, valueFlag));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(int typeFlag, int valueFlag)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(2);
         json[ConnField.TypeFlag] = typeFlag;
         json[ConnField.ValueFlag] = valueFlag;
		return json;
	}
	public class ConnField
	{
		public static string TypeFlag = "type_flag";
		public static string ValueFlag = "value_flag";
	}
}
