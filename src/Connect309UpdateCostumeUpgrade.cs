/*
 * Sends request type 309 with one main item number and a list of sub item numbers. Both go into
 * one dictionary that becomes the send JSON before the connection starts.
 */
using System.Collections.Generic;

public class Connect309UpdateCostumeUpgrade
{
    public static int IntConnectionDataType = 309;

    public static bool StartConnection(int itemGetNumber, int[] subItemGetNumber, System.Action func = null)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, true);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(itemGetNumber, subItemGetNumber));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(int itemGetNumber, int[] subItemGetNumber)
    {
        IDictionary<string, object> d = new Dictionary<string, object>(3);
        // Only the sub items are a list; the main number stays a plain int. A null sub-item array
        // throws ArgumentNullException here, before any request.
        IList<int> lstSubItemGetNumber = new List<int>(subItemGetNumber);

        d[ConnField.ItemGetNumber] = itemGetNumber;
        d[ConnField.SubItemGetNumber] = lstSubItemGetNumber;

        return d;
    }

    public class ConnField
    {
        public static string ItemGetNumber = "item_get_number";
        public static string SubItemGetNumber = "sub_item_get_number";
    }
}
