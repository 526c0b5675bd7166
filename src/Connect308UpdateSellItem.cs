/*
 * Sends request type 308 with a list of item numbers under "item_get_number". The dictionary is
 * set as send JSON before StartConnection.
 */
using System.Collections.Generic;

public class Connect308UpdateSellItem
{
    public static int IntConnectionDataType = 308;

    public static bool StartConnection(int[] itemGetNumber, System.Action func = null)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, true);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(itemGetNumber));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(int[] itemGetNumber)
    {
        IDictionary<string, object> d = new Dictionary<string, object>(2);
        // Copying to a List decouples the payload from the caller's array; a null array throws
        // ArgumentNullException.
        IList<int> lstItemGetNumber = new List<int>(itemGetNumber);

        d[ConnField.ItemGetNumber] = lstItemGetNumber;

        return d;
    }

    public class ConnField
    {
        public static string ItemGetNumber = "item_get_number";
    }
}
