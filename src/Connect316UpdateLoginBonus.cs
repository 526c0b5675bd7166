/// <summary>
/// Starts request type 316 without a payload: a ConnectionBase flagged true gets null send data,
/// and StartConnection's result is returned with the optional callback.
/// </summary>
public class Connect316UpdateLoginBonus
{
    public static int IntConnectionDataType = 316;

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
