/*
 * Sends request type 305 with the result of one play: the mid and score integers, a support uid
 * string, and short counts, rank and flags. StartConnection forwards every argument unchanged to
 * SetSendDatas. The resulting dictionary becomes the send JSON, and useVerCheck picks the
 * ConnectionBase flag.
 */
using System.Collections.Generic;

public class Connect305UpdateScoreInfo
{
    public static int IntConnectionDataType = 305;

    /// <summary>
    /// Argument order must match SetSendDatas exactly. Several neighbouring parameters are shorts,
    /// so swapping two counts would still compile and send wrong values.
    /// </summary>
    public static bool StartConnection(
        int mid,
        short challengeLevel,
        short cid,
        short bad_count,
        short good_count,
        short great_count,
        short excellent_count,
        short combo_count,
        short rank,
        int score,
        short flag_full_combo,
        string uid_support,
        short is_friend,
        short flag_item,
        System.Action func = null,
        bool useVerCheck = true)
    {
        // ConnectionBaseを初期化
        ConnectionBase connectionbase = new ConnectionBase(IntConnectionDataType, useVerCheck);

        // 送信jsonを作成
        connectionbase.CreateAndSetSendJson(IntConnectionDataType, SetSendDatas(
            mid,
            challengeLevel,
            cid,
            bad_count,
            good_count,
            great_count,
            excellent_count,
            combo_count,
            rank,
            score,
            flag_full_combo,
            uid_support,
            is_friend,
            flag_item));

        // 接続を開始
        return connectionbase.StartConnection(func);
    }

    private static IDictionary<string, object> SetSendDatas(
        int mid,
        short challengeLevel,
        short cid,
        short bad_count,
        short good_count,
        short great_count,
        short excellent_count,
        short combo_count,
        short rank,
        int score,
        short flag_full_combo,
        string uid_support,
        short is_friend,
        short flag_item)
    {
        // Capacity 14 matches the fourteen keys written below, so the table never grows.
        IDictionary<string, object> d = new Dictionary<string, object>(14);

        // Each value is boxed with its parameter type, short or int, so the JSON serializer
        // receives those types.
        d[ConnField.Mid] = mid;
        d[ConnField.ChallengeLevel] = challengeLevel;
        d[ConnField.Cid] = cid;
        // The key field is named BadCound, but its value is "bad_count", which matches the
        // parameter.
        d[ConnField.BadCound] = bad_count;
        d[ConnField.GoodCount] = good_count;
        d[ConnField.GreatCount] = great_count;
        d[ConnField.ExcellentCount] = excellent_count;
        d[ConnField.ComboCount] = combo_count;
        d[ConnField.Rank] = rank;
        d[ConnField.Score] = score;
        d[ConnField.FlagFullCombo] = flag_full_combo;
        // A null uid_support is stored as a null value under its key and is not skipped.
        d[ConnField.UidSupport] = uid_support;
        d[ConnField.IsFriend] = is_friend;
        d[ConnField.FlagItem] = flag_item;

        return d;
    }

    public class ConnField
    {
        public static string Mid = "mid";
        public static string ChallengeLevel = "challenge_level";
        public static string Cid = "cid";
        public static string BadCound = "bad_count";
        public static string GoodCount = "good_count";
        public static string GreatCount = "great_count";
        public static string ExcellentCount = "excellent_count";
        public static string ComboCount = "combo_count";
        public static string Rank = "rank";
        public static string Score = "score";
        public static string FlagFullCombo = "flag_full_combo";
        public static string UidSupport = "uid_support";
        public static string IsFriend = "is_friend";
        public static string FlagItem = "flag_item";
    }
}
