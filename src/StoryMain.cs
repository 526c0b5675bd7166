/*
 * Plays a scripted story scene: a JSON asset is parsed into StoryMainData, then the scene steps
 * through its entries one at a time, driving a typewriter label, three character icon slots,
 * background transitions and sound. Callers use SetStoryData first, which loads asynchronously and
 * reports through actOK or actNG. SetInitData comes next: it preloads every SE, voice, BGM,
 * background and character bundle the entries name, waits for five completion flags, fades the
 * current sound and then renders the start entry. Taps, the skip coroutine and choice buttons all
 * advance through moveNext, and _intNowIndex is the shared cursor every render step reads. Past
 * the last entry, server updates run and BlnIsFinish turns true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class StoryMain : MonoBehaviour
{
	private const string PREFAB_LARGEICON = "Prefabs/Story/CharaLargeIcon";
	private const string PREFAB_MESSAGESELECT = "Prefabs/Story/StoryMessageSelect";
	private const string PREFAB_HOMEDIALOG = "Prefabs/Story/StoryHomeDialog";
	private const string OBJ_NAME_LARGEICON = "CharaLargeIcon";
	private const string OBJ_NAME_MESSAGESELECT = "StoryMessageSelect";
	/// <summary>
	/// Music value that fades the current BGM out instead of naming a clip; setBGMList also skips
	/// it when preloading.
	/// </summary>
	private const string BGM_NONE = "none";
	/// <summary>
	/// Seconds StorySkip waits between entries.
	/// </summary>
	private const float SKIP_TIMER = 0.3f;
	/// <summary>
	/// Character count handed to StringUtility's line-feed check and automatic wrap for monologue
	/// text.
	/// </summary>
	private const int LINE_FEED_COUNT = 34;
	
	/// <summary>
	/// LEFT, CENTER and RIGHT double as indexes 0–2 into _customCharaList; ELSE marks a position
	/// string setChara does not recognise, and that character is ignored.
	/// </summary>
	enum CHARA_POSITION
	{
		LEFT = 0,
		CENTER,
		RIGHT,
		ELSE,
	}
	
	/// <summary>
	/// Compared as ints against Story_type from the JSON, so the numeric order must match the data.
	/// </summary>
	enum STORY_TYPE
	{
		MESSAGE = 0,
		NOMESSAGE,
		MONOLOGUE,
		SELECT,
		DIALOG,
		LIVE
	}
	
	/// <summary>
	/// Set only by storyEndMain and cleared by SetStoryData; callers poll it through BlnIsFinish.
	/// </summary>
	private bool _blnIsFinish = false;
	public bool BlnIsFinish
	{
		get
		{
			return _blnIsFinish;
		}
	}
	/// <summary>
	/// Cursor into _customMainData.Data; setMessage, setChara, setBackGround, execSE and execBGM
	/// all read the entry at this index, so it must be moved before they are called.
	/// </summary>
	private int _intNowIndex = 0;
	/// <summary>
	/// Typewriter on whichever label is current (monologue or footer); setMessage swaps it, and it
	/// stays null until the first setMessage, which StartMessage waits for.
	/// </summary>
	private CustomTypewriterEffect _tweWriter = null;
	private GameObject _gobjNextDisp = null;
	private GameObject _gobjGrid = null;
	private StoryMainData _customMainData = null;
	private UserStoryData _customStory = null;
	/// <summary>
	/// Ends the StorySkip loop; set when a SELECT entry finishes typing, when a LIVE entry is
	/// reached, or when moveNext is called while a choice is pending.
	/// </summary>
	private bool _blnSkipStop = false;
	/// <summary>
	/// True while SELECT choices are on screen; moveNext refuses to advance until
	/// ClickMessageSelect clears it.
	/// </summary>
	private bool _blnSelect = false;
	/// <summary>
	/// The five _blnSet*End flags are raised by the preload callbacks, and setResouce waits until
	/// all of them are true.
	/// </summary>
	private bool _blnSetSEEnd = false;
	private bool _blnSetBackEnd = false;
	private bool _blnSetBGMEnd = false;
	private bool _blnSetCharacterEnd = false;
	private bool _blnSetFaceEnd = false;
	/// <summary>
	/// Keeps MessageFinish from acting until setInit has located the scene objects.
	/// </summary>
	private bool _blnInitEnd = false;
	
	/// <summary>
	/// Pauses typing and opens a three-button dialog. Center clears story progress and goes home,
	/// Right saves progress at the current index and goes home, and Left only closes the dialog.
	/// </summary>
	public void ClickHomeButton()
	{
		if(_tweWriter.isActive)
		{
			_tweWriter.Stop();
		}
		
		DialogUtil.OpenDefaultDialogTripleButton("GobjGradeUpComp",
	                                             "ストーリー保存確認",
		                                         "\n\nストーリーをセーブしますか？",
	                                             350, "ButtonYes", "ButtonNo", string.Empty,
		(DialogBase dialog, GameObject obj, DialogButtonPosition pos) => {
			switch (pos)
			{
			case DialogButtonPosition.Left:
				break;
			case DialogButtonPosition.Center:
				((DefaultDialog)dialog).BlnClosingAnim = false;
				StoryUtility.StoryClear();
				Singleton<MenuSceneFadeManager>.Instance.FadeAllBlack(() => { MenuStatusSetting.CustomGetSceneChanger.ChangeScene(SceneChanger.PAGE_KIND.HOME); });
				break;
			case DialogButtonPosition.Right:
				((DefaultDialog)dialog).BlnClosingAnim = false;
				StoryUtility.SaveStory(_customStory, _intNowIndex);
				Singleton<MenuSceneFadeManager>.Instance.FadeAllBlack(() => { MenuStatusSetting.CustomGetSceneChanger.ChangeScene(SceneChanger.PAGE_KIND.HOME); });
				break;
			}
			dialog.CloseDialog();
		},
		(DialogBase dialog, System.Object value) => {
			// Runs when the dialog closes, so it also covers the Left branch: the typewriter
			// resumes only if the home button had stopped it.
			if(_tweWriter != null && _tweWriter.isStop)
			{
				_tweWriter.StopEnd();
			}
		});
	}

	/// <summary>
	/// Locks all input for the whole skip; StorySkip releases the lock when its loop ends.
	/// </summary>
	public void ClickSkipButton()
	{
		ScreenLockAll.Begin(gameObject);
		_blnSkipStop = false;
		StartCoroutine(StorySkip());
	}
	
	/// <summary>
	/// Each pass completes the current text, waits SKIP_TIMER and advances. Example with 10 entries
	/// at index 7: passes move the index to 8, 9 and then 10, where moveNext calls storyEnd and the
	/// loop condition fails. A SELECT or LIVE entry sets _blnSkipStop and ends the loop early.
	/// </summary>
	private IEnumerator StorySkip()
	{
		while(!_blnSkipStop && _intNowIndex < _customMainData.Data.Length)
		{
			if(_tweWriter.isActive)
			{
				_tweWriter.Finish();
			}
			yield return new WaitForSeconds(SKIP_TIMER);
			moveNext();
		}
		ScreenLockAll.End(gameObject);
	}
	
	/// <summary>
	/// Loads the story JSON bundle without caching. The callback parses it with LitJson and calls
	/// actOK only when the parse yields at least one entry; a failed load, a wrong resource type or
	/// empty data all end in actNG. The first two also release _resTxt.
	/// </summary>
	public void SetStoryData(UserStoryData customStory, Action actOK, Action actNG)
	{
		_blnIsFinish = false;
		
		_customStory = customStory;
		
		_customMainData = null;
		
		var strData = string.Empty;

		_resTxt.Reset(Singleton<ResourceManager>.Instance.CreateResourceObjectNoCache<AssetBundleResourceObject>(_customStory.MasterStory.StoryJsonAsset(),
		                                                                                                         (ResourceObject o) => {
			if( o.IsFailed() ) {
				_resTxt.Reset();
			}
			else {
				var res = o as AssetBundleResourceObject;
				if( res != null ) {
					var asset = (TextAsset)res.GetAssetBundle().mainAsset;
					strData = asset.text;
					
					_customMainData = JsonMapper.ToObject<StoryMainData>(strData);
					if(_customMainData != null && _customMainData.Data.Length > 0)
					{
						actOK();
						return;
					}
				}
				else {
					_resTxt.Reset();
				}
			}
			actNG();
		}));
	}
	
	/// <summary>
	/// _blnInitEnd stays false through preloading and the 1-second sound fade, so MessageFinish
	/// ignores callbacks until setInit has run.
	/// </summary>
	public void SetInitData(int startidx = 0)
	{
		_blnInitEnd = false;
		StartCoroutine(setResouce(() => {
			Singleton<SoundManager>.Instance.FadeOut(1f, () => {
				setInit(startidx);
			});
		}));
	}
	
	/// <summary>
	/// Negative start indexes are clamped to 0. The writer, any pending background destroy and the
	/// icon slots are reset here, so setChara rebuilds the slots.
	/// </summary>
	private void setInit(int startidx)
	{
		if (startidx <= 0)
		{
			startidx = 0;
		}
		_tweWriter = null;

		_actBackDestroy = null;
		_customCharaList = null;
		_intNowIndex = 0;
		MenuStatusSetting.SetVisible(false);
		
		DataManager.GetUserStoryData().PlayingStory = _customStory;
		
		// Fast-forwards to startidx by applying character, background (NoAction) and BGM for each
		// skipped entry, without text or SE. Example: startidx 3 replays entries 0–2, and entry 3
		// is then rendered normally.
		while(_intNowIndex < startidx && _intNowIndex < _customMainData.Data.Length)
		{
			setChara(true);
			setBackGround(true);
			execBGM();
			_intNowIndex++;
		}
		
		// A start index at or beyond the data length ends the story straight away, with _tweWriter
		// still null.
		if (_intNowIndex >= _customMainData.Data.Length)
		{
			Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
			storyEnd();
			return;
		}
		
		// setMessage needs these roots, _gobjNextDisp and _gobjGrid, so they must be found before
		// it is called.
		_gobjMessage = transform.FindChild("RootStoryFooter").gameObject;
		_gobjMonologue = transform.FindChild("RootMonologue").gameObject;
		
		// Home is offered only after the tutorial, and Skip only for a story already cleared.
		transform.FindChild("SprHome").gameObject.SetActive(DataManager.GetUserFlagData().IsTutorialEnd);
		transform.FindChild("SprSkip").gameObject.SetActive(_customStory.isClearStory());
		_gobjNextDisp = transform.FindChild("RootNextDisp").gameObject;
		_gobjGrid = _gobjNextDisp.transform.FindChild("GrdSelect").gameObject;
		_gobjNextDisp.SetActive(false);

		// Clears any stale monologue backdrop left from a previous story.
		transform.FindChild("RootMonologue/SprBack").GetComponent<UISprite>().spriteName = string.Empty;
		
		setMessage();
		
		setChara();
		setBackGround();

		StartCoroutine(StartMessage());

		_blnInitEnd = true;
	}

	/// <summary>
	/// Releases every bundle from a previous run, resets the five flags and starts all loads.
	/// Completion arrives through callbacks, so the coroutine polls once per frame and calls act
	/// only after every group has reported.
	/// </summary>
	private IEnumerator setResouce(Action act)
	{
		//	前のファイル削除
		disposeSE();
		
		//	設定
		_blnSetSEEnd = false;
		_blnSetBGMEnd = false;
		_blnSetBackEnd = false;
		_blnSetCharacterEnd = false;
		_blnSetFaceEnd = false;

		setResource();
		setCharaAsset();
		
		//必要なリソースの読み込み終了を待つ
		while(
			!_blnSetSEEnd
			|| !_blnSetBackEnd
			|| !_blnSetBGMEnd
			|| !_blnSetCharacterEnd
			|| !_blnSetFaceEnd
			) yield return null;

		act();
	}
	
	/// <summary>
	/// Restarts the typewriter and stops it at once, so the first entry's text waits while the
	/// screen fades in. Typing resumes only after the fade manager reports the fade is done.
	/// </summary>
	private IEnumerator StartMessage()
	{
		while(_tweWriter == null)
		{
			yield return null;
		}
		_tweWriter.ReStart();
		_tweWriter.Stop();
		Singleton<MenuSceneFadeManager>.Instance.SetCallbackEnd();
		yield return null;
		while(!Singleton<MenuSceneFadeManager>.Instance.BlnIsFadeEnd())
		{
			yield return null;
		}
		_tweWriter.StopEnd();
	}
	
	/// <summary>
	/// Shows the next indicator once typing completes. A SELECT entry halts skipping, and a
	/// MONOLOGUE entry moves the indicator to just after the last printed line.
	/// </summary>
	public void MessageFinish()
	{
		if(!_blnInitEnd)
		{
			return;
		}
		if(_gobjNextDisp == null)
		{
			return;
		}

		_gobjNextDisp.SetActive(true);

		if(_customMainData.Data[_intNowIndex].Story_type == (int)STORY_TYPE.SELECT)
		{
			_blnSkipStop = true;
		}
		else if(_customMainData.Data[_intNowIndex].Story_type == (int)STORY_TYPE.MONOLOGUE)
		{
			// 改行が無く、一行分の文字数を超えた場合問題あり
			UILabel LblMessage = _tweWriter.transform.GetComponent<UILabel>();
			string[] Messages = LblMessage.text.Split('\n');
			Vector3 Pos = _tweWriter.transform.localPosition;
			// Example: a last line of 10 characters at fontSize 24 shifts x by (10+1)*24 = 264. A
			// printed height of 72 (three lines) lowers y by 48, onto the last line.
			Pos.x += (Messages[Messages.Length - 1].Length + 1) * LblMessage.fontSize;
			Pos.y -= (LblMessage.printedSize.y - LblMessage.fontSize);
			_gobjNextDisp.transform.FindChild("SprNextIcon").localPosition = Pos;
		}
	}
	
	/// <summary>
	/// The first tap completes the typing and the next tap advances.
	/// </summary>
	public void ScreenClick()
	{
		if(_tweWriter.isActive)
		{
			_tweWriter.Finish();
		}
		else
		{
			moveNext();
		}
	}
	
	/// <summary>
	/// Blocked while a choice is pending, which also halts skipping. A LIVE entry leaves the scene
	/// without being rendered.
	/// </summary>
	private void moveNext()
	{
		if(_blnSelect)
		{
			_blnSkipStop = true;
			return;
		}
		
		_intNowIndex++;
		
		if(_intNowIndex >= _customMainData.Data.Length)
		{
			storyEnd();
			return;
		}
		
		if(_customMainData.Data[_intNowIndex].Story_type == (int)STORY_TYPE.LIVE)
		{
			goLive();
			_blnSkipStop = true;
			return;
		}
		
		// setMessage must run first because it picks the _tweWriter that ReStart uses below.
		setMessage();
		
		setChara();
		setBackGround();
		
		_tweWriter.ReStart();
	}
	
	/// <summary>
	/// On the first call, builds one icon slot under each of RootLeft, RootCenter and RootRight.
	/// Then each listed character is placed in its slot, and every slot is told who is speaking.
	/// </summary>
	private void setChara(bool NoAction = false)
	{
		if(_customCharaList == null)
		{
			_customCharaList = new CharaLargeIcon[3];
			for(int idx = 0; idx < 3; idx++)
			{
				string strRoot = string.Empty;
				if(idx == (int)CHARA_POSITION.LEFT) { strRoot = "RootLeft"; }
				else if(idx == (int)CHARA_POSITION.CENTER) { strRoot = "RootCenter"; }
				else if(idx == (int)CHARA_POSITION.RIGHT) { strRoot = "RootRight"; }
				
				Transform traRoot = this.gameObject.transform.FindChild(strRoot);
				// Destroy is deferred to the end of the frame, so childCount stays stable during
				// the loop; SetActive(false) hides each child immediately.
				for(int idx2 = 0; idx2 < traRoot.childCount; idx2++)
				{
					GameObject gobjChild = traRoot.GetChild(idx2).gameObject;
					gobjChild.SetActive(false);
					GameObject.Destroy(gobjChild);
				}
				
				GameObject gobjPrefab = GameObject.Instantiate(Resources.Load(PREFAB_LARGEICON)) as GameObject;
				gobjPrefab.transform.parent = traRoot;
				gobjPrefab.transform.localScale = Vector3.one;
				gobjPrefab.transform.localPosition = Vector3.zero;
				gobjPrefab.name = OBJ_NAME_LARGEICON;
				Transform traPrefab = gobjPrefab.transform;
				
				_customCharaList[idx] = traPrefab.GetComponent<CharaLargeIcon>();
				
				if(idx == (int)CHARA_POSITION.CENTER)
				{
					// Raises the center sprite's depth so it draws above the side slots.
					traPrefab.FindChild("SprChara").GetComponent<UISprite>().depth++;
				}
			}
		}
		
		StoryCharacter[] StoryCharacters = _customMainData.Data[_intNowIndex].Charactor;
		if(StoryCharacters != null)
		{
			for(int idx = 0; idx < StoryCharacters.Length; idx++)
			{
				StoryCharacter tmp = StoryCharacters[idx];
				CHARA_POSITION intPosition = CHARA_POSITION.ELSE;
				if(tmp.position == "left") { intPosition = CHARA_POSITION.LEFT; }
				else if(tmp.position == "center") { intPosition = CHARA_POSITION.CENTER; }
				else if(tmp.position == "right") { intPosition = CHARA_POSITION.RIGHT; }
				
				if(intPosition != CHARA_POSITION.ELSE)
				{
					// Any slot already showing this character id is cleared first, so a character
					// moves between positions instead of appearing twice.
					for(int idx2 = 0; idx2 < 3; idx2++)
					{
						if(_customCharaList[idx2] != null
						   && _customCharaList[idx2].CustomChara != null
						   && _customCharaList[idx2].CustomChara.Id == tmp.id)
						{
							_customCharaList[idx2].SetChara(null);
						}
					}
					
					_customCharaList[(int)intPosition].SetChara(tmp);
				}
			}
		}
		
		foreach(CharaLargeIcon icon in _customCharaList)
		{
			icon.SetMain(_customMainData.Data[_intNowIndex].Story_character_id, NoAction);
		}
	}
	
	/// <summary>
	/// Stops any shake and runs a pending fade-destroy before starting a new change. With a
	/// background set, the current sprite is cloned, the clone gets the new image, and the chosen
	/// transition is applied; an unknown Action swaps instantly.
	/// </summary>
	private void setBackGround(bool NoAction = false)
	{
		StoryBackGround Background = _customMainData.Data[_intNowIndex].Background;
		
		backAnimEnd(transform.FindChild("RootMonologue/SprBack"));
		backAnimEnd(transform.FindChild("SprBack"));
		
		if(_actBackDestroy != null)
		{
			_actBackDestroy();
			_actBackDestroy = null;
		}
		
		if(Background != null)
		{
			GameObject gobjNow;
			string Action = Background.Action;
			
			if(_customMainData.Data[_intNowIndex].Story_type == (int)STORY_TYPE.MONOLOGUE)
			{
				gobjNow = transform.FindChild("RootMonologue/SprBack").gameObject;
			}
			else
			{
				gobjNow = transform.FindChild("SprBack").gameObject;
			}
			
			UISprite sprNow = gobjNow.transform.GetComponent<UISprite>();
			
			// A shake plays on the existing image and returns without swapping, which also skips
			// the overlay reset at the end. During a NoAction fast-forward, Shake falls through to
			// an instant swap.
			if(!NoAction && "Shake".Equals(Action))
			{
				gobjNow.animation.Play("ObjectShake");
				return;
			}
			
			GameObject gobjNext = GameObject.Instantiate(gobjNow, Vector3.zero, Quaternion.identity) as GameObject;
			gobjNext.transform.parent = gobjNow.transform.parent;
			gobjNext.transform.localScale = Vector3.one;
			gobjNext.transform.localPosition = Vector3.zero;
			gobjNext.name = gobjNow.name;
			
			UISprite sprNext = gobjNext.transform.GetComponent<UISprite>();
			setBackgroundImage(sprNext, Background.image);
		
			// The old sprite is renamed so later FindChild("SprBack") calls find the clone.
			gobjNow.name += "_Del";
			
			if(NoAction)
			{
				DisplayChanger.SpriteChangeDefault(sprNow, sprNext);
				StartCoroutine(backDestroy(gobjNow));
			}
			else if("CrossAlpha".Equals(Action))
			{
				StartCoroutine(DisplayChanger.SpriteChangeCrossAlpha(sprNow, sprNext));
				StartCoroutine(backDestroy(gobjNow));
			}
			else if("FadeWhite".Equals(Action))
			{
				StartCoroutine(backAllChange(sprNow, sprNext, true));
			}
			else if("FadeBlack".Equals(Action))
			{
				StartCoroutine(backAllChange(sprNow, sprNext, false));
			}
			else
			{
				DisplayChanger.SpriteChangeDefault(sprNow, sprNext);
				StartCoroutine(backDestroy(gobjNow));
			}
		}
		
		// Hides the fade overlays unless a FadeWhite or FadeBlack change is still pending.
		fadeTextureInactive(transform.FindChild("RootMonologue/SprBack"));
		fadeTextureInactive(transform.FindChild("SprBack"));
	}
	
	/// <summary>
	/// Destroys the old sprite left by a FadeWhite or FadeBlack change. A non-null value means that
	/// change is unfinished: setBackGround and storyEnd run it early, and fadeTextureInactive keeps
	/// the overlay while it is set.
	/// </summary>
	private Action _actBackDestroy = null;
	
	/// <summary>
	/// Covers the scene with a colour overlay, swaps the sprite and uncovers it, FRAME frames each
	/// way. Example: ratio 1 gives 30 frames with a step of about 0.033. At index 0 the fade-in is
	/// skipped and the scene is revealed from full colour. The coroutine stops if the old sprite
	/// was destroyed early.
	/// </summary>
	private IEnumerator backAllChange(UISprite nowobj, UISprite nextobj, bool isWhite)
	{
		_actBackDestroy = () => { backDestroyFade(nowobj.gameObject); };
		
		int FRAME = (int)(30 * ContentData.FRAMERATE_RATIO);
		
		UITexture txuFade = nowobj.transform.parent.FindChild("TxuFade").GetComponent<UITexture>();
		Color col = Color.black;
		if(isWhite)
		{
			col = Color.white;
		}
		txuFade.gameObject.SetActive(true);
		txuFade.color = col;
		
		// Keeps the old sprite drawn above the new one until the swap.
		nowobj.depth++;
		
		float fltInterval = 1f / FRAME;
		if(_intNowIndex > 0)
		{
			txuFade.alpha = 0f;
			
			for(int idx = 0; idx < FRAME; idx++)
			{
				if(nowobj == null)
				{
					yield break;
				}
				
				txuFade.alpha += fltInterval;
				yield return null;
			}
		}

		txuFade.alpha = 1f;
		
		DisplayChanger.SpriteChangeDefault(nowobj, nextobj);
		
		for(int idx = 0; idx < FRAME; idx++)
		{
			if(nowobj == null)
			{
				yield break;
			}
			
			txuFade.alpha -= fltInterval;
			
			yield return null;
		}
		
		txuFade.alpha = 0f;
		txuFade.gameObject.SetActive(false);
		
		if(_actBackDestroy != null)
		{
			_actBackDestroy();
			_actBackDestroy = null;
		}
	}
	
	private void backDestroyFade(GameObject obj)
	{
		GameObject.Destroy(obj);
	}
	
	private void backAnimEnd(Transform tran)
	{
		// The shake animation moves the sprite, so stopping it also resets the position to the
		// origin.
		if(tran.gameObject.animation.IsPlaying("ObjectShake"))
		{
			tran.gameObject.animation.Stop("ObjectShake");
			tran.localPosition = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Works on the TxuFade sibling of the given sprite.
	/// </summary>
	private void fadeTextureInactive(Transform tran)
	{
		if(_actBackDestroy == null)
		{
			tran.parent.FindChild("TxuFade").GetComponent<UITexture>().alpha = 0f;
			tran.parent.FindChild("TxuFade").gameObject.SetActive(false);
		}
	}
		
	/// <summary>
	/// Takes the atlas from the preloaded background bundle, keyed by asset name as setBackList
	/// stored it. A missing or failed bundle leaves the sprite unchanged.
	/// </summary>
	private void setBackgroundImage(UISprite sprite, int idx)
	{
		string atlasName = StoryUtility.StoryBackGroundImage(idx);
		string resourceName = StoryUtility.StoryBackGroundAssetName(idx);
		if(_BackList.ContainsKey(resourceName)
		   && _BackList[resourceName].Ptr != null
		   && !_BackList[resourceName].Ptr.IsFailed() )
		{
			AssetBundleResourceObject res = _BackList[resourceName].Ptr as AssetBundleResourceObject;
			if( res != null ) {
				sprite.atlas = ((GameObject)res.GetAssetBundle().mainAsset).GetComponent<UIAtlas>();
				sprite.spriteName = atlasName;
			}
		}
	}
	
	/// <summary>
	/// Waits on DisplayChanger's shared BlnChanging flag so the old sprite survives until the
	/// transition ends.
	/// </summary>
	private IEnumerator backDestroy(GameObject obj)
	{
		while (DisplayChanger.BlnChanging)
		{
			yield return null;
		}
		GameObject.Destroy(obj);
	}
	
	/// <summary>
	/// Fades the monologue backdrop in or out over FRAME frames, keeping the dim layer at half the
	/// backdrop's alpha. Fading out also clears the text and sprite and finally deactivates the
	/// monologue root.
	/// </summary>
	private IEnumerator monologueChange(bool isStart)
	{
		UISprite sprMono = _gobjMonologue.transform.FindChild("SprBack").GetComponent<UISprite>();
		UISprite sprMonoBack = _gobjMonologue.transform.FindChild("SprMonoBack").GetComponent<UISprite>();
		UILabel LblMessage = _gobjMonologue.transform.FindChild("LblMessage").GetComponent<UILabel>();
		
		int FRAME = (int)(30 * ContentData.FRAMERATE_RATIO);
		
		if(isStart) // 開始時アルファ値0
		{
			sprMono.alpha = 0f;
			sprMonoBack.alpha = sprMono.alpha / 2f;
		}
		else // 終了時
		{
			sprMono.alpha = 1f;
			sprMonoBack.alpha = sprMono.alpha / 2f;
			LblMessage.text = string.Empty; // テキスト消去
		}
		
		float fltInterval = 1f / FRAME;
		if(!isStart)
		{
			fltInterval *= -1;
		}
		
		for(int idx = 0; idx < FRAME; idx++)
		{
			sprMono.alpha += fltInterval;
			sprMonoBack.alpha = sprMono.alpha / 2f;
			yield return null;
		}
		
		if(!isStart) // 終了アルファ値0
		{
			sprMono.alpha = 0f;
			sprMonoBack.alpha = sprMono.alpha / 2f;
			sprMono.spriteName = string.Empty; // スプライト消去
		}
		else // 開始
		{
			sprMono.alpha = 1f;
			sprMonoBack.alpha = sprMono.alpha / 2f;
		}
		_gobjMonologue.SetActive(isStart);
	}
	
	/// <summary>
	/// Plays the entry's SE and BGM, then configures either the monologue label or the footer label
	/// as the active typewriter.
	/// </summary>
	private void setMessage()
	{
		execSE();
		execBGM();
		
		if(_customMainData.Data[_intNowIndex].Story_type == (int)STORY_TYPE.MONOLOGUE)
		{
			_tweWriter = _gobjMonologue.transform.FindChild("LblMessage").GetComponent<CustomTypewriterEffect>();
			
			_gobjMessage.SetActive(false);
			_gobjMonologue.SetActive(true);
			
			// The backdrop fades in only after a plain MESSAGE entry. After any other type, the
			// monologue root is shown without a fade.
			if(_intNowIndex > 0 && _customMainData.Data[_intNowIndex - 1].Story_type == (int)STORY_TYPE.MESSAGE)
			{
				StartCoroutine(monologueChange(true));
			}
			
			UILabel LblMessage = _tweWriter.transform.GetComponent<UILabel>();
			string mes = messageFormat(_customMainData.Data[_intNowIndex].Story_message);
			
			// Text is wrapped automatically only when StringUtility's check fails for
			// LINE_FEED_COUNT.
			if(StringUtility.CheckLineFeed(mes, LINE_FEED_COUNT))
			{
				LblMessage.text = mes;
			}
			else
			{
				LblMessage.text = StringUtility.AutomaticLineFeed(mes, LINE_FEED_COUNT);
			}
			
			// Vector3.zero marks the default indicator position as not yet recorded, so it is
			// captured on first use.
			if(_vecDefaultPos == Vector3.zero)
			{
				_vecDefaultPos = _gobjNextDisp.transform.FindChild("SprNextIcon").localPosition;
			}
			_gobjNextDisp.transform.FindChild("SprNextIcon").gameObject.SetActive(true);
		}
		else
		{
			_tweWriter = _gobjMessage.transform.FindChild("LblMessage").GetComponent<CustomTypewriterEffect>();
			
			_gobjMessage.SetActive(true);
			
			if(_intNowIndex > 0 && _customMainData.Data[_intNowIndex - 1].Story_type == (int)STORY_TYPE.MONOLOGUE)
			{
				StartCoroutine(monologueChange(false));
			}
			else
			{
				_gobjMonologue.SetActive(false);
			}
			
			UILabel LblName = _gobjMessage.transform.FindChild("LblName").GetComponent<UILabel>();
			UILabel LblMessage = _tweWriter.transform.GetComponent<UILabel>();
			
			LblName.text = _customMainData.Data[_intNowIndex].Story_character_name;
			
			// StartCoroutine runs the destroy loop synchronously up to its yield, so old choice
			// buttons are removed before messageSelectFormat adds new ones.
			StartCoroutine(gridClear(_gobjGrid.transform));
			
			if(_customMainData.Data[_intNowIndex].Story_type == (int)STORY_TYPE.SELECT)
			{
				LblMessage.text = messageSelectFormat(_customMainData.Data[_intNowIndex].Story_message);
				_blnSelect = true;
			}
			else
			{
				LblMessage.text = messageFormat(_customMainData.Data[_intNowIndex].Story_message);
			}
				
			if(_vecDefaultPos == Vector3.zero)
			{
				_vecDefaultPos = _gobjNextDisp.transform.FindChild("SprNextIcon").localPosition;
			}
			else
			{
				// Undoes the monologue repositioning done in MessageFinish.
				_gobjNextDisp.transform.FindChild("SprNextIcon").localPosition = _vecDefaultPos;
			}
			_gobjNextDisp.transform.FindChild("SprNextIcon").gameObject.SetActive
			(
				_customMainData.Data[_intNowIndex].Story_type != (int)STORY_TYPE.SELECT
			);
			
			_gobjGrid.SetActive(_customMainData.Data[_intNowIndex].Story_type == (int)STORY_TYPE.SELECT);
		}
		// Kept hidden until MessageFinish reports the typing is complete.
		_gobjNextDisp.SetActive(false);
	}
	
	/// <summary>
	/// Joins the lines with "\n" after StringUtility conversion, and null gives an empty string. A
	/// newline is added only once the text so far is non-empty, so ["", "a"] yields "a".
	/// </summary>
	private string messageFormat(string[] message)
	{
		string mes = string.Empty;
		if(message == null)
		{
			return mes;
		}
		for(int idx = 0; idx < message.Length; idx++)
		{
			if(mes != string.Empty)
			{
				mes += "\n";
			}
			mes += StringUtility.ExchangeMessageString(message[idx]);
		}
		
		return mes;
	}
	
	/// <summary>
	/// Each line is split into text and effect. Lines with an empty effect join the message text,
	/// and the rest become choice buttons in the grid, named with their line index. Each button's
	/// delegate captures its own MessageEffect array.
	/// </summary>
	private string messageSelectFormat(string[] message)
	{
		string mes = string.Empty;
		if(message == null)
		{
			return mes;
		}
		for(int idx = 0; idx < message.Length; idx++)
		{
			string[] MessageEffect = StringUtility.ExchangeMessageEffectString(message[idx]);
			if(MessageEffect[1] == string.Empty)
			{
				if(mes != string.Empty)
				{
					mes += "\n";
				}
				mes += MessageEffect[0];
			}
			else
			{
				GameObject gobjPrefab = GameObject.Instantiate(Resources.Load(PREFAB_MESSAGESELECT)) as GameObject;
				gobjPrefab.transform.parent = _gobjGrid.transform;
				gobjPrefab.transform.localScale = Vector3.one;
				gobjPrefab.name = OBJ_NAME_MESSAGESELECT + idx;
				
				StoryMessageSelect selectMessage = gobjPrefab.transform.GetComponent<StoryMessageSelect>();
				EventDelegate act = new EventDelegate(() => { ClickMessageSelect(MessageEffect[1]); });
				selectMessage.SetData(MessageEffect[0], act); 
			}
		}
		
		_gobjGrid.transform.GetComponent<UIGrid>().Reposition();
		return mes;
	}
	
	/// <summary>
	/// Clears the pending choice so moveNext can advance.
	/// </summary>
	public void ClickMessageSelect(string effect)
	{
		_blnSelect = false;
		moveNext();
	}
	
	private IEnumerator gridClear(Transform grid)
	{
		for(int idx = 0; idx < grid.childCount; idx++)
		{
			GameObject gobj = grid.GetChild(idx).gameObject;
			gobj.SetActive(false);
			GameObject.Destroy(gobj);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Each entry adds exactly one tick to each of the SE, BGM and background counters. The tick
	/// comes at once when nothing is loaded, or from the load callback. Example: 5 entries, 2 with
	/// SE, give 3 immediate ticks and 2 callback ticks, and 5 reaches Data.Length.
	/// </summary>
	private void setResource()
	{
		_intSECount = 0;
		_intBGMCount = 0;
		_intBackCount = 0;

		foreach(StoryData data in _customMainData.Data)
		{
			setSEList(data);
			setBGMList(data);
			setBackList(data);
		}
		// With no entries no counter would tick, so the flags are raised directly.
		if(_customMainData.Data.Length == 0)
		{
			_blnSetSEEnd = true;
			_blnSetBGMEnd = true;
			_blnSetBackEnd = true;
		}
	}
	
	/// <summary>
	/// A value of the form "name|number" has any "ac_" removed from the name and the number parsed
	/// as the voice id; int.Parse throws if that part is not an integer. A positive id goes to
	/// _voiceList and anything else to _seList. Both lists are keyed by the raw Se string that
	/// execSE looks up.
	/// </summary>
	private void setSEList(StoryData data)
	{
		if(data.Se == null || string.Empty.Equals(data.Se))
		{
			checkSeCount();
			return;
		}
		int intVoice = 0;
		string strVoiceData = data.Se;
		string[] ids = strVoiceData.Split('|');
		if (ids.Length == 2)
		{
			strVoiceData = ids[0].Replace("ac_", string.Empty);
			intVoice = int.Parse(ids[1]);
		}
		MasterVoiceData masterVoice = new MasterVoiceData(intVoice, strVoiceData, false);
		if (masterVoice == null
			|| masterVoice.IdVoice < 1
			|| string.Empty.Equals(masterVoice.VoiceData))
		{
			checkSeCount();
			return;
		}

		// 音声セット
		if (0 < intVoice)
		{
			if(_voiceList.ContainsKey(data.Se)
						   && _voiceList[data.Se].Ptr != null
						   && !_voiceList[data.Se].Ptr.IsFailed() )
			{
				checkSeCount();
				return;
			}

			_voiceList[data.Se] = new TResourceAutoPtr<AssetBundleResourceObject>();
			_voiceList[data.Se].Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>
			      (masterVoice.GetDataName, (ResourceObject o) => { checkSeCount(); }));
		}
		// SEセット
		else
		{
			if(_seList.ContainsKey(data.Se)
						   && _seList[data.Se].Ptr != null
						   && !_seList[data.Se].Ptr.IsFailed() )
			{
				checkSeCount();
				return;
			}

			_seList[data.Se] = new TResourceAutoPtr<AssetBundleResourceObject>();
			_seList[data.Se].Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>
			      (masterVoice.GetDataName, (ResourceObject o) => { checkSeCount(); }));
		}
	}
	
	/// <summary>
	/// Skips null, empty and "none" values. Clips are keyed by the raw Music string that execBGM
	/// looks up.
	/// </summary>
	private void setBGMList(StoryData data)
	{
		if(data.Music == null || string.Empty.Equals(data.Music) || BGM_NONE.Equals(data.Music))
		{
			checkBGMCount();
			return;
		}
		
		MasterVoiceData masterVoice = new MasterVoiceData(0, data.Music, false);
		if (masterVoice == null
		    	|| masterVoice.IdVoice < 1
		    	|| string.Empty.Equals(masterVoice.VoiceData))
		{
			checkBGMCount();
			return;
		}
		
		if(_BGMList.ContainsKey(masterVoice.GetDataName))
		{
			checkBGMCount();
			return;
		}

		if(_BGMList.ContainsKey(data.Music)
				   && _BGMList[data.Music].Ptr != null
				   && !_BGMList[data.Music].Ptr.IsFailed() )
		{
			checkBGMCount();
			return;
		}
		
		_BGMList[data.Music] = new TResourceAutoPtr<AssetBundleResourceObject>();
		_BGMList[data.Music].Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>
		      (masterVoice.GetDataName, (ResourceObject o) => { checkBGMCount(); }));
	}
	
	private void setBackList(StoryData data)
	{
		// A negative image index means the entry has no background image to preload.
		if(data.Background == null || data.Background.Image < 0)
		{
			checkBackCount();
			return;
		}
		
		string strResName = StoryUtility.StoryBackGroundAsset( data.Background.Image );
		string strResObjName = StoryUtility.StoryBackGroundAssetName( data.Background.Image );

		if(_BackList.ContainsKey(strResObjName)
				   && _BackList[strResObjName].Ptr != null
				   && !_BackList[strResObjName].Ptr.IsFailed() )
		{
			checkBackCount();
			return;
		}
		
		_BackList[strResObjName] = new TResourceAutoPtr<AssetBundleResourceObject>();
		_BackList[strResObjName].Reset( Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>( strResName, (ResourceObject o) => { checkBackCount(); }));
	}
	
	/// <summary>
	/// The character flags are raised from the load callbacks whether or not the loads succeed.
	/// </summary>
	private void setCharaAsset()
	{
		_LargeChara = new TResourceAutoPtr<AssetBundleResourceObject> ();
		_LargeChara.Reset (Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject> (StoryUtility.StoryLargeIconAsset (), (ResourceObject o) => {
			_blnSetCharacterEnd = true;
		}));
		_CharaFace = new TResourceAutoPtr<AssetBundleResourceObject> ();
		_CharaFace.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject> ( StoryUtility.StoryFaceAsset (), (ResourceObject o) => {
			_blnSetFaceEnd = true;
		}));
	}
	
	private int _intSECount = 0;
	private int _intBGMCount = 0;
	private int _intBackCount = 0;
	
	/// <summary>
	/// Uses &gt;= so any extra calls leave the flag true.
	/// </summary>
	private void checkSeCount()
	{
		_intSECount++;
		if(_intSECount >= _customMainData.Data.Length)
		{
			_blnSetSEEnd = true;
		}
	}
	
	private void checkBGMCount()
	{
		_intBGMCount++;
		if(_intBGMCount >= _customMainData.Data.Length)
		{
			_blnSetBGMEnd = true;
		}
	}
	
	private void checkBackCount()
	{
		_intBackCount++;
		if(_intBackCount >= _customMainData.Data.Length)
		{
			_blnSetBackEnd = true;
		}
	}
	
	/// <summary>
	/// The same key is tried in both lists; setSEList stores a given key in only one of them.
	/// </summary>
	private void execSE()
	{
		string voice = _customMainData.Data[_intNowIndex].Se;
		
		if(voice != null)
		{
			// SE
			if(_seList.ContainsKey(voice)
				   && _seList[voice].Ptr != null
				   && !_seList[voice].Ptr.IsFailed() )
			{
				AssetBundleResourceObject res = _seList[voice].Ptr as AssetBundleResourceObject;
				if( res != null ) {
					AudioClip aClip = res.GetAssetBundle().mainAsset as AudioClip;
					Singleton<SoundManager>.Instance.PlaySEOnlyOne(aClip);
				}
			}
			
			// VOICE
			if(_voiceList.ContainsKey(voice)
				   && _voiceList[voice].Ptr != null
				   && !_voiceList[voice].Ptr.IsFailed() )
			{
				AssetBundleResourceObject res = _voiceList[voice].Ptr as AssetBundleResourceObject;
				if( res != null ) {
					AudioClip aClip = res.GetAssetBundle().mainAsset as AudioClip;
					Singleton<SoundManager>.Instance.PlayVoiceOnlyOne(aClip);
				}
			}
		}
	}
	
	/// <summary>
	/// A null Music keeps the current track; a Music_loop of 1 makes the new clip loop.
	/// </summary>
	private void execBGM()
	{
		string music = _customMainData.Data[_intNowIndex].Music;
		
		if(music != null)
		{
			if(BGM_NONE.Equals(music))
			{
				Singleton<SoundManager>.Instance.FadeOut(1f);
			}
			else if(_BGMList.ContainsKey(music)
				   && _BGMList[music].Ptr != null
				   && !_BGMList[music].Ptr.IsFailed() )
			{
				AssetBundleResourceObject res = _BGMList[music].Ptr as AssetBundleResourceObject;
				if( res != null ) {
					AudioClip aClip = res.GetAssetBundle().mainAsset as AudioClip;
					Singleton<SoundManager>.Instance.ChangeToFade(aClip, (_customMainData.Data[_intNowIndex].Music_loop == 1), null, 1f);
				}
			}
		}
	}
	
	/// <summary>
	/// Releases every preloaded bundle, including BGM, backgrounds and both character bundles. The
	/// dictionary entries stay, so the setXList methods recheck Ptr before reusing one.
	/// </summary>
	private void disposeSE()
	{
		foreach(TResourceAutoPtr<AssetBundleResourceObject> res in _seList.Values)
		{
			res.Dispose();
		}
		
		foreach(TResourceAutoPtr<AssetBundleResourceObject> res in _voiceList.Values)
		{
			res.Dispose();
		}
		
		foreach(TResourceAutoPtr<AssetBundleResourceObject> res in _BGMList.Values)
		{
			res.Dispose();
		}
		
		foreach(TResourceAutoPtr<AssetBundleResourceObject> res in _BackList.Values)
		{
			res.Dispose();
		}
		
		CommonLib.SafeDispose(ref _LargeChara);
		CommonLib.SafeDispose(ref _CharaFace);
	}
	
	/// <summary>
	/// Starts the live scene for the entry's song and difficulty, and saves progress at the entry
	/// before the live one.
	/// </summary>
	private void goLive()
	{
		MenuStatusSetting.CustomGetSceneChanger.ChangeScene(SceneChanger.PAGE_KIND.LIVE, true, true, true);
		DataManager.GetUserMusicStatusData().PlayingMusic = DataManager.GetUserMusicStatusData().GetMusicData(_customMainData.Data[_intNowIndex].Game.Mid, (short)_customMainData.Data[_intNowIndex].Game.Challenge_level);
		StoryUtility.SaveStory(_customStory, _intNowIndex - 1);
	}
	
	/// <summary>
	/// Flushes a pending background destroy. During the tutorial, the tutorial song is queued and
	/// the scene moves on with no server updates. Otherwise a flag update is sent first if
	/// IsFirstStoryEnd is not yet set.
	/// </summary>
	private void storyEnd()
	{
		if(_actBackDestroy != null)
		{
			_actBackDestroy();
			_actBackDestroy = null;
		}
		
		if(!DataManager.GetUserFlagData().IsTutorialEnd)
		{
			ScreenLockAll.Begin(gameObject);
			DataManager.GetCharacterEquipmentData().SelectUnitId = 0;
			DataManager.GetUserMusicStatusData().PlayingMusic = DataManager.GetUserMusicStatusData().TutorialMusic();
			DataManager.GetUserStoryData().PlayingStory = null;
			
			Singleton<MenuSceneFadeManager>.Instance.FadeOutAllBlack (() => {
				MenuStatusSetting.CustomGetSceneChanger.MoveScene ();
			});
			return;
		}
		
		if(DataManager.GetUserFlagData().IsFirstStoryEnd)
		{
			storyEndAPI(false);
		}
		else
		{
			Connect318UpdateUserFlag.StartConnection(
				3,
				1,
				() => storyEndAPI(true));
		}
	}
	
	private void storyEndAPI(bool isApi)
	{
		// When coming from the flag update, its error check must pass before continuing.
		if(isApi && !ConnectErrorCheckUtility.Check318Error())
		{
			return;
		}
		
		Connect304UpdateStoryStatus.StartConnection
		(
			_customStory.Chapter,
			_customStory.Selection,
			3,
			() => storyEndAfterApi()
		);
	}
	
	/// <summary>
	/// A flag update is sent only when GetNewValueForStory returns a positive value.
	/// </summary>
	private void storyEndAfterApi()
	{
		ContentData.EnumUserFlag flag = ContentData.GetFlagTypeForStory(_customStory.Chapter, _customStory.Selection);
		int value =DataManager.GetUserFlagData().GetNewValueForStory(flag, _customStory.Selection);
		if(value > 0)
		{
			Connect318UpdateUserFlag.StartConnection((int)flag, value, () => storyEndCallback());
		}
		else
		{
			storyEndCallback();
		}
	}

	private void storyEndCallback()
	{
		StoryUtility.StoryClear();
		// _tweWriter is null when setInit ended the story during the fast-forward, so finishing
		// needs no fade.
		if(_tweWriter == null)
		{
			storyEndMain();
		}
		else
		{
			Singleton<MenuSceneFadeManager>.Instance.FadeAllBlack( () => { storyEndMain(); }, false );
		}
	}
	
	private void storyEndMain()
	{
		_blnIsFinish = true;
	}

	private Vector3 _vecDefaultPos = Vector3.zero;

	/// <summary>
	/// Holds the story JSON bundle until OnDestroy releases it.
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resTxt = new TResourceAutoPtr<AssetBundleResourceObject>();
	/// <summary>
	/// These four caches are keyed by the raw Se string, the raw Music string and the background
	/// asset name, matching the exec and setBackgroundImage lookups.
	/// </summary>
	private Dictionary<string, TResourceAutoPtr<AssetBundleResourceObject>> _seList = new Dictionary<string, TResourceAutoPtr<AssetBundleResourceObject>>();
	private Dictionary<string, TResourceAutoPtr<AssetBundleResourceObject>> _voiceList = new Dictionary<string, TResourceAutoPtr<AssetBundleResourceObject>>();
	private Dictionary<string, TResourceAutoPtr<AssetBundleResourceObject>> _BGMList = new Dictionary<string, TResourceAutoPtr<AssetBundleResourceObject>>();
	private Dictionary<string, TResourceAutoPtr<AssetBundleResourceObject>> _BackList = new Dictionary<string, TResourceAutoPtr<AssetBundleResourceObject>>();
	private CharaLargeIcon[] _customCharaList = null;
	private TResourceAutoPtr<AssetBundleResourceObject> _LargeChara = new TResourceAutoPtr<AssetBundleResourceObject>();
	private TResourceAutoPtr<AssetBundleResourceObject> _CharaFace = new TResourceAutoPtr<AssetBundleResourceObject>();

	private GameObject _gobjMessage = null;
	private GameObject _gobjMonologue = null;
	
	/// <summary>
	/// Releases the story JSON bundle and every preloaded asset bundle.
	/// </summary>
	private void OnDestroy()
	{
		CommonLib.SafeDispose(ref _resTxt);
		disposeSE();
	}
}
