using UnityEngine;

/// <summary>
/// チュートリアルの時の表示データ
/// </summary>
public class TutorialData
{
    /// <summary>
    /// メッセージ内容
    /// </summary>
    public string m_strMsg = string.Empty;

    /// <summary>
    /// 矩形の大きさ
    /// </summary>
    public Rect m_rectDialog = new Rect(0f, 0f, 0f, 0f);

    /// <summary>
    /// スプライト名
    /// </summary>
    public string m_strSpriteName = string.Empty;

    /// <summary>
    /// ボタン有効
    /// </summary>
    public bool m_blnIsBtnEnable;

    /// <summary>
    /// 枠組切り替え
    /// </summary>
    public TutorialFrameType m_enumFrameType;

    /// <summary>
    /// 状態切り替え
    /// </summary>
    public TutorialChangeState m_enumChangeState;

    /// <summary>
    /// 時間
    /// </summary>
    public float m_fltPlayTime;

    /// <summary>
    /// 音声インデックス
    /// </summary>
    public int m_intVoiceIndex;

    /// <summary>
    /// トラック名
    /// </summary>
    public string m_strTrackName = string.Empty;

    /// <summary>
    /// ゲーム中
    /// </summary>
    public bool m_blnPlayGame;

    /// <summary>
    /// 顔変化
    /// </summary>
    public int m_intFaceIndex;

    /// <summary>
    /// 背景表示
    /// </summary>
    public bool m_blnVisibleBG;
}
