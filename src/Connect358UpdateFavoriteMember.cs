/*
 * Sends request type 358 with one selected cid. StartConnection builds a one-entry payload under
 * "select_cid", hands it to a ConnectionBase for type 358, and returns whatever starting it
 * returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect358UpdateFavoriteMember
{
    public static int			IntConnectionDataType	=	358;
    public static bool StartConnection(int selectCid, Action func = null)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(selectCid));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(int selectCid)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(2);
         // The int is boxed as is; no range check is made here.
         json[ConnField.SelectCid] = selectCid;
		return json;
	}
	public class ConnField
	{
		public static string SelectCid = "select_cid";
	}
}
