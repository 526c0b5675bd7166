/*
 * Drives a home menu screen with five pages (main, events, mail, ranking, profile) that share one
 * header and one back button. Page buttons fade through MenuSceneFadeManager, optionally run a
 * server request, and then a disp method calls changePage and swaps page roots with
 * DisplayChanger; doBack and changeMain reverse that. Lists are rebuilt by coroutines that clear a
 * grid, instantiate prefabs from Resources and reposition it, and each of those builds ends by
 * calling SetCallbackEnd on the fade manager. Update animates the main page's swipe hints and
 * rotates event banners using textures preloaded into _lstResTex, which OnDestroy releases.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Http;

public class Home : MonoBehaviour {

	/// <summary>
	/// Page ids; changePage passes the cast value as the second header argument, so reordering
	/// these changes what the header receives.
	/// </summary>
	private enum PAGE_TYPE{MAIN,EVENT,MAIL,RANKING,PROFILE}

	/// <summary>
	/// Names of child objects under this transform that Start resolves with FindChild; a missing
	/// child makes the .gameObject access throw there.
	/// </summary>
	private const string ROOT_NAME_MAIN = "RootMain";
	private const string ROOT_NAME_EVENT = "RootEvent";
	private const string ROOT_NAME_MAIL = "RootMail";
	private const string ROOT_NAME_RANKING = "RootRanking";
	private const string ROOT_NAME_HOME_BANNER = "RootHomeBanner";

	/// <summary>
	/// Paths under a Resources folder, passed to Resources.Load or DialogUtil.OpenDialog.
	/// </summary>
	private const string PREFAB_EVENT = "Prefabs/Home/Event";
	private const string PREFAB_EVENTDIALOG = "Prefabs/Home/EventDialog";
	private const string PREFAB_MAIL = "Prefabs/Home/Mail";
	private const string PREFAB_MAILDIALOG = "Prefabs/Home/MailDialog";
	private const string PREFAB_RANKING_CHARA = "Prefabs/Home/RankingCharacter";
	private const string PREFAB_RANKING_DATE = "Prefabs/Home/RankingDate";
	private const string PREFAB_RANKING_SELDIALOG = "Prefabs/Home/RankingSelectDialog";
	private const string PREFAB_SERIALCODE = "Prefabs/Option/SerialCodeDialog";

	/// <summary>
	/// Header page id sent with every changePage call; dispMain immediately overwrites the header
	/// with all -1 values.
	/// </summary>
	private const int PAGE_ID = 1;

	/// <summary>
	/// Seconds each banner stays on the event page before Update calls setBanner(false).
	/// </summary>
	private const float EVENT_CHANGE_SEC = 3f;

    /// <summary>
    /// Length of one swipe-hint cycle in frames; with a ratio of 0.5 this gives (int)30.0 = 30
    /// frames.
    /// </summary>
    private static readonly int CIRCLE_FRAME = (int)(60 * ContentData.FRAMERATE_RATIO);

	/// <summary>
	/// Page currently shown; only changePage writes it, and Update and doBack branch on it.
	/// </summary>
	private PAGE_TYPE _customNowPage = PAGE_TYPE.MAIN;
	private ContentData.EnumMailType _customMailType;
	/// <summary>
	/// Bulk mail action chosen by ClickAllReceive or ClickAllDelete; doMailAPI picks the ID list
	/// from it and mailAllCallback picks the result text from it.
	/// </summary>
	private ContentData.EnumMailStatusFlag _customMailStatus =  ContentData.EnumMailStatusFlag.StatusNoread;

	private GameObject _gobjMain = null;
	private GameObject _gobjEvent = null;
	private GameObject _gobjMail = null;
	private GameObject _gobjRanking = null;
	private GameObject _gobjProfile = null;

	/// <summary>
	/// Frame counter for circleDisp; starting at CIRCLE_FRAME means the first Update draws the end
	/// of a cycle and the next one wraps to 0.
	/// </summary>
	private int _intCircleFrame = CIRCLE_FRAME;
	/// <summary>
	/// Holds two meanings in turn: setMail turns it into the distance scrolled since the last
	/// rebuild, and addMail stores the freshly reset scroll y back into it for the next comparison.
	/// </summary>
	private float _fltDefaultScrollY = 0f;
	
	/// <summary>
	/// Half of how far the background sprite overflows the clip region, minus 1, set in Start; e.g.
	/// a 1400 wide background clipped at 1080 gives (1400 - 1080) / 2 - 1 = 159. Update shows each
	/// side's swipe hint only while the scroll x is inside this bound.
	/// </summary>
	private float _fltLimitX = 0f;
	
	/// <summary>
	/// Events valid when the event page was built; setBanner and setEventTexture index it with
	/// _intEventIndex.
	/// </summary>
	private IList<UserEventData> _lstNowEvent = new List<UserEventData>();
	/// <summary>
	/// Banner textures loaded in addEvent, one for each non-null event in _lstNowEvent order;
	/// setEventTexture reads entry _intEventIndex, and deleteEventRes disposes them.
	/// </summary>
	private List<TResourceAutoPtr<AssetResourceObject>> _lstResTex = new List<TResourceAutoPtr<AssetResourceObject>>();
	/// <summary>
	/// Player icon texture for the main page; reset on load failure and disposed in OnDestroy.
	/// </summary>
	private TResourceAutoPtr<LocalResourceObject> _resTex = new TResourceAutoPtr<LocalResourceObject>();

	/// <summary>
	/// Seconds accumulated on the event page since the last banner change.
	/// </summary>
	private	float _fltEventChange = 0f;
	/// <summary>
	/// Position of the shown banner in _lstNowEvent; wraps to 0 past the end.
	/// </summary>
	private int _intEventIndex = 0;

    /// <summary>
    /// Stays null when the home banner child or its component is absent; Update then skips it.
    /// </summary>
    private EventHomeBanner _customHomeEventBanner;

    /// <summary>
    /// Roots are resolved first because dispMain, the clip setup and the icon loading all read
    /// _gobjMain, and changePage toggles every root, so all five must be set before dispMain runs.
    /// </summary>
    private void Start () {

		// ルートオブジェクト取得
		_gobjMain = transform.FindChild(ROOT_NAME_MAIN).gameObject;
		_gobjEvent = transform.FindChild(ROOT_NAME_EVENT).gameObject;
		_gobjMail = transform.FindChild(ROOT_NAME_MAIL).gameObject;
		_gobjRanking = transform.FindChild(ROOT_NAME_RANKING).gameObject;
		_gobjProfile = ProfileUtility.SetProfile(transform);
		
		// 初期表示
		this.dispMain();

		// クリッピング調整
		_gobjMain.transform.FindChild("SrvView").GetComponent<UIPanel>().baseClipRegion = new Vector4(0,0,Mathf.Min(ContentData.ASPECT_RATIO,ContentData.DEFAULT_ASPECT_RATIO) * ContentData.DEFAULT_SCREEN_HEIGHT,ContentData.DEFAULT_SCREEN_HEIGHT);
		// The clip width first becomes the smaller of the current and default aspect times the
		// default height, then is forced to 1080 when the screen is narrower than 1080 scaled by
		// height. E.g. if the screen height equals the default height, the rate is 1 and any width
		// under 1080 pixels triggers the override.
		float fltLimitWidth = 1080f;
		int intHeight = Screen.height;
		int intWidth = Screen.width;
		float fltRateScreen = intHeight / ContentData.DEFAULT_SCREEN_HEIGHT;
		if(intWidth < fltLimitWidth * fltRateScreen){
			_gobjMain.transform.FindChild("SrvView").GetComponent<UIPanel>().baseClipRegion = new Vector4(0,0,fltLimitWidth,ContentData.DEFAULT_SCREEN_HEIGHT);
		}

		// アイコン設定
		UITexture texIcon = _gobjMain.transform.FindChild("SrvView/TexThumbnail").GetComponent<UITexture>();
		GameObject gobjDefaultIcon = _gobjMain.transform.FindChild("SrvView/SprDefaultThumbnail").gameObject;
		// The callback first shows the character's default thumbnail, so a failed or non-local
		// load leaves that sprite visible and releases the resource; only a LocalResourceObject
		// swaps in the loaded texture.
		this._resTex.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<LocalResourceObject>(DataManager.GetUserStatusData().GetIconImage(),(o) => 
            {
                texIcon.gameObject.SetActive(false);
                gobjDefaultIcon.SetActive(true);
                gobjDefaultIcon.transform.GetComponent<UISprite>().spriteName = DataManager.GetUserStatusData().MasterCharactor.DefaultThumbnail;

    			if(o.IsFailed()){
					this._resTex.Reset();
					return;
				} else {
					LocalResourceObject loc = o as LocalResourceObject;
					if(null != loc) {
						texIcon.gameObject.SetActive(true);
    	                gobjDefaultIcon.SetActive(false);
						texIcon.mainTexture = loc.GetTexture2D();
                        
                        // プロフィール画像保存の時はサーバにアップ
                        bool isSucceeded = false;
                        // A successful read of exactly 1 for the thumbnail upload preference sends
                        // the downloaded bytes through ScreenShotScript.Upload; any other value or
                        // a failed read sends nothing.
                        int nRetVal = PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumImageUpload.THUMBNAIL, out isSucceeded);
                        if (isSucceeded && (1 == nRetVal)) {
                            ScreenShotScript.Upload(loc.GetWWW().bytes,null, null);
                        }
					} else {
						// 取得失敗時に初期化を呼ぶ
						this._resTex.Reset();
					}
				}
			}));

		// 左右を隠す制限
		_fltLimitX = (_gobjMain.transform.FindChild("SrvView/SprBgHome").GetComponent<UISprite>().width 
		              - _gobjMain.transform.FindChild("SrvView").GetComponent<UIPanel>().baseClipRegion.z)/2 - 1;
		// Plays a greeting for the selected character from the groups that fit the current time;
		// ClickSpeaker replays it.
		execVoice();

        // イベントバナー情報を取得して差し込む
        this.setHomeBanner();

		// Called after all setup in Start, including the icon request, whose callback may arrive
		// later.
		Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
	}

	/// <summary>
	/// Runs every frame; only the main and event pages have per-frame work, and the home banner is
	/// shown only on the main page.
	/// </summary>
	private void Update(){

		if(_customNowPage == PAGE_TYPE.MAIN){
			// goRight holds RootLeft and goLeft holds RootRight; RootLeft shows while the scroll x
			// is below _fltLimitX and RootRight while it is above -_fltLimitX.
			Transform goRight = _gobjMain.transform.FindChild("PnlCircle/RootLeft");
			Transform goLeft = _gobjMain.transform.FindChild("PnlCircle/RootRight");

			float fltPosX = _gobjMain.transform.FindChild("SrvView").localPosition.x;

			//位置によって表示を出したり消したり
			goRight.gameObject.SetActive(_fltLimitX > fltPosX);
			goLeft.gameObject.SetActive(-1 * _fltLimitX < fltPosX);
			
			// Counts 0 through CIRCLE_FRAME inclusive: once the counter passes CIRCLE_FRAME it
			// restarts at 0 before drawing, so both hints fade in step.
			if(_intCircleFrame > CIRCLE_FRAME){
				_intCircleFrame = 0;
			}
			circleDisp(goRight);
			circleDisp(goLeft);
			_intCircleFrame ++;
		} else if(_customNowPage == PAGE_TYPE.EVENT){
			// Accumulating Time.deltaTime makes the rotation time-based rather than frame-based;
			// the timer is zeroed after each change, so any overshoot past EVENT_CHANGE_SEC is
			// dropped.
			_fltEventChange += Time.deltaTime;
			if(_fltEventChange > EVENT_CHANGE_SEC){
				this.setBanner(false);
				_fltEventChange = 0f;
			}
		}

        // SetVisible runs every frame, so the banner hides as soon as changePage leaves MAIN and
        // returns with it.
        if (_customHomeEventBanner != null)
        {
            _customHomeEventBanner.SetVisible(_customNowPage == PAGE_TYPE.MAIN);
        }
	}

	// メイン表示
	private void dispMain(){
		// changePage first sets the header with PAGE_ID and MAIN; the SetHeader call after it
		// replaces that with all -1 values, and SetBack(null) matches what changePage already set.
		this.changePage(PAGE_TYPE.MAIN);
		MenuStatusSetting.CustomGetSceneChanger.SetHeader(-1,-1,-1,-1);
		MenuStatusSetting.CustomGetSceneChanger.SetBack(null);

		//メール通知表示切替
		int intUnreadMail = DataManager.GetUserMailData().GetUnreadDataNum() + DataManager.GetUserInfoData().GetUnreadDataNum();
		// The unread dot counts unread entries of both the mail and info lists, so it stays lit
		// while either has any.
		_gobjMain.transform.FindChild("PnlMail/SprMailNoRead").gameObject.SetActive(intUnreadMail > 0);
	}

	// イベント表示処理
	private void getEvent(){
		// dispEvent is passed to Connect205ReceiveEvent.StartConnection as its callback; the page
		// switch happens inside that callback, not here.
		Connect205ReceiveEvent.StartConnection(dispEvent);
	}
	private void dispEvent(){
		this.changePage(PAGE_TYPE.EVENT);
		// changePage leaves the main root active along with the event root, and ObjectChangeNoAnim
		// receives both as from and to.
		DisplayChanger.ObjectChangeNoAnim(_gobjMain,_gobjEvent,true);
		setEvent();
	}

	// メール表示処理
	private void getMail(){
		// Same pattern as getEvent: dispMail is the request's callback.
		Connect212ReceiveInfoMail.StartConnection(dispMail);
	}

	private void dispMail(){
		this.changePage(PAGE_TYPE.MAIL);
		DisplayChanger.ObjectChangeNoAnim(_gobjMain,_gobjMail,true);
		// The mail page always opens on the INFO tab.
		ClickNews();
	}

	// ランキング表示処理
	private void getRanking(){
		// Cached ranking entries are cleared before the request, so stale entries from a previous
		// visit are gone before it runs.
		DataManager.GetUserRankingData().Clear();
        Connect203ReceiveRanking.StartConnection(dispRanking);
	}
	private void dispRanking(){
		this.changePage(PAGE_TYPE.RANKING);
		DisplayChanger.ObjectChangeNoAnim(_gobjMain,_gobjRanking,true);
		// setRanking fills the character grid and the RootOpen date; SetRankingHeader then fills
		// RootJoin and the join button.
		setRanking();
		SetRankingHeader();
	}

	// プロフィール表示処理
	private void dispProfile(){
		this.changePage(PAGE_TYPE.PROFILE);
		DisplayChanger.ObjectChangeNoAnim(_gobjMain,_gobjProfile,true);
	}

	//***** 固定ボタンイベント
	public void ClickEvent(){
		// The fade wraps the whole fetch-and-display chain; these buttons pass true as the second
		// argument, while ClickProfile and doBack pass false.
		Singleton<MenuSceneFadeManager>.Instance.FadePageChange(delegate{getEvent();},true);
	}
	public void ClickMail(){
		Singleton<MenuSceneFadeManager>.Instance.FadePageChange(delegate{getMail();},true);
	}
	public void ClickRanking(){
		Singleton<MenuSceneFadeManager>.Instance.FadePageChange(delegate{getRanking();},true);
	}
	
	//***** メインページ遷移イベント
	public void ClickPC(){
	}
	public void ClickSpeaker(){
		// Replays the greeting with groups recomputed from the current time.
		execVoice();
	}
	public void ClickProfile(){
		// Profile has no server request; dispProfile runs directly inside the fade.
		Singleton<MenuSceneFadeManager>.Instance.FadePageChange(delegate{dispProfile();},false);
	}
	
	//***** ランキング参加イベント
	public void ClickRankingJoin(){
		RankingSelectDialog rankingSelect = DialogUtil.OpenDialog<RankingSelectDialog>(PREFAB_RANKING_SELDIALOG);
		rankingSelect.SetHome(this);
	}

	//***** メール
	public void ClickNews(){//お知らせ
		// Switching tabs rebuilds the list without isSave, so the scroll position is not restored.
		setMail(ContentData.EnumMailType.INFO);
	}
	
	public void ClickMember(){//メンバーストーリー
		setMail(ContentData.EnumMailType.MAIL);
	}
	
	public void ClickAllReceive(){
		// Receive-all runs immediately; delete-all below waits for the confirmation dialog's OK
		// callback.
		_customMailStatus = ContentData.EnumMailStatusFlag.StatusRead;
		doMailAPI();
	}
	
	public void ClickAllDelete(){
		_customMailStatus = ContentData.EnumMailStatusFlag.StatusDelete;
		DialogUtil.OpenDefaultDialogConfirm("削除確認","\n\n一括削除してもよろしいですか？",() => doMailAPI(), null);
	}
	
	/// <summary>
	/// Picks the ID list from tab and action: delete sends read entries, any other action sends
	/// unread ones. INFO uses Connect302 and the info data, MAIL uses Connect301 and the mail data;
	/// with neither tab type nothing happens.
	/// </summary>
	private void doMailAPI(){
		int[] lstId;
		CustomButton btnMail = null;
		if(_customMailType == ContentData.EnumMailType.INFO){
			if(_customMailStatus == ContentData.EnumMailStatusFlag.StatusDelete){
				lstId = DataManager.GetUserInfoData().GetReadInfoList();
				btnMail = _gobjMail.transform.FindChild("PnlButton/SprAllDelete").GetComponent<CustomButton>();
			} else {
				lstId = DataManager.GetUserInfoData().GetNoReadInfoList();
				btnMail = _gobjMail.transform.FindChild("PnlButton/SprAllReceive").GetComponent<CustomButton>();
			}
			// An empty list sends no request, shows no dialog and sets that button's sound effect
			// to None.
			if(lstId.Length==0){
				if(btnMail != null){
					btnMail.SetSeType(CustomButton.SEType.None);
				}
				return;
			}
			// The status enum is cast to int for the request; the lambda records which tab the
			// callback belongs to.
			Connect302UpdateInfoStatus.StartConnection(lstId,(int)_customMailStatus,() => mailAllCallback(true));
		} else if(_customMailType == ContentData.EnumMailType.MAIL){
			if(_customMailStatus == ContentData.EnumMailStatusFlag.StatusDelete){
				lstId = DataManager.GetUserMailData().GetReadMailList();
				btnMail = _gobjMail.transform.FindChild("PnlButton/SprAllDelete").GetComponent<CustomButton>();
			} else {
				lstId = DataManager.GetUserMailData().GetNoReadMailList();
				btnMail = _gobjMail.transform.FindChild("PnlButton/SprAllReceive").GetComponent<CustomButton>();
			}
			if(lstId.Length==0){
				if(btnMail != null){
					btnMail.SetSeType(CustomButton.SEType.None);
				}
				return;
			}
			Connect301UpdateMailStatus.StartConnection(lstId,(int)_customMailStatus,() => mailAllCallback(false));
		}
	}
	
	private void mailAllCallback(bool isInfo){
		// Only the info path checks the 302 error state; on an error it returns without a dialog
		// or list refresh.
		if(isInfo && !ConnectErrorCheckUtility.Check302Error()){
			return;
		}
		string strResult = string.Empty;
		if(_customMailStatus == ContentData.EnumMailStatusFlag.StatusDelete){
			strResult = "削除";
		} else if(_customMailStatus == ContentData.EnumMailStatusFlag.StatusRead){
			strResult = "受信";
		}

		// The count comes from GetReceiveNum after the request and feeds both the dialog text and
		// mailReset; the KPI event fires only for info with a count above 0.
		int intCount = 0;
		if(_customMailType == ContentData.EnumMailType.INFO){
			intCount = DataManager.GetUserInfoData().GetReceiveNum();
			if(intCount > 0){
				AppConstant.SendKpiEvent(29811);
			}
		} else {
			intCount = DataManager.GetUserMailData().GetReceiveNum();
		}
		MenuStatusSetting.SetStatusValue();
		// The message is built from intCount and the same action word as the title; closing the
		// dialog calls mailReset with that count.
		DialogUtil.OpenDefaultDialogComplete(strResult + "完了","\n\n" + intCount + "件" + strResult + "しました。",
		                                     ()=> mailReset(intCount), 350);
	}
	
	/// <summary>
	/// Rebuilds the current tab with isSave true only when something changed; with a count of 0 the
	/// list and scroll stay as they are.
	/// </summary>
	public void mailReset(int cnt){
		if(cnt > 0){
			setMail(_customMailType,true);
		}
	}

	/// <summary>
	/// Opens a new EventDialog for the tapped entry; used by the grid rows and by the rotating
	/// banner.
	/// </summary>
	private void eventClick(EventInfo eve){

		EventDialog custom = DialogUtil.OpenDialog<EventDialog>(PREFAB_EVENTDIALOG);
		custom.SetData(eve);
	}

	private void mailClick(Mail mail){
		
		MailDialog custom = DialogUtil.OpenDialog<MailDialog>(PREFAB_MAILDIALOG);
		// The dialog gets the info or mail payload matching the current tab, plus this instance.
		if(_customMailType == ContentData.EnumMailType.INFO){
			custom.SetData(mail._CustomInfo,this);
		} else if(_customMailType == ContentData.EnumMailType.MAIL){
			custom.SetData(mail._CustomMail,this);
		}
	}

	//***** 戻る処理
	private void doBack(){
		// Back handler installed by changePage on every page except MAIN; each branch fades to
		// main and hands the page being left to changeMain.
		switch(_customNowPage){
		case PAGE_TYPE.MAIN:
			break;
		case PAGE_TYPE.EVENT:
			Singleton<MenuSceneFadeManager>.Instance.FadePageChange(delegate{changeMain(_gobjEvent);},false);
			break;
		case PAGE_TYPE.MAIL:
			Singleton<MenuSceneFadeManager>.Instance.FadePageChange(delegate{changeMain(_gobjMail);},false);
			break;
		case PAGE_TYPE.RANKING:
			Singleton<MenuSceneFadeManager>.Instance.FadePageChange(delegate{changeMain(_gobjRanking);},false);
			break;
		case PAGE_TYPE.PROFILE:
			Singleton<MenuSceneFadeManager>.Instance.FadePageChange(delegate{changeMain(_gobjProfile);},false);

			//アニメデフォルトに戻す対応
            GameObject default_thumbnail = _gobjMain.transform.FindChild("SrvView/SprDefaultThumbnail").gameObject;
            // Resets the default thumbnail's sprite to the selected character's, but only while
            // the default sprite is the one showing.
            if(default_thumbnail.activeSelf){
                default_thumbnail.transform.GetComponent<UISprite>().spriteName = DataManager.GetUserStatusData().MasterCharactor.DefaultThumbnail;
            }

			break;
		}
	}

	//**** メインに戻る
	private void changeMain(GameObject bef){
		// dispMain runs first, so changePage sees the old page as current and keeps it active;
		// ObjectChangeNoAnim then moves from that page to main with false as its third argument.
		dispMain();
		DisplayChanger.ObjectChangeNoAnim(bef,_gobjMain,false);
	}

	//**** ランキングヘッダー設定
	public void SetRankingHeader(bool isReset = true){
		//ヘッダー
		UserRankingData ranking = DataManager.GetUserRankingData().GetRanking(0);
		// Uses ranking entry 0. Sprite choice, first match wins: no entry or not started gives
		// Ready, an open entry gives Join, a selected character id above 0 gives that character's
		// frame, an existing event gives the current character's frame, otherwise EntryEnd. Only
		// Join enables the button.
		bool isJoin = false;
		string strHeaderCharaImage = string.Empty;
		Transform goParent = _gobjRanking.transform.FindChild("RootJoin");
		if(ranking != null){
			addRankingDateObject(goParent,ranking,true,isReset);
			if(ranking.IsNotEntryStart()){
				// エントリー開始前
				strHeaderCharaImage = "Ready";
			} else if (ranking.IsExistEntry()){
                // 参加可能
                strHeaderCharaImage = "Join";
                isJoin = true;
			} else if(ranking.SelectCidRanking > 0){
                // 選択キャラクターからランキング選択フレーム取得
                strHeaderCharaImage = DataManager.GetUserCharacterData().GetValue(ranking.SelectCidRanking).MasterCharactor.RankingSelectFrameImage;
			} else if(ranking.IsExistEvent()){
                // 現在のキャラクターからランキング選択フレーム取得
                strHeaderCharaImage = DataManager.GetUserCharacterData().GetValue(DataManager.GetUserStatusData().SelectCid).MasterCharactor.RankingSelectFrameImage;
			} else {
				// エントリー終了後
				strHeaderCharaImage = "EntryEnd";
			}
		} else {
			//未開始ならReady
			strHeaderCharaImage = "Ready";
			// Both branches still create or update the date object in RootJoin; with no entry it
			// receives null.
			addRankingDateObject(goParent,ranking,true,isReset);
        }
        // The same child carries the sprite and the button, so the image and the enable state
        // always change together.
        _gobjRanking.transform.FindChild("SprJoin").GetComponent<UISprite>().spriteName = strHeaderCharaImage;
        _gobjRanking.transform.FindChild("SprJoin").GetComponent<CustomButton>().SetEnable(isJoin);
    }

	//**** ランキング設定
	private void setRanking(){
		// gridClear finishes its loop inside StartCoroutine, so old rows are already deactivated
		// before addRankingChara adds new ones; entry 1 fills RootOpen without the join flag.
		Transform goGrid = _gobjRanking.transform.FindChild("GrdChara");
		StartCoroutine(gridClear(goGrid));
		StartCoroutine(addRankingChara(goGrid));

		Transform goParent = _gobjRanking.transform.FindChild("RootOpen");
		addRankingDateObject(goParent,DataManager.GetUserRankingData().GetRanking(1),false);
	}

	//**** イベント設定
	private void setEvent(){
		// The event list is refreshed and the old banner textures released before addEvent loads
		// new ones.
		_lstNowEvent = DataManager.GetUserEventData().GetValidList();
		deleteEventRes();
		Transform goGrid = _gobjEvent.transform.FindChild("SrvEvent/GrdEvent");
		StartCoroutine(addEvent(goGrid));
	}
	
	//***** シーンぼ初期化処理の後にイベント追加
	private IEnumerator addEvent(Transform grid){
		// Running gridClear inline keeps clearing and adding in order within one coroutine.
		IEnumerator co = gridClear(grid);
		while(co.MoveNext()){
			yield return co.Current;
		}

		// Builds one row per valid event via addEventObject, which reads _lstNowEvent by the same
		// index.
		for(int i=0;i < DataManager.GetUserEventData().GetValidCount();i++){
			this.addEventObject(grid,i);
		}
		grid.GetComponent<UIGrid>().Reposition();
		UIScrollView srvScroll = grid.parent.GetComponent<UIScrollView>();
		srvScroll.ResetPosition();

		// 全テクスチャキャッシュ
		yield return null;
		// After one frame, starts a non-cached texture load for each non-null event and keeps its
		// holder in _lstResTex.
		for(int i=0;i < _lstNowEvent.Count;i++){
			UserEventData data = _lstNowEvent[i];
			if(data != null){
				TResourceAutoPtr<AssetResourceObject> resTex = new TResourceAutoPtr<AssetResourceObject>();
				resTex.Reset(Singleton<ResourceManager>.Instance.CreateResourceObjectNoCache<AssetResourceObject>(data.BannerImage));
				_lstResTex.Add(resTex);
			}
		}
		// Polls until no load is pending: each pass scans the holders, yields a frame at each one
		// still loading, and repeats until a full pass finds every one failed, finished, null or
		// empty. With no holders the first pass ends the wait.
		bool loadEnd = false;
		while(true){
			loadEnd = true;
			foreach(TResourceAutoPtr<AssetResourceObject> resTex in _lstResTex){
				if(resTex == null){
					continue;
				}
				if(resTex.Ptr == null){
					continue;
				}
				if(resTex.Ptr.IsFailed() || resTex.Ptr.IsConstructed()){
					continue;
				}
				loadEnd = false;
				yield return null;
			}
			if(loadEnd){
				break;
			}
		}

		//イベント切り替え準備
		_fltEventChange = 0f;
		// The timer restarts so the first banner gets its full EVENT_CHANGE_SEC, and
		// setBanner(true) shows index 0 only after the textures are ready.
		this.setBanner(true);
		Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
	}

	//***** ランキングキャラ追加
	private IEnumerator addRankingChara(Transform grid){
		// Adds rows 1 through MAIN_CHARACTOR_NUM; e.g. with 5 characters, idx runs 1 to 5.
		for(int i=1;i < 1 + ContentData.MAIN_CHARACTOR_NUM;i++){
			this.addRankingCharaObject(grid,i);
		}
		grid.GetComponent<UIGrid>().Reposition();
		yield return null;
		Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
	}

	//***** イベントデータからオブジェクト作成
	private void addEventObject(Transform grid,int idx){
		
		// Each row is parented under the grid at unit scale and zero position; UIGrid.Reposition
		// later lays the rows out.
		GameObject gobjEvent = Instantiate(Resources.Load(PREFAB_EVENT)) as GameObject;
		gobjEvent.transform.parent = grid;
		gobjEvent.transform.localScale = Vector3.one;
		gobjEvent.transform.localPosition = Vector3.zero;
		EventInfo custom = gobjEvent.transform.GetComponent<EventInfo>();
		
		//押下設定
		EventDelegate eve = new EventDelegate(() => eventClick(custom));
		// The click delegate captures the row's own EventInfo, so tapping opens the dialog for
		// that row.
		custom.SetData(_lstNowEvent[idx],eve);
		
	}

	//***** イベントデータ
	
	private void deleteEventRes(){
		// Disposes every holder, then empties the list so setEventTexture finds no stale entries.
		for(int i=0;i < _lstResTex.Count;i++){
			if(_lstResTex[i] != null){
				_lstResTex[i].Dispose();
			}
		}
		_lstResTex.Clear();
	}

	//**** メールページ設定
	private void setMail(ContentData.EnumMailType type,bool isSave = false){
		// Stores the tab before the coroutines run, since addMail, addMailObject and doMailAPI all
		// read _customMailType.
		_customMailType = type;
		Transform goGrid = _gobjMail.transform.FindChild("SrvMail/GrdMail");
		// Turns the stored default y into the distance scrolled since the last rebuild, e.g.
		// stored 200 and current 800 gives 600; addMail consumes it.
		_fltDefaultScrollY = goGrid.parent.transform.localPosition.y - _fltDefaultScrollY;
        StartCoroutine(gridClear(goGrid));
		StartCoroutine(addMail(goGrid,isSave));

		// The news frame shows only on the INFO tab.
		_gobjMail.transform.FindChild("RootNewsFrame").gameObject.SetActive(type == ContentData.EnumMailType.INFO);
	}
	
	//***** メールデータ追加
	private IEnumerator addMail(Transform grid,bool isSave){

		// Input stays locked from the start of the build until one frame after layout.
		ScreenLockAll.Begin(gameObject);

		int intCount = 0;
		if(_customMailType == ContentData.EnumMailType.INFO){
			intCount = DataManager.GetUserInfoData().GetList().Count;
		} else if(_customMailType == ContentData.EnumMailType.MAIL){
			intCount = DataManager.GetUserMailData().GetList().Count;
		}

		// At most 100 rows are built, whatever the list length.
		intCount = Mathf.Min(intCount,100);

		for(int i=0;i < intCount;i++){
			this.addMailObject(grid,i);
		}
		grid.GetComponent<UIGrid>().Reposition();
		UIScrollView srvScroll = grid.parent.GetComponent<UIScrollView>();
		srvScroll.ResetPosition();

		// Scrollable range is content height minus visible height, e.g. 20 rows of 100 in an 800
		// clip gives 1200. It is 0 or negative when everything fits, and the restore below is then
		// skipped.
		float fltMax = intCount * grid.GetComponent<UIGrid>().cellHeight - srvScroll.panel.baseClipRegion.w;
		// Target offset is the scrolled distance plus a small proportional extra, e.g. 600 + 3 *
		// (600 / 1200) = 601.5, clamped to fltMax below.
		float fltChange = _fltDefaultScrollY + 3 * (_fltDefaultScrollY / fltMax);

		// The reset y becomes the new reference for setMail's next subtraction.
		_fltDefaultScrollY = srvScroll.transform.localPosition.y;
		if(isSave && fltMax > 0){
			if(fltMax < fltChange){
				fltChange = fltMax;
			}
			// Moves the clip offset and the transform by opposite amounts and sets the scroll bar
			// to the same fraction, e.g. 601.5 / 1200 ≈ 0.501.
			srvScroll.panel.clipOffset += new Vector2(0,fltChange * -1);
			srvScroll.transform.localPosition += new Vector3(0,fltChange,0);
			UIScrollBar bar = srvScroll.transform.parent.GetComponentInChildren<UIScrollBar>();
			bar.value = fltChange / fltMax;
		}
		yield return null;

		// Unlock and SetCallbackEnd come after the yield, so the new layout has had a frame.
		ScreenLockAll.End(gameObject);
		Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
	}
	
	private void addMailObject(Transform grid,int idx){
		
		GameObject gobjMail = Instantiate(Resources.Load(PREFAB_MAIL)) as GameObject;
		gobjMail.transform.parent = grid;
		gobjMail.transform.localScale = Vector3.one;
		gobjMail.transform.localPosition = Vector3.zero;
		Mail custom = gobjMail.transform.GetComponent<Mail>();
		
		//押下設定
		EventDelegate eve = new EventDelegate(() => mailClick(custom));
		// idx indexes the list of the current tab; addMail's count bound keeps it in range.
		if(_customMailType == ContentData.EnumMailType.INFO){
			custom.SetData(DataManager.GetUserInfoData().GetList()[idx],eve);
		} else if(_customMailType == ContentData.EnumMailType.MAIL){
			custom.SetData(DataManager.GetUserMailData().GetList()[idx],eve);
		}
		
	}

	private void addRankingCharaObject(Transform grid,int idx){
		
		GameObject gobjEvent = Instantiate(Resources.Load(PREFAB_RANKING_CHARA)) as GameObject;
		gobjEvent.transform.parent = grid;
		gobjEvent.transform.localScale = Vector3.one;
		gobjEvent.transform.localPosition = Vector3.zero;
		RankingCharacter custom = gobjEvent.transform.GetComponent<RankingCharacter>();

		// Each character row gets its index and null as the second argument.
		custom.SetScoreData(idx, null);

	}

	//***** グリッドの表示を全削除
	private IEnumerator gridClear(Transform grid){
		// Destroy only takes effect later in the frame, so childCount and indices stay stable
		// while looping; deactivating first hides the rows immediately.
		for(int i=0;i < grid.childCount;i++){
			GameObject gobj = grid.GetChild(i).gameObject;
			gobj.SetActive(false);
			Destroy(gobj);
		}
		yield break;
	}
	
	//***** バナー
	private void setBanner(bool isStart){
		// With isStart, shows the first banner in place; otherwise advances the index, clones the
		// current banner, slides from old to clone and puts the next texture on the clone. An
		// empty event list hides the banner.
		GameObject gobjNow = _gobjEvent.transform.FindChild("PnlBanner/RootBanner").gameObject;

		if(_lstNowEvent != null && _lstNowEvent.Count == 0){
			gobjNow.SetActive(false);
			return;
		}

		if(isStart){
			gobjNow.SetActive(true);
			_intEventIndex = 0;
			setEventTexture(gobjNow.transform.FindChild("TexBanner").GetComponent<UITexture>(),isStart);
		} else {
			//インデックス加算（全部消化したら最初に戻る）
			_intEventIndex ++;
			// Wraps: with 3 events, index 2 advances to 3 and resets to 0.
			if(_intEventIndex >= _lstNowEvent.Count){
				_intEventIndex = 0;
			}

			//全く同じインスタンスを作る
			GameObject gobjBef = Instantiate(gobjNow) as GameObject;
			// The clone takes the current banner's parent, scale, position and name, so after
			// delBanner destroys the original it is the one named RootBanner under that parent.
			gobjBef.transform.parent = gobjNow.transform.parent;
			gobjBef.transform.localScale = gobjNow.transform.localScale;
			gobjBef.transform.localPosition = gobjNow.transform.localPosition;
			gobjBef.name = gobjNow.name;

			// The texture width is passed as the slide distance for the transition.
			float fltWidth = gobjNow.transform.FindChild("TexBanner").GetComponent<UITexture>().width;
			StartCoroutine(delBanner(gobjNow,gobjBef,fltWidth));
			setEventTexture(gobjBef.transform.FindChild("TexBanner").GetComponent<UITexture>(),isStart);
		}
	}
	
	//***** バナー消す
	private IEnumerator delBanner(GameObject now,GameObject next,float fltWidth){
		// The transition coroutine is driven inline; the old banner is destroyed only after it
		// finishes and the frame ends.
		IEnumerator co = DisplayChanger.ObjectChange(now,next,true,false,null,fltWidth,false,false);
		while(co.MoveNext()){
			yield return co.Current;
		}
		yield return new WaitForEndOfFrame();
		Destroy(now);
	}
	
	//***** バナーイベントのテクスチャ設定
	private void setEventTexture(UITexture texture,bool isStart = false){

		// Falls back to null when the index is past the loaded holders, leaving the texture
		// hidden.
		TResourceAutoPtr<AssetResourceObject> resTex = _lstResTex.Count > _intEventIndex ? _lstResTex[_intEventIndex] : null;

		texture.gameObject.SetActive(false);
		if(resTex != null && resTex.Ptr != null && resTex.Ptr.IsConstructed()){
			AssetResourceObject res = resTex.Ptr;
			if(res != null){
				texture.gameObject.SetActive(true);
				texture.mainTexture = res.GetTexture2D();
				//イベント押下
				CustomButton custom = texture.transform.GetComponent<CustomButton>();
				EventInfo eve = null;
				// Finds the grid row with the same event number, so a banner tap opens the same
				// dialog as that row; if no row matches, no click handler is added.
				EventInfo[] lstEve = _gobjEvent.transform.FindChild("SrvEvent/GrdEvent").GetComponentsInChildren<EventInfo>();
				foreach(EventInfo tmp in lstEve){
					if(tmp.CustomEvent.NoEvent == _lstNowEvent[_intEventIndex].NoEvent){
						eve = tmp;
						break;
					}
				}
				if(eve != null){
					custom.onClick.Add(new EventDelegate(()=>eventClick(eve)));
				}
				//スワイプ状態から戻す
				if(!isStart){
					// Only for rotations, not for the first display.
					DisplayChanger.SetChangeStart();
				}
			}
		}
		
	}

	//***** 挨拶音声
	private void execVoice(){
		// The voice uses the selected character id and the groups from getVoiceGroup.
		SoundUtility.ExecVoice(transform,getVoiceGroup(),(int)DataManager.GetUserStatusData().SelectCid);
	}

	//***** 挨拶グループ取得
	private ContentData.EnumVoiceGroup[] getVoiceGroup(){
		// Builds the candidate voice groups from local time: Common always, exactly one
		// time-of-day group, exactly one month group, then any matching seasonal or special-day
		// groups.
		List<ContentData.EnumVoiceGroup> lstVoice = new List<ContentData.EnumVoiceGroup>();
		
		lstVoice.Add(ContentData.EnumVoiceGroup.Common);
		
		System.DateTime now = System.DateTime.Now;
		
		// Hour bands: 0-4 and 22-23 give Midnight, 5-9 Morning, 10-13 Noon, 14-17 Afternoon, 18-21
		// Evening; e.g. hour 21 gives Evening.
		if(now.Hour < 5){
			lstVoice.Add(ContentData.EnumVoiceGroup.Midnight);
		} else if(now.Hour < 10){
			lstVoice.Add(ContentData.EnumVoiceGroup.Morning);
		} else if(now.Hour < 14){
			lstVoice.Add(ContentData.EnumVoiceGroup.Noon);
		} else if(now.Hour < 18){
			lstVoice.Add(ContentData.EnumVoiceGroup.Afternoon);
		} else if(now.Hour < 22){
			lstVoice.Add(ContentData.EnumVoiceGroup.Evening);
		} else {
			lstVoice.Add(ContentData.EnumVoiceGroup.Midnight);
		}
		
		if(now.Month == 1){
			lstVoice.Add(ContentData.EnumVoiceGroup.Month_01);
		} else if(now.Month == 2){
			lstVoice.Add(ContentData.EnumVoiceGroup.Month_02);
		} else if(now.Month == 3){
			lstVoice.Add(ContentData.EnumVoiceGroup.Month_03);
		} else if(now.Month == 4){
			lstVoice.Add(ContentData.EnumVoiceGroup.Month_04);
		} else if(now.Month == 5){
			lstVoice.Add(ContentData.EnumVoiceGroup.Month_05);
		} else if(now.Month == 6){
			lstVoice.Add(ContentData.EnumVoiceGroup.Month_06);
		} else if(now.Month == 7){
			lstVoice.Add(ContentData.EnumVoiceGroup.Month_07);
		} else if(now.Month == 8){
			lstVoice.Add(ContentData.EnumVoiceGroup.Month_08);
		} else if(now.Month == 9){
			lstVoice.Add(ContentData.EnumVoiceGroup.Month_09);
		} else if(now.Month == 10){
			lstVoice.Add(ContentData.EnumVoiceGroup.Month_10);
		} else if(now.Month == 11){
			lstVoice.Add(ContentData.EnumVoiceGroup.Month_11);
		} else if(now.Month == 12){
			lstVoice.Add(ContentData.EnumVoiceGroup.Month_12);
		}
		
		// Day-range checks within a month can overlap, so one day can add several seasonal groups
		// at once.
		if(now.Month == 1 && now.Day >= 1 && now.Day <= 7){
			lstVoice.Add(ContentData.EnumVoiceGroup.New_Year);
		}
		if(now.Month == 2 && now.Day == 14){
			lstVoice.Add(ContentData.EnumVoiceGroup.Valentine);
		}
		if(now.Month == 4 && now.Day == 1){
			lstVoice.Add(ContentData.EnumVoiceGroup.April_Fool);
		}
		if(now.Month == 5 && now.Day == 17){
			lstVoice.Add(ContentData.EnumVoiceGroup.Locus_Kiss);
		}
		if(now.Month == 5 && now.Day >= 3 && now.Day <= 5){
			lstVoice.Add(ContentData.EnumVoiceGroup.Golden_Week);
		}
		if(now.Month == 7 && now.Day == 7){
			lstVoice.Add(ContentData.EnumVoiceGroup.Star_Festival);
		}
		if(now.Month == 8 && now.Day >= 10 && now.Day <= 12){
			lstVoice.Add(ContentData.EnumVoiceGroup.Summer);
		}
		if(now.Month == 10 && now.Day >= 24 && now.Day <= 31){
			lstVoice.Add(ContentData.EnumVoiceGroup.Halloween);
		}
		if(now.Month == 12 && now.Day >= 29 && now.Day <= 31){
			lstVoice.Add(ContentData.EnumVoiceGroup.Year_End);
		}
		if(now.Month == 12 && now.Day >= 24 && now.Day <= 25){
			lstVoice.Add(ContentData.EnumVoiceGroup.Christmas);
		}
		if(now.Month == 12 && now.Day >= 26 && now.Day <= 31){
			lstVoice.Add(ContentData.EnumVoiceGroup.Boxing_Day);
		}
		
		if(now.Month == 5 && now.Day == 6){
			lstVoice.Add(ContentData.EnumVoiceGroup.Member_Birthday);
		}
		if(now.Month == 11 && now.Day == 3){
			lstVoice.Add(ContentData.EnumVoiceGroup.Culture_Day);
		}
		if(now.Month == 12 && now.Day == 23){
			lstVoice.Add(ContentData.EnumVoiceGroup.Anniversary);
		}
		if(now.Month == 8 && now.Day == 13){
			lstVoice.Add(ContentData.EnumVoiceGroup.Ayasu_Birthday);
		}
		if(now.Month == 2 && now.Day == 11){
			lstVoice.Add(ContentData.EnumVoiceGroup.Karin_Birthday);
		}
		if(now.Month == 1 && now.Day == 11){
			lstVoice.Add(ContentData.EnumVoiceGroup.Kanan_Birthday);
		}
		if(now.Month == 7 && now.Day == 11){
			lstVoice.Add(ContentData.EnumVoiceGroup.Setsuna_Birthday);
		}
		
		return lstVoice.ToArray();
	}

	//***** ランキング日時追加
	private void addRankingDateObject(Transform parent,UserRankingData ranking,bool isJoin = false,bool isReset=true){

		// Reuses an existing RankingDate under the parent if there is one, so repeated calls
		// update one object instead of stacking copies.
		RankingDate custom = parent.GetComponentInChildren<RankingDate>();
		if(custom == null){
			GameObject gobjEvent = Instantiate(Resources.Load(PREFAB_RANKING_DATE)) as GameObject;
			gobjEvent.transform.parent = parent;
			gobjEvent.transform.localScale = Vector3.one;
			gobjEvent.transform.localPosition = Vector3.zero;
			custom = gobjEvent.transform.GetComponent<RankingDate>();
		}
		custom.SetData(ranking,isJoin,isReset);
	}

	//***** スワイプ案内円フェード
	private void circleDisp(Transform tran){
		// Skips inactive hints. The alphas of the three sprites ramp in sequence: with
		// CIRCLE_FRAME 60, fltDivide is 20, and at frame 30 SprL gets 1.5, SprM 0.5 and SprS -0.5.
		if(tran == null || !tran.gameObject.activeSelf){
			return;
		}
		// CIRCLE_FRAME / 3 is integer division before the float conversion, e.g. 61 gives 20.
		float fltDivide = CIRCLE_FRAME / 3;
		tran.FindChild("SprL").GetComponent<UISprite>().alpha = _intCircleFrame / fltDivide;
		tran.FindChild("SprM").GetComponent<UISprite>().alpha = (_intCircleFrame - fltDivide) / fltDivide;
		tran.FindChild("SprS").GetComponent<UISprite>().alpha = (_intCircleFrame - fltDivide*2) / fltDivide;
	}

	//***** ページ変更
	private void changePage(PAGE_TYPE type){
		// Activates the old and new page roots and deactivates the others, then installs the back
		// handler, stores the page and updates the header. The order matters: _customNowPage still
		// holds the old page during the SetActive calls.
		_gobjMain.SetActive(_customNowPage == PAGE_TYPE.MAIN || type == PAGE_TYPE.MAIN);
		_gobjEvent.SetActive(_customNowPage == PAGE_TYPE.EVENT || type == PAGE_TYPE.EVENT);
		_gobjMail.SetActive(_customNowPage == PAGE_TYPE.MAIL || type == PAGE_TYPE.MAIL);
		_gobjRanking.SetActive(_customNowPage == PAGE_TYPE.RANKING || type == PAGE_TYPE.RANKING);
		_gobjProfile.SetActive(_customNowPage == PAGE_TYPE.PROFILE || type == PAGE_TYPE.PROFILE);
		if(type == PAGE_TYPE.MAIN){
			MenuStatusSetting.CustomGetSceneChanger.SetBack(null);
		} else {
			MenuStatusSetting.CustomGetSceneChanger.SetBack(new EventDelegate(new EventDelegate.Callback(doBack)));
		}
		_customNowPage = type;
		MenuStatusSetting.CustomGetSceneChanger.SetHeader(PAGE_ID,(int)type,-1,-1);
	}

	/// <summary>
	/// Releases the icon and every banner texture holder.
	/// </summary>
	private void OnDestroy(){
		CommonLib.SafeDispose(ref _resTex);
		deleteEventRes();
	}

    /// <summary>
    /// ホームバナー設定
    /// </summary>
    private void setHomeBanner()
    {
        // The home banner is optional; a click passes the chosen event to onClickHomeBanner.
        Transform goHomeBanner = transform.FindChild(ROOT_NAME_HOME_BANNER);
        if (goHomeBanner != null)
        {
            _customHomeEventBanner = goHomeBanner.GetComponent<EventHomeBanner>();
            if (_customHomeEventBanner != null)
            {
                _customHomeEventBanner.SetBanner(onClickHomeBanner);
            }
        }
    }

    /// <summary>
    /// ホームバナークリック処理
    /// </summary>
    /// <param name="data"></param>
    private void onClickHomeBanner(UserEventData data)
    {
        // Routes by event genre: normal and ranking reuse the page buttons; music, story and shop
        // genres change scene; serial code and URL open EventData3 through Application.OpenURL
        // when it is non-empty. Any other genre does nothing.
        switch ((ContentData.EnumEventGenre)data.EventGenre)
        {
            case ContentData.EnumEventGenre.EventNormal:
                // 通常イベントへ遷移
                ClickEvent();
                break;
            case ContentData.EnumEventGenre.EventRanking:
                // ランキングページに遷移
                ClickRanking();
                break;
            case ContentData.EnumEventGenre.EventMusic:
                // ライブへ遷移（引数は対象のmid)
				DataManager.GetUserMusicStatusData().PlayingMusic = DataManager.GetUserMusicStatusData().GetMusicData(data.EventData2, 1);
                MenuStatusSetting.CustomGetSceneChanger.ChangeScene(SceneChanger.PAGE_KIND.LIVE, true, true, true);
                break;
            case ContentData.EnumEventGenre.EventSpecialStory:
                // イベントストーリーへ遷移（直接幕内へ遷移）
                MenuStatusSetting.CustomGetSceneChanger.BlnMoveFromBanner = true;
                MenuStatusSetting.CustomGetSceneChanger.ChangeScene(SceneChanger.PAGE_KIND.STORY, true, true, false);
                break;
            case ContentData.EnumEventGenre.EventStoryTop:
                // イベントストーリーへ遷移（幕前へ遷移）
                MenuStatusSetting.CustomGetSceneChanger.BlnMoveFromBanner = false;
                MenuStatusSetting.CustomGetSceneChanger.ChangeScene(SceneChanger.PAGE_KIND.STORY, true, true, false);
                break;
            case ContentData.EnumEventGenre.EventCampaignGatya:
            case ContentData.EnumEventGenre.EventSpecialGatya:
                // ガチャ画面へ遷移
                MenuStatusSetting.CustomGetSceneChanger.ChangeScene(SceneChanger.PAGE_KIND.SHOP, true, true, false);
                break;
            case ContentData.EnumEventGenre.EventSerialCode:
                if (!string.IsNullOrEmpty(data.EventData3))
                {
                    // Appends the player's uid and the app version as query parameters.
                    Application.OpenURL(data.EventData3 + "?id=" + DataManager.GetUserStatusData().Uid + "&version=" + AppConstant.AppVersion());
                }
                break;
            case ContentData.EnumEventGenre.EventUrl:
                // URLを表示
                if (!string.IsNullOrEmpty(data.EventData3))
                {                    
                    Application.OpenURL(data.EventData3);
                }
                break;
        }
    }
}
