/*
 * Sends request type 320 with a list of event numbers and one state value that applies to all of
 * them. The payload is built by SetSendDatas and then sent through a ConnectionBase for type 320.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect320UpdateEvent
{
    public static int			IntConnectionDataType	=	320;
    public static bool StartConnection(int[] noEvent, int state, Action func = null)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(noEvent, state));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(int[] noEvent, int state)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(3);
         // The array is copied into a List, which throws if noEvent is null.
         IList<int>		no_event	=	new List<int>(noEvent);
         json[ConnField.NoEvent] = no_event;
         // The state argument is stored under the key "status", not "state".
         json[ConnField.Status] = state;
		return json;
	}
	public class ConnField
	{
		public static string NoEvent = "no_event";
		public static string Status = "status";
	}
}
