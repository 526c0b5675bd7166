public enum TrackType
{
    /// <summary>
    /// Sync types are separate entries, not flags combined with the base types.
    /// </summary>
    None = 0,
    Default, //通常
    LongTap, //ロングタップ
    Slider, //スライダー
    Flick, //フリック
    SyncDefault, //同時押し（通常）
    SyncLongTap, //同時押し（ロングタップ）
}
