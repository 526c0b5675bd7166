/**
 * @file TutorialFrameType.cs
 * チュートリアルでの使用タイミングを定義するファイル
 */
public enum TutorialFrameType
{
    /// <summary>
    /// None is zero, so an unset field means no tutorial frame.
    /// </summary>
    None = 0,
    InGameScore,        //点数表示
    ScoreGauge,         //スコアゲージ
    TensionGauge,       //テンションゲージ
    ResultScore,        //リザルト：スコア
    ResultCombo,        //リザルト：コンボ
    ResultRank,         //リザルト：ランク
    ResultAccessory,    //リザルト：アクセサリー
    ResultGoodsItem,    //リザルト：グッズアイテム
}
