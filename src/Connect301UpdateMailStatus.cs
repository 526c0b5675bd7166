/*
 * Sends request type 301 with a list of mail numbers and one new status. StartConnection builds
 * the payload through SetSendDatas and hands it to ConnectionBase.CreateAndSetSendJson. It then
 * returns the result of starting the connection and passes the optional callback on.
 */
using System.Collections.Generic;

public class Connect301UpdateMailStatus
{
    public static int IntConnectionDataType = 301;

    public static bool StartConnection(int[] mailId, int changeStatus, System.Action func = null)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, true);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(mailId, changeStatus));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(int[] mailId, int changeStatus)
    {
        IDictionary<string, object> d = new Dictionary<string, object>(3);
        // Copying into a new List means later edits to the caller's array don't change the
        // payload; a null array throws ArgumentNullException here.
        IList<int> lstMailId = new List<int>(mailId);

        d[ConnField.NoMail] = lstMailId;
        d[ConnField.Status] = changeStatus;

        return d;
    }

    public class ConnField
    {
        public static string NoMail = "no_mail";
        public static string Status = "status";
    }
}
