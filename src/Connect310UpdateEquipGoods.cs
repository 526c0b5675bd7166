/*
 * Sends request type 310 with a unit goods id and four part ids. The ids go under "id_unit_goods"
 * and "id_parts_0" to "id_parts_3", and this dictionary becomes the send JSON on a ConnectionBase
 * flagged true.
 */
using System.Collections.Generic;

public class Connect310UpdateEquipGoods
{
    public static int IntConnectionDataType = 310;

    /// <summary>
    /// idParts0 to idParts3 map by position to id_parts_0 to id_parts_3, so callers must pass them
    /// in slot order.
    /// </summary>
    public static bool StartConnection(int idUnitGoods, int idParts0, int idParts1, int idParts2, int idParts3, System.Action func = null)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, true);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(idUnitGoods, idParts0, idParts1, idParts2, idParts3));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(int idUnitGoods, int idParts0, int idParts1, int idParts2, int idParts3)
    {
        // Capacity 6 only presizes the table for the five keys set below.
        IDictionary<string, object> d = new Dictionary<string, object>(6);

        d[ConnField.IdUnitGoods] = idUnitGoods;
        d[ConnField.IdParts0] = idParts0;
        d[ConnField.IdParts1] = idParts1;
        d[ConnField.IdParts2] = idParts2;
        d[ConnField.IdParts3] = idParts3;

        return d;
    }

    public class ConnField
    {
        public static string IdUnitGoods = "id_unit_goods";
        public static string IdParts0 = "id_parts_0";
        public static string IdParts1 = "id_parts_1";
        public static string IdParts2 = "id_parts_2";
        public static string IdParts3 = "id_parts_3";
    }
}
