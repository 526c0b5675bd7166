/*
 * Shows a scripted tutorial one step at a time over game screens. A prefab instance is created,
 * Awake wires its tap area and buttons and starts loading the character icon, and one of the two
 * Init methods picks the step data and requests voices. When every voice request has been counted,
 * the state becomes LoadEnd and the caller's callback is told. From then on, taps or buttons call
 * _MoveNextTutorial, which shows the next step's message, face, blinking highlight frame and
 * voice. A step can hand control back through the callback or open a recommend or name-change
 * dialog whose close resumes the sequence; input is ignored until an Init method has finished
 * loading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// チュートリアルダイアログ
/// </summary>
public class TutorialDialog : MonoBehaviour
{
	/// <summary>
	/// このオブジェクトの状態
	/// </summary>
	private TutorialDialog.State _enumState;

	/// <summary>
	/// チュートリアルタップオブジェクト
	/// </summary>
	private GameObject _gobjTutorialTap;

	/// <summary>
	/// チュートリアルセリフ
	/// </summary>
	private UISprite _sprTutorialDialog;

	/// <summary>
	/// チュートリアルフレーム
	/// </summary>
	private UISprite _sprTutorialFrame;

	/// <summary>
	/// チュートリアル矢印
	/// </summary>
	private UISprite _sprTutorialArrow;
	
	/// <summary>
	/// 立ち絵
	/// </summary>
	private UISprite _sprChara;

	/// <summary>
	/// 表情
	/// </summary>
	private UISprite _sprFace;

	/// <summary>
	/// 背景
	/// </summary>
	private UISprite _sprBG;

	/// <summary>
	/// 次へ
	/// </summary>
	private CustomButton _btnTutorialNext;
	
	/// <summary>
	/// やりなおす
	/// </summary>
	private CustomButton _btnTutorialRetry;

	/// <summary>
	/// チュートリアルデータ
	/// </summary>
	private TutorialDataCtrl _customTutorial;

	/// <summary>
	/// ボイス読みロード用
	/// </summary>
	private int _intLoadCount = 0;

	/// <summary>
	/// キャラID
	/// </summary>
	private int _intChara = 0;

	/// <summary>
	/// Depth
	/// </summary>
	private int _intDepth = 0;

	/// <summary>
	/// UIPanel
	/// </summary>
	private UIPanel _panelRoot;

	/// <summary>
	/// ロード終了時の最大値
	/// </summary>
	private int _intLoadCountMax = 0;
	
	/// <summary>
	/// コルーチン参照
	/// </summary>
	private IEnumerator _coroutine;
	
	/// <summary>
	/// コルーチンキャラ参照
	/// </summary>
	private IEnumerator _coroutine_chara;

	/// <summary>
	/// 状態遷移時のコールバック
	/// </summary>
	private System.Action<TutorialDialog.State, float> _callback;

	/// <summary>
	/// ボイスのリスト
	/// </summary>
	private Dictionary<int, TResourceAutoPtr<AssetBundleResourceObject>> _voiceList = new Dictionary<int, TResourceAutoPtr<AssetBundleResourceObject>>();

	/// <summary>
	/// アイコン
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resIcon = new TResourceAutoPtr<AssetBundleResourceObject>();
	
	/// <summary>
	/// 表情
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resFace = new TResourceAutoPtr<AssetBundleResourceObject>();

	/// <summary>
	/// チュートリアルダイアログの生成
	/// </summary>
	public static TutorialDialog CreateTutorialDialog(Transform parent)
	{
		// Loads the prefab from Resources, parents it, and resets scale and position so the
		// prefab's layout is kept in the parent's space. The caller gets null if the prefab has no
		// TutorialDialog component.
		GameObject dialog = Object.Instantiate(Resources.Load("Prefabs/InGame/RootTutorial")) as GameObject;
		dialog.transform.parent = parent;
		dialog.transform.localScale = Vector3.one;
		dialog.transform.localPosition = Vector3.zero;
		return dialog.GetComponent<TutorialDialog>();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// Missing children are tolerated here, but later steps use _gobjTutorialTap and the
		// balloon buttons without null checks, so the prefab is expected to contain them.
		UIEventTrigger _evtTrigger = DialogUtil.GetSelectComponent<UIEventTrigger>(gameObject, "EvtTap");
		if(_evtTrigger != null)
		{
			_evtTrigger.onClick.Add(new EventDelegate(() => { this.OnTutorialMoveNext(); }));
			_gobjTutorialTap = _evtTrigger.gameObject;
		}
		_panelRoot = base.GetComponent<UIPanel>();
		// The panel depth is saved so it can be restored after the recommend or name-change
		// dialogs temporarily lower it to 99; without a panel, 110 is kept as the value.
		_intDepth = (_panelRoot != null) ? _panelRoot.depth : 110;
		_sprTutorialDialog = DialogUtil.GetSelectComponent<UISprite>(gameObject, "SprBalloonBG");
		_sprTutorialFrame = DialogUtil.GetSelectComponent<UISprite>(gameObject, "SprFrame");
		_sprTutorialArrow = DialogUtil.GetSelectComponent<UISprite>(gameObject, "SprArrow");
		_sprChara = DialogUtil.GetSelectComponent<UISprite>(gameObject, "SprChara");
		_sprFace = DialogUtil.GetSelectComponent<UISprite>(gameObject, "SprChara/SprFace");
		_sprBG = DialogUtil.GetSelectComponent<UISprite>(gameObject, "SprBG");
		if(_sprChara != null)
		{
			// Anchors the character sprite to the scene's "UI Root" object, so the character's
			// placement follows the root rather than this dialog.
			_sprChara.SetAnchor(GameObject.Find("UI Root").transform);

		}
		// The buttons are looked up under the balloon sprite, so the balloon must be found before
		// this point.
		_btnTutorialNext = DialogUtil.GetSelectComponent<CustomButton>(_sprTutorialDialog.gameObject, "BtnNext");
		if(_btnTutorialNext != null)
		{
			_btnTutorialNext.onClick.Add(new EventDelegate(() => { this.OnTutorialMoveNext(); }));
		}
		_btnTutorialRetry = DialogUtil.GetSelectComponent<CustomButton>(_sprTutorialDialog.gameObject, "BtnRetry");
		if(_btnTutorialRetry != null)
		{
			_btnTutorialRetry.onClick.Add(new EventDelegate(() => { this.OnTutorialRetry(); }));
		}
		// Starts loading the large character icon right away, so it is usually ready by the time a
		// step shows the character.
		_SetLargeIcon();
	}

	/// <summary>
	/// 開始
	/// </summary>
	private void Start()
	{
	}

	/// <summary>
	/// 毎フレーム更新
	/// </summary>
	private void Update()
	{
	}

	/// <summary>
	/// 破棄
	/// </summary>
	private void OnDestroy()
	{
		// Releases every loaded voice, stops the character coroutine and frees the icon and face
		// bundles, and then _StopFrame ends the blinking coroutine and hides the frame.
		foreach(TResourceAutoPtr<AssetBundleResourceObject> v in _voiceList.Values)
		{
			if(v != null)
			{
				v.Dispose();
			}
		}
		if(_coroutine_chara != null)
		{
			StopCoroutine(_coroutine_chara);
		}
		CommonLib.SafeDispose(ref _resIcon);
		CommonLib.SafeDispose(ref _resFace);
		_StopFrame();
	}

	/// <summary>
	/// インゲーム用初期化
	/// </summary>
	public void InitIngame(System.Action<TutorialDialog.State, float> callback)
	{
		// The data controller is created once and reused if Init is called again; only its step
		// data is replaced.
		if(_customTutorial == null)
		{
			_customTutorial = new TutorialDataCtrl();
		}
		// The callback is stored before _LoadVoice because a voice group with no data reports
		// LoadEnd synchronously inside that call.
		this._callback = callback;
		_customTutorial.SetIngameTutorialData();
		// Passing true requests the seven in-game voice groups, and passing false requests only
		// the seventh, as InitResultEnd does.
		_LoadVoice(true);
	}

	/// <summary>
	/// リザルトエンド用初期化
	/// </summary>
	public void InitResultEnd(System.Action<TutorialDialog.State, float> callback)
	{
		if(_customTutorial == null)
		{
			_customTutorial = new TutorialDataCtrl();
		}
		this._callback = callback;
		_customTutorial.SetResultEndTutorialData();
		_LoadVoice(false);
	}

	/// <summary>
	/// チュートリアル次へ進むボタン押下（次に進むタップオブジェクト押下）
	/// </summary>
	public void OnTutorialMoveNext()
	{
		// Only Init sorts below LoadEnd, so taps and buttons do nothing until the voices have
		// loaded. In every later state, each tap advances one step.
		if(_enumState < TutorialDialog.State.LoadEnd)
		{
			return;
		}
		this._MoveNextTutorial();
	}

	/// <summary>
	/// やり直すボタン
	/// </summary>
	public void OnTutorialRetry()
	{
		if(_enumState < TutorialDialog.State.LoadEnd)
		{
			return;
		}
		// Lets the data controller's Remove run before the next step is fetched, so a retry is the
		// same advance with that extra call.
		if(_customTutorial != null)
		{
			_customTutorial.Remove();
		}
		this._MoveNextTutorial();
	}
	
	/// <summary>
	/// チュートリアル次へ進む
	/// </summary>
	private void _MoveNextTutorial()
	{
		// With no data controller or no further step, End is reported and _enumState is left
		// unchanged, so further taps report End again.
		if(_customTutorial == null)
		{
			if(this._callback != null)
			{
				this._callback(TutorialDialog.State.End, 0.0f);
			}
			return;
		}
		TutorialData data = _customTutorial.GetNext();
		if(data == null)
		{
			if(this._callback != null)
			{
				this._callback(TutorialDialog.State.End, 0.0f);
			}
			return;
		}
		// 選択待ち
		_enumState = TutorialDialog.State.SelectWait;
		// A face index of 0 hides the character; any other value shows that face once both the
		// icon and face bundles are loaded.
		_SetChara(data.m_intFaceIndex);
		// 背景
		if(_sprBG != null)
		{
			_sprBG.gameObject.SetActive(data.m_blnVisibleBG);
		}
		// A step with a message shows the balloon; one without a message hides it and leaves only
		// the full-screen tap area for advancing.
		if(!string.IsNullOrEmpty(data.m_strMsg))
		{
			// セリフの表示
			LabelExtension _lblTutorialDialog = DialogUtil.GetSelectComponent<LabelExtension>(_sprTutorialDialog.gameObject, "LblBody");
			if(_lblTutorialDialog != null)
			{
				_lblTutorialDialog.text = data.m_strMsg;
			}
			// Buttons and the tap area are exclusive: if the step enables buttons, the user must
			// press Next or Retry, otherwise tapping anywhere advances.
			_btnTutorialNext.gameObject.SetActive(data.m_blnIsBtnEnable);
			_btnTutorialRetry.gameObject.SetActive(data.m_blnIsBtnEnable);
			_gobjTutorialTap.SetActive(!data.m_blnIsBtnEnable);
			// The step's rectangle gives both size and position. Width and height are truncated to
			// int, and x and y become the local position.
			_sprTutorialDialog.width = (int)data.m_rectDialog.width;
			_sprTutorialDialog.height = (int)data.m_rectDialog.height;
			_sprTutorialDialog.transform.localPosition = new Vector3(data.m_rectDialog.x, data.m_rectDialog.y, 0);
			
			// 追跡オブジェクト名
			UISprite _sprTrackObj = DialogUtil.GetSelectComponent<UISprite>(_sprTutorialDialog.gameObject, "SprTrackObj");
			// The tracked-object icon is shown only when the step names a sprite; the name label
			// is always overwritten, even with an empty value.
			if(_sprTrackObj != null)
			{
				if(!string.IsNullOrEmpty(data.m_strSpriteName))
				{
					_sprTrackObj.gameObject.SetActive(true);
					_sprTrackObj.spriteName = data.m_strSpriteName;
				}
				else
				{
					_sprTrackObj.gameObject.SetActive(false);
				}
			}
			
			LabelExtension _lblTrackObjName = DialogUtil.GetSelectComponent<LabelExtension>(_sprTutorialDialog.gameObject, "LblIconName");
			if(_lblTrackObjName != null)
			{
				_lblTrackObjName.text = data.m_strTrackName;
			}
			_sprTutorialDialog.gameObject.SetActive(true);
		}
		else
		{
			_gobjTutorialTap.SetActive(true);
			_sprTutorialDialog.gameObject.SetActive(false);
		}
		// Voice index 0 means no voice. Other values are looked up in _voiceList, which is keyed
		// by the voice group's numeric value, so a step's index must match a loaded group.
		if(data.m_intVoiceIndex != 0)
		{
			_PlayVoice(data.m_intVoiceIndex);
		}

		// プレイ時間が抜けていればそれで待つ
		if(data.m_fltPlayTime != 0)
		{
			// A step with a play time reports Training with that duration and returns early. Its
			// frame and change-state settings are not applied, and the tap area stays hidden.
			_gobjTutorialTap.SetActive(false);
			if(this._callback != null)
			{
				this._callback(TutorialDialog.State.Training, data.m_fltPlayTime);
			}
			return;
		}
		
		// Each frame type picks hard-coded local offsets for the arrow and frame and one of the
		// named sprites. The in-game cases first reparent both sprites under a scene object found
		// by name, so the offsets are relative to it.
		switch(data.m_enumFrameType)
		{
		// If the named scene object is not found, the sprites keep their previous parent and the
		// offsets apply there.
		case TutorialFrameType.InGameScore:
			GameObject _scoreValue = GameObject.Find("SprScoreValue");
			if(_scoreValue != null)
			{
				if(_sprTutorialFrame != null)
				{
					_sprTutorialFrame.transform.parent = _scoreValue.transform;
				}
				if(_sprTutorialArrow != null)
				{
					_sprTutorialArrow.transform.parent = _scoreValue.transform;
				}
			}
			_SetFrame(new Vector3(207, -75, 0), "arrow3", new Rect(7, -9, 321, 98), "frame_1");
			break;
		case TutorialFrameType.ScoreGauge:
			GameObject _scoreBG = GameObject.Find("SprScoreBG");
			if(_scoreBG != null)
			{
				if(_sprTutorialFrame != null)
				{
					_sprTutorialFrame.transform.parent = _scoreBG.transform;
				}
				if(_sprTutorialArrow != null)
				{
					_sprTutorialArrow.transform.parent = _scoreBG.transform;
				}
			}
			_SetFrame(new Vector3(0, -96, 0), "arrow1", new Rect(0, -9, 754, 57), "frame_2");
			break;
		case TutorialFrameType.TensionGauge:
			GameObject _tensionBG = GameObject.Find("SprTensionBG");
			if(_tensionBG != null)
			{
				if(_sprTutorialFrame != null)
				{
					_sprTutorialFrame.transform.parent = _tensionBG.transform;
				}
				if(_sprTutorialArrow != null)
				{
					_sprTutorialArrow.transform.parent = _tensionBG.transform;
				}
			}
			_SetFrame(new Vector3(0, 87, 0), "arrow2", new Rect(0, 10, 793, 44), "frame_3");
			break;
		// Moves the frame and arrow back under this dialog, since they may still be parented to an
		// in-game object from earlier steps.
		case TutorialFrameType.ResultScore:
			if(_sprTutorialFrame != null)
			{
				_sprTutorialFrame.transform.parent = this.transform;
			}
			if(_sprTutorialArrow != null)
			{
				_sprTutorialArrow.transform.parent = this.transform;
			}
			_SetFrame(new Vector3(0, 98, 0), "arrow1", new Rect(24, 218, 633, 133), "frame_4");
			break;
		// The remaining result cases do not reparent, so they rely on the sprites already being
		// under this dialog from an earlier step or from the prefab.
		case TutorialFrameType.ResultCombo:
			_SetFrame(new Vector3(157, -2, 0), "arrow1", new Rect(146, 118, 390, 133), "frame_5");
			break;
		case TutorialFrameType.ResultRank:
			_SetFrame(new Vector3(429, -17, 0), "arrow1", new Rect(430, 161, 253, 249), "frame_6");
			break;
		case TutorialFrameType.ResultAccessory:
			_SetFrame(new Vector3(394, 103, 0), "arrow2", new Rect(396, -88, 274, 274), "frame_7");
			break;
		case TutorialFrameType.ResultGoodsItem:
			_SetFrame(new Vector3(117, -109, 0), "arrow2", new Rect(117, -265, 863, 201), "frame_8");
			break;
		// Any other frame type hides the arrow and frame and stops their blinking.
		default:
			_StopFrame();
			break;
		}

		// Runs after the visuals are set, so the step is already on screen when the caller hears
		// about Play, Result or End.
		switch(data.m_enumChangeState)
		{
		case TutorialChangeState.Play:
			_gobjTutorialTap.SetActive(false);
			if(this._callback != null)
			{
				this._callback(TutorialDialog.State.Play, 0.0f);
			}
			break;
		case TutorialChangeState.Result:
			_gobjTutorialTap.SetActive(false);
			if(this._callback != null)
			{
				this._callback(TutorialDialog.State.Result, 0.0f);
			}
			break;
		// Immediately shows the following step by recursion, so this entry acts only as a
		// pass-through step.
		case TutorialChangeState.RecommendAndNameChange:
			this._MoveNextTutorial();
			break;
		case TutorialChangeState.Recommend:
			_gobjTutorialTap.SetActive(false);
			// The tutorial panel is lowered to depth 99 while the other dialog is open, and
			// restored to the depth saved in Awake when that dialog's callback runs.
			if(_panelRoot != null)
			{
				_panelRoot.depth = 99;
			}
			RecommendChange recDialog = DialogUtil.OpenDialogRecommendChange(null);
			if(recDialog != null)
			{
				// The chosen character id is kept so the name-change step that may follow can pass
				// it to its dialog.
				recDialog.SetCallBack(()=>
				{
					this._intChara = recDialog.IntCharaId;
					if(_panelRoot != null)
					{
						_panelRoot.depth = _intDepth;
					}
					this._MoveNextTutorial();
				});
			}
			break;
		case TutorialChangeState.NameChange:
			_gobjTutorialTap.SetActive(false);
			if(_panelRoot != null)
			{
				_panelRoot.depth = 99;
			}
			// Uses the character id from the last recommend step, or 0 if none has run.
			NameChangeDialog nameDialog = DialogUtil.OpenDialogNameChange(_intChara);
			if(nameDialog != null)
			{
				nameDialog.SetCallBack(()=>
				{
					if(_panelRoot != null)
					{
						_panelRoot.depth = _intDepth;
					}
					this._MoveNextTutorial();
				});
			}
			break;
		case TutorialChangeState.End:
			_gobjTutorialTap.SetActive(false);
			if(this._callback != null)
			{
				this._callback(TutorialDialog.State.End, 0.0f);
			}
			break;
		}
	}

	/// <summary>
	/// 矢印とフレームの設定
	/// </summary>
	private void _SetFrame(Vector3 arrow, string arrowName, Rect frame, string frameName)
	{
		// If either sprite is missing, nothing is shown and no blinking starts.
		if(_sprTutorialArrow == null || _sprTutorialFrame == null)
		{
			return;
		}
		_sprTutorialArrow.spriteName = arrowName;
		_sprTutorialArrow.transform.localPosition = arrow;
		_sprTutorialFrame.spriteName = frameName;
		_sprTutorialFrame.width = (int)frame.width;
		_sprTutorialFrame.height = (int)frame.height;
		// The frame is given z 1, while the arrow keeps the z of its offset vector, which is 0 in
		// every call above.
		_sprTutorialFrame.transform.localPosition = new Vector3(frame.x, frame.y, 1f);
		_sprTutorialArrow.gameObject.SetActive(true);
		_sprTutorialFrame.gameObject.SetActive(true);
		// The coroutine reference is kept so _StopFrame can stop it later.
		_coroutine = _UpdateFrame();
		StartCoroutine(_coroutine);
	}

	/// <summary>
	/// 矢印とフレームの点滅
	/// </summary>
	private IEnumerator _UpdateFrame()
	{
		 // Alpha moves by rate each frame, bouncing between 0.5 and 1. With a rate of 0.2, it goes
		 // 1.0, 0.8, 0.6, then 0.4 clamped to 0.5, and back up 0.7, 0.9, then 1.1 clamped to 1.0.
		 float rate = GameParam.GetRate(1.0f, 1.0f);
		 float alpha = 1.0f;
		 bool change = false;
		 while(true)
		 {
			if(change == false)
			{
				alpha -= rate;
				if(alpha < 0.5f)
				{
					alpha = 0.5f;
					change = true;
				}
			}
			else
			{
				alpha += rate;
				if(alpha > 1f)
				{
					alpha = 1f;
					change = false;
				}
			}
			_sprTutorialArrow.alpha = alpha;
			_sprTutorialFrame.alpha = alpha;
			yield return null;
		 }
	}

	/// <summary>
	/// 矢印とフレームの非表示
	/// </summary>
	private void _StopFrame()
	{
		// _coroutine is set to null after stopping, so repeated calls, such as from OnDestroy, do
		// not stop the same routine twice.
		if(_sprTutorialArrow == null || _sprTutorialFrame == null)
		{
			return;
		}
		if(_coroutine != null)
		{
			StopCoroutine(_coroutine);
			_coroutine = null;
		}
		_sprTutorialArrow.gameObject.SetActive(false);
		_sprTutorialFrame.gameObject.SetActive(false);
	}

	/// <summary>
	/// ボイスの読込
	/// </summary>
	private void _LoadVoice(bool ingame)
	{
		// The counters are reset before any request, because a group without voice data increments
		// _intLoadCount immediately during _RequestVoice.
		this._intLoadCount = 0;
		_intLoadCountMax = 0;
		foreach(TResourceAutoPtr<AssetBundleResourceObject> v in _voiceList.Values)
		{
			if(v != null)
			{
				v.Dispose();
			}
		}
		if(ingame)
		{
			// The maximum must equal the number of requests below. With 7 here, LoadEnd fires only
			// after all seven groups have been counted, whether through the no-voice path or a
			// load callback.
			_intLoadCountMax = 7;
			_RequestVoice(ContentData.EnumVoiceGroup.TutorialIngame1);
			_RequestVoice(ContentData.EnumVoiceGroup.TutorialIngame2);
			_RequestVoice(ContentData.EnumVoiceGroup.TutorialIngame3);
			_RequestVoice(ContentData.EnumVoiceGroup.TutorialIngame4);
			_RequestVoice(ContentData.EnumVoiceGroup.TutorialIngame5);
			_RequestVoice(ContentData.EnumVoiceGroup.TutorialIngame6);
			_RequestVoice(ContentData.EnumVoiceGroup.TutorialIngame7);
		}
		else
		{
			// Result-end uses only the seventh group, so a single completed request is enough to
			// reach LoadEnd.
			_intLoadCountMax = 1;
			_RequestVoice(ContentData.EnumVoiceGroup.TutorialIngame7);
		}
	}

	/// <summary>
	/// 指定したボイスのロードをリクエスト
	/// </summary>
	/// <param name="voice_group">ボイスグループ</param>
	private void _RequestVoice(ContentData.EnumVoiceGroup voice_group)
	{
		// A group with no voice returns before anything is stored, but it is still counted so
		// _intLoadCount can reach _intLoadCountMax.
		MasterVoiceData voice_data = new MasterVoiceData(voice_group, 7);
		if(voice_data.IdVoice <= 0)
		{
			// 指定群のボイスが存在しない
			++this._intLoadCount;
			if(_intLoadCountMax <= _intLoadCount)
			{
				this._enumState = TutorialDialog.State.LoadEnd;
				if(this._callback != null)
				{
					this._callback(TutorialDialog.State.LoadEnd, 0.0f);
				}
			}
			return;
		}
		// Stores the handle under the group's numeric value; _PlayVoice looks voices up with the
		// step's voice index using the same key.
		_voiceList[(short)voice_group] = new TResourceAutoPtr<AssetBundleResourceObject>();
		_voiceList[(short)voice_group].Reset(
			Singleton<ResourceManager>.Instance.
			CreateResourceObject<AssetBundleResourceObject>(voice_data.GetDataName,
			(ResourceObject o) => {
				// The load callback counts the request without checking for failure, so a failed
				// voice load still reaches LoadEnd; _PlayVoice then finds no usable clip and stays
				// silent.
				++this._intLoadCount;
				if(_intLoadCountMax <= _intLoadCount)
				{
					this._enumState = TutorialDialog.State.LoadEnd;
					if(this._callback != null)
					{
						this._callback(TutorialDialog.State.LoadEnd, 0.0f);
					}
				}
				return;
			}
			));
	}
	
	/// <summary>
	/// ボイスの再生
	/// </summary>
	private void _PlayVoice(int index)
	{
		// Each missing piece makes the step silent instead of failing: no entry for the index, no
		// loaded object, no asset bundle, or a main asset that is not an AudioClip.
		if(!_voiceList.ContainsKey(index))
		{
			return;
		}
		if(_voiceList[index].Ptr == null)
		{
			return;
		}
		AssetBundleResourceObject voice = _voiceList[index].Ptr as AssetBundleResourceObject;
		if(voice == null || voice.GetAssetBundle() == null)
		{
			return;
		}
		AudioClip ac = voice.GetAssetBundle().mainAsset as AudioClip;
		if(ac == null)
		{
			return;
		}
		Singleton<SoundManager>.Instance.PlayVoiceOnlyOne(ac);
	}
	
	/// <summary>
	/// キャラの設定
	/// </summary>
	private void _SetChara(int faceIndex)
	{
		if(_sprChara == null || _sprFace == null)
		{
			return;
		}
		// With face 0, both sprites are hidden at once, and no display coroutine is started for
		// this step.
		if(faceIndex == 0)
		{
			_sprChara.gameObject.SetActive(false);
			_sprFace.gameObject.SetActive(false);
		}
		else
		{
			// The face is chosen first, and then _DiplayCharacter hides both sprites and shows
			// them together once both bundles are constructed.
			_SetFace(faceIndex);
			_coroutine_chara = this._DiplayCharacter();
			StartCoroutine(_coroutine_chara);
		}
	}
	
	/// <summary>
	/// Loads the large-icon bundle, sets its atlas and sprite on the character, and leaves the
	/// sprite hidden; _DiplayCharacter shows it later. On load failure the handle is reset, so
	/// _resIcon.Ptr becomes null.
	/// </summary>
	private void _SetLargeIcon()
	{
		if(_sprChara == null)
		{
			return;
		}
		string iconName = StoryUtility.StoryLargeIconImage(7, 1);
		_resIcon.Reset(
			Singleton<ResourceManager>.Instance.
			CreateResourceObject<AssetBundleResourceObject>(StoryUtility.StoryLargeIconAsset(), (ResourceObject o) =>
		    {
				_sprChara.gameObject.SetActive(false);
				if (o.IsFailed())
				{
					// ロード失敗
					_resIcon.Reset();
					return;
				}
				AssetBundleResourceObject ast = o as AssetBundleResourceObject;
				if (ast != null)
				{
					AssetBundle ab = ast.GetAssetBundle();
					if (ab != null)
					{
						_sprChara.gameObject.SetActive(true);
						// The sprite is activated only while the atlas and sprite name are
						// assigned, and then hidden again until a step displays the character.
						_sprChara.atlas = ((GameObject)ab.mainAsset).GetComponent<UIAtlas>();
						_sprChara.spriteName = iconName;
						_sprChara.gameObject.SetActive(false);
					}
				}
				else
				{
					_resIcon.Reset();;
				}
		    }));
	}
	
	/// <summary>
	/// Picks the face sprite in one of three ways: nothing to do if it is already showing, a name
	/// change if the face atlas is already loaded, or otherwise a bundle load whose callback sets
	/// the atlas and name.
	/// </summary>
	private void _SetFace(int faceIndex)
	{
		if(_sprFace == null)
		{
			return;
		}
		string faceName = StoryUtility.StoryFaceImage(7, faceIndex);
		// An unchanged face returns before the sprite is reactivated, leaving visibility to
		// _DiplayCharacter.
		if((_sprFace.atlas != null) && (_sprFace.spriteName.Equals(faceName)))
		{
			//既にその表情に対応していた場合そのままにしておく
			return;
		}
		_sprFace.gameObject.SetActive(true);
		// Matching the atlas name avoids loading the face bundle again when only the expression
		// changes between steps.
		if((_sprFace.atlas != null) && (_sprFace.atlas.name.Equals(StoryUtility.StoryFaceAssetName())))
		{
			_sprFace.spriteName = faceName;
			return;
		}
		_resFace.Reset(
			Singleton<ResourceManager>.Instance.
			CreateResourceObject<AssetBundleResourceObject>(StoryUtility.StoryFaceAsset(), (ResourceObject o) =>
            {
				// As with the icon, the face is left hidden after setup so that _DiplayCharacter
				// can show the face and the body together.
				_sprFace.gameObject.SetActive(false);
				if (o.IsFailed())
				{
					// ロード失敗
					_resFace.Reset();
					return;
				}
				AssetBundleResourceObject ast = o as AssetBundleResourceObject;
				if (ast != null)
				{
					AssetBundle ab = ast.GetAssetBundle();
					if (ab != null)
					{
						_sprFace.gameObject.SetActive(true);
						_sprFace.atlas = ((GameObject)ab.mainAsset).GetComponent<UIAtlas>();
						_sprFace.spriteName = faceName;
						_sprFace.gameObject.SetActive(false);
					}
				}
				else
				{
					_resFace.Reset();;
				}
		    }));
	}

	/// <summary>
	/// キャラ配置
	/// </summary>
	private IEnumerator _DiplayCharacter()
	{
		if((_sprFace == null) || (_sprChara == null))
		{
			yield break;
		}
		_sprFace.gameObject.SetActive(false);
		_sprChara.gameObject.SetActive(false);
		// Waits frame by frame until both the icon and face handles hold constructed objects, so
		// the body and face never appear one without the other.
		while (_resIcon.Ptr == null || _resFace.Ptr == null || !_resIcon.Ptr.IsConstructed() || !_resFace.Ptr.IsConstructed())
		{
			yield return null;
		}
		_sprFace.gameObject.SetActive(true);
		_sprChara.gameObject.SetActive(true);
	}

	/// <summary>
	/// The order matters: the input handlers compare against LoadEnd with &lt;, so only Init blocks
	/// taps. Training, Play, Result and End are sent through the callback rather than stored here.
	/// </summary>
	public enum State
	{
		Init,
		LoadEnd,
		SelectWait,
		Training,
		Play,
		Result,
		End,
	}

}
