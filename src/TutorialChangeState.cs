/**
 * @file TutorialChangeState.cs
 * @brief チェンジタイミングの判定番号を保持したファイル
 */

public enum TutorialChangeState
{
    /// <summary>
    /// None is zero, so an unset field reads as no change-timing.
    /// </summary>
    None = 0,
    Play,                  //プレイ時の出力
    Result,                //リザルト時の出力
    RecommendAndNameChange,//おすすめアイテム
    Recommend,             //アイテム変更時
    NameChange,            //コスチューム、グッズ名称変更時
    End,                   //エンド
}
