/*
 * Sends request type 315 with a single type_gatya integer. The dictionary is set as the send JSON
 * on a ConnectionBase flagged true before the connection starts.
 */
using System.Collections.Generic;

public class Connect315UpdateGatyaEntry
{
    public static int IntConnectionDataType = 315;
    
    public static bool StartConnection(int typeGatya, System.Action func = null)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, true);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(typeGatya));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(int typeGatya)
    {
        // Capacity 2 presizes the table for its single key.
        IDictionary<string, object> d = new Dictionary<string, object>(2);

        d[ConnField.TypeGatya] = typeGatya;

        return d;
    }

    public class ConnField
    {
        public static string TypeGatya = "type_gatya";
    }
}
