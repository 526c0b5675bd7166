/*
 * Sends request type 304 with chapter, selection and flag_status integers. Unlike most request
 * classes, it lets the caller choose the ConnectionBase flag.
 */
using System.Collections.Generic;

public class Connect304UpdateStoryStatus
{
    public static int IntConnectionDataType = 304;

    /// <summary>
    /// useVerCheck defaults to true, matching the fixed true of the other request classes; passing
    /// false changes only the second ConnectionBase constructor argument.
    /// </summary>
    public static bool StartConnection(int chapter, int selection, int flagStatus, System.Action func = null, bool useVerCheck = true)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, useVerCheck);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(chapter, selection, flagStatus));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(int chapter, int selection, int flagStatus)
    {
        // Capacity 4 is only an initial size for the three keys set below.
        IDictionary<string, object> d = new Dictionary<string, object>(4);

        d[ConnField.Chapter] = chapter;
        d[ConnField.Selection] = selection;
        d[ConnField.FlagStatus] = flagStatus;

        return d;
    }

    public class ConnField
    {
        public static string Chapter = "chapter";
        public static string Selection = "selection";
        public static string FlagStatus = "flag_status";
    }
}
