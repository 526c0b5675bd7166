/*
 * Tutorial result screen that plays a staged reveal. After SetData fills the counts and the
 * fade-in ends, nextUpdate steps through State: a score and combo count-up, then the new-record,
 * full-combo and rank sprites scaling in, then the rank items and present box, then a blinking
 * next prompt. Each phase coroutine calls nextUpdate when it finishes. A tap before EndWait stops
 * the running phase and jumps to the final layout; a tap after that reports the end to
 * GameManager. The phase enumerators are created once in Awake, so each phase runs at most once.
 */
using UnityEngine;
using System.Collections;

public class TutorialResultMenu : MonoBehaviour
{
	/// <summary>
	/// Order matters: nextUpdate advances with ++ and OnTap compares with &lt;, so the position of
	/// any new state changes both.
	/// </summary>
	private enum State
	{
		None,
		Phase1,
		Phase2,
		Phase3,
		Result,
		EndWait,
		End,
	}
	
	private LabelExtension _lblExcellent;
	private LabelExtension _lblGreat;
	private LabelExtension _lblGood;
	private LabelExtension _lblBad;
	private LabelExtension _lblScore;
	private LabelExtension _lblCombo;
	
	private UISprite _sprRank;
	private UISprite _sprNewRecode;
	private UISprite _sprFullCombo;
	private Transform _tranPresent;
	private UISprite _sprPresentBox;
	private GameObject _gobjItemRoot;
	/// <summary>
	/// One root per rank item. Slot i is found by the name of rank i+1, so rank values 1 to 6 map
	/// to slots 0 to 5.
	/// </summary>
	private Transform[] _tranRankItems = new Transform[6];
	private UISprite _sprTap2Next;
	
	private State _enumState = State.None;
	private int _intScore = 0;
	private int _intCombo = 0;
	/// <summary>
	/// Failed when the tutorial failed, otherwise the given rank; a value above 0 counts as having
	/// a rank.
	/// </summary>
	private LiveRank _intRnakIndex = LiveRank.Failed;
	private bool _blnNewRecode = false;
	private bool _blnFullCombo = false;
	private TResourceAutoPtr<AssetBundleResourceObject> _resAtlas = new TResourceAutoPtr<AssetBundleResourceObject>();
	
	private IEnumerator _coroutine_phase1;
	private IEnumerator _coroutine_phase2;
	/// <summary>
	/// Kept by reference so StopCoroutine in stopUpdate stops the same running instances that
	/// nextUpdate started.
	/// </summary>
	private IEnumerator _coroutine_phase3;
	
	void Awake()
	{
		// アトラスの読み込み.
		readAtlas();
		
		// 各UIの取得・設定.
		_lblExcellent = DialogUtil.GetLabel(this.gameObject, "LblExcellentNum"); 
		_lblGreat = DialogUtil.GetLabel(this.gameObject, "LblGreatNum");
		_lblGood = DialogUtil.GetLabel(this.gameObject, "LblGoodNum");
		_lblBad = DialogUtil.GetLabel(this.gameObject, "LblBadNum");
		_lblScore = DialogUtil.GetLabel(this.gameObject, "LblResultScore");
		_lblCombo = DialogUtil.GetLabel(this.gameObject, "LblCombo");		
		
		// ランクスプライト.
		_sprRank = DialogUtil.GetSelectComponent<UISprite>(this.gameObject, "SprTrophy");
		
		// 各種リザルトオブジェクト.
		_sprNewRecode = DialogUtil.GetSelectComponent<UISprite>(this.gameObject, "SprNewRecode");
		_sprFullCombo = DialogUtil.GetSelectComponent<UISprite>(this.gameObject, "SprMaxCombo");
		Transform objPresent = this.transform.FindChild("SprPresent");
		if(objPresent != null)
		{
			_tranPresent = objPresent.FindChild("RootPresentItem");
			_sprPresentBox = DialogUtil.GetSelectComponent<UISprite>(objPresent.gameObject, "SprPresentBox");
		}
		Transform objRankItem = this.transform.FindChild("SprRankItem");
		if(objRankItem != null)
		{
			_gobjItemRoot = objRankItem.gameObject;
			for(int cntRank = 0; cntRank < _tranRankItems.Length; cntRank++)
			{
				_tranRankItems[cntRank] = objRankItem.FindChild("RootRank_" + GameParam.GetRankName((LiveRank)(cntRank + 1)));
			}
		}
		_sprTap2Next = DialogUtil.GetSelectComponent<UISprite>(this.gameObject, "SprNext");			
		
		// 画面タップイベントのセット.
		Transform tranTap = this.transform.FindChild("EvtTap");
		if(tranTap != null)
		{
			UIEventTrigger uiTap = tranTap.GetComponent<UIEventTrigger>();
			if(uiTap != null)
			{
				uiTap.onClick.Clear();
				uiTap.onClick.Add(new EventDelegate(() =>
				{
					this.OnTap();
				}));
			}
		}
		
		// コルーチンの作成.
		_coroutine_phase1 = updatePhase1();
		_coroutine_phase2 = updatePhase2();
		_coroutine_phase3 = updatePhase3();
	}
	
	/// <summary>
	/// タップ処理.
	/// </summary>
	public void OnTap()
	{
		// 更新処理中のタップ.
		if(_enumState < State.EndWait)
		{
			this.skipUpdate();
			return;
		}
		
		// 最後の場合は終了イベントを呼び出し.
		if(Singleton<GameManager>.Instance != null)
		{
			Singleton<GameManager>.Instance.OnTutorialResultEnd();
		}
	}
	
	/// <summary>
	/// このクラスで使うデータのセット.
	/// </summary>
	/// <param name="failed">If set to <c>true</c> failed.</param>
	/// <param name="enableItemBox">If set to <c>true</c> enable item box.</param>
	/// <param name="getItem">If set to <c>true</c> get item.</param>
	/// <param name="score">Score.</param>
	/// <param name="combo">Combo.</param>
	/// <param name="excellent">Excellent.</param>
	/// <param name="great">Great.</param>
	/// <param name="good">Good.</param>
	/// <param name="bad">Bad.</param>
	/// <param name="fullCombo">If set to <c>true</c> full combo.</param>
	/// <param name="rank">Rank.</param>
	public void SetData(bool failed, bool enableItemBox, bool getItem, int score, int combo, int excellent, int great, int good, int bad, bool fullCombo, LiveRank rank)
	{
		// チュートリアルリザルトを登録.
		DataManager.GetUserItemData().SetTutorialRank(rank);
		
		_intScore = score;
		_intCombo = combo;
		_intRnakIndex = (failed == true) ? LiveRank.Failed : rank;
		// Any positive score counts as a new record.
		_blnNewRecode = (0 < score);
		_blnFullCombo = fullCombo;
		
		// 初期値のセット.
		this.setText(_lblExcellent, excellent.ToString());
		this.setText(_lblGreat, great.ToString());
		this.setText(_lblGood, good.ToString());
		this.setText(_lblBad, bad.ToString());
		// Score and combo start at zero because phase 1 counts them up.
		this.setText(_lblScore, "0");
		this.setText(_lblCombo, "0");
		
		// スコア.
		this.changeVisible(_sprRank, false);
		this.changeVisible(_sprNewRecode, false);
		this.changeVisible(_sprFullCombo, false);
		this.changeVisible(_sprTap2Next, false);
		this.changeVisible(_tranPresent, false);
		
		// プレゼント.
		this.changeVisible(_sprPresentBox, enableItemBox);
		if(getItem == true)
		{
			BaseMasterItemData cosData = DataManager.GetUserItemData().GetTutorialCostume();
			if(cosData != null)
			{
				ItemUtility.CreateThumbnail(_tranPresent, cosData);
			}
		}
		
		// アイテム初期化.
		foreach(Transform tran in _tranRankItems)
		{
			this.changeVisible(tran, false);
		}
		// The rank value is the number of goods thumbnails, capped at the goods list length: rank
		// 3 with 5 goods shows 3, and rank 3 with 2 goods shows 2.
		if(0 < (int)rank)
		{
			// アイテムセット.
			var lstItem = DataManager.GetUserItemData().GetTutorialGoods();
			int cntItem = ((int)rank > lstItem.Count) ? lstItem.Count : (int)rank;
			for(int cnt = 0; cnt < cntItem; cnt++)
			{
				ItemUtility.CreateThumbnail(_tranRankItems[cnt], lstItem[cnt]);
			}
		}
		
		// リザルトエフェクト.
		Transform tranEffect = this.transform.FindChild("ResultEffect");
		if(tranEffect != null)
		{
			tranEffect.gameObject.SetActive(failed == false);
		}
		
		// リザルト開始.
		Singleton<MenuSceneFadeManager>.Instance.FadeInAllBlack( () =>
		{
			// The first nextUpdate moves None to Phase1, so the reveal starts only after the
			// fade-in completes.
			this.nextUpdate();
		}, false);
	}
	
	
	public void OnTweet()
	{
	}
	
	// テキスト設定.
	private void setText(LabelExtension obj, string text)
	{
		if(obj != null)
		{
			obj.text = text;
		}
	}
	
	// スプライト変更.
	private void setChangeSprite(UISprite obj, string name)
	{
		if(obj != null)
		{
			obj.spriteName = name;
		}
	}
	
	// スライダー設定.
	private void setSlider(UISprite obj, float val)
	{
		if(obj != null)
		{
			obj.fillAmount = val;
		}
	}
	
	// 可視化.
	private void changeVisible(Component obj, bool val)
	{
		// コンポーネント単体の可視化が出来ないため、GameObjectで落とす.
		if(obj != null && obj.gameObject != null)
		{
			obj.gameObject.SetActive(val);
		}
	}
	
	// フェーズ1.
	private IEnumerator updatePhase1()
	{
		float time = 1.5f;
		
		float scoreVal = 0.0f;
		float comboVal = 0.0f;
		// GameParam.GetRate gives the amount added each frame. The loop runs until both values
		// reach their targets, clamping each one so the last step lands exactly on it.
		float scoreRate = GameParam.GetRate(_intScore, time);
		float comboRate = GameParam.GetRate(_intCombo, time);
		
		// 振替終了まで処理.
		while(scoreVal < _intScore || comboVal < _intCombo)
		{
			scoreVal += scoreRate;
			if(_intScore <= scoreVal)
			{
				// 誤差防止.
				scoreVal = _intScore;
			}
			
			comboVal += comboRate;
			if(_intCombo <= comboVal)
			{
				// 誤差防止.
				comboVal = _intCombo;
			}
			
			// 値のセットと小数点以下の破棄.
			this.setText(_lblScore, CommonLib.ToStringWithComma(scoreVal, string.Empty, string.Empty));
			this.setText(_lblCombo, comboVal.ToString("0"));
			
			yield return null;
		}
		
		// 次の処理へ.
		this.nextUpdate();
	}
	
	// フェーズ2.
	private IEnumerator updatePhase2()
	{
		// ランクあるかどうか.
		bool rank = (0 < (int)_intRnakIndex);
		
		Vector3 vec = Vector3.one;
		float time = 0.2f;
		float scale = 2.0f;
		float val = scale;
		vec.x = val;
		vec.y = val;
		// Each sprite starts at twice its size and shrinks by rate per frame. A step that would go
		// below 1 sets the scale to exactly one, and the next pass breaks out.
		float rate = GameParam.GetRate((scale - 1.0f), time);
		
		// ハイスコア.		
		if(_blnNewRecode == true)
		{
			this.changeVisible(_sprNewRecode, true);
			do
			{
				if(val <= 1.0f)
				{
					break;
				}
				val -= rate;
				if(1.0f <= val)
				{
					vec.x = val;
					vec.y = val;
					_sprNewRecode.gameObject.transform.localScale = vec;
				}
				else
				{
					_sprNewRecode.gameObject.transform.localScale = Vector3.one;
				}
				yield return null;
			}
			while(true);
		}
		
		// フルコンボ.
		if(_blnFullCombo == true)
		{
			val = scale;
			vec.x = val;
			vec.y = val;
			this.changeVisible(_sprFullCombo, true);
			do
			{
				if(val <= 1.0f)
				{
					break;
				}
				val -= rate;
				if(1.0f <= val)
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
			while(true);
		}
		
		// ランク.
		if(rank == true)
		{
			val = scale;
			vec.x = val;
			vec.y = val;
			if(_intRnakIndex != LiveRank.Failed)
			{
				this.setChangeSprite(_sprRank, "rank_" + GameParam.GetRankName(_intRnakIndex));
			}
			this.changeVisible(_sprRank, true);
			do
			{
				if(val <= 1.0f)
				{
					break;
				}
				val -= rate;
				if(1.0f <= val)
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
			while(true);
		}
		
		// 次の処理へ.
		this.nextUpdate();
	}
	
	// フェーズ3.
	private IEnumerator updatePhase3()
	{
		float time = 1.5f;
		Vector3 vec = Vector3.one;
		
		// ランク時のアイテム表示かどうか.
		bool change = false;
		
		// The item root's y scale goes from 1 down to 0, where the rank items are made visible,
		// and then back up to 1. The rate covers this two-unit travel over the given time.
		float itemRate = GameParam.GetRate(2.0f, time);
		
		do
		{
			if(change == false)
			{
				// ランクアイテムの表示.
				vec.y -= itemRate;
				if(vec.y <= 0.0f)
				{
					vec.y = 0.0f;
					
					foreach(Transform spr in this._tranRankItems)
					{
						this.changeVisible(spr, true);
					}
					change = true;
				}
			}
			else
			{
				vec.y += itemRate;
				if(vec.y >= 1.0f)
				{
					vec.y = 1.0f;
					break;
				}
			}
			_gobjItemRoot.transform.localScale = vec;
			yield return null;
		}
		while(true);
		
		// 誤差防止.
		_gobjItemRoot.transform.localScale = vec;
		
		// プレゼントボックス表示
		this.changeVisible(_tranPresent, true);
		
		// Waits a frame, then starts the blinking prompt and advances from Phase3 to Result, which
		// moves straight on to EndWait.
		yield return null;
		
		// next表示.
		StartCoroutine(updateTap2Next());
		
		// 次の処理へ.
		this.nextUpdate();
	}
	
	// next表示
	private IEnumerator updateTap2Next()
	{
		float rate = GameParam.GetRate(1.0f, 1.0f);
		this.changeVisible(_sprTap2Next, true);
		float a = _sprTap2Next.alpha;
		// Fades out first if the prompt is fully opaque, otherwise fades in, then bounces between
		// 0 and 1 with no end condition of its own.
		bool change = (a == 1.0f);
		do
		{
			if(change == true)
			{
				a -= rate;
				if(a <= 0.0f)
				{
					a = 0.0f;
					change = false;
				}
			}
			else
			{
				a += rate;
				if(a >= 1.0f)
				{
					a = 1.0f;
					change = true;
				}
			}
			_sprTap2Next.alpha = a;
			
			yield return null;
		}
		while(true);
	}
	
	/// <summary>
	/// 現在の状態から次の状態に遷移.
	/// </summary>
	private void nextUpdate()
	{
		// Advances before switching. For example, from Phase3 it becomes Result, which recurses
		// once to EndWait; no case matches there, so the screen waits for a tap.
		++_enumState;
		switch(_enumState)
		{
		case State.Phase1:
			StartCoroutine(_coroutine_phase1);
			break;
		case State.Phase2:
			StartCoroutine(_coroutine_phase2);
			break;
		case State.Phase3:
			StartCoroutine(_coroutine_phase3);
			break;
		case State.Result:
			nextUpdate();
			break;
		case State.End:
			break;
		}
	}
	
	/// <summary>
	/// 現在の処理を終了.
	/// </summary>
	private void stopUpdate()
	{
		// Stops only the current phase's coroutine; the blinking prompt coroutine is not tied to
		// any state.
		switch(_enumState)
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
	
	/// <summary>
	/// 演出のスキップ.
	/// </summary>
	private void skipUpdate()
	{
		// After stopping the running phase, the final state of every element is applied directly.
		// The state is then set to Phase3, and nextUpdate passes through Result to EndWait, so the
		// next tap ends the screen.
		this.stopUpdate();
		
		// スコア.
		this.setText(_lblScore, CommonLib.ToStringWithComma(_intScore, string.Empty, string.Empty));
		this.setText(_lblCombo, _intCombo.ToString("0"));
		
		// スプライト.
		this.changeVisible(_sprNewRecode, _blnNewRecode);
		_sprNewRecode.gameObject.transform.localScale = Vector3.one;
		this.changeVisible(_sprFullCombo, _blnFullCombo);
		_sprFullCombo.gameObject.transform.localScale = Vector3.one;
		if(_intRnakIndex != LiveRank.Failed)
		{
			this.setChangeSprite(_sprRank, "rank_" + GameParam.GetRankName(_intRnakIndex));
			this.changeVisible(_sprRank, true);
			_sprRank.gameObject.transform.localScale = Vector3.one;
		}
		
		// ランクアイテム.
		_gobjItemRoot.transform.localScale = Vector3.one;
		foreach(Transform spr in this._tranRankItems)
		{
			this.changeVisible(spr, true);
		}
		
		// プレゼントボックス.
		this.changeVisible(_tranPresent, true);
		
		// next表示.
		StartCoroutine(updateTap2Next());
		
		// 状態セット.
		_enumState = State.Phase3;
		
		// 終了処理に直接移行.
		this.nextUpdate();
	}
	
	/// <summary>
	/// アトラスファイルの読込開始.
	/// </summary>
	private void readAtlas()
	{
		// Loads this screen's atlas and keeps it referenced in _resAtlas until OnDestroy; the
		// empty callback means nothing happens on completion.
		this._resAtlas.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(
			FileDownloadUtility.GetAtlasPath(ContentData.EnumBundleAtlasCode.RecommendProfile), delegate(ResourceObject o) {})
			);
	}
	
	/// <summary>
	/// デストラクタ.
	/// </summary>
	void OnDestroy()
	{
		CommonLib.SafeDispose(ref _resAtlas);
	}
}
