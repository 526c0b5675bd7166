public enum TrackResultType
{
    /// <summary>
    /// Judgement quality rises with the value, from Bad at 0.
    /// </summary>
    Bad = 0, //ヘタクソ
    Good, //いいね
    Great, //すばらしい
    Excellent, //エクセレント
}
