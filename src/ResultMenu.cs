/*
 * Runs the result screen after a live as a chain of states. Awake caches widgets by child name,
 * hooks the tap area and creates the three phase enumerators; SetData writes the fixed numbers,
 * hides everything that animates, starts loading result and rank-up voices and launches
 * updateVoiceLoad. Once both loads settle, a black fade shows the effect, plays the result voice
 * and calls nextUpdate; from there each coroutine calls nextUpdate when done: score count-up,
 * badge pop-ins, hearts and exp bar, then a run of popups. Taps during the phases jump ahead via
 * skipUpdate; taps after the popups leave the screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResultMenu : MonoBehaviour
{
	#region フィールド

	private LabelExtension _lblHighScore = null;
	private LabelExtension _lblExcellent = null;
	private LabelExtension _lblGreat = null;
	private LabelExtension _lblGood = null;
	private LabelExtension _lblBad = null;
	private LabelExtension _lblScore = null;
	private LabelExtension _lblCombo = null;
	private LabelExtension _lblHeart = null;
	private UISprite _sprBar = null;
	private UISprite _sprRank = null;
	private UISprite _sprNewRecode = null;
	private UISprite _sprFullCombo = null;
	private UISprite _sprChara = null;
	private Transform _tranPresent = null;
	private UISprite _sprPresentBox = null;
	private GameObject _gobjItemRoot = null;
	/// <summary>
	/// Six slots, one per rank name; filled in Awake and given goods thumbnails in SetData.
	/// </summary>
	private Transform[] _tranRankItems = new Transform[6];
	private UISprite _sprTap2Next = null;

	/// <summary>
	/// Result rank; Failed until SetData runs, and Failed whenever the play failed.
	/// </summary>
	private LiveRank _intRnakIndex = LiveRank.Failed;
	/// <summary>
	/// Current step of the chain; nextUpdate only moves it forward by one, and OnTap and OnTweet
	/// compare against it.
	/// </summary>
	private State _enumState = State.None;
	private int _intScore = 0;
	private int _intCombo = 0;
	private int _intHeart = 0;
	private int _intStamina = 0;
	private int _intShutterNum = 0;
	private bool _blnNewRecode = false;
	private bool _blnFullCombo = false;
	/// <summary>
	/// Rank exp passed to SetData; its whole part is compared with the current rank exp to detect a
	/// rank up, and its fraction is the bar's starting fill.
	/// </summary>
	private float _fltRankExp = 0;
	private int		_intMissionLevel	= 0;

	/// <summary>
	/// Order matters: nextUpdate advances by adding one to the value, and OnTap and OnTweet use
	/// &lt; and &gt;= on it.
	/// </summary>
	private enum State
	{
		None = 0,
		Phase1,
		Phase2,
		Phase3,
		Result,
		EndWait,
		End,
	}

	/// <summary>
	/// Created once in Awake and started by nextUpdate; an iterator body runs only from its first
	/// step, so values set in SetData are in place when a phase starts.
	/// </summary>
	private System.Collections.IEnumerator _coroutine_phase1 = null;
	private System.Collections.IEnumerator _coroutine_phase2 = null;
	private System.Collections.IEnumerator _coroutine_phase3 = null;

	//リザルトボイス
	private TResourceAutoPtr<AssetBundleResourceObject> _resResult = new TResourceAutoPtr<AssetBundleResourceObject>();
	/// <summary>
	/// Voice handles, filled in SetData only when the master voice id is above zero and disposed in
	/// OnDestroy.
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resRankup = new TResourceAutoPtr<AssetBundleResourceObject>();

	#endregion

	#region メソッド

	private void Awake()
	{
		_lblHighScore = DialogUtil.GetLabel(gameObject, "LblHighScore");
		_lblExcellent = DialogUtil.GetLabel(gameObject, "LblExcellentNum");
		_lblGreat = DialogUtil.GetLabel(gameObject, "LblGreatNum");
		_lblGood = DialogUtil.GetLabel(gameObject, "LblGoodNum");
		_lblBad = DialogUtil.GetLabel(gameObject, "LblBadNum");
		_lblScore = DialogUtil.GetLabel(gameObject, "LblResultScore");
		_lblCombo = DialogUtil.GetLabel(gameObject, "LblCombo");
		_lblHeart = DialogUtil.GetLabel(gameObject, "LblSmileHeart");

		_sprBar = DialogUtil.GetSelectComponent<UISprite>(gameObject, "SprExpBar");
		_sprRank = DialogUtil.GetSelectComponent<UISprite>(gameObject, "SprTrophy");
		_sprNewRecode = DialogUtil.GetSelectComponent<UISprite>(gameObject, "SprNewRecode");
		_sprFullCombo = DialogUtil.GetSelectComponent<UISprite>(gameObject, "SprMaxCombo");
		_sprChara = DialogUtil.GetSelectComponent<UISprite>(gameObject, "SprChara");

		{
			Transform present = transform.FindChild("SprPresent");
			if (present != null)
			{
				_tranPresent = present.FindChild("RootPresentItem");
				_sprPresentBox = DialogUtil.GetSelectComponent<UISprite>(present.gameObject, "SprPresentBox");
			}
		}
		{
			Transform rankItems = transform.FindChild("SprRankItem");
			if (rankItems != null)
			{
				_gobjItemRoot = rankItems.gameObject;
				for (int i = 0; i < _tranRankItems.Length; ++i)
				{
					// Slot i looks for RootRank_ plus the name of rank value i+1, so slot i lines
					// up with goods index i in SetData.
					_tranRankItems[i] = rankItems.FindChild("RootRank_" + GameParam.GetRankName((LiveRank)(i + 1)));
				}
			}
		}

		_sprTap2Next = DialogUtil.GetSelectComponent<UISprite>(gameObject, "SprNext");

		{
			Transform tap = transform.FindChild("EvtTap");
			if (tap != null)
			{
				var eventTrigger = tap.GetComponent<UIEventTrigger>();
				if (eventTrigger != null)
				{
					// Clearing first leaves OnTap as the only click handler on the tap area.
					eventTrigger.onClick.Clear();
					eventTrigger.onClick.Add(new EventDelegate(() =>
					{
						OnTap();
					}));
				}
			}
		}

		_coroutine_phase1 = updatePhase1();
		_coroutine_phase2 = updatePhase2();
		_coroutine_phase3 = updatePhase3();
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	void OnDestroy()
	{
		// Releases both voice resources when the screen is destroyed.
		CommonLib.SafeDispose( ref _resResult );
		CommonLib.SafeDispose( ref _resRankup );
	}

	public void OnTap()
	{
		// A tap during the three phases skips the animation. Taps from EndWait on leave the screen.
		if (_enumState < State.EndWait)
		{
			// Only the three animation phases can be skipped; a tap in None or Result does
			// nothing.
			if (_enumState >= State.Phase1 && _enumState < State.Result)
			{
				skipUpdate();
			}
		}
		else
		{
			// From EndWait on, a tap hands control back to GameManager.
			if (Singleton<GameManager>.Instance != null)
			{
				Singleton<GameManager>.Instance.OnResultEnd();
			}
		}
	}

	public void SetData(bool failed, bool enableItemBox, bool getItem, int score, int combo,
		int excellent, int great, int good, int bad,
		float exp, int stamina, bool fullCombo, LiveRank rank, int shutterNum,
		int missionLevel)
	{
		//リザルトの値を設定
		_intScore = score;
		_intCombo = combo;
		// Hearts come from the newest stored score data, not from the arguments.
		_intHeart = DataManager.GetUserScoreData().GetNewScore().GainSmile;
		_intRnakIndex = failed ? LiveRank.Failed : rank;
		// A score equal to the stored top score also counts as a new record; a failed play never
		// does.
		_blnNewRecode = failed ? false : (DataManager.GetUserMusicStatusData().PlayingMusic.TopScore <= score);
		_blnFullCombo = failed ? false : fullCombo;
		_fltRankExp = exp;
		_intStamina = stamina;
		_intShutterNum = shutterNum;
		_intMissionLevel = missionLevel;

		var selectCid = DataManager.GetUserStatusData().SelectCid;

		//HUD初期化
		setText(_lblHighScore, CommonLib.ToStringWithComma<int>(DataManager.GetUserMusicStatusData().PlayingMusic.TopScore, string.Empty, string.Empty));
		setText(_lblExcellent, excellent.ToString());
		setText(_lblGreat, great.ToString());
		setText(_lblGood, good.ToString());
		setText(_lblBad, bad.ToString());
		// Score, combo and hearts start at zero because the phases count them up.
		setText(_lblScore, "0");
		setText(_lblCombo, "0");
		setText(_lblHeart, "0");
		// The bar starts at the fractional part of the passed exp, e.g. 3.4 gives 0.4.
		setSlider(_sprBar, exp % 1f);
		setChangeSprite(_sprChara, "chara_" + selectCid);
		// Badges stay hidden until Phase2 pops them in.
		changeVisible(_sprRank, false);
		changeVisible(_sprNewRecode, false);
		changeVisible(_sprFullCombo, false);

		changeVisible(_sprTap2Next, false);

		// The present stays hidden until the end of Phase3, while the box follows enableItemBox at
		// once.
		changeVisible(_tranPresent, false);
		changeVisible(_sprPresentBox, enableItemBox);

		if (getItem)
		{
			var masterLiveCostume = DataManager.GetUserItemData().GetLiveCostume();
			if (masterLiveCostume != null)
			{
				ItemUtility.CreateThumbnail(_tranPresent, masterLiveCostume);
			}
		}
		foreach (var trans in _tranRankItems)
		{
			changeVisible(trans, false);
		}
		// Gated on the rank argument; with rank value n the first min(n, goods count) slots get a
		// thumbnail, e.g. value 3 with 5 goods fills slots 0 to 2.
		if (rank >= LiveRank.D)
		{
			var masterGoods = DataManager.GetUserItemData().GetLiveGoods();
			var count = (int)rank > masterGoods.Count ? masterGoods.Count : (int)rank;
			for (int i = 0; i < count; ++i)
			{
				ItemUtility.CreateThumbnail(_tranRankItems[i], masterGoods[i]);
			}
		}
		//ゲームオーバー時演出
		if (_intRnakIndex == LiveRank.Failed)
		{
			// A failed play hides the tweet button.
			Transform tranTweet = transform.FindChild("EvtTweet");

			if (tranTweet != null && tranTweet.gameObject != null)
			{
				tranTweet.gameObject.SetActive(false);
			}
		}

		// 結果メニューボイスをロード
		MasterVoiceData masterVoice_Result = new MasterVoiceData(
			(failed) ?  ContentData.EnumVoiceGroup.LiveFailed : ContentData.EnumVoiceGroup.LiveSuccess,
			selectCid
		);
		// An id of 0 or below leaves the handle empty, and updateVoiceLoad then does not wait on
		// it.
		if(masterVoice_Result.IdVoice > 0)
		{
			_resResult.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(
				masterVoice_Result.GetDataName,(_)=>{}));
		}

		//ランクアップボイスも必要ならロード
		bool isRankup = (Mathf.FloorToInt(DataManager.GetUserStatusData().GetRankExp()) > Mathf.FloorToInt(_fltRankExp));
		// Rank up means the whole part of the current rank exp is above that of the passed exp,
		// e.g. 3.8 before and 4.1 now gives 3 versus 4.
		if( isRankup )
		{

			MasterVoiceData masterVoice_Rankup = new MasterVoiceData(
				ContentData.EnumVoiceGroup.LiveRankUpChara, selectCid
			);
			if(masterVoice_Rankup.IdVoice > 0)
			{
				_resRankup.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(
					masterVoice_Rankup.GetDataName,(_)=>{}));
			}
		}

		// The animation chain only starts from this coroutine, after the loads finish.
		StartCoroutine( updateVoiceLoad() );
	}

	private IEnumerator updateVoiceLoad()
	{
		// リザルト画面ボイスロードが終わるまで待つ
		if( _resResult != null && _resResult.Ptr != null )
		{
			// Waits until the load is either built or failed, so a failed load does not stall the
			// screen.
			while( !_resResult.Ptr.IsFailed() && !_resResult.Ptr.IsConstructed() )
			{
				yield return null;
			}
		}

		if( _resRankup != null && _resRankup.Ptr != null )
		{
			while( !_resRankup.Ptr.IsFailed() && !_resRankup.Ptr.IsConstructed() )
			{
				yield return null;
			}
		}

		//画面を暗くする
		Singleton<MenuSceneFadeManager>.Instance.FadeInAllBlack(() =>
		     {
		//リザルト演出
		if (_intRnakIndex != LiveRank.Failed)
		{
			// The result effect is shown only for a play that did not fail.
			Transform tranEffect = transform.FindChild("ResultEffect");

			if (tranEffect != null && tranEffect.gameObject != null)
			{
				tranEffect.gameObject.SetActive(true);
			}
		}

			// Plays while the screen is black; _PlayVoice returns quietly when no clip is usable.
			_PlayVoice( ref _resResult );

		// Moves None to Phase1 and starts the score count-up.
		nextUpdate();
		     }, false);
	}

	public void OnTweet()
	{
		// Tweeting is accepted only once the popups are done.
		if (_enumState < State.EndWait)
			return;

		TwitterConnector.TweetScore();
	}

	#region セット関連

	private void setText(LabelExtension obj, string text)
	{
		if (obj != null)
		{
			obj.text = text;
		}
	}

	private void setChangeSprite(UISprite obj, string name)
	{
		if (obj != null)
		{
			obj.spriteName = name;
		}
	}

	private void setSlider(UISprite obj, float val)
	{
		if (obj != null)
		{
			obj.fillAmount = val;
		}
	}

	private void changeVisible(Component obj, bool val)
	{
		if (obj != null && obj.gameObject != null)
		{
			obj.gameObject.SetActive(val);
		}
	}

	#endregion

	#region アップデート関連

	//点数系
	private System.Collections.IEnumerator updatePhase1()
	{
		float time = 1.5f;
		float scoreVal = 0;
		float comboVal = 0;

		// Each step spreads its total over 1.5 s at 60 fps, e.g. score 90000 gives 1000 per frame
		// and finishes in 90 frames.
		float scoreRate = GameParam.GetRate(_intScore, time);
		float comboRate = GameParam.GetRate(_intCombo, time);

		while (true)
		{
			// Both counters are clamped to their totals, so the loop ends when the slower one
			// lands; zero totals end it before any frame.
			if (scoreVal >= _intScore && comboVal >= _intCombo)
				break;

			scoreVal += scoreRate;
			if (scoreVal >= _intScore)
				scoreVal = _intScore;

			comboVal += comboRate;
			if (comboVal >= _intCombo)
				comboVal = _intCombo;

			setText(_lblScore, CommonLib.ToStringWithComma<float>(scoreVal, string.Empty, string.Empty));
			setText(_lblCombo, comboVal.ToString("0"));

			yield return null;
		}

		nextUpdate();
    }

	//ランキング系
	private System.Collections.IEnumerator updatePhase2()
	{
		// True only for a rank of D or above.
		bool rank = _intRnakIndex >= LiveRank.D;
		Vector3 vec = Vector3.one;
		float time = 0.2f;
		float scale = 2f;
		float val = scale;

		vec.x = val;
		vec.y = val;

		// 1/12 per frame, so each badge shrinks from 2x to 1x in about 12 frames.
		float rate = GameParam.GetRate(scale-1f,time);

		// Badges play one after another: new record, full combo, then rank.
		if (_blnNewRecode)
		{
			changeVisible(_sprNewRecode, true);
			while ( true )
			{
				if (val <= 1f)
				{
					break;
				}

				val -= rate;
				if (val >= 1f)
				{
					vec.x = val;
					vec.y = val;
					_sprNewRecode.gameObject.transform.localScale = vec;
				}
				else
				{
					// The last step can undershoot 1, so the scale snaps to exactly one.
					_sprNewRecode.gameObject.transform.localScale = Vector3.one;
				}
				yield return null;
			}
		}
		if (_blnFullCombo)
		{
			val = scale;
			vec.x = val;
			vec.y = val;
			changeVisible(_sprFullCombo, true);
			while ( true )
			{
				if (val <= 1f)
				{
					break;
				}

				val -= rate;
				if (val >= 1f)
				{
					vec.x = val;
					vec.y = val;
					_sprFullCombo.gameObject.transform.localScale = vec;
				}
				else
				{
					_sprFullCombo.gameObject.transform.localScale = Vector3.one;
				}
				yield return null;
			}
		}
		if (rank)
		{
			val = scale;
			vec.x = val;
			vec.y = val;
				// The rank sprite is rank_ plus the name from GetRankName.
				setChangeSprite(_sprRank, "rank_" + GameParam.GetRankName(_intRnakIndex));
			changeVisible(_sprRank, true);
			while ( true )
			{
				if (val <= 1f)
				{
					break;
				}

				val -= rate;
				if (val >= 1f)
				{
					vec.x = val;
					vec.y = val;
					_sprRank.gameObject.transform.localScale = vec;
				}
				else
				{
					_sprRank.gameObject.transform.localScale = Vector3.one;
				}
				yield return null;
			}
		}

		// Enters Phase3.
		nextUpdate();
	}

	private System.Collections.IEnumerator updatePhase3()
	{
		float time = 1.5f;
		float heartVal = 0;
		// Starts from the bar's current fill, which SetData set to the fraction of the passed exp.
		float expVal = _sprBar.fillAmount;
		// Exp gained in bar lengths; the end fill is the fraction left after adding it to the
		// start.
		float expMaxVal = DataManager.GetUserStatusData().GetRankExp() - _fltRankExp;
		float expEndVal = (expMaxVal + _sprBar.fillAmount) % 1f;
		Vector3 vec = Vector3.zero;
		bool change = false;

		float heartRate = GameParam.GetRate(_intHeart, time);
		float expRate = GameParam.GetRate(expMaxVal, time);
		// Rotation speed of 180 degrees over 1.5 s, which is 2 degrees per frame.
		float itemRate = GameParam.GetRate(180,time);

		while (true)
		{
			// The heart count sets the loop length; with zero hearts it ends at once and the bar
			// and items jump to their end state below.
			if (heartVal >= _intHeart)
				break;

			//exp関連
			expVal += expRate;
			// Passing a full bar wraps back by one, once per rank gained.
			if (expVal > 1f)
			{
				--expVal;
			}
			_sprBar.fillAmount = expVal;

			//ここまでexp関連

			//自転部分
			if (!change)
			{
				vec.x -= itemRate;
				if (vec.x <= -90f)
				{
					// At -90 degrees the rank items are switched on and the rotation turns back
					// toward zero.
					vec.x = -90;
					foreach (var spr in _tranRankItems)
					{
						changeVisible(spr, true);
					}
					change = true;
				}
			}
			else
			{
				vec.x += itemRate;
			}
			_gobjItemRoot.transform.localEulerAngles = vec;

			heartVal += heartRate;
			if (heartVal >= _intHeart)
			{
				heartVal = _intHeart;
				// On the last step the rotation and the bar snap to their end values.
				_gobjItemRoot.transform.localEulerAngles = Vector3.zero;
				//念のために
				_sprBar.fillAmount = expEndVal;
			}
			setText(_lblHeart, heartVal.ToString("0"));

			yield return null;
		}

		_gobjItemRoot.transform.localEulerAngles = Vector3.zero;
		foreach (var spr in _tranRankItems)
		{
			changeVisible(spr, true);
		}
		_sprBar.fillAmount = expEndVal;

		//プレゼントを表示
		changeVisible(_tranPresent, true);
		// Waits one frame after showing the present before the blink starts.
		yield return null;

		//タップしてくださいの点滅処理を開始
		StartCoroutine(updateTap2Next());

		// ボイス終了をまつ
		while( Singleton<SoundManager>.Instance.BlnVoicePlaying )
		{
			yield return null;
		}

		// The popups in Result start only after the voice-playing flag clears.
		nextUpdate();
	}

	private System.Collections.IEnumerator updateTap2Next()
	{
		// 1/60 per frame, so each fade direction takes one second.
		float rate = GameParam.GetRate(1f, 1f);
		changeVisible(_sprTap2Next, true);
		float val = _sprTap2Next.alpha;
		// Fades out first if already opaque, otherwise in; the loop never ends on its own.
		bool change = (val == 1f);

		while (true)
		{
			if (change)
			{
				val -= rate;
				if (val <= 0f)
				{
					val = 0f;
					change = false;
				}
			}
			else
			{
				val += rate;
				if (val >= 1f)
				{
					val = 1f;
					change = true;
				}
			}

			_sprTap2Next.alpha = val;

			yield return null;
		}
	}

	//リザルトの後に、ポップアップする機能
	private System.Collections.IEnumerator updateDialog()
	{
		// ランクアップ時はリプレイ時を除く _fltRankExp は前回リザルトの結果ランクアップ処理通常と異なる扱いとなるため期待値を取得できない
		// このため差額をランクゲージの差分から取得判定をする
		bool isRankup = Mathf.FloorToInt(DataManager.GetUserStatusData().GetRankExp()) > Mathf.FloorToInt(_fltRankExp);
		// Each check reads DataManager: new stories, new songs, a support partner who is not a
		// friend, and a weekly mission class above the one passed to SetData.
		bool isStoryUnlock = DataManager.GetUserStoryData().GetNewDataList().Count > 0;
		bool isMusicUnlock = DataManager.GetUserMusicStatusData().GetNewMusicDataList().Count > 0;
		bool isApplyFriend = ! DataManager.GetUserMusicStatusData().PlayingMusic.Support.IsFriend();
		bool isMissionLevelUp = DataManager.GetUserWeekryMissionData().NoClass > _intMissionLevel;

		// The screen locks only when some popup will open; ScreenLock.End is called either way at
		// the end.
		if( isRankup || isStoryUnlock || isMusicUnlock || isApplyFriend || isMissionLevelUp ) 
		{
			// ポップアップを抜けた後の遷移処理に merge 後司令塔の処理を入れているので、ここでは通信処理中のタップ イベント対策に作成
			ScreenLock.Begin(gameObject);
		}

		//ランクアップ 
		if (isRankup)
		{
			// The rank-up voice plays together with its dialog.
			_PlayVoice( ref _resRankup );

			RankupDialog dialog = DialogUtil.OpenDialog<RankupDialog>("Prefabs/Dialog/RankupDialog");
			if( dialog != null )
			{
				// Each dialog's close callback sets the shared _blnIsClose flag; the loop below
				// waits for it and then clears it for the next dialog.
				dialog.m_actCloseDialog = ( DialogBase dlg, object val ) =>
				{
					_blnIsClose = true;
				};

				AppConstant.SendKpiEvent(AppConstant.GetRankUpEventID(DataManager.GetUserStatusData().Rank));
				//ランクアップ情報セット
				dialog.m_intRank = DataManager.GetUserStatusData().Rank;
				dialog.m_intStaminaAfter = DataManager.GetUserParameterData().MaxStamina;
				dialog.m_intStamina = _intStamina;
				dialog.m_intPhotoAfter = DataManager.GetUserStatusData().MaxTakePhoto;
				dialog.m_intPhoto = _intShutterNum;

				// show 後は自動で dialog.show などを呼んでくれるのでここでの処理をやめる
				while( ! _blnIsClose )
				{
					yield return null;
				}
				_blnIsClose = false;
			}
		}

		// ストーリーアンロック
		if( isStoryUnlock )
		{
			// 今回新規ストーリーを開放した が全て表示し終わるまで待ちたい
			var dataList = DataManager.GetUserStoryData().GetNewDataList();
			DebugLog.Default( "story unlock count=" + dataList.Count );

			// One dialog per new story, each waited on before the next opens.
			for( int i = 0; i < dataList.Count; ++i )
			{
				StoryUnlockDialog dialog = DialogUtil.OpenDialog<StoryUnlockDialog>("Prefabs/Dialog/StoryUnlockDialog");
				if( dialog != null )
				{
					dialog.m_customData = dataList[i];
					dialog.m_actCloseDialog = ( DialogBase dlg, object val ) =>
					{
						_blnIsClose = true;
					};

					// show 後は自動で dialog.show などを呼んでくれるのでここでの処理をやめる
					while( ! _blnIsClose )
					{
						yield return null;
					}

					_blnIsClose = false;
					yield return null;	// OnClose が使われてくれないので 1frame 待たないと条件にひっかかる
				}
			}
		}
		// 楽曲アンロック
		if( isMusicUnlock )
		{
			// 今回新規楽曲を開放した が全て表示し終わるまで待ちたい
			var dataList = DataManager.GetUserMusicStatusData().GetNewMusicDataList();
			DebugLog.Default( "music unlock count=" + dataList.Count );

			// One dialog per new song, waited on in turn like the stories.
			for( int i = 0; i < dataList.Count; ++i )
			{
				MusicUnlockDialog dialog = DialogUtil.OpenDialog<MusicUnlockDialog>("Prefabs/Dialog/MusicUnlockDialog");
				if( dialog != null )
				{
					dialog.m_customData = dataList[i];
					dialog.m_actCloseDialog = ( DialogBase dlg, object val ) =>
					{
						_blnIsClose = true;
					};

					// show 後は自動で dialog.show などを呼んでくれるのでここでの処理をやめる
					while( ! _blnIsClose )
					{
						yield return null;
					}

					_blnIsClose = false;
					yield return null;	// OnClose が使われてくれないので 1frame 待たないと条件にひっかかる
				}
			}
		}
		// 位階が増えたポップアップ
		if( isMissionLevelUp )
		{
			WMissionLevelupDialog dialog = DialogUtil.OpenDialog<WMissionLevelupDialog>("Prefabs/Dialog/WMissionLevelupDialog");
			if( dialog != null )
			{
				dialog.m_actCloseDialog = ( DialogBase dlg, object val ) =>
				{
					_blnIsClose = true;
				};

				// マスターの位階名 位階日数 次の位階への必要pt取得
				dialog.m_className = DataManager.GetUserWeekryMissionData().GetClassName();
				dialog.m_limitTime = DataManager.GetUserWeekryMissionData().GetForLimitTime(true);
				dialog.m_nextPoint = DataManager.GetUserWeekryMissionData().GetDialogNextPoint();

				// show 後は自動で dialog.show などを呼んでくれるのでここでの処理をやめる
				while( ! _blnIsClose )
				{
					yield return null;
				}
				_blnIsClose = false;
			}
		}


		//フレンド申請
		if( isApplyFriend )
		{
			FriendApplyDialog dialog = DialogUtil.OpenDialog<FriendApplyDialog>("Prefabs/Dialog/FriendApplyDialog");
			if( dialog != null )
			{
				dialog.m_actCloseDialog = ( DialogBase dlg, object val ) =>
				{
					_blnIsClose = true;
				};

				// show 後は自動で dialog.show などを呼んでくれるのでここでの処理をやめる
				while( ! _blnIsClose )
				{
					yield return null;
				}

				_blnIsClose = false;
				yield return null;	// OnClose が使われてくれないので 1frame 待たないと条件にひっかかる
			}
		}

		#region ログインボーナス
		// The login bonus check runs only after every popup has closed.
		LoginUtility.CheckAndOpenLoginBonus(transform);
		#endregion

		ScreenLock.End(gameObject);
		// Result moves to EndWait, where taps leave the screen and tweeting is allowed.
		nextUpdate();

	}


	#endregion

	#region ステート管理
	/// <summary>
	/// Set by dialog close callbacks and cleared after each wait in updateDialog.
	/// </summary>
	bool		_blnIsClose					= false;

	private void nextUpdate()
	{
		//ステートを、一つ進める
		_enumState = (State)((int)_enumState + 1);
		// EndWait and End start nothing; EndWait simply waits for OnTap.
		switch (_enumState)
		{
		case State.Phase1:
			// Each phase uses the enumerator made in Awake, so it can run only once.
			StartCoroutine(_coroutine_phase1);
			break;
		case State.Phase2:
			StartCoroutine(_coroutine_phase2);
			break;
		case State.Phase3:
			StartCoroutine(_coroutine_phase3);
			break;
		case State.Result:
			StartCoroutine(updateDialog());
			break;
		case State.End:
			break;
		}
	}

	private void stopUpdate()
	{
		// Only the running phase is stopped; Result keeps no enumerator, so its popups are never
		// stopped here.
		switch (_enumState)
		{
		case State.Phase1:
			StopCoroutine(_coroutine_phase1);
			break;
		case State.Phase2:
			StopCoroutine(_coroutine_phase2);
			break;
		case State.Phase3:
			StopCoroutine(_coroutine_phase3);
			break;
		case State.Result:
			break;
		case State.End:
			break;
		}
	}

	private void skipUpdate()
	{
		stopUpdate();

		//Stop時の状態にする
		setText(_lblScore, CommonLib.ToStringWithComma<int>(_intScore, string.Empty, string.Empty));
		setText(_lblCombo, _intCombo.ToString("0"));
		changeVisible(_sprNewRecode, _blnNewRecode);
		// Resets the pop-in scale in case Phase2 was mid-animation.
		_sprNewRecode.gameObject.transform.localScale = Vector3.one;
		changeVisible(_sprFullCombo, _blnFullCombo);
		_sprFullCombo.gameObject.transform.localScale = Vector3.one;
		if (_intRnakIndex != LiveRank.Failed)
		{
			setChangeSprite(_sprRank, "rank_" + GameParam.GetRankName(_intRnakIndex));
			changeVisible(_sprRank, true);
			_sprRank.gameObject.transform.localScale = Vector3.one;
		}
		setText(_lblHeart, _intHeart.ToString("0"));

		// Same end value as in updatePhase3, based on the bar's starting fill.
		float expMaxVal = DataManager.GetUserStatusData().GetRankExp() - _fltRankExp;
		// E.g. passed 3.4 and current 4.1: gain 0.7, end (0.7 + 0.4) % 1 = 0.1.
		float expEndVal = (expMaxVal + _fltRankExp % 1f) % 1f;
		setSlider(_sprBar, expEndVal);

		// Puts items, rotation and present in their Phase3 end state.
		_gobjItemRoot.transform.localEulerAngles = Vector3.zero;
		foreach (var spr in _tranRankItems)
		{
			changeVisible(spr, true);
		}

		changeVisible(_tranPresent, true);

		StartCoroutine(updateTap2Next());

		// Set to Phase3 so that nextUpdate lands on Result and starts the popups, whatever phase
		// was skipped.
		_enumState = State.Phase3;
		nextUpdate();
	}
	#endregion

	void _PlayVoice( ref TResourceAutoPtr<AssetBundleResourceObject> res )
	{
		if ( res == null ){ return; }
		if ( res.Ptr == null ){ return; }

		AssetBundleResourceObject ptr = res.Ptr;
		// Any missing piece ends quietly, so a failed or skipped load plays nothing.
		if ( ptr == null || ptr.GetAssetBundle() == null ){ return; }

		var clip = ptr.GetAssetBundle().mainAsset as AudioClip;
		if ( clip == null ){ return; }

		Singleton<SoundManager>.Instance.PlayVoiceOnlyOne(clip);
	}
	#endregion
}
