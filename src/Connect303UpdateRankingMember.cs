/*
 * Sends request type 303 with two integers under "no_ranking" and "select_cid_ranking".
 * StartConnection builds that dictionary, sets it as the send JSON on a ConnectionBase flagged
 * true, and returns the result of starting the connection.
 */
using System.Collections.Generic;

public class Connect303UpdateRankingMember
{
    public static int IntConnectionDataType = 303;

    public static bool StartConnection(int noRanking, int selectCidRanking, System.Action func = null)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, true);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(noRanking, selectCidRanking));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(int noRanking, int selectCidRanking)
    {
        // The 3 only presizes the dictionary; two keys go in.
        IDictionary<string, object> d = new Dictionary<string, object>(3);

        d[ConnField.NoRanking] = noRanking;
        d[ConnField.SelectCidRanking] = selectCidRanking;

        return d;
    }

    public class ConnField
    {
        public static string NoRanking = "no_ranking";
        public static string SelectCidRanking = "select_cid_ranking";
    }
}
