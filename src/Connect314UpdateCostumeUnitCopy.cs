/*
 * Sends request type 314 with two costume unit ids, a source and a target. They go under
 * "from_id_unit_costume" and "to_id_unit_costume", and the dictionary becomes the send JSON before
 * StartConnection.
 */
using System.Collections.Generic;

public class Connect314UpdateCostumeUnitCopy
{
    public static int IntConnectionDataType = 314;

    /// <summary>
    /// The first int is sent as the source and the second as the target, so swapping the arguments
    /// reverses the direction.
    /// </summary>
    public static bool StartConnection(int fromIdUnitCostume, int toIdUnitCostume, System.Action func = null)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, true);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(fromIdUnitCostume, toIdUnitCostume));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(int fromIdUnitCostume, int toIdUnitCostume)
    {
        IDictionary<string, object> d = new Dictionary<string, object>(3);

        d[ConnField.FromIdUnitCostume] = fromIdUnitCostume;
        d[ConnField.ToIdUnitCostume] = toIdUnitCostume;

        return d;
    }

    public class ConnField
    {
        public static string FromIdUnitCostume = "from_id_unit_costume";
        public static string ToIdUnitCostume = "to_id_unit_costume";
    }
}
