/*
 * Drives the live-start menu: a scrolling music wheel with five level buttons, then a page for
 * picking a unit and a support friend, then the start request. Start either builds the music page,
 * or, when a story and a playing music are already set, goes straight to the unit page. Tapping a
 * level stores the choice as DataManager's PlayingMusic and builds the unit and friend grids. The
 * page only slides over once both grids report they are finished. ClickStart checks stamina and
 * sends the start connection, and liveStart copies the chosen friend and unit into shared data
 * before the scene changes. Intro clips are loaded per music into _MusicList and released in
 * OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Live : MonoBehaviour {
    /// <summary>
    /// Values start at 1, so a fresh _customNowPage (0) matches neither page, and the first
    /// changePage call activates only its target root; the value is also sent as the header index.
    /// </summary>
    private enum PAGE_TYPE {
        MUSIC = 1,
        UNIT
    }
    private const string ROOT_NAME_MUSIC = "RootMusicSelect";
    private const string ROOT_NAME_UNIT = "RootUnitSelect";
    private const string ROOT_NAME_DETAIL = "RootDetail";
    private const string PREFAB_LEVEL = "Prefabs/Live/LiveLevel";
    private const string PREFAB_MUSICDETAIL = "Prefabs/Live/LiveMusicDetail";
    private const string PREFAB_MUSIC = "Prefabs/Live/LiveMusic";
    private const string PREFAB_UNIT = "Prefabs/Live/LiveUnit";
    private const string PREFAB_FRIEND = "Prefabs/Option/FriendIcon";
    private const int PAGE_ID = 3;

    private GameObject _gobjMusic;
    private GameObject _gobjUnit;
    private LiveMusicDetail _customDetail;
    private PAGE_TYPE _customNowPage;
    private LiveMusic _customSelectLiveMusic;
    /// <summary>
    /// Music currently centred on the wheel. dispMusic sets it to null, and initExecMusic waits
    /// until a centred cell fills it again.
    /// </summary>
    private MasterMusicData _customSelectMusic = new MasterMusicData(0, 0);
    private FriendIcon _customSelectFriend;
    /// <summary>
    /// Crossfade length for the first intro. The fade-end callback in execIntro sets it to 0, which
    /// makes later intro switches immediate and arms the restart check in Update.
    /// </summary>
    private float _fltSoundFadeTime = 1.0f;
    private int _intSelectUnit;
    private int _intMusicCount;
    /// <summary>
    /// One intro asset bundle per music Mid, filled by setIntro and disposed in OnDestroy.
    /// </summary>
    private Dictionary<int, TResourceAutoPtr<AssetBundleResourceObject>> _MusicList = new Dictionary<int, TResourceAutoPtr<AssetBundleResourceObject>>();
    private AudioClip scrollAudio;
    /// <summary>
    /// Mid of the cell the wheel last centred; -1 makes the next centred cell count as a change, so
    /// its scroll sound plays.
    /// </summary>
    private int _intCursorSrvMusic = -1;
    /// <summary>
    /// Blocks repeated level taps until updateClickLevel has finished the page change.
    /// </summary>
    private bool _blnClickLevel = false;
    /// <summary>
    /// Set by addUnit and addFriend when their grids are built; updateClickLevel waits for both to
    /// be true.
    /// </summary>
    private bool _blnFinishedSetUnit = false;
    private bool _blnFinishedSetFriend = false;

    private void Start() {
        scrollAudio = Resources.Load("SE/item_scroll") as AudioClip;
        _gobjMusic = transform.FindChild(ROOT_NAME_MUSIC).gameObject;
        _gobjUnit = transform.FindChild(ROOT_NAME_UNIT).gameObject;

        GameObject tmp = (GameObject)Instantiate(Resources.Load(PREFAB_MUSICDETAIL));
        tmp.transform.parent = transform.FindChild(ROOT_NAME_DETAIL);
        tmp.transform.localScale = Vector3.one;
        tmp.transform.localPosition = Vector3.zero;
        _customDetail = tmp.transform.GetComponent<LiveMusicDetail>();

        Action endaction = delegate() {
            TutorialUtility.TutorialCheckAndGo(PlayerPrefsWrapper.EnumTutorial.LIVE, null);
        };
        Singleton<MenuSceneFadeManager>.Instance.SetFadeEndAction(endaction);

        // Resume path: the unit page is shown directly with the already chosen PlayingMusic, and
        // the music wheel is not built.
        if (DataManager.GetUserStoryData().PlayingStory != null && DataManager.GetUserMusicStatusData().PlayingMusic != null) {
            dispUnit();
            setUnit();
            setFriend();
            // Only the playing music's intro is requested, so the target count is 1 and
            // checkIntroCount plays it as soon as it loads.
            _intMusicCount = 0;
            setIntro(DataManager.GetUserMusicStatusData().PlayingMusic, 1);
            DisplayChanger.ObjectChangeNoAnim(_gobjMusic, _gobjUnit, true);
            _customDetail.SetDataMusic(DataManager.GetUserMusicStatusData().PlayingMusic.MasterMusic);
            _customDetail.SetDataLevel(DataManager.GetUserMusicStatusData().PlayingMusic.MasterMusic);
            // Back gets no handler here, while the music path binds doBack.
            MenuStatusSetting.CustomGetSceneChanger.SetBack(null);
        } else {
            setMusic();
            setLevel();
            MenuStatusSetting.CustomGetSceneChanger.SetBack(new EventDelegate(doBack));
            dispMusic();
        }
    }

    private void Update() {
        // Runs only once the first intro fade has completed; when the intro stops playing, the
        // page BGM for LIVE is started again.
        if (_fltSoundFadeTime == 0f) {
            if (!Singleton<SoundManager>.Instance.BlnMusicPlaying) {
                Singleton<SoundManager>.Instance.FadeOut(0, null, true);
                MenuStatusSetting.CustomGetSceneChanger.ExecBGM(SceneChanger.PAGE_KIND.LIVE);
            }
        }
    }

    private void OnDestroy() {
        ScreenLockAll.End(gameObject);
        foreach (TResourceAutoPtr<AssetBundleResourceObject> item in _MusicList.Values) {
            item.Dispose();
        }
    }

    /// <summary>
    /// On the music page, back leaves to home. On the unit page, it restores the music page and
    /// slides the unit root out.
    /// </summary>
    private void doBack() {
        if (_customNowPage == PAGE_TYPE.MUSIC) {
            dispHome();
        } else if (_customNowPage == PAGE_TYPE.UNIT) {
            dispMusic();
            StartCoroutine(DisplayChanger.ObjectChange(_gobjUnit, _gobjMusic, false, false, null, 0.0f, false, true));
        }
    }

    private void dispMusic() {
        // With the selection cleared, the next centred cell in setDetailAndLevel counts as new and
        // reloads the detail and level buttons.
        _customSelectMusic = null;
        changePage(PAGE_TYPE.MUSIC);
        setScrollDisk();
    }

    private void dispUnit() {
        changePage(PAGE_TYPE.UNIT);
        setScrollDisk();
    }

    private void dispHome() {
        MenuStatusSetting.CustomGetSceneChanger.ChangeScene0();
    }

    private void setMusic() {
        Transform grid = _gobjMusic.transform.FindChild("SrvMusic/WrcMusic");
        StartCoroutine(addMusic(grid));
    }

    /// <summary>
    /// Level buttons are created once; later calls only refresh their locked and rank state for the
    /// selected music's Mid.
    /// </summary>
    private void setLevel() {
        Transform grid = _gobjMusic.transform.FindChild("RootLevel/GrdLevel");
        if (grid.childCount == 0) {
            StartCoroutine(addLevel(grid));
        } else {
            LiveLevel[] obj = grid.GetComponentsInChildren<LiveLevel>();
            foreach (LiveLevel cust in obj) {
                cust.SetEnable(_customSelectMusic.Mid);
            }
        }
    }

    /// <summary>
    /// Units are built once. On later visits, the grid and the previous _intSelectUnit are kept,
    /// and _blnFinishedSetUnit stays true from the first build.
    /// </summary>
    private void setUnit() {
        Transform grid = _gobjUnit.transform.FindChild("SrvUnit/WrcUnit");
        if (grid.childCount == 0) {
            _intSelectUnit = 1;
            StartCoroutine(addUnit(grid));
        }
    }

    /// <summary>
    /// Without a grid, the friend catalog is fetched first, then the support catalog, and the
    /// default friend grid is rebuilt. With a grid (the refresh from ClickUpdate), only the support
    /// catalog is fetched. The finished flag is cleared at once so updateClickLevel waits for the
    /// rebuild.
    /// </summary>
    private void setFriend(Transform tranGrid = null) {
        _blnFinishedSetFriend = false;

        Action act = delegate() {
            Connect207ReceiveSupportCalalog.StartConnection(delegate() {
                setFriendObject(tranGrid);
            });
        };

        if (tranGrid == null) {
            Connect210ReceiveFriendCatalog.StartConnection(act);
        } else {
            act();
        }
    }

    private void setFriendObject(Transform grid = null) {
        Transform tmpgrid = grid;
        _customSelectFriend = null;
        // Any previous friend choice is dropped, and start stays disabled until clickFriend picks
        // a friend.
        _gobjUnit.transform.FindChild("SprStart").GetComponent<CustomButton>().SetEnable(false);
        if (tmpgrid == null) {
            tmpgrid = _gobjUnit.transform.FindChild("RootFriend/PnlFriend/RootFriendList/GrdFriend");
        }
        StartCoroutine(addFriend(tmpgrid));
    }

    /// <summary>
    /// Ignored while the wheel is still moving, while the centred music is not close enough to
    /// centre, or while an earlier tap is still changing pages.
    /// </summary>
    public void ClickLevel(int idx, LiveLevel customLevel) {
        if (enableSpring()) {
            return;
        }
        if (!_customSelectLiveMusic.IsSelect()) {
            return;
        }
        if (_blnClickLevel) {
            return;
        }
        _blnClickLevel = true;

        dispUnit();
        setUnit();
        setFriend();
        
        // The tapped level becomes part of the selection, and PlayingMusic is looked up by Mid and
        // level; ClickStart and liveStart read this later.
        _customSelectMusic = new MasterMusicData(_customSelectMusic.Mid, (short)customLevel._IntLevel);
        DataManager.GetUserMusicStatusData().PlayingMusic = DataManager.GetUserMusicStatusData().GetMusicData(_customSelectMusic.Mid, (short)customLevel._IntLevel);
        _customDetail.SetDataLevel(_customSelectMusic);

        StartCoroutine(updateClickLevel());
    }

    /// <summary>
    /// StartCoroutine runs addUnit and setFriend up to their first yield before this loop starts,
    /// so both flags are already false when building is still pending.
    /// </summary>
    private IEnumerator updateClickLevel() {
        while (_blnFinishedSetUnit == false || _blnFinishedSetFriend == false) {
            yield return null;
        }

        StartCoroutine(DisplayChanger.ObjectChange(_gobjMusic, _gobjUnit, true, false, null, 0.0f, false, true));
        DisplayChanger.SetChangeStart();
        while (DisplayChanger.BlnChanging) {
            yield return null;
        }

        _blnClickLevel = false;
        Transform tranGrid = _gobjUnit.transform.FindChild("RootFriend/PnlFriend/RootFriendList/GrdFriend");
        if (tranGrid != null) {
            // The friend grid is laid out again after the slide, once its root is active and in
            // place.
            tranGrid.GetComponent<UIGrid>().Reposition();
        }
        yield break;
    }

    /// <summary>
    /// Tapping the already selected friend only mutes the button sound. The first selection enables
    /// the start button; later ones deselect the previous friend.
    /// </summary>
    public void clickFriend(FriendIcon friend) {
        if (friend.BlnIsSelect) {
            friend.setSe(CustomButton.SEType.None);
            return;
        }

        if (_customSelectFriend != null) {
            _customSelectFriend.SelectOff();
        } else {
            _gobjUnit.transform.FindChild("SprStart").GetComponent<CustomButton>().SetEnable(true);
        }
        _customSelectFriend = friend;
        _customSelectFriend.SelectOn();
    }

    /// <summary>
    /// Precondition: the music list has at least one entry, because index 0 becomes the initial
    /// selection. Toggling UIWrapContent across one frame makes it run its OnEnable again before
    /// the cells are added.
    /// </summary>
    private IEnumerator addMusic(Transform grid) {
        _customSelectMusic = DataManager.GetUserMusicStatusData().GetMusicDataList()[0].MasterMusic;
        grid.GetComponent<UIWrapContent>().enabled = false;
        yield return null;
        grid.GetComponent<UIWrapContent>().enabled = true;

        // lastMid is the playing music's Mid, or 0 when none is set. With 0, findMid starts true
        // and countLastMid stays 0. Otherwise countLastMid counts the cells added before the first
        // cell with that Mid.
        int lastMid = DataManager.GetUserMusicStatusData().PlayingMusic != null ? DataManager.GetUserMusicStatusData().PlayingMusic.Mid : (int)0;
        int countLastMid = 0;
        bool findMid = lastMid == 0 ? true : false;
        _intMusicCount = 0;
        float fltGridHeight = grid.GetComponent<UIWrapContent>().itemSize;
        int musicCount = DataManager.GetUserMusicStatusData().GetMusicDataList().Count;

        for (int idx = 0; idx < musicCount; ++idx) {
            int mid = addMusicObject(grid, idx, fltGridHeight);
            if (mid != lastMid) {
                if (!findMid) {
                    countLastMid++;
                }
            } else {
                findMid = true;
            }
        }
        grid.GetComponent<UIGrid>().Reposition();

        UIScrollView srvScroll = grid.parent.GetComponent<UIScrollView>();
        srvScroll.ResetPosition();
        // Example: the playing music is the 6th cell, so countLastMid = 5 and offsetPos = -3. The
        // clip offset moves by -3 cell heights and the scroll view by +3, which brings that cell
        // near the centre. With no playing music, offsetPos is 2.
        int offsetPos = 2 - countLastMid;
        srvScroll.panel.clipOffset += new Vector2(0, fltGridHeight * offsetPos);
        srvScroll.transform.localPosition += new Vector3(0, fltGridHeight * (-offsetPos), 0);

        // Toggling UICenterOnChild makes its enable logic run again for the moved scroll view.
        grid.GetComponent<UICenterOnChild>().enabled = false;
        grid.GetComponent<UICenterOnChild>().enabled = true;

        // The coroutine ends only after centring springs and drags have stopped.
        while (enableSpring()) {
            yield return null;
        }
        yield break;
    }

    private int addMusicObject(Transform grid, int idx, float fltGridHeight) {
        GameObject tmp = (GameObject)Instantiate(Resources.Load(PREFAB_MUSIC));
        tmp.transform.parent = grid;
        tmp.transform.localScale = Vector3.one;
        // Each new cell resets the cursor, so the first centred cell afterwards always counts as a
        // change.
        _intCursorSrvMusic = -1;


        LiveMusic customMusic = tmp.transform.GetComponent<LiveMusic>();
        customMusic.SetData(DataManager.GetUserMusicStatusData().GetMusicDataList()[idx],
            fltGridHeight,
            delegate() {
                setDetailAndLevel(customMusic);
            }
        );
        // Every cell requests its intro with the full list count as target, so checkIntroCount
        // starts playback only after all intros have reported back.
        setIntro(DataManager.GetUserMusicStatusData().GetMusicDataList()[idx], DataManager.GetUserMusicStatusData().GetMusicDataList().Count);

        return DataManager.GetUserMusicStatusData().GetMusicDataList()[idx].Mid;
    }

    private IEnumerator addLevel(Transform grid) {
        // Creates buttons for levels 1 to 5; LiveLevel.SetEnable treats level 5 by event data.
        for (int idx = 1; idx < 6; ++idx) {
            addLevelObject(grid, idx);
        }

        yield return null;
        grid.GetComponent<UIGrid>().Reposition();
    }

    private void addLevelObject(Transform grid, int idx) {
        GameObject tmp = (GameObject)Instantiate(Resources.Load(PREFAB_LEVEL));
        tmp.transform.parent = grid;
        tmp.transform.localScale = Vector3.one;

        LiveLevel customLevel = tmp.transform.GetComponent<LiveLevel>();
        EventDelegate evedelDetail = new EventDelegate(delegate() {
            ClickLevel(idx, customLevel);
        });
        customLevel.SetData(_customSelectMusic.Mid, (short)idx, evedelDetail);
    }

    private IEnumerator addUnit(Transform grid) {
        _blnFinishedSetUnit = false;

        // The same OnEnable re-run as in addMusic, followed by one unit cell per index from 1 to
        // COSTUME_UNIT_NUM.
        grid.GetComponent<UIWrapContent>().enabled = false;
        yield return null;
        grid.GetComponent<UIWrapContent>().enabled = true;
        float fltGridHeight = grid.GetComponent<UIGrid>().cellHeight;
        for (int idx = 1; idx < ContentData.COSTUME_UNIT_NUM + 1; ++idx) {
            addUnitObject(grid, idx, fltGridHeight);
        }
        grid.GetComponent<UIGrid>().Reposition();

        UIScrollView srvScroll = grid.parent.GetComponent<UIScrollView>();
        srvScroll.panel.clipOffset += new Vector2(0, 0.01f);

        grid.GetComponent<UICenterOnChild>().enabled = false;
        grid.GetComponent<UICenterOnChild>().enabled = true;

        yield return null;
        // The fade callback is ended only after a further frame, once the unit grid has been
        // repositioned.
        Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
        _blnFinishedSetUnit = true;
        yield break;
    }

    private void addUnitObject(Transform grid, int idx, float fltGridHeight) {
        GameObject tmp = (GameObject)Instantiate(Resources.Load(PREFAB_UNIT));
        tmp.transform.parent = grid;
        tmp.transform.localScale = Vector3.one;

        LiveUnit customUnit = tmp.transform.GetComponent<LiveUnit>();
        customUnit.SetData(idx, fltGridHeight, delegate() {
            setUnitIndex(idx);
        });
    }

    /// <summary>
    /// Old icons are removed and one more frame passes before new ones are added, so Reposition
    /// sees only the new children.
    /// </summary>
    private IEnumerator addFriend(Transform grid) {
        IEnumerator ie = gridClear(grid);
        while (ie.MoveNext()) { yield return ie.Current; }

        yield return null;

        // One icon per support entry; an empty support list leaves the grid empty and start
        // disabled.
        for (int idx = 0; idx < DataManager.GetUserSupportData().GetList().Count; ++idx) {
            addFriendObject(grid, idx);
        }

        grid.GetComponent<UIGrid>().Reposition();
        yield return null;
        DisplayChanger.SetChangeStart();
        _blnFinishedSetFriend = true;
    }

    private void addFriendObject(Transform grid, int idx) {
        GameObject tmp = (GameObject)Instantiate(Resources.Load(PREFAB_FRIEND));
        tmp.transform.parent = grid;
        tmp.transform.localScale = Vector3.one;

        FriendIcon customFriend = tmp.transform.GetComponent<FriendIcon>();
        EventDelegate evedelTaping = new EventDelegate(delegate() {
            clickFriend(customFriend);
        });
        customFriend.SetLiveData(DataManager.GetUserSupportData().GetList()[idx], evedelTaping);
    }

    private IEnumerator gridClear(Transform grid) {
        // Destroy takes effect later in the frame, so childCount stays stable during this loop;
        // SetActive(false) hides each child at once.
        for (int idx = 0; idx < grid.childCount; ++idx ) {
            GameObject gobj = grid.GetChild(idx).gameObject;
            gobj.SetActive(false);
            Destroy(gobj);
        }
        yield return null;
    }

    /// <summary>
    /// Called every frame by a centred LiveMusic. The scroll sound plays only when the centred Mid
    /// changes. While the wheel still moves, nothing else happens. Detail, levels and intro update
    /// only when the Mid differs from the current selection.
    /// </summary>
    public void setDetailAndLevel(LiveMusic music) {
        if (_intCursorSrvMusic != music._CustomMusic.Mid) {
            if (_customSelectMusic != null && scrollAudio != null) {
                Singleton<SoundManager>.Instance.PlaySEOnlyOne(scrollAudio);
            }
            _intCursorSrvMusic = music._CustomMusic.Mid;
        }

        if (enableSpring()) {
            return;
        }
        if (_customSelectMusic == null || _customSelectMusic.Mid != music._CustomMusic.Mid) {
            _customSelectLiveMusic = music;
            _customSelectMusic = music._CustomMusic;
            setLevel();
            _customDetail.SetDataMusic(_customSelectMusic);

            // Before fade-in allows it, initExecMusic plays the intro once every intro has loaded.
            if (Singleton<MenuSceneFadeManager>.Instance.BlnIsFadeInStartOK()) {
                execIntro(_customSelectMusic);
            }
        }
    }

    /// <summary>
    /// While the wheel is moving, unit taps are ignored; the sound plays only when a different unit
    /// is picked.
    /// </summary>
    private void setUnitIndex(int unitidx) {
        if (enableSpring()) {
            return;
        }
        if (_intSelectUnit != unitidx) {
            _intSelectUnit = unitidx;
            if (scrollAudio != null) {
                Singleton<SoundManager>.Instance.PlaySEOnlyOne(scrollAudio);
            }
        }
    }

    private void setIntro(UserMusicStatusData music, int max) {
        // A repeated Mid replaces its entry. Each load callback, successful or failed, advances
        // the shared count towards max.
        _MusicList[music.Mid] = new TResourceAutoPtr<AssetBundleResourceObject>();
        _MusicList[music.Mid].Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(music.MasterMusic.MusicIntro, 
            delegate (ResourceObject o) { 
                checkIntroCount(max); 
            }
        ));
    }

    /// <summary>
    /// Example: with 8 music cells, the 8th callback reaches max and starts playback and the end of
    /// the fade callback; callbacks after that start them again.
    /// </summary>
    private void checkIntroCount(int max) {
        ++_intMusicCount;
        if (_intMusicCount >= max) {
            StartCoroutine(initExecMusic());
            Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
        }
    }

    /// <summary>
    /// Waits until a centred cell has set a selection, which can be null just after dispMusic.
    /// </summary>
    private IEnumerator initExecMusic() {
        while (_customSelectMusic == null) {
            yield return null;
        }
        execIntro(_customSelectMusic);
    }

    private void execIntro(MasterMusicData music) {
        // Plays nothing when the Mid is 0 or negative, when no entry exists, or when the bundle is
        // missing or failed; the bundle's main asset is used as the clip.
        if (music != null && music.Mid > 0 && _MusicList.ContainsKey(music.Mid) && _MusicList[music.Mid].Ptr != null && !_MusicList[music.Mid].Ptr.IsFailed()) {
            AssetBundleResourceObject resourceObject = _MusicList[music.Mid].Ptr;
            if (resourceObject != null) {
                AudioClip audio = resourceObject.GetAssetBundle().mainAsset as AudioClip;
                Singleton<SoundManager>.Instance.ChangeToFade(audio, false, delegate() { _fltSoundFadeTime = 0f; }, _fltSoundFadeTime);
            }
        }
    }

    /// <summary>
    /// True while the music scroll view is springing to centre a cell or is being dragged; level
    /// taps, unit taps and selection updates check it.
    /// </summary>
    private bool enableSpring() {
        SpringPanel spr = _gobjMusic.transform.FindChild("SrvMusic").GetComponent<SpringPanel>();
        if (spr != null) {
            if (spr.enabled) {
                return true;
            }
        }
        UIScrollView sr = _gobjMusic.transform.FindChild("SrvMusic").GetComponent<UIScrollView>();
        if (sr != null) {
            if (sr.isDragging) {
                return true;
            }
        }
        return false;
    }

    public void ClickUpdate() {
        // A copy of the friend list root is rebuilt and slid in over the old one, and the old root
        // is destroyed once DisplayChanger reports the change has ended.
        GameObject gobjBefFriend = _gobjUnit.transform.FindChild("RootFriend/PnlFriend/RootFriendList").gameObject;

        GameObject gobjCreate = (GameObject)Instantiate(gobjBefFriend, Vector3.zero, Quaternion.identity);
        gobjCreate.transform.parent = gobjBefFriend.transform.parent;
        gobjCreate.transform.localScale = Vector3.one;

        Transform tranGrid = gobjCreate.transform.FindChild("GrdFriend");
        setFriend(tranGrid);
        StartCoroutine(DisplayChanger.ObjectChange(gobjBefFriend, gobjCreate, true, false, null, 0.0f, false, true));

        Action act = delegate() { Destroy(gobjBefFriend); };
        IEnumerator ie = ActionDelegate.ToPredicateAction(act, () => DisplayChanger.IsChangeEnd(), true);
        StartCoroutine(ie);

        // The copy gets the original name back, so the path lookups used in setFriendObject and
        // updateClickLevel find it.
        gobjCreate.name = "RootFriendList";
    }

    public void ClickStart() {
        // When the playing music needs more stamina than the player has, the recovery dialog opens
        // and the start request is not sent.
        if (DataManager.GetUserMusicStatusData().PlayingMusic.MasterMusic.UseStamina > DataManager.GetUserParameterData().NowStamina) {
            DialogUtil.OpenStaminaRecoveryDialog(MenuStatusSetting.SetStatusValue);
            _gobjUnit.transform.FindChild("SprStart").GetComponent<CustomButton>().SetSeType(CustomButton.SEType.None);
            return;
        }

        SoundUtility.ExecVoice(transform, ContentData.EnumVoiceGroup.UNIT_SELECT, (int)DataManager.GetUserStatusData().SelectCid);

        // The screen lock is released in OnDestroy when this page goes away with the scene change.
        ScreenLockAll.Begin(gameObject);
        Connect352UpdateLiveStart.StartConnection(DataManager.GetUserMusicStatusData().PlayingMusic.Mid,
                                                  DataManager.GetUserMusicStatusData().PlayingMusic.ChallengeLevel,
                                                  liveStart,
                                                  true);
    }

    private void liveStart() {
        if (!ConnectErrorCheckUtility.Check352Error()) {
            return;
        }

        // In the shown code, only clickFriend enables the start button, and it does so after a
        // friend has been selected.
        DataManager.GetUserMusicStatusData().PlayingMusic.Support = _customSelectFriend.CustomSupport;
        DataManager.GetCharacterEquipmentData().SelectUnitId = _intSelectUnit;

        StartCoroutine(startGameScene());
    }

    private IEnumerator startGameScene() {
        // Waits 2.1 seconds after the start response before fading to black and moving scenes.
        yield return new WaitForSeconds(2.1f);
        Singleton<MenuSceneFadeManager>.Instance.FadeOutAllBlack(delegate() { MenuStatusSetting.CustomGetSceneChanger.MoveScene(); });
    }

    /// <summary>
    /// Binds the dial to the scroll view of the current page.
    /// </summary>
    private void setScrollDisk() {
        UIScrollView uiScroll = null;
        if (_customNowPage == PAGE_TYPE.MUSIC) {
            uiScroll = _gobjMusic.transform.FindChild("SrvMusic").GetComponent<UIScrollView>();
        } else if (_customNowPage == PAGE_TYPE.UNIT) {
            uiScroll = _gobjUnit.transform.FindChild("SrvUnit").GetComponent<UIScrollView>();
        }

        if (uiScroll != null) {
            transform.FindChild("RootDial/SprDial").GetComponent<ScrollDisk>().SetScView(uiScroll);
        }

    }

    private void changePage(PAGE_TYPE type) {
        // The previous page stays active together with the new one so the DisplayChanger slide can
        // animate between them; callers hide the old root.
        _gobjMusic.SetActive(_customNowPage == PAGE_TYPE.MUSIC || type == PAGE_TYPE.MUSIC);
        _gobjUnit.SetActive(_customNowPage == PAGE_TYPE.UNIT || type == PAGE_TYPE.UNIT);

        _customNowPage = type;
        MenuStatusSetting.CustomGetSceneChanger.SetHeader(PAGE_ID, (int)type, -1, -1);
    }
}
