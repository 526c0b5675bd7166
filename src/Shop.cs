/*
 * Drives the gacha shop screen. It builds one crystal button per ContentData.GATYA_SELECT_LIST
 * entry, checks the player's crystal or heart balance and confirms the spend. It then waits on the
 * entry API, lowers a curtain, shows the present page and calls the drawing API to learn the won
 * costume. changePage swaps the four page roots under this object and leaves the outgoing and
 * incoming roots active for DisplayChanger. A timed ribbon-matching minigame path counts correct
 * answers into _intAnswerCount, which the drawing request sends. Coroutines share _customSelect
 * and the _blnAPIEnd, _blnGameStop and _blnGameEnd flags, so a crystal must be chosen first and
 * connections must run one at a time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Shop : MonoBehaviour
{
    /// <summary>
    /// Values start at 1, so the zero default that _customNowPage holds before the first changePage
    /// matches no page.
    /// </summary>
    private enum PAGE_TYPE
    {
        SELECT = 1,
        MINIGAME,
        PRESENTGET,
        PRESENTOPEN
    }

    private const    string   ROOT_NAME_SELECT       = "RootSelect";
    private const    string   ROOT_NAME_MINIGAME     = "RootMinigame";
    private const    string   ROOT_NAME_PRESENTGET   = "RootPresentGet";
    private const    string   ROOT_NAME_PRESENTOPEN  = "RootPresentOpen";
    private const    string   ROOT_NAME_EFFECT       = "RootReraEffect";

    /// <summary>
    /// Header page id passed to SetHeader whenever the select page is shown.
    /// </summary>
    private const    int     PAGE_ID             = 5;

    /// <summary>
    /// Highest frame kind passed to the ribbon icons; resetRibbon caps its score-based kind to this
    /// value.
    /// </summary>
    private const    int     FRAME_KIND_COUNT    = 6;

    private const    string   PREFAB_SELECTCRYSTAL    = "Prefabs/Shop/SelectCrystal";
    private const    string   PREFAB_CHARARIBBON      = "Prefabs/Shop/MiniGameChara";

    private const    string   PREFAB_ITEMGETANIM      = "Prefabs/Shop/ItemGetAnimation";
    private const    string   PREFAB_ITEMGETCHARSHOW  = "Prefabs/Shop/ItemGetShowAnimation";

    private GameObject  _gobjSelect       = null;
    private GameObject  _gobjMinigame     = null;
    private GameObject  _gobjPresentGet   = null;
    private GameObject  _gobjPresentOpen  = null;
    private GameObject  _gobjReraEffect   = null;

    /// <summary>
    /// Page last passed to changePage; doBack only leaves the scene while this is SELECT.
    /// </summary>
    private PAGE_TYPE   _customNowPage;

    /// <summary>
    /// One-based image index of the correct ribbon for the current round, picked by resetRibbon and
    /// compared with the tapped icon's index in checkAnswer.
    /// </summary>
    private int         _intAnswerRibbon  = -1;
    /// <summary>
    /// Correct answers in the current minigame, reset in startMinigame and sent with the drawing
    /// request in getCostume.
    /// </summary>
    private int         _intAnswerCount   = 0;

    /// <summary>
    /// Crystal the player last tapped; every connection, the rare effect choice and the frame kind
    /// read its CustomSelect data, so it must be set before any draw starts.
    /// </summary>
    private ShopSelectCrystal   _customSelect = null;

    /// <summary>
    /// While true, the timer in startMinigame does not advance; it stays true across the curtain
    /// and the countdown.
    /// </summary>
    private bool        _blnGameStop      = true;
    /// <summary>
    /// Set when the minigame time runs out so that clickRibbon ignores further taps.
    /// </summary>
    private bool        _blnGameEnd       = false;

    /// <summary>
    /// Polled by both connection waits and set by their callbacks; since it is shared, only one
    /// connection may be pending at a time.
    /// </summary>
    private bool        _blnAPIEnd        = false;

    //ミニゲームで利用するリボンの画像枚数
    private int         _intImageNum      = 0;

    /// <summary>ミニゲームで利用するSE音（成功）</summary>
    private AudioClip   _audSuccess       = null;
    /// <summary>ミニゲームで利用するSE音（失敗）</summary>
    private AudioClip   _audFailed        = null;

    /// <summary>
    /// Result BGM requested in setBGM and played by execBGM once the drawing API returns; emptied
    /// if loading fails.
    /// </summary>
    private TResourceAutoPtr<AssetBundleResourceObject> _BGMResult = new TResourceAutoPtr<AssetBundleResourceObject>();

    // ガチャレート
    private TResourceAutoPtr<AssetBundleResourceObject> _resGatyaRateAtlas   = new TResourceAutoPtr<AssetBundleResourceObject>();
    /// <summary>
    /// Atlas handles filled by readAtlas and released in OnDestroy.
    /// </summary>
    private TResourceAutoPtr<AssetBundleResourceObject> _resCharaAtlas       = new TResourceAutoPtr<AssetBundleResourceObject>();
    private TResourceAutoPtr<AssetBundleResourceObject> _resLargeCharaAtlas  = new TResourceAutoPtr<AssetBundleResourceObject>();
    private TResourceAutoPtr<AssetBundleResourceObject> _resResultAtlas      = new TResourceAutoPtr<AssetBundleResourceObject>();

    void Start()
    {
        // Each root must exist as a direct child of this object; a missing one stops Start here
        // before any page is shown.
        _gobjSelect       = transform.FindChild(ROOT_NAME_SELECT).gameObject;
        _gobjMinigame     = transform.FindChild(ROOT_NAME_MINIGAME).gameObject;
        _gobjPresentGet   = transform.FindChild(ROOT_NAME_PRESENTGET).gameObject;
        _gobjPresentOpen  = transform.FindChild(ROOT_NAME_PRESENTOPEN).gameObject;
        _gobjReraEffect   = transform.FindChild(ROOT_NAME_EFFECT).gameObject;

        // _customNowPage still holds its zero default, so only the select root ends up active.
        dispSelect();

        setSelectCrystal();

        // Once the scene fade finishes, the shop tutorial starts if TutorialCheckAndGo reports it
        // is due.
        MenuSceneFadeManager.Instance.SetFadeEndAction(
            () =>
            {
                if (TutorialUtility.TutorialCheckAndGo(PlayerPrefsWrapper.EnumTutorial.SHOP))
                {
                    return;
                }
            });

        // The header back button routes to doBack, which only leaves the scene from the select
        // page.
        MenuStatusSetting.CustomGetSceneChanger.SetBack(new EventDelegate(doBack));

        // Requests the result BGM now so that execBGM can play it later without starting a load.
        setBGM();

        //atlasはここで読む
        readAtlas();
    }

#region Datail

    /// <summary>
    /// Each disp method switches the page; all except dispMinigame also tell the fade manager that
    /// page setup has ended.
    /// </summary>
    private void dispSelect()
    {
        changePage(PAGE_TYPE.SELECT);
        MenuSceneFadeManager.Instance.SetCallbackEnd();
    }

    private void dispMinigame()
    {
        changePage(PAGE_TYPE.MINIGAME);
    }

    private void dispPresentGet()
    {
        changePage(PAGE_TYPE.PRESENTGET);
        MenuSceneFadeManager.Instance.SetCallbackEnd();
    }

    private void dispPresentOpen()
    {
        changePage(PAGE_TYPE.PRESENTOPEN);
        MenuSceneFadeManager.Instance.SetCallbackEnd();
    }

#endregion

#region Button

    // Present画面操作
    public void ClickPresent()
    {
        // FadeOutAfterIn fades through white, and its callback builds the present-open page.
        MenuSceneFadeManager.Instance.FadeOutAfterIn(
            () =>
            {
                dispPresentOpenFromAnim();
            }, MenuSceneFadeManager.FADE_COLOR.WHITE, MenuSceneFadeManager.FADE_TYPE.ALLALPHA);
    }

    //Shop画面へ
    public void ClickShop()
    {
        // The fade callback returns to the select page, while the shop BGM is switched right after
        // the fade is requested rather than in the callback.
        MenuSceneFadeManager.Instance.FadePageChange(
            () =>
            {
                dispSelectFromAnim();
            });
        MenuStatusSetting.CustomGetSceneChanger.ExecBGM(SceneChanger.PAGE_KIND.SHOP);
    }

    public void ClickGatyaRate()
    {
        // Opens the rate description page outside the app.
        Application.OpenURL(AppConstant.URL_GATYA_RATE_DESCRIPTION);
    }

    private void doBack()
    {
        // Back has no effect on the other pages, so the player cannot leave in the middle of a
        // draw.
        if (_customNowPage == PAGE_TYPE.SELECT)
        {
            MenuStatusSetting.CustomGetSceneChanger.ChangeScene0();
        }
    }
#endregion

    /// <summary>
    /// Runs from the confirm dialog's OK and starts the draw without the minigame.
    /// </summary>
    private void setMinigameObject()
    {
        StartCoroutine(startNoMinigame());
    }

    /// <summary>
    /// Counts down the minigame time and updates the label and gauge each frame. The timer only
    /// advances while _blnGameStop is false, so time spent behind the curtain and in the countdown
    /// is not charged.
    /// </summary>
    private IEnumerator startMinigame(float time)
    {
        float   fltTimer    = 0;

        _intAnswerCount     = 0;
        _blnGameEnd         = false;

        // Looked up once; the minigame root must contain both children.
        UILabel     lblTime = _gobjMinigame.transform.FindChild("LblTime").GetComponent<UILabel>();
        UISprite    sprGauge= _gobjMinigame.transform.FindChild("RootGauge/SprGaugeFore").GetComponent<UISprite>();

        // Uses <=, so the loop runs until the timer passes the limit, not just until it reaches
        // it.
        while (fltTimer <= time)
        {
            if(_blnGameStop==false)
            {
                fltTimer    += Time.deltaTime;

                // Example: time 10 and fltTimer 2.345 give Ceil(765.5)/100 = 7.66, shown as
                // "7.66", and the gauge gets a fill of 1 - 0.2345 = 0.7655.
                float   fltRestTime = Mathf.Ceil(100 * (time-fltTimer)) / 100;
                // The last frame can overshoot the limit, so the remaining time is clamped to zero
                // instead of showing a negative value.
                if(fltRestTime < 0)
                {
                    fltRestTime = 0;
                }
                lblTime.text = fltRestTime.ToString("#0.00");
                sprGauge.fillAmount = 1- (fltTimer/time);
                sprGauge.Update();
            }

            yield return null;
        }

        lblTime.text= "0";
        // From here clickRibbon drops taps, and after a half-second pause the present flow starts.
        _blnGameEnd = true;
        yield return new WaitForSeconds(0.5f);

        dispMinigameEnd();
    }

    private void setSelectCrystal()
    {
        // Creates one crystal object per list entry; addSelectCrystalObject skips entries whose
        // slot path is missing.
        for (int idx = 0; idx < ContentData.GATYA_SELECT_LIST.Length; idx++)
        {
            ContentData.GATYA_SELECT customSelect = ContentData.GATYA_SELECT_LIST[idx];
            addSelectCrystalObject(customSelect);
        }

        MenuSceneFadeManager.Instance.SetCallbackEnd();
    }

    /// <summary>
    /// Checks the balance for the chosen cost type, then asks for confirmation before anything is
    /// spent; only the dialog's OK starts the draw.
    /// </summary>
    private void clickCrystal(ShopSelectCrystal customSelect)
    {
        _customSelect = customSelect;

        //選択したものがクリスタルだった場合かつ、必要数に足りていなかった場合
        //エラーを吐かずにDialogを開く
        if ("Crystal".Equals(_customSelect.CustomSelect.USE_TYPE))
        {
            // A crystal shortfall opens the purchase dialog, whose callback refreshes the status
            // display.
            if (DataManager.GetUserStatusData().PossessionCrystalSum < _customSelect.CustomSelect.USE_NUM)
            {
                DialogUtil.OpenDialogCrystalBuy(MenuStatusSetting.SetStatusValue);
                return;
            }
        }

        //ハートも同じ
        if ("Heart".Equals(_customSelect.CustomSelect.USE_TYPE))
        {
            // A heart shortfall only shows an error dialog; other cost types skip both balance
            // checks.
            if (DataManager.GetUserStatusData().Possession_smile< _customSelect.CustomSelect.USE_NUM)
            {
                DialogUtil.OpenDefaultDialogError("確認","スマイルハートが足りません。");
                return;
            }
        }

        //OKボタンについている部分
        string title= _customSelect.CustomSelect.USE_TYPE_NAME + "使用確認";
        // The message states how many items will be used and asks the player to proceed.
        string message= "\n" +
                        _customSelect.CustomSelect.USE_NUM+"個使用します。\nよろしいですか？";
        DialogUtil.OpenDefaultDialogConfirm(title,
                                            message,
                                            () =>
                                            {
                                                setMinigameObject();
                                            });
    }

    private void clickRibbon(MiniGameChara customIcon)
    {
        // Taps after time runs out are ignored.
        if(_blnGameEnd)
        {
            return;
        }
        StartCoroutine(checkAnswer(customIcon.IntIndex));
    }

    /// <summary>
    /// Scores one tap. A matching index raises the count and plays the success sound, while a miss
    /// only plays the failure sound, so the count never drops. After 0.2 seconds a new animated
    /// round is dealt.
    /// </summary>
    private IEnumerator checkAnswer(int select)
    {
        // The lock is taken before the sound and the new round; mainSpriteChange, started from
        // resetRibbon, ends it.
        ScreenLockAll.Begin(gameObject);

        if (_intAnswerRibbon == select)
        {
            _intAnswerCount++;
            SoundManager.Instance.PlaySEOnlyOne( _audSuccess );
        }
        else
        {
            SoundManager.Instance.PlaySEOnlyOne( _audFailed );
        }

        yield return new WaitForSeconds( 0.2f );

        resetRibbon();
    }

    /// <summary>
    /// Redraws the score, then deals a new round: the correct ribbon goes in one random slot of the
    /// three icons, and the other two slots get distinct wrong images.
    /// </summary>
    private    void    resetRibbon(bool isAnim=true)
    {
        UISprite   sprCount = _gobjMinigame.transform.FindChild("SprCount").GetComponent<UISprite>();
        UISprite   sprTenCount = _gobjMinigame.transform.FindChild("SprTenCount").GetComponent<UISprite>();

        // Two-digit score display: 12 correct gives units "Number2" and tens "Number1", and below
        // 10 the tens sprite name is blank.
        sprCount.spriteName = "Number" + (_intAnswerCount % 10).ToString();
        string  strTenCount = string.Empty;
        if (_intAnswerCount > 9)
        {
            strTenCount = "Number" + (_intAnswerCount / 10).ToString();
        }
        sprTenCount.spriteName = strTenCount;

        // The frame kind grows with the score: 3 correct gives kind 4, while 12 correct would give
        // 13 and is capped to 6. Gold selections always use 6.
        int intCrystalKind= _intAnswerCount + 1;
        if (_customSelect.CustomSelect.FLG_GOLD || intCrystalKind > FRAME_KIND_COUNT)
        {
            intCrystalKind= FRAME_KIND_COUNT;
        }

        Transform   tran = _gobjMinigame.transform.FindChild("GrdSelect");
        MiniGameChara[] icons= tran.GetComponentsInChildren<MiniGameChara>();

        // Next(n)+1 yields 1 to _intImageNum, which matches the one-based sprite names used by
        // mainSpriteChange.
        _intAnswerRibbon = new System.Random().Next(_intImageNum) + 1;

		// Slot 0 to 2 that receives the correct answer.
		int idxPos = new System.Random().Next(3);
        List<int>    outputCheck = new List<int>();
        int idxToRand = 1;

        int idx= 0;
        // Repeats until all three slots are filled; a wrong slot is only filled, and idx advanced,
        // when the draw is neither already used nor the answer.
        while(outputCheck.Count < 3)
        {
            if(idxPos == idx)
            {
                icons[idx].ImageChangeCurtain(_intAnswerRibbon, isAnim, intCrystalKind);
                outputCheck.Add(_intAnswerRibbon);
                ++idx;
            }
            else
            {
                // 被らないように
                int idAnswer = new System.Random().Next(_intImageNum + new System.Random().Next(100 * idxToRand) ) % _intImageNum + 1;   // 1 〜 画像数
                // The inner draw is taken modulo _intImageNum plus 1, so it stays between 1 and
                // the image count; idxToRand widens the inner range after each try.
                if (!outputCheck.Contains(idAnswer) && (idAnswer != _intAnswerRibbon))
                {
                    icons[idx].ImageChangeCurtain(idAnswer, isAnim, intCrystalKind);
                    outputCheck.Add(idAnswer);
                    ++idx;
                }
                ++idxToRand;
            }
        }
        // Swaps the large answer image; this coroutine also ends the screen lock.
        StartCoroutine(mainSpriteChange(isAnim));
    }

    /// <summary>
    /// Squashes the answer image vertically, swaps its sprite, then stretches it back. With
    /// FRAMERATE_RATIO 2, FRAME is 10 and the step is 0.1; each loop runs 11 times, so y falls by
    /// 1.1 and then rises by 1.1, ending where it started.
    /// </summary>
    private IEnumerator mainSpriteChange(bool isAnim)
    {
        Transform   tranImage   = _gobjMinigame.transform.FindChild("RootMain/SprAnswer");
        int         FRAME = (int)(5 * ContentData.FRAMERATE_RATIO);

        ScreenLockAll.Begin(gameObject);

        float       fltInterval = 1.0f / FRAME;
        if (isAnim)
        {
            for (int fIdx = 0; fIdx < FRAME + 1; fIdx++)
            {
                tranImage.localScale -= new Vector3(0, fltInterval, 0);
                yield return null;
            }
        }

        // Sprite names are two-digit indexes, so answer 7 becomes "07".
        tranImage.GetComponent<UISprite>().spriteName = _intAnswerRibbon.ToString("00");

        if (isAnim)
        {
            for (int fIdx = 0; fIdx < FRAME + 1; fIdx++)
            {
                tranImage.localScale += new Vector3(0, fltInterval, 0);
                yield return null;
            }
        }
        // With isAnim false, the sprite is swapped and the lock released without waiting any
        // frames.
        ScreenLockAll.End(gameObject);
    }

#region Util

    private void addSelectCrystalObject(ContentData.GATYA_SELECT select)
    {
        // The slot path is built from the entry's POSITION and USE_TYPE; an entry with no matching
        // slot creates nothing.
        Transform tran = transform.FindChild("RootSelect/Root" + select.POSITION + "/Root" + select.USE_TYPE);
        if (tran == null)
        {
            return;
        }

        // Parented with scale one and position zero so the prefab sits exactly on its slot.
        GameObject  gobj    = Instantiate(Resources.Load(PREFAB_SELECTCRYSTAL)) as GameObject;
        gobj.transform.parent = tran;
        gobj.transform.localScale = Vector3.one;
        gobj.transform.localPosition = Vector3.zero;

        ShopSelectCrystal customSelect = gobj.transform.GetComponent<ShopSelectCrystal>();

        // The lambda captures this instance, so each button passes its own crystal to
        // clickCrystal.
        EventDelegate eventClick = new EventDelegate(() => { clickCrystal(customSelect); });
        customSelect.SetData(select, eventClick);
    }

    /// <summary>
    /// Creates three ribbon icons with indexes 1 to 3, then repositions the grid one frame after
    /// they are created.
    /// </summary>
    private IEnumerator addRibbon(Transform grid)
    {
        for (int idx = 0; idx < 3; ++idx)
        {
            addRibbonbject(grid, idx);
        }

        yield return null;
        grid.GetComponent<UIGrid>().Reposition();
    }

    private void addRibbonbject(Transform grid, int idx)
    {
        GameObject  gobj    = Instantiate(Resources.Load(PREFAB_CHARARIBBON)) as GameObject;
        gobj.transform.parent = grid;
        gobj.transform.localScale = Vector3.one;

        MiniGameChara customIcon = gobj.transform.GetComponent<MiniGameChara>();

        EventDelegate eventClick = new EventDelegate(() => { clickRibbon(customIcon); });
        // Icon indexes are one-based to match the compared answer values.
        customIcon.SetData(idx + 1, eventClick);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays the same while the loop
    /// walks the children.
    /// </summary>
    private IEnumerator gridClear(Transform grid)
    {
        for (int idx = 0; idx < grid.childCount; idx++)
        {
            GameObject  gobj    = grid.GetChild(idx).gameObject;
            gobj.SetActive(false);
            Destroy(gobj);
        }
        yield return null;
    }

#endregion

#region MiniGame

    /// <summary>
    /// Minigame start: makes the same entry connection and checks as startNoMinigame, then runs the
    /// curtain, status refresh, sound loading, ribbon grid, paused timer and countdown in that
    /// order.
    /// </summary>
    private IEnumerator startCountdown()
    {
        //give gatya item
        _blnAPIEnd = false;
        // The callback only sets the flag; the loop below polls it once per frame.
        Connect315UpdateGatyaEntry.StartConnection(_customSelect.CustomSelect.ID,()=>{_blnAPIEnd = true;});

        //wait callback
        while(_blnAPIEnd==false)
        {
            yield return null;
        }

        //check api error
        if(ConnectErrorCheckUtility.Check315Error()==false)
        {
            // On an entry API error the flow stops before the curtain drops or the page changes.
            yield break;
        }


        //API成功していたらKPIイベント送信
        AppConstant.SendKpiEvent(AppConstant.GetGatyaEventID(_customSelect.CustomSelect.ID));

        // Holds the timer started below until the countdown and the curtain have finished.
        _blnGameStop = true;

        yield return StartCoroutine(curtainChange(true));

        MenuStatusSetting.SetStatusValue();

        _audSuccess     = Resources.Load("SE/GatyaSuccess") as AudioClip;
        _audFailed      = Resources.Load("SE/GatyaFailed") as AudioClip;

        dispMinigame();
        DisplayChanger.ObjectChangeNoAnim(_gobjSelect, _gobjMinigame, true);

        Transform   tranGrid    = _gobjMinigame.transform.FindChild("GrdSelect");
        // Ribbon icons are created only once and reused in later rounds.
        if(tranGrid.childCount == 0)
        {
            StartCoroutine(addRibbon(tranGrid));
        }

        // The timer starts here but stays paused by _blnGameStop.
        StartCoroutine(startMinigame(_customSelect.CustomSelect.SECOND));

        yield return StartCoroutine(_UpdateCountDown());

        // The image count is the number of sprites in the large chara atlas that readAtlas
        // assigned to SprAnswer; resetRibbon draws answers from 1 to this count.
        _intImageNum = _gobjMinigame.transform.FindChild("RootMain/SprAnswer").GetComponent<UISprite>().atlas.spriteList.Count;

        // The first round is dealt without animation while the curtain is still down.
        resetRibbon(false);

        yield return new WaitForSeconds(0.2f);

        yield return StartCoroutine(curtainChange(false));

        // Clearing the flag lets the timer start counting.
        _blnGameStop = false;
    }
#endregion

#region Present

    /// <summary>
    /// Draw without the minigame. It waits for the entry API, stops on an error and sends the KPI
    /// event. It then lowers the curtain, refreshes the status, shows the present page and starts
    /// getCostume without waiting for it.
    /// </summary>
    private IEnumerator startNoMinigame()
    {
        //give gatya item
        _blnAPIEnd = false;
        Connect315UpdateGatyaEntry.StartConnection(_customSelect.CustomSelect.ID,()=>{_blnAPIEnd = true;});

        //wait callback
        while(_blnAPIEnd==false)
        {
            yield return null;
        }

        //check api error
        if(ConnectErrorCheckUtility.Check315Error()==false)
        {
            yield break;
        }
        //API成功していたらKPIイベント送信
        AppConstant.SendKpiEvent(AppConstant.GetGatyaEventID(_customSelect.CustomSelect.ID));

        _blnGameStop = true;

        //以下のDisPlay
        yield return StartCoroutine(curtainChange(true));
        MenuStatusSetting.SetStatusValue();
        dispPresentGet();
        DisplayChanger.ObjectChangeNoAnim(_gobjSelect, _gobjPresentGet, true);

        // getCostume raises the curtain after the drawing API returns; the count it sends is
        // whatever the last minigame left, or zero.
        StartCoroutine(getCostume());

        _blnGameStop = false;

    }

    /// <summary>
    /// Plays 3, 2, 1 and go on the countdown object, each step waiting for its ring and rotation to
    /// finish. If the ring or sprite child is missing, the object is hidden and the countdown is
    /// skipped.
    /// </summary>
    private IEnumerator _UpdateCountDown()
    {
        var gobjCountDown = transform.FindChild("RootCurtain/RootCountDown").gameObject;
        gobjCountDown.SetActive(true);

        const float defaultScale = 5.0f;
        float max = defaultScale;
        // rate is the per-frame shrink step that each number step applies to the ring.
        float rate = GameParam.GetRate(defaultScale, 0.4f);

        // 回転するアニメーション
        var animTran = gobjCountDown.transform.FindChild("AnimRoot");
        // 縮小するアニメーション
        var ringTran = gobjCountDown.transform.FindChild("SprCountdownRing");
        if (ringTran == null)
        {
            gobjCountDown.SetActive(false);
            yield break;
        }

        var sprite = DialogUtil.GetSelectComponent<UISprite>(animTran.gameObject, "Sprite");
        if (sprite == null)
        {
            gobjCountDown.SetActive(false);
            yield break;
        }

        // Vector3 is a struct, so each number step receives its own copy and its ring shrinks from
        // 5 again.
        var scale = Vector3.one * max;
        sprite.transform.localScale = Vector3.one;
        sprite.width = 187;
        sprite.height = 213;

        // 3
        sprite.spriteName = "countdown_3";
        yield return StartCoroutine(_UpdateCountDownNumberSprite(sprite, animTran, ringTran, rate, scale));

        // 2
        sprite.spriteName = "countdown_2";
        yield return StartCoroutine(_UpdateCountDownNumberSprite(sprite, animTran, ringTran, rate, scale));

        // 1
        sprite.spriteName = "countdown_1";
        yield return StartCoroutine(_UpdateCountDownNumberSprite(sprite, animTran, ringTran, rate, scale));

        // go
        sprite.width = 438;
        sprite.height = 220;
        sprite.spriteName = "countdown_go";
        yield return StartCoroutine(_UpdateCountDownNumberSprite(sprite, animTran, ringTran, rate, scale, true));

        gobjCountDown.SetActive(false);
    }

    /// <summary>
    /// Restarts the rotation, shows the ring after half a second and shrinks it by rate each frame
    /// until its x scale drops below 0.2, then hides it. Digit steps then wait for the rotation to
    /// stop; the go step enlarges the text once the rotation ends.
    /// </summary>
    private IEnumerator _UpdateCountDownNumberSprite(UISprite sprite, Transform animTran, Transform ringTran, float rate,
        Vector3 scale,bool go=false)
    {
        if (sprite == null || animTran == null || ringTran == null)
        {
            yield break;
        }

        // アニメーション再生
        animTran.animation["RotationAnim"].time = 0;
        animTran.animation.Play("RotationAnim");

        // 回転が終わった時ゲージが減っているように
        yield return new WaitForSeconds(0.5f);

        ringTran.gameObject.SetActive(true);

        if (go == true)
        {
            const int scaleSpeedUp = 5;
            const float goAddScale = 0.15f;

            Vector3 vec = Vector3.one;
            bool scaleEnd = false;
            float goRate = GameParam.GetRate(scaleSpeedUp, goAddScale);

            while (true)
            {
                // 縮小
                if (scaleEnd == false)
                {
                    scale.x -= rate;
                    scale.y -= rate;
                    scale.z -= rate;
                    // 無くなったら
                    if (scale.x < 0.2f)
                    {
                        // Once the ring is hidden it stops shrinking, while the text may still be
                        // growing.
                        scaleEnd = true;
                        ringTran.gameObject.SetActive(false);
                    }
                    else
                    {
                        ringTran.localScale = scale;
                    }
                }

                // 回転のほうが先に消える
                if (animTran.animation.IsPlaying("RotationAnim") == true)
                {
                    // While the rotation plays, only the ring shrinks.
                    yield return null;
                }
                else
                {
                    // 文字を拡大していく
                    if (vec.x > scaleSpeedUp)
                    {
                        // The go step ends once the text's x scale passes scaleSpeedUp, which is
                        // 5.
                        break;  // 終わり
                    }
                    else
                    {
                        vec.x += goRate;
                        vec.y += goRate;
                        sprite.transform.localScale = vec;
                        yield return null;
                    }
                }
            }
        }
        else
        {
            while (true)
            {
                // 縮小
                scale.x -= rate;
                scale.y -= rate;
                scale.z -= rate;
                // 無くなったら
                if (scale.x < 0.2f)
                {
                    break;  // 終わり
                }
                else
                {
                    ringTran.localScale = scale;
                    yield return null;
                }
            }
            ringTran.gameObject.SetActive(false);

            // Digit steps return only after the rotation clip stops.
            while (animTran.animation.IsPlaying("RotationAnim") == true)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// After the timer ends, lowers the curtain, switches from the minigame to the present-get page
    /// and starts getCostume.
    /// </summary>
    private IEnumerator miniGameEnd()
    {
        yield return StartCoroutine(curtainChange(true));
        dispPresentGetFromAnim();

        StartCoroutine(getCostume());
    }

    /// <summary>
    /// Sends the drawing request with the selection id and the correct-answer count, then waits for
    /// its callback. If a live costume exists, it sends its KPI event and shows its box image. It
    /// then switches to the result BGM and raises the curtain after half a second.
    /// </summary>
    private IEnumerator getCostume()
    {
        _blnAPIEnd     = false;
        // Reuses the shared _blnAPIEnd flag; the entry connection has already completed when this
        // runs.
        Connect311UpdateGatyaDrawing.StartConnection(_customSelect.CustomSelect.ID, _intAnswerCount,()=>{_blnAPIEnd = true;});

        while (_blnAPIEnd==false)
        {
            yield return null;
        }

        MasterCostumeData customCostume = DataManager.GetUserItemData().GetLiveCostume();
        // Without a live costume, the box sprite keeps its previous image.
        if (customCostume != null)
        {
            //獲得した衣装情報を送信
            AppConstant.SendKpiEvent(AppConstant.GetItemEventID(customCostume));

            UISprite    sprPresent  = _gobjPresentGet.transform.FindChild("SprPresent").GetComponent<UISprite>();
            sprPresent.spriteName = customCostume.BoxImage;
        }

        execBGM();

        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(curtainChange(false));
    }

    /// <summary>
    /// Lowering activates the curtain and takes the screen lock, and raising releases both, so the
    /// lock spans from one down call to the next up call. The back sprite is shown only after the
    /// down clip finishes and hidden before the up clip plays.
    /// </summary>
    private IEnumerator curtainChange(bool isDown)
    {
        GameObject  gobjCurtain = transform.FindChild("RootCurtain").gameObject;

        if (isDown == true)
        {
            gobjCurtain.SetActive(true);
            ScreenLockAll.Begin(this.gameObject);
        }
        else
        {
            gobjCurtain.transform.FindChild("SprCurtainBack").gameObject.SetActive(false);
        }

        string  strAnim = string.Empty;
        if (isDown == true)
        {
            strAnim = "CurtainDown";
        }
        else
        {
            strAnim = "CurtainUp";
        }

        gobjCurtain.animation.Play(strAnim);

        // Waits one frame at a time until the clip finishes.
        while (gobjCurtain.animation.IsPlaying(strAnim))
        {

            yield return null;
        }

        if (isDown == true)
        {
            gobjCurtain.transform.FindChild("SprCurtainBack").gameObject.SetActive(true);
        }
        else
        {
            gobjCurtain.SetActive(false);
            ScreenLockAll.End(this.gameObject);
        }
    }
#endregion

#region Display

    private void dispMinigameEnd()
    {
        StartCoroutine(miniGameEnd());
    }

    private void dispSelectFromAnim()
    {
        dispSelect();
        // Switches the visible root from present-open back to select.
        DisplayChanger.ObjectChangeNoAnim(_gobjPresentOpen, _gobjSelect, true);
    }

    private void dispPresentGetFromAnim()
    {
        dispPresentGet();
        // Switches the visible root from the minigame to present-get.
        DisplayChanger.ObjectChangeNoAnim(_gobjMinigame, _gobjPresentGet, true);
    }

    /// <summary>
    /// Builds the present-open page. It reuses an existing ItemGetAnimation or creates one, and
    /// always replaces ItemGetShowChar with a fresh instance. It fills both with the live costume,
    /// then switches from the present-get root.
    /// </summary>
    private void dispPresentOpenFromAnim()
    {
        dispPresentOpen();
        Transform   tran    = _gobjPresentOpen.transform.FindChild("RootItem");
        var getAnime = tran.GetComponentInChildren<ItemGetAnimation>();
        if (getAnime == null)
        {
            GameObject  gobj    = Instantiate(Resources.Load(PREFAB_ITEMGETANIM)) as GameObject;
            gobj.transform.parent = tran;
            gobj.transform.localScale= Vector3.one;
            gobj.transform.localPosition= Vector3.zero;
            getAnime = gobj.transform.GetComponent<ItemGetAnimation>();
        }

        MasterCostumeData customCostume = DataManager.GetUserItemData().GetLiveCostume();

        // Without a live costume, the animation keeps its earlier data.
        if (customCostume != null)
        {
            getAnime.SetData(customCostume);
        }

        tran = _gobjPresentOpen.transform.FindChild("RootChar");
        var getShow = tran.GetComponentInChildren<ItemGetShowChar>();

        if (getShow != null)
        {
            // Deactivated so it stops showing right away, before Destroy takes effect at frame
            // end.
            getShow.gameObject.SetActive(false);
            GameObject.Destroy(getShow.gameObject);
            getShow = null;
        }

        if (getShow == null)
        {
            GameObject gobj = Instantiate(Resources.Load(PREFAB_ITEMGETCHARSHOW)) as GameObject;
            gobj.transform.parent = tran;
            gobj.transform.localScale = Vector3.one;
            gobj.transform.localPosition = Vector3.zero;
            getShow = gobj.transform.GetComponent<ItemGetShowChar>();
        }

        if(getShow != null)
        {
            getShow.SetData(customCostume);
        }

        DisplayChanger.ObjectChangeNoAnim(_gobjPresentGet, _gobjPresentOpen, true);
    }
    #endregion

    private void setBGM()
    {
        // Loads the result BGM named by voice entry 2401, but only when that entry has an id above
        // zero; a failed load empties the handle.
        MasterVoiceData voiceData = new MasterVoiceData((short)2401);
        if (voiceData.IdVoice > 0)
        {
            _BGMResult.Reset(ResourceManager.Instance.CreateResourceObject<AssetBundleResourceObject>(voiceData.GetDataName,
                                (obj) =>
                                {
                                    if(obj.IsFailed())
                                    {
                                        _BGMResult.Reset();
                                    }
                                }));
        }
    }

    private void execBGM()
    {
        // Does nothing when the BGM is missing or failed, leaving the current music playing.
        if (_BGMResult.Ptr != null && !_BGMResult.Ptr.IsFailed())
        {
            var assetBundleObj = _BGMResult.Ptr as AssetBundleResourceObject;
            if (assetBundleObj != null)
            {
                // The bundle's main asset is used as the clip and faded in.
                AudioClip ac = assetBundleObj.GetAssetBundle().mainAsset as AudioClip;
                SoundManager.Instance.ChangeToFade(ac, true);
            }
        }
    }

    /// <summary>
    /// Activates the union of the current and new page roots, so the outgoing root is still active
    /// for the ObjectChangeNoAnim call that follows. Example: going from SELECT to PRESENTGET
    /// leaves Select and PresentGet active and the others inactive.
    /// </summary>
    private void changePage(PAGE_TYPE type)
    {
        _gobjSelect.SetActive(_customNowPage == PAGE_TYPE.SELECT || type == PAGE_TYPE.SELECT);
        _gobjMinigame.SetActive(_customNowPage == PAGE_TYPE.MINIGAME || type == PAGE_TYPE.MINIGAME);

        _gobjPresentGet.SetActive(_customNowPage == PAGE_TYPE.PRESENTGET || type == PAGE_TYPE.PRESENTGET);
        _gobjPresentOpen.SetActive(_customNowPage == PAGE_TYPE.PRESENTOPEN || type == PAGE_TYPE.PRESENTOPEN);
        
        // The rare effect is on when leaving or entering PRESENTGET and when entering PRESENTOPEN.
        _gobjReraEffect.SetActive(_customNowPage == PAGE_TYPE.PRESENTGET || type == PAGE_TYPE.PRESENTGET || type == PAGE_TYPE.PRESENTOPEN);

        //ガチャ演出の際にどのレアかを判定し、それに合わせて演出を出すパーティクルを変える
        if(_customSelect != null && _gobjReraEffect.activeSelf){
            // At most one of the three effects matches the selection's RARE_TYPE; a type that
            // matches none leaves all three off.
            GameObject effect1= _gobjReraEffect.transform.FindChild("Rare_L").gameObject;
            GameObject effect2= _gobjReraEffect.transform.FindChild("Rare_N").gameObject;
            GameObject effect3= _gobjReraEffect.transform.FindChild("Rare_P").gameObject;

            effect1.SetActive(_customSelect.CustomSelect.RARE_TYPE == ContentData.GATYA_SELECT.RareType.Lig);
            effect2.SetActive(_customSelect.CustomSelect.RARE_TYPE == ContentData.GATYA_SELECT.RareType.Nom);
            effect3.SetActive(_customSelect.CustomSelect.RARE_TYPE == ContentData.GATYA_SELECT.RareType.Pre);
        }

        // Stored after the activation so the checks above compare against the previous page.
        _customNowPage = type;

        // Selectだったらヘッダーの状態変化をさせる
        if (type == PAGE_TYPE.SELECT)
        {
            // The select page shows the header with PAGE_ID and page value 1; other pages clear
            // the header and hide the status.
            MenuStatusSetting.CustomGetSceneChanger.SetHeader(PAGE_ID, (int)type);
            MenuStatusSetting.SetVisible(true, true);
        }
        else
        {
            MenuStatusSetting.CustomGetSceneChanger.SetHeader(-1, -1, -1, -1);
            MenuStatusSetting.SetVisible(false);
        }
    }

    /// <summary>
    /// アトラスリソースを読み込みようコルーチンを起動
    /// </summary>
    private void readAtlas()
    {
        //ガチャ選択画面のアトラスを読み込み
        _resCharaAtlas.Reset(
            ResourceManager.Instance.CreateResourceObject<AssetBundleResourceObject>(
                FileDownloadUtility.GetAtlasPath(ContentData.EnumBundleAtlasCode.GatyaChara),
                obj =>
                {
                }));

        //ガチャミニゲーム画面の問題表示用の大きいキャラのアトラスを読み込み
        _resLargeCharaAtlas.Reset(
            ResourceManager.Instance.CreateResourceObject<AssetBundleResourceObject>(
                FileDownloadUtility.GetAtlasPath(ContentData.EnumBundleAtlasCode.GatyaLargeChara),
                obj =>
                {
                    // On failure the handle is emptied and SprAnswer keeps its current atlas.
                    if (obj.IsFailed())
                    {
                        _resLargeCharaAtlas.Reset();
                    }
                    else
                    {
                        var assetBundleObj = obj as AssetBundleResourceObject;
                        if (assetBundleObj != null)
                        {
                            var ab = assetBundleObj.GetAssetBundle();
                            if (ab != null)
                            {
                                UISprite    sprLargeCharaImage = _gobjMinigame.transform.FindChild("RootMain/SprAnswer").GetComponent<UISprite>();
                                // Assigning this atlas provides the minigame's answer images and
                                // the image count read in startCountdown.
                                sprLargeCharaImage.atlas = ((GameObject)ab.mainAsset).GetComponent<UIAtlas>();
                            }
                        }
                        else
                        {
                            _resLargeCharaAtlas.Reset();
                        }
                    }
                }));

        //ガチャ結果画面のアトラスを読み込み
        _resResultAtlas.Reset(
            ResourceManager.Instance.CreateResourceObject<AssetBundleResourceObject>(
                FileDownloadUtility.GetAtlasPath(ContentData.EnumBundleAtlasCode.GatyaResult),
                obj =>
                {
                }));
    }


    void OnDestroy()
    {
        // Releases every held bundle handle when the shop object is destroyed.
        CommonLib.SafeDispose(ref _BGMResult);
        CommonLib.SafeDispose(ref _resCharaAtlas);
        CommonLib.SafeDispose(ref _resGatyaRateAtlas);
        CommonLib.SafeDispose(ref _resLargeCharaAtlas);
        CommonLib.SafeDispose(ref _resResultAtlas);
    }
}
