/// <summary>
/// Starts request type 101 with no payload: builds a ConnectionBase with the flag true, passes null
/// as send data, and returns StartConnection's result.
/// </summary>
public class Connect101ExistLogin
{
    public static int IntConnectionDataType = 101;

    public static bool StartConnection(System.Action func = null)
    {
        //ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, true);

        //送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, null);

        //接続を開始
        return connectionbase.StartConnection(func);
    }
}
