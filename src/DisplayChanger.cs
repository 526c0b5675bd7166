/*
 * Static helpers that swap two screen GameObjects by sliding them horizontally, snapping with no
 * animation, or cross-fading two sprites. Two static flags are shared by all callers.
 * _blnIsChanging reports that an animated change is running (BlnChanging, IsChangeEnd).
 * _blnChangeStart is a gate: a waiting coroutine resets it to false and polls until SetChangeStart
 * is called. The IEnumerator methods must be run as coroutines, and the sliding change keeps the
 * screen locked until it ends.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 画面変更クラス
/// </summary>
public static class DisplayChanger
{
    private const float CHANGE_LENGTH               = 1280f;                                // 変更時に移動する長さ
    /// <summary>
    /// Frame counts scale with ContentData.FRAMERATE_RATIO; for instance a ratio of 2 would make
    /// the slide take 30 frames instead of 15.
    /// </summary>
    private static readonly int FRAME_COUNT         = (int)(15 * ContentData.FRAMERATE_RATIO);                   // 処理にかかるフレーム数
    private static readonly int FRAME_COUNT_CROSSALPHA         = (int)(20 * ContentData.FRAMERATE_RATIO);                   // 処理にかかるフレーム数

    private static bool _blnIsChanging              = false;                                // 画面変更中がを判別
    private static bool _blnChangeStart             = false;                                // 変更開始

    public static bool BlnChanging
    {
        get { return DisplayChanger._blnIsChanging; }
    }

    public static void SetChangeStart()
    {
        DisplayChanger._blnChangeStart = true;
    }

    /// <summary>
    /// オブジェクト切り替え
    /// </summary>
    /// <param name="nowObj">現在のオブジェクト</param>
    /// <param name="nextObj">次のオブジェクト</param>
    /// <param name="isNext">次に進む場合はtrue、戻る場合はfasle</param>
    /// <param name="isWait">変更開始を待つ場合はtrue</param>
    public static IEnumerator ObjectChange(GameObject nowObj, GameObject nextObj, bool isNext = true, bool isWait = false, System.Action act = null, float width = 0, bool isSE = false, bool isLock = true)
    {
        DisplayChanger._blnIsChanging = true;

        // A positive width overrides the default slide distance; zero or negative keeps 1280.
        float fltWidth      = CHANGE_LENGTH;
        if( width > 0)
        {
            fltWidth = width;
        }

        if (isLock == true)
        {
            // Input is locked with nowObj as the key, and the same key ends the lock after the
            // slide.
            ScreenLockAll.Begin(nowObj);
        }

        nowObj.SetActive(true);
        nextObj.SetActive(true);

        // NGUI子が無い場合があったので追加
        UIPanel[] pnlList               = nextObj.transform.GetComponentsInChildren<UIPanel>();
        BetterList<UILabel> lstLabel    = new BetterList<UILabel>();

        if (pnlList != null)
        {
            for (int pIdx = 0; pIdx < pnlList.Length; ++pIdx)
            {
                if (pnlList[pIdx].clipping == UIDrawCall.Clipping.SoftClip)
                {
                    // Labels under soft-clipped panels in nextObj are collected so the loop below
                    // can push their depth forward by 0.01 on every frame of the slide.
                    UILabel[] lblList = pnlList[pIdx].GetComponentsInChildren<UILabel>();
                    if (lblList != null)
                    {
                        for (int lIdx = 0; lIdx < lblList.Length; ++lIdx)
                        {
                            lstLabel.Add(lblList[lIdx]);
                        }
                    }
                }
            }
        }

        CustomAnchor[] ancList = nextObj.transform.GetComponentsInChildren<CustomAnchor>();
        if (ancList != null)
        {
            for (int aIdx = 0; aIdx < ancList.Length; ++aIdx)
            {
                // Anchors are refreshed after nextObj is activated and before it is placed, so
                // their layout is current when it slides in.
                ancList[aIdx].DoUpdate();
            }
        }

        nowObj.transform.localPosition  = Vector3.zero;
        float fltInterval;

        if (isNext == true)
        {
            nextObj.transform.localPosition = new Vector3(fltWidth, 0, 0);
            // Example with width 1280 and 15 frames: nextObj starts at +1280, both objects move by
            // about -85.33 per frame, and after 15 frames nextObj is near 0 and nowObj near -1280.
            fltInterval = fltWidth / FRAME_COUNT * -1;
        }
        else
        {
            nextObj.transform.localPosition = new Vector3(-1 * fltWidth, 0, 0);
            fltInterval = fltWidth / FRAME_COUNT;
        }

        // A forward slide always waits for SetChangeStart, and a backward one only when isWait is
        // set; resetting the flag first means an earlier SetChangeStart call does not count.
        if (isNext == true || isWait == true)
        {
            DisplayChanger._blnChangeStart  = false;

            while (!DisplayChanger._blnChangeStart)
            {
                yield return null;
            }
        }

        // スクロールSEを鳴らす
        if (isSE == true)
        {
            AudioClip audEnd = Resources.Load("SE/Scroll") as AudioClip;
            SoundManager.Instance.PlaySEOnlyOne(audEnd);
        }

        for (int idx = 0; idx < FRAME_COUNT; ++idx)
        {
            nowObj.transform.localPosition  += new Vector3(fltInterval, 0, 0);
            nextObj.transform.localPosition += new Vector3(fltInterval, 0, 0);

            // ラベルの深度を変更
            for (int lIdx = 0; lIdx < lstLabel.size; ++lIdx)
            {
                if (lstLabel[lIdx] != null)
                {
                    lstLabel[lIdx].transform.localPosition += new Vector3(0.0f, 0.0f, 0.01f);
                }
            }

            yield return null;
        }

        if (isLock == true)
        {
            ScreenLockAll.End(nowObj);
        }

        // The callback runs after the lock is released but while nowObj is still active.
        if (act != null)
        {
            act();
        }

        // _blnIsChanging is cleared only here, after the callback, so IsChangeEnd stays false for
        // the whole slide.
        nowObj.SetActive(false);
        DisplayChanger._blnIsChanging       = false;
    }

    /// <summary>
    /// アニメーション無しの遷移を行う（開始時のスタートを待つバージョン）
    /// </summary>
    /// <returns>The object change no animation wait.</returns>
    /// <param name="nowObj">Now object.</param>
    /// <param name="nextObj">Next object.</param>
    public static IEnumerator ObjectChangeNoAnimWait(GameObject nowObj, GameObject nextObj)
    {
        nowObj.SetActive(true);
        nextObj.SetActive(true);

        // nowObj is moved off-screen right away, but nextObj is placed only after the gate opens;
        // this method never sets _blnIsChanging.
        nowObj.transform.localPosition = new Vector3(CHANGE_LENGTH, 0, 0);

        DisplayChanger._blnChangeStart = false;
        while (!DisplayChanger._blnChangeStart)
        {
            yield return null;
        }

        nextObj.transform.localPosition = Vector3.zero;
        nowObj.SetActive(false);
    }

    /// <summary>
    /// アニメーション無しの遷移を行う
    /// </summary>
    /// <param name="nowObj">Now object.</param>
    /// <param name="nextObj">Next object.</param>
    public static void ObjectChangeNoAnim(GameObject nowObj, GameObject nextObj, bool isNext = true)
    {
        nowObj.SetActive(true);
        nextObj.SetActive(true);

        if (isNext == true)
        {
            nowObj.transform.localPosition = new Vector3(CHANGE_LENGTH * -1, 0, 0);
        }
        else
        {
            nowObj.transform.localPosition = new Vector3(CHANGE_LENGTH, 0, 0);
        }

        nextObj.transform.localPosition = Vector3.zero;
        nowObj.SetActive(false);
    }

    //画像の入れ替え後にフェードインで表示させる
    public static IEnumerator SpriteChangeCrossAlpha(UISprite nowObj, UISprite nextObj)
    {
		float fltAlpha = 1.0f;
        nextObj.alpha = 0;

        DisplayChanger._blnIsChanging = true;
        // Steps are 1/20 with 20 frames, so the loop ends with nextObj at 0.95 and the lines after
        // it snap both alphas to their final values.
        float fltInterval = fltAlpha / FRAME_COUNT_CROSSALPHA;

        for (int idx = 0; idx < FRAME_COUNT_CROSSALPHA; ++idx)
        {
            nowObj.alpha  = fltAlpha - (fltInterval * idx);
            nextObj.alpha = fltInterval * idx;

            yield return null;
        }

        nowObj.alpha  = 0;
        nextObj.alpha = fltAlpha;
        DisplayChanger._blnIsChanging = false;
    }

    public static void SpriteChangeDefault(UISprite nowObj, UISprite nextObj)
    {
        // Swaps instantly and leaves the _blnIsChanging flag untouched.
        nextObj.alpha = 1.0f;
        nowObj.alpha  = 0;
    }

    // 画面変更が終わったかどうか
    public static bool IsChangeEnd()
    {
        return !DisplayChanger._blnIsChanging;
    }
}
