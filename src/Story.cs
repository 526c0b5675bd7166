/*
 * Runs the story menu screen by switching four child roots (part list, chapter list, story player,
 * end screen) and the scene header through changePage. Start either launches the tutorial story,
 * resumes or offers to restart a saved story, or builds the character icon grids and shows a list.
 * Choosing an icon sets _intSelectChara and rebuilds the chapter grid. A chapter click asks
 * StoryMain to load the story, and the story page appears only from its success callback. Update
 * polls StoryMain for completion, then shows the end page and announces unlocked stories one
 * dialog at a time.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Story : MonoBehaviour {

	/// <summary>
	/// Numbering starts at 1, and the integer value is passed to SetHeader as the second argument
	/// for PART and CHAPTER.
	/// </summary>
	enum PAGE_TYPE {
		PART = 1,
		CHAPTER,
		STORY,
		LIVE,
		END
	}

	private const string ROOT_NAME_PART = "RootStoryPart";
	private const string ROOT_NAME_CHAPTER = "RootStoryChapter";
	private const string ROOT_NAME_STORY = "RootStoryMain";
	private const string ROOT_NAME_END = "RootStoryEnd";

	private const string PREFAB_SIDESTORYICON = "Prefabs/Story/SideStoryIcon";
	private const string PREFAB_CHAPTER = "Prefabs/Story/StoryChapter";

	private const string OBJ_NAME_FACEICON = "CharaFaceIcon";

	/// <summary>
	/// Used as the first header argument, and added to StoryUtility.IntStoryIndex when a story
	/// resumes after battle.
	/// </summary>
	private const int PAGE_ID = 2;

	/// <summary>
	/// changePage reads this before overwriting it, so the outgoing list root can stay active;
	/// doBack branches on it.
	/// </summary>
	PAGE_TYPE _customNowPage = PAGE_TYPE.PART;

	GameObject _gobjPart = null;
	GameObject _gobjChapter = null;
	GameObject _gobjStory = null;
	GameObject _gobjEnd = null;

	/// <summary>
	/// Update polls this for BlnIsFinish, and clearing it there makes the end sequence run once per
	/// story.
	/// </summary>
	StoryMain _customMain = null;

	/// <summary>
	/// 0 selects the main chapter list, and 100 selects the event story list; character icons set
	/// it from their IntIndex. addChapter, addChapterObject and the CHAPTER header branch all read
	/// it.
	/// </summary>
	int _intSelectChara = 0;

	private void Start() {

		// Each root must exist as a direct child, or the .gameObject access throws and Start stops
		// here.
		_gobjPart = transform.FindChild(ROOT_NAME_PART).gameObject;
		_gobjChapter = transform.FindChild(ROOT_NAME_CHAPTER).gameObject;
		_gobjStory = transform.FindChild(ROOT_NAME_STORY).gameObject;
		_gobjEnd = transform.FindChild(ROOT_NAME_END).gameObject;
		
		// Until the tutorial ends, the tutorial story starts without a fade, and the grid, back
		// handler and header setup below are skipped.
		if (DataManager.GetUserFlagData().IsTutorialEnd == false) {
			UserStoryData data = DataManager.GetUserStoryData().TutorialStory();
			MainStoryStart(data, 0, false);
			AppConstant.SendKpiEvent(29758);
			return;
		}

		Transform grdLeft = _gobjPart.transform.FindChild("RootLeft/GrdChara");
		Transform grdRight = _gobjPart.transform.FindChild("RootRight/GrdChara");

		// Fills the left grid with characters 1 to 3 and the right grid with 4 to 6; for example,
		// i = 2 adds 3 and 6.
		for (int i = 0; i < 3; i++) {
			addCharaForGrid(grdLeft, i + 1);
			addCharaForGrid(grdRight, i + 4);
		}
		
		GameObject sprSpecial = _gobjPart.transform.FindChild("SprSpecial").gameObject;
		sprSpecial.SetActive(DataManager.GetUserEventData().EnableEventStory());

		grdLeft.GetComponent<UIGrid>().Reposition();
		grdRight.GetComponent<UIGrid>().Reposition();

		// Rebinds every child UIAnchor to the scene's "UI Root"; if that object is absent, the
		// anchors are left as they are.
		UIAnchor[] anchors = gameObject.GetComponentsInChildren<UIAnchor>();
		GameObject uiRoot = GameObject.Find("UI Root");
		if (uiRoot != null) {
			foreach (UIAnchor anchor in anchors) {
				anchor.container = uiRoot;
				anchor.enabled = true;
			}
		}

		//バトルから帰ってきていた場合の処理
		if (StoryUtility.GetSaveStory() != null) {
			
			// A saved story with both a story and a song still marked as playing resumes at once.
			// The song flag is cleared, the saved index advances by PAGE_ID, and Start returns
			// before the reset below. Otherwise the restart dialog waits for the fade to end.
			if (DataManager.GetUserStoryData().PlayingStory != null && DataManager.GetUserMusicStatusData().PlayingMusic != null) {
				
				DataManager.GetUserMusicStatusData().PlayingMusic = null;
				StoryUtility.SaveStory(StoryUtility.GetSaveStory(), StoryUtility.IntStoryIndex+PAGE_ID);
				MainStoryStart(DataManager.GetUserStoryData().PlayingStory, StoryUtility.IntStoryIndex, false);
				return;
			}
			else {
				Singleton<MenuSceneFadeManager>.Instance.SetFadeEndAction(() => {
					dispRestartDialog();
				});
			}

		}
		else {
			Singleton<MenuSceneFadeManager>.Instance.SetFadeEndAction(() => {
				//===voice===
				SoundUtility.ExecVoice(transform, ContentData.EnumVoiceGroup.MAIN_CLEAR_ALL);
				//==========
			});
		}

		// Clears both playing markers on every path that reaches here, so only a fresh return from
		// battle hits the resume branch above.
		DataManager.GetUserMusicStatusData().PlayingMusic = null;
		DataManager.GetUserStoryData().PlayingStory = null;

		// The banner flag is consumed here, and the event chapter list opens without a transition
		// animation.
		if (MenuStatusSetting.CustomGetSceneChanger.BlnMoveFromBanner) {
			MenuStatusSetting.CustomGetSceneChanger.BlnMoveFromBanner = false;
			_intSelectChara = 100;
			dispChapter(true);
		}
		else {
			dispPart();
		}

		MenuStatusSetting.CustomGetSceneChanger.SetBack(new EventDelegate(doBack));

		Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
	}

	private void Update() {

		// Runs every frame; _customMain is nulled first so the page switch and unlock coroutine
		// start only once.
		if (_customMain != null && _customMain.BlnIsFinish == true) {

			_customMain = null;

			dispEnd();

			DisplayChanger.ObjectChangeNoAnim(_gobjStory, _gobjEnd, true);
			StartCoroutine(storyRelease());
		}
	}

	/// <summary>
	/// ストーリー終了後に解放されたストーリーを通知するコルーチン
	/// </summary>
	IEnumerator storyRelease() {

		// Dialogs open only after the page fade has finished.
		while (Singleton<MenuSceneFadeManager>.Instance.BlnIsFadeEnd() == false) {
			yield return null;
		}

		//解放されたストーリーがないか調べる
		//あった場合は 「〇〇の絆を深めました」みたいな感じでダイアログを出す
		ScreenLock.Begin(gameObject);

		// Set by each dialog's close callback and reset after it, so every unlocked story gets its
		// own dialog in turn. A dialog that fails to open is skipped.
		bool _blnIsClose = false;

		IList<UserStoryData> dataList = DataManager.GetUserStoryData().GetNewDataList();

		for (int i = 0; i < dataList.Count; i++) {
			StoryUnlockDialog dialog = DialogUtil.OpenDialog<StoryUnlockDialog>("Prefabs/Dialog/StoryUnlockDialog", false);

			if (dialog != null) {
				dialog.m_customData = dataList[i];

				dialog.m_actCloseDialog = (DialogBase dlg, object val) => {
					_blnIsClose = true;
				};

				while (_blnIsClose == false) {
					yield return null;
				}

				_blnIsClose = false;
				
				yield return null;
			}
		}

		// The login bonus is checked only after every unlock dialog has closed, and input is
		// unlocked after that.
		LoginUtility.CheckAndOpenLoginBonus(transform.parent);

		ScreenLock.End(gameObject);
	}

	#region クリア後のリスタートを問う
	/// <summary>
	/// ダイアログでリスタートを問う
	/// </summary>
	void dispRestartDialog() {

		// Confirming resumes the saved story at its saved index with a fade. Declining clears the
		// saved story and plays the clear voice.
		DialogUtil.OpenDefaultDialogConfirm("ストーリー再開確認", "\n\nストーリーを再開しますか？", () => {
			MainStoryStart(StoryUtility.GetSaveStory(), StoryUtility.IntStoryIndex, true);
		}, () => {

			StoryUtility.StoryClear();

			//===voice===
			SoundUtility.ExecVoice(transform, ContentData.EnumVoiceGroup.MAIN_CLEAR_ALL);
			//==========
		});
	}
	#endregion

	/// <summary>
	/// 章一覧表示
	/// </summary>
	void dispPart() {

		changePage(PAGE_TYPE.PART);
	}

	/// <summary>
	/// ホーム画面に戻る
	/// </summary>
	void dispHome() {
		MenuStatusSetting.CustomGetSceneChanger.ChangeScene0();
	}

	/// <summary>
	/// 終了画面に戻る
	/// </summary>
	void dispEnd() {

		changePage(PAGE_TYPE.END);
	}

	/// <summary>
	/// チャプター表示
	/// </summary>
	void dispChapter(bool noAnim = false) {

		// The page switch comes first so the chapter root is active before its title sprite and
		// grid are rebuilt.
		changePage(PAGE_TYPE.CHAPTER);

		MasterCharacterData cdata = new MasterCharacterData((short)_intSelectChara);
		if (cdata != null) {
			Transform t = _gobjChapter.transform.FindChild("RootChara");
			UISprite spriteTitle = t.FindChild("SprTitle").GetComponent<UISprite>();

			spriteTitle.spriteName = cdata.StoryChapterImage;
		}

		Transform grdChapter = _gobjChapter.transform.FindChild("SrvChapter/GrdChapter");

		// The grid refills in a coroutine, which calls DisplayChanger.SetChangeStart once the
		// layout is done.
		StartCoroutine(addChapter(grdChapter));

		if (noAnim == true) {
			DisplayChanger.ObjectChangeNoAnim(_gobjPart, _gobjChapter, true);
		}
		else {
			StartCoroutine(DisplayChanger.ObjectChange(_gobjPart, _gobjChapter, true));
		}
	}

	void doBack() {

		// Back from the part list goes home, and back from a chapter list animates back to the
		// parts. On the story and end pages it does nothing.
		if (_customNowPage == PAGE_TYPE.PART) {
			dispHome();
			return;
		}
		if (_customNowPage == PAGE_TYPE.CHAPTER) {
			dispPart();
			StartCoroutine(DisplayChanger.ObjectChange(_gobjChapter, _gobjPart, false));
			return;
		}
	}

	/// <summary>
	/// 章ボタンを全て消して移動に備える
	/// </summary>
	IEnumerator gridClear(Transform grid) {

		// Destroy takes effect only at the end of the frame, so each old button is deactivated
		// first and is hidden immediately.
		for (int i = 0; i < grid.childCount; i++) {
			GameObject gobj = grid.GetChild(i).gameObject;
			gobj.SetActive(false);
			Destroy(gobj);
		}

		yield return null;
	}

	/// <summary>
	/// 章ボタンを追加(改め、目録ボタン)
	/// </summary>
	IEnumerator addChapter(Transform grid) {

		// Runs gridClear inline and forwards its yields, so the grid is emptied before new buttons
		// are added.
		IEnumerator clear = gridClear(grid);
		while (clear.MoveNext()) {
			yield return clear.Current;
		}

		// Character and main lists get one button per selection index. The event list gets one
		// button per valid event that has story data, keyed by that event's EventData1.
		if (_intSelectChara != 100) {
			for (int i = 0; i < DataManager.GetUserStoryData().GetSelections(_intSelectChara).Count; i++) {
				addChapterObject(grid, i);
			}
		}
		else {
			foreach (UserEventData data in DataManager.GetUserEventData().GetValidList()) {
				if (data.IsValidStoryData() == true) {
					addChapterObject(grid, data.EventData1);
				}
			}
		}

		grid.GetComponent<UIGrid>().Reposition();

		UIScrollView srvScroll = grid.parent.GetComponent<UIScrollView>();

		srvScroll.ResetPosition();

		// Waits one frame after repositioning before signalling the display change to start.
		yield return null;

		DisplayChanger.SetChangeStart();
	}

	/// <summary>
	/// 章ボタン追加
	/// </summary>
	void addChapterObject(Transform grid, int idx) {

		// The name reuses the face icon prefix plus idx, for example "CharaFaceIcon3".
		GameObject gobjChapter = Instantiate(Resources.Load(PREFAB_CHAPTER)) as GameObject;
		gobjChapter.transform.parent = grid;
		gobjChapter.transform.localScale = Vector3.one;
		gobjChapter.name = OBJ_NAME_FACEICON + idx;
		gobjChapter.transform.localPosition = Vector3.zero;

		StoryChapter customChapter = gobjChapter.transform.GetComponent<StoryChapter>();

		// The lambda captures this button's StoryChapter, so the click hands back that button's
		// own story.
		EventDelegate evdel = new EventDelegate(() => {
			ClickStoryChapter(customChapter);
		});

		// Here idx is a selection index; in the event branch it is the event's EventData1, passed
		// with 100 to GetSpecialStoryData.
		if (_intSelectChara != 100) {
			customChapter.SetData(DataManager.GetUserStoryData().GetSelections(_intSelectChara)[idx], evdel);
		}
		else {
			UserStoryData story = DataManager.GetUserStoryData().GetSpecialStoryData(_intSelectChara, idx);

			customChapter.SetData(story, evdel);
		}
	}

	#region アイコンボタンのイベント
	/// <summary>
	/// スペシャルストーリーをクリックした時に呼ばれる
	/// </summary>
	public void ClickSpecial() {

		_intSelectChara = 100;
		dispChapter();
	}

	public void ClickMainChapter() {

		_intSelectChara = 0;
		dispChapter();
	}

	/// <summary>
	/// クリックした時にキャラアイコンに対して呼ばれる
	/// </summary>
	public void ClickCharaChapter(SideStoryIcon customFaceIcon) {

		_intSelectChara = customFaceIcon.IntIndex;
		dispChapter();
	}

	/// <summary>
	/// 章ボタンをクリックした時
	/// </summary>
	public void ClickStoryChapter(StoryChapter customChapter) {

		MainStoryStart(customChapter._CustomStory, 0);
		// A KPI event is sent only for stories whose Chapter is 0.
		if (customChapter._CustomStory.Chapter == 0) {
			AppConstant.SendKpiEvent(AppConstant.GetStoryEventID(customChapter._CustomStory));
		}
	}
	#endregion

	/// <summary>
	/// Locks all input until StoryMain answers; both StoryFound and StoryNotFound release the lock.
	/// Start passes isFade false for the tutorial and battle-resume paths.
	/// </summary>
	void MainStoryStart(UserStoryData userstory, int idx, bool isFade = true) {
		ScreenLockAll.Begin(gameObject);

		_customMain = _gobjStory.transform.GetComponent<StoryMain>();
		_customMain.SetStoryData(userstory, () => {
			StoryFound(idx, isFade);
		}, StoryNotFound);
	}

	public void StoryFound(int idx, bool isFade) {
		ScreenLockAll.End(gameObject);

		if (isFade == true) {
			Singleton<MenuSceneFadeManager>.Instance.FadePageChange(() => {
				StoryStart(idx);
			}, true);
		}
		else {
			StoryStart(idx);
		}
	}

	void StoryStart(int idx) {

		// Hides every root except the story root before starting playback at idx.
		changePage(PAGE_TYPE.STORY);

		DisplayChanger.ObjectChangeNoAnim(_gobjChapter, _gobjStory, true);

		_customMain = _gobjStory.transform.GetComponent<StoryMain>();
		_customMain.SetInitData(idx);
	}

	public void StoryNotFound() {
		ScreenLockAll.End(gameObject);

		DialogUtil.OpenDefaultDialogError("エラー", "ストーリーデータの読み込みに失敗しました。\n再度お試し下さい。", null);
	}

	/// <summary>
	/// ストーリー終了ボタンメソッド
	/// </summary>
	public void ClickStoryEnd() {

		Singleton<MenuSceneFadeManager>.Instance.FadePageChange(() => {
			partReDisp();
		}, false);
	}

	/// <summary>
	/// 章選択画面に戻ってくるボタン
	/// </summary>
	void partReDisp() {

		// Restores the menu, shows the part list, and re-registers doBack, which was left in place
		// during the story.
		MenuStatusSetting.SetVisible(true,true);

		dispPart();

		DisplayChanger.ObjectChangeNoAnim(_gobjEnd, _gobjPart, true);
		MenuStatusSetting.CustomGetSceneChanger.SetBack(new EventDelegate(doBack));

		// BGM is changed only when a SoundManager instance exists.
		if (Singleton<SoundManager>.Instance != null) {
			MenuStatusSetting.CustomGetSceneChanger.ExecBGM(SceneChanger.PAGE_KIND.STORY);
		}

		Singleton<MenuSceneFadeManager>.Instance.SetFadeEndAction(() => {
			//===voice===
			SoundUtility.ExecVoice(transform, ContentData.EnumVoiceGroup.MAIN_CLEAR_ALL);
			//==========
		});
	}

	void addCharaForGrid(Transform grid, int chara) {
		GameObject gobjFace = Instantiate(Resources.Load(PREFAB_SIDESTORYICON)) as GameObject;
		gobjFace.transform.parent = grid;
		gobjFace.transform.localScale = Vector3.one;
		gobjFace.name = OBJ_NAME_FACEICON + chara;

		SideStoryIcon customIcon = gobjFace.transform.GetComponent<SideStoryIcon>();

		EventDelegate evdel = new EventDelegate(() => {
			ClickCharaChapter(customIcon);
		});

		// The second argument is true only when the character has at least one story selection.
		customIcon.SetData(chara, DataManager.GetUserStoryData().GetSelections(chara).Count > 0, evdel);
	}

	void changePage(PAGE_TYPE type) {

		// STORY and END show only their own root.
		if (type == PAGE_TYPE.STORY ||
			type == PAGE_TYPE.END) {
			_gobjPart.SetActive(type == PAGE_TYPE.PART);
			_gobjChapter.SetActive(type == PAGE_TYPE.CHAPTER);
			_gobjStory.SetActive(type == PAGE_TYPE.STORY);
			_gobjEnd.SetActive(type == PAGE_TYPE.END);
		}
		else {
			// For PART and CHAPTER the current page stays active alongside the target. For
			// example, PART to CHAPTER leaves both roots on for the transition that dispChapter
			// starts.
			_gobjPart.SetActive(_customNowPage == PAGE_TYPE.PART || type == PAGE_TYPE.PART);
			_gobjChapter.SetActive(_customNowPage == PAGE_TYPE.CHAPTER || type == PAGE_TYPE.CHAPTER);
			_gobjStory.SetActive(type == PAGE_TYPE.STORY);
			_gobjEnd.SetActive(type == PAGE_TYPE.END);
		}

		_customNowPage = type;

		// The back sprite shows only on the two list pages.
		transform.Find("SprBack").gameObject.SetActive(_customNowPage == PAGE_TYPE.PART || _customNowPage == PAGE_TYPE.CHAPTER);

		if (type == PAGE_TYPE.PART) {
			MenuStatusSetting.CustomGetSceneChanger.SetHeader(PAGE_ID, (int)type, -1, -1);
		}
		else if (type == PAGE_TYPE.CHAPTER) {
			// The third header argument is 1 for the main list, 3 for the event list, and PAGE_ID
			// for character lists. STORY and END clear the header with -1 throughout.
			int idx = PAGE_ID;
			if (_intSelectChara == 0) {
				idx = 1;
			}
			else if (_intSelectChara == 100) {
				idx = 3;
			}
			MenuStatusSetting.CustomGetSceneChanger.SetHeader(PAGE_ID, (int)type, idx, -1);
		}
		else {
			MenuStatusSetting.CustomGetSceneChanger.SetHeader(-1, -1, -1, -1);
		}
	}
}
