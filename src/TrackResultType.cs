public enum TrackResultType
{
    /// <summary>
    /// Judgement quality rises with the value, from Bad at 0.
    /// </summary>
    Bad = 0, //ヘタクソ
    Miss = Bad, //ミス（Badと同じ）
    Good, //いいね
    Great, //すばらしい
    Excellent, //エクセレント
}
