/*
 * Sends request type 313 with a list of friend uids under "uid_friend". It builds the same payload
 * shape as type 312, and only the request type differs.
 */
using System.Collections.Generic;

public class Connect313UpdateFriendApply
{
    public static int IntConnectionDataType = 313;

    public static bool StartConnection(string[] uidFriend, System.Action func = null)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, true);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(uidFriend));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(string[] uidFriend)
    {
        IDictionary<string, object> d = new Dictionary<string, object>(2);
        // The List copies the array; a null array throws ArgumentNullException, and null entries
        // stay in the list.
        List<string> lstUidFriend = new List<string>(uidFriend);

        d[ConnField.UidFriend] = lstUidFriend;

        return d;
    }

    public class ConnField
    {
        public static string UidFriend = "uid_friend";
    }
}
