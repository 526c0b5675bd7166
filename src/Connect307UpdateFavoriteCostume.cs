/*
 * Sends request type 307 with a list of item numbers and one flag_status value, so one call marks
 * several costumes with the same flag. StartConnection builds the payload, sets it on a
 * ConnectionBase flagged true, and returns the connection result.
 */
using System.Collections.Generic;

public class Connect307UpdateFavoriteCostume
{
    public static int IntConnectionDataType = 307;
    
    public static bool StartConnection(int[] itemGetNumber, int flagStatus, System.Action func = null)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, true);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(itemGetNumber, flagStatus));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(int[] itemGetNumber, int flagStatus)
    {
        IDictionary<string, object> d = new Dictionary<string, object>(3);
        // The List copy fixes the numbers at call time; a null array throws ArgumentNullException
        // before any connection is made.
        IList<int> lstItemGetNumber = new List<int>(itemGetNumber);

        d[ConnField.ItemGetNumber] = lstItemGetNumber;
        d[ConnField.FlagStatus] = flagStatus;

        return d;
    }

    public class ConnField
    {
        public static string ItemGetNumber = "item_get_number";
        public static string FlagStatus = "flag_status";
    }
}
