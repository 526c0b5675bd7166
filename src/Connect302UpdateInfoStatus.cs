/*
 * Sends request type 302 with a list of info numbers under "no_info" and one status value.
 * SetSendDatas builds the dictionary, which goes to CreateAndSetSendJson before StartConnection
 * returns its result to the caller.
 */
using System.Collections.Generic;

public class Connect302UpdateInfoStatus
{
    public static int IntConnectionDataType = 302;

    public static bool StartConnection(int[] noInfo, int changeStatus, System.Action func = null)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, true);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(noInfo, changeStatus));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(int[] noInfo, int changeStatus)
    {
        IDictionary<string, object> d = new Dictionary<string, object>(3);
        // A new List copies the array, so the payload keeps the values it had at this call; a null
        // array throws ArgumentNullException.
        IList<int> lstNoInfo = new List<int>(noInfo);

        d[ConnField.NoInfo] = lstNoInfo;
        d[ConnField.Status] = changeStatus;

        return d;
    }

    public class ConnField
    {
        public static string NoInfo = "no_info";
        public static string Status = "status";
    }
}
