/*
 * Sends request type 306 with one friend uid under "uid_friend". The dictionary goes to
 * CreateAndSetSendJson before the connection starts.
 */
using System.Collections.Generic;

public class Connect306UpdateFriendPrefer
{
    public static int IntConnectionDataType = 306;

    public static bool StartConnection(string uidFriend, System.Action func = null)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, true);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(uidFriend));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(string uidFriend)
    {
        IDictionary<string, object> d = new Dictionary<string, object>(2);

        // A null uidFriend is stored as a null value, not rejected.
        d[ConnField.UidFriend] = uidFriend;

        return d;
    }

    public class ConnField
    {
        public static string UidFriend = "uid_friend";
    }
}
