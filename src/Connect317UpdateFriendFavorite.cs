/*
 * Sends request type 317 with a list of friend uids and one friend state. StartConnection builds
 * the payload with SetSendDatas, gives it to a new ConnectionBase under the same type number, then
 * starts that connection and returns its bool result.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Connect317UpdateFriendFavorite
{
    public static int			IntConnectionDataType	=	317;
    public static bool StartConnection(string[] uidFriend, int stateFriend, Action func = null)
    {
         ConnectionBase		connection		=	new ConnectionBase(IntConnectionDataType);
         connection.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(uidFriend, stateFriend));
         return connection.StartConnection(func);
    }
    private static IDictionary<string, System.Object> SetSendDatas(string[] uidFriend, int stateFriend)
    {
         IDictionary<string, System.Object> 		json			=	new Dictionary<string, System.Object>(3);
         // Copying into a List throws on a null array, and later edits to the caller's array don't
         // reach the payload.
         IList<string>		uid_friend	=	new List<string>(uidFriend);
         json[ConnField.UidFriend] = uid_friend;
         json[ConnField.StateFriend] = stateFriend;
		return json;
	}
	public class ConnField
	{
		public static string UidFriend = "uid_friend";
		public static string StateFriend = "state_friend";
	}
}
