/*
 * Sends request type 311 with two integers, type_gatya and gatya_result. StartConnection builds
 * them into the send JSON and returns the connection result, passing the callback on.
 */
using System.Collections.Generic;

public class Connect311UpdateGatyaDrawing
{
    public static int IntConnectionDataType = 311;

    public static bool StartConnection(int typeGatya, int gatyaResult, System.Action func = null)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, true);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(typeGatya, gatyaResult));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(int typeGatya, int gatyaResult)
    {
        // Capacity 3 presizes the table for the two keys written here.
        IDictionary<string, object> d = new Dictionary<string, object>(3);

        d[ConnField.TypeGatya] = typeGatya;
        d[ConnField.GatyaResult] = gatyaResult;

        return d;
    }

    public class ConnField
    {
        public static string TypeGatya = "type_gatya";
        public static string GatyaResult = "gatya_result";
    }
}
