/*
 * Plays full-screen menu transitions. Every public call ends in FadeStart, which reuses or
 * instantiates the fade prefab under this object, shows one of three visual roots for the chosen
 * type, calls ScreenLockAll.Begin and starts one coroutine: an Animation clip, a circle shader or
 * a square shader. Each coroutine sets _blnFadeEnd when it finishes, and it calls
 * ScreenLockAll.End only if no caller hold is pending. _blnCallbackEnd is that hold: the isWait
 * variants clear it, and fade-in frames stay paused until SetCallbackEnd is called. Callbacks are
 * wrapped with ToPredicateAction over BlnIsFadeEnd or BlnIsFadeInStartOK and started as
 * coroutines.
 */
using UnityEngine;
using System.Collections;

public class MenuSceneFadeManager : Singleton<MenuSceneFadeManager>
{
	// 列挙
	// 色
	public enum FADE_COLOR
	{
		WHITE = 0,	// 白
		BLACK,		// 黒
	}

	// 向き
	public enum FADE_MOTION
	{
		IN = 0,			// フェードイン
		OUT,			// フェードアウト
	}

	// タイプ
	public enum FADE_TYPE
	{
		ALLALPHA = 0,		// 全体
		CENTER_CIRCLE,		// 中央から円
		FROM_RIGHT_TOP,		// 右上から 
		FROM_RIGHT_TOP_FAST,	// 右上から高速
		SQUARE,
	}


	private const string PREFAB_FADE = "Prefabs/Fade/MenuSceneFade";
	/// <summary>
	/// Frames per animated fade, scaled by ContentData.FRAMERATE_RATIO and truncated. For example,
	/// a ratio of 1.5 gives 30 frames, so CircleFade moves the radius by 1/30 each frame.
	/// </summary>
	private static readonly int INT_FADE_FRAME = (int)(20 * ContentData.FRAMERATE_RATIO);
	/// <summary>
	/// Square fade length, computed the same way and read only by SquareFade.
	/// </summary>
	private static readonly int INT_SQUARE_FRAME = (int)(20 * ContentData.FRAMERATE_RATIO);
	
	/// <summary>
	/// Cleared by FadeStart and set by whichever fade coroutine finishes; both predicates in this
	/// class read it.
	/// </summary>
	private bool _blnFadeEnd = false;		// フェードが終わったかどうか
	/// <summary>
	/// False means a caller hold: fade coroutines stay paused before their frames until
	/// SetCallbackEnd sets it back to true.
	/// </summary>
	private bool _blnCallbackEnd = true;	// コールバックが終わったかどうか

	private GameObject _gobjAnimFade;
	private GameObject _gobuCircleFade;
	private GameObject _gobuSquareFade;
	
	/// <summary>
	/// フェードが終わったかどうか
	/// </summary>
	public bool BlnIsFadeEnd()
	{
		return _blnFadeEnd;
	}
	
	/// <summary>
	/// True once the current fade has ended and no hold is pending; it also decides whether a
	/// coroutine calls ScreenLockAll.End.
	/// </summary>
	public bool BlnIsFadeInStartOK()
	{
		return _blnFadeEnd && _blnCallbackEnd;
	}
	
	/// <summary>
	/// Releases the hold set by an isWait call, so a paused fade-in goes on at its next frame.
	/// </summary>
	public void SetCallbackEnd()
	{
		_blnCallbackEnd = true;
	}

	/// <summary>
	/// 黒全体フェードイン
	/// </summary>
	public void FadeAllBlack(System.Action act, bool isWait = false)
	{
		FadeOutAfterIn( act, MenuSceneFadeManager.FADE_COLOR.BLACK,
					    MenuSceneFadeManager.FADE_TYPE.ALLALPHA, isWait );
	}
	
	public void FadeOutAllBlack(System.Action act)
	{
		// フェードアウト
		this.FadeStart( MenuSceneFadeManager.FADE_MOTION.OUT, MenuSceneFadeManager.FADE_COLOR.BLACK,
					    MenuSceneFadeManager.FADE_TYPE.ALLALPHA);
		
		// A null act only starts the fade-out; otherwise act is polled against _blnFadeEnd by its
		// own coroutine.
		if( null != act )
		{
		    // フェードが終わってからコールバック
		    var act2 = act.ToPredicateAction(this.BlnIsFadeEnd, true);
		    StartCoroutine(act2);
		}
	}
	
	public void FadeOutAllWhite( System.Action act)
	{
		// フェードアウト
		this.FadeStart( MenuSceneFadeManager.FADE_MOTION.OUT, MenuSceneFadeManager.FADE_COLOR.WHITE,
					    MenuSceneFadeManager.FADE_TYPE.ALLALPHA);
		
		if( null != act )
		{
		    // フェードが終わってからコールバック
		    var act2 = act.ToPredicateAction(this.BlnIsFadeEnd, true);
		    StartCoroutine(act2);
		}
	}

	public void FadeInAllBlack(System.Action act = null, bool isWait = false)
	{
		// With isWait true the hold is set before FadeStart, so the fade-in coroutine pauses until
		// SetCallbackEnd. The callback waits on BlnIsFadeInStartOK, which also needs that release.
		_blnCallbackEnd = !isWait;
		// フェードイン
		this.FadeStart( MenuSceneFadeManager.FADE_MOTION.IN, MenuSceneFadeManager.FADE_COLOR.BLACK,
					    MenuSceneFadeManager.FADE_TYPE.ALLALPHA);
		
		if( null != act )
		{
			_blnCallbackEnd = !isWait;
		    // フェードが終わってからコールバック
		    var act2 = act.ToPredicateAction(this.BlnIsFadeInStartOK, true);
		    StartCoroutine(act2);
		}
	}

	public void FadeInAllWhite(System.Action act = null, bool isWait = false)
	{
		_blnCallbackEnd = !isWait;
		// フェードイン
		this.FadeStart( MenuSceneFadeManager.FADE_MOTION.IN, MenuSceneFadeManager.FADE_COLOR.WHITE,
					    MenuSceneFadeManager.FADE_TYPE.ALLALPHA);
		
		if( null != act )
		{
			_blnCallbackEnd = !isWait;
		    // フェードが終わってからコールバック
		    var act2 = act.ToPredicateAction(this.BlnIsFadeInStartOK, true);
		    StartCoroutine(act2);
		}
	}
	
	public void FadeInSquare(System.Action act = null, bool isWait = false)
	{
		_blnCallbackEnd = !isWait;
		// フェードイン
		this.FadeStart( MenuSceneFadeManager.FADE_MOTION.IN, MenuSceneFadeManager.FADE_COLOR.WHITE,
					    MenuSceneFadeManager.FADE_TYPE.SQUARE);
		
		if( null != act )
		{
			_blnCallbackEnd = !isWait;
		    // フェードが終わってからコールバック
		    var act2 = act.ToPredicateAction(this.BlnIsFadeInStartOK, true);		
		    StartCoroutine(act2);
		}
	}
	
	/// <summary>
	/// ゲームに飛ばす用の白フェード
	/// </summary>
	public void FadeInGame( System.Action act)
	{
		// フェードアウトしてからフェードイン
		FadeOutAfterIn( act, MenuSceneFadeManager.FADE_COLOR.WHITE,
					    MenuSceneFadeManager.FADE_TYPE.FROM_RIGHT_TOP_FAST, false );
	}
	
	/// <summary>
	/// ページ遷移用の白フェード
	/// </summary>
	public void FadePageChange( System.Action act, bool isWait = false)
	{
		// フェードアウトしてからフェードイン
		FadeOutAfterIn( act, MenuSceneFadeManager.FADE_COLOR.WHITE,
					    MenuSceneFadeManager.FADE_TYPE.SQUARE, isWait );
	}

	/// <summary>
	/// フェードアウトしてからフェードインさせる
	/// </summary>
	public void FadeOutAfterIn(System.Action act, MenuSceneFadeManager.FADE_COLOR color, MenuSceneFadeManager.FADE_TYPE type, bool isWait = false)
	{
		// フェードアウト
		this.FadeStart( MenuSceneFadeManager.FADE_MOTION.OUT, color, type );
		
		if( null != act )
		{
		    // フェードが終わってからコールバック
		    var act2 = act.ToPredicateAction(this.BlnIsFadeEnd, true);
		    StartCoroutine(act2);
			// The hold is set after FadeStart(OUT) has started its coroutine, and a started
			// coroutine makes its hold check right away. So with isWait only the following fade-in
			// pauses until SetCallbackEnd.
			_blnCallbackEnd = !isWait;
		}

		// フェードインさせる
		System.Action a = () => 
		{
			this.FadeStart( MenuSceneFadeManager.FADE_MOTION.IN, color, type );
		};
		
		// フェードが終わってからコールバック
		var act3 = a.ToPredicateAction(this.BlnIsFadeEnd, true);
		StartCoroutine(act3);
	}

	/// <summary>
	/// フェードスタート
	/// </summary>
	public void FadeStart(MenuSceneFadeManager.FADE_MOTION motion, MenuSceneFadeManager.FADE_COLOR color, MenuSceneFadeManager.FADE_TYPE type)
	{
		// Cleared first so that predicates queued by callers wait for this fade, not for an
		// earlier one.
		_blnFadeEnd	= false;

		// クリック範囲制限
		ScreenLockAll.Begin(gameObject);

		// 色
		Color colorNum = this.getColor(color);
		
		// どのアニメを再生するか
		string animName = this.getAnimName(motion, type);

		// フェードのプレハブに使いたいものはすでに読み込んであるか
		var main = this.transform.FindChild("MenuSceneFade");			
		GameObject gobjFade = null;			
		// The prefab is loaded and instantiated only on first use. Later calls find it by name,
		// which is why it is renamed away from Unity's "(Clone)" suffix.
		if( main == null)
		{
			// フェードを作成
			gobjFade = Instantiate(Resources.Load(PREFAB_FADE)) as GameObject;
			// フェードを親の子にする
			gobjFade.transform.parent	= this.transform;
			// Reset after parenting so the overlay keeps a unit local scale under this object.
			gobjFade.transform.localScale	= Vector3.one;
			// オブジェクト名
			gobjFade.name		= "MenuSceneFade";
		}
		else
		{
			gobjFade = main.gameObject;
		}
		
		// PnlFade is re-enabled on every call because a finished fade-in deactivates it.
		gobjFade.transform.FindChild("PnlFade").gameObject.SetActive(true);
		_gobjAnimFade = gobjFade.transform.FindChild("PnlFade/RootAnimFade").gameObject;
		_gobuCircleFade = gobjFade.transform.FindChild("PnlFade/RootCircleFade").gameObject;
		_gobuSquareFade = gobjFade.transform.FindChild("PnlFade/RootSquare").gameObject;
		
		// Activates only the root that matches type; each of the five types maps to exactly one of
		// the three roots.
		visibleObject(type);
		
		// 位置調整
		gobjFade.transform.localPosition = Vector3.zero;
		
		// Circle and square fades drive shader parameters; every other type plays an Animation
		// clip on the prefab root.
		if( type == MenuSceneFadeManager.FADE_TYPE.CENTER_CIRCLE )
		{
			// 円形
			StartCoroutine(this.CircleFade(colorNum, (motion == MenuSceneFadeManager.FADE_MOTION.IN)));			
		}else if (type == MenuSceneFadeManager.FADE_TYPE.SQUARE)
		{
			// スクエアフェード
			StartCoroutine(this.SquareFade(colorNum, (motion == MenuSceneFadeManager.FADE_MOTION.IN)));			
		}
		else
		{
			if(null != _gobjAnimFade)
			{	
				// 色変更
				this.setSpriteColor(_gobjAnimFade, "SprFadeLeft",	colorNum);
				this.setSpriteColor(_gobjAnimFade, "SprFadeCenter",	colorNum);
				this.setSpriteColor(_gobjAnimFade, "SprFadeRight",	colorNum);
			}

			// アニメを動作させる
			StartCoroutine(AnimPlay(gobjFade, animName, motion));
		}

		// フェードインしていったら
		if(motion == MenuSceneFadeManager.FADE_MOTION.IN)
		{
			// フェードが終わってからコールバック
			System.Action a = () => 
			{
				GameObject objFade = gobjFade.transform.FindChild("PnlFade").gameObject;
				objFade.gameObject.SetActive(false);
			};
			// Only fade-ins hide PnlFade once BlnIsFadeEnd is true; a fade-out leaves it active,
			// so the screen stays covered until the next fade-in.
			var act = a.ToPredicateAction(this.BlnIsFadeEnd, true);
			StartCoroutine(act);
		}
	}

	/// <summary>
	/// アニメ再生
	/// </summary>
	private IEnumerator AnimPlay(GameObject animObj, string animName, MenuSceneFadeManager.FADE_MOTION motion)
	{
		// If the clip name is missing, nothing plays and the fade is marked ended at once.
		if( animObj.animation[ animName] != null)
		{
			// During the wait the root is active only for a fade-in; both motions activate it
			// after the wait plus one extra frame, before the clip plays.
			animObj.SetActive(motion == MenuSceneFadeManager.FADE_MOTION.IN);

			while (_blnCallbackEnd == false )
			{
				yield return null;
			}
			yield return null;

			animObj.SetActive(true);

			if(motion == MenuSceneFadeManager.FADE_MOTION.IN)
			{
				//チラつき回避
				while (_blnCallbackEnd == false )
				{
					yield return null;
				}
			}

			// 再生
			animObj.animation.Play( animName );
			// Polled once per frame, so _blnFadeEnd is set on the first frame the clip is no
			// longer playing.
			while (animObj.animation.IsPlaying(animName))
			{
				yield return null;
			}
		}

		// フェード終了
		_blnFadeEnd = true;

		// クリック範囲制限解除
		if( this.BlnIsFadeInStartOK() )
		{
			ScreenLockAll.End(gameObject);
		}
	}

	/// <summary>
	/// 円状フェード
	/// </summary>
	private IEnumerator CircleFade(Color color, bool InOut )
	{		
		Transform tranFade = _gobuCircleFade.transform.FindChild("TxuFade");
		if(tranFade != null)
		{
			float fltFade;
			float fltInterval;
			
			// trueならin
			if( InOut ) 
			{
				// INなら0スタート
				fltFade = 0f;
				// IN grows _InnerRadius from 0 to 1 in INT_FADE_FRAME equal steps; OUT shrinks it
				// from 1 to 0.
				fltInterval = 1.0f / INT_FADE_FRAME;
			}
			else
			{
				// OUTなら+スタート
				fltFade = 1f;
				fltInterval = -1.0f / INT_FADE_FRAME;
			}

			// 色調整
			tranFade.GetComponent<UITexture>().material.SetColor("_MainColor", color);
			tranFade.GetComponent<UITexture>().material.SetFloat("_InnerRadius", fltFade);
			
			// The start values are written before waiting, so a held fade already shows its first
			// state.
			while (_blnCallbackEnd == false )
			{
				yield return null;
			}
			
			// FRAME数でフェードしていく
			int idx = 0;
			while (idx < INT_FADE_FRAME )
			{
				fltFade += fltInterval;
				tranFade.GetComponent<UITexture>().material.SetFloat("_InnerRadius", fltFade);
				tranFade.GetComponent<UITexture>().depth ++ ; // depthを自動更新する
				yield return null;
				idx ++ ;
			}
			
			if( InOut )
			{
				// フェードイン
				// 色調整
				tranFade.GetComponent<UITexture>().material.SetColor("_MainColor", new Color(0f, 0f, 0f, 1.0f));
				tranFade.GetComponent<UITexture>().material.SetFloat("_InnerRadius", 1f);
			}
		}

		// フェード終了
		_blnFadeEnd = true;

		// クリック範囲制限解除
		if( this.BlnIsFadeInStartOK() )
		{
			ScreenLockAll.End(gameObject);
		}
	}
	
		/// <summary>
	/// 方角状フェード
	/// </summary>
	private IEnumerator SquareFade(Color color, bool InOut )
	{		
		Transform tranFade = _gobuSquareFade.transform.FindChild("TxuSquare");
		if(tranFade != null)
		{
			float fltFade = 0;
			// _Weight always rises from 0 to 1 over INT_SQUARE_FRAME frames. _InOut is 1 for a
			// fade-in and 0 for a fade-out, so that flag sets the direction, not the sign of the
			// step.
			float fltInterval = 1.0f / INT_SQUARE_FRAME;
			float fltInOut = 0;

			// trueならin
			if( InOut ) 
			{
				// フェードイン
				fltInOut = 1;
			}

			tranFade.GetComponent<UITexture>().material.SetFloat("_Weight", fltFade);
			tranFade.GetComponent<UITexture>().material.SetFloat("_InOut", fltInOut);
			
			while (_blnCallbackEnd == false )
			{
				yield return null;
			}
			
			// FRAME数でフェードしていく
			int idx = 0;
			while (idx < INT_SQUARE_FRAME )
			{
				fltFade += fltInterval;
				tranFade.GetComponent<UITexture>().material.SetFloat("_Weight", fltFade);
				tranFade.GetComponent<UITexture>().depth ++ ; // depthを自動更新する
				yield return null;
				idx ++ ;
			}
			
			if( InOut )
			{
				// フェードイン
				tranFade.GetComponent<UITexture>().material.SetFloat("_Weight", 0);
				tranFade.GetComponent<UITexture>().material.SetFloat("_InOut", 0);
			}
		}

		// フェード終了
		_blnFadeEnd = true;

		// クリック範囲制限解除
		if( this.BlnIsFadeInStartOK() )
		{
			ScreenLockAll.End(gameObject);
		}
	}

	/// <summary>
	/// スプライトの色付け
	/// </summary>
	private void setSpriteColor( GameObject parent, string spr, Color color )
	{
		UISprite sprite = parent.transform.FindChild(spr).GetComponent<UISprite>();
		if( sprite != null)
		{
			sprite.color = color;		
		}
	}

	/// <summary>
	/// どの色を再生するか取得
	/// </summary>
	private Color getColor(FADE_COLOR color)
	{
		Color returnColor = new Color();
		// 色の取得
		switch( color )
		{
			case MenuSceneFadeManager.FADE_COLOR.WHITE: returnColor = new Color( 1f, 1f, 1f, 1f ); break;
			case MenuSceneFadeManager.FADE_COLOR.BLACK: returnColor = new Color( 0f, 0f, 0f, 1f ); break;
		}
		
		return returnColor;
	}

	/// <summary>
	/// どのアニメを再生するか取得
	/// </summary>
	private string getAnimName(FADE_MOTION motion, FADE_TYPE type)
	{
		// The name is "Fade" + motion + type; for example, IN with ALLALPHA gives
		// "FadeInAllAlpha". SQUARE adds no suffix, but that type never reaches AnimPlay.
		string animName = "Fade";
		// 向きの取得
		switch( motion )
		{
		case MenuSceneFadeManager.FADE_MOTION.IN: animName += "In"; break;
		case MenuSceneFadeManager.FADE_MOTION.OUT: animName += "Out"; break;
		}
		
		// タイプの取得
		switch( type )
		{
		case MenuSceneFadeManager.FADE_TYPE.ALLALPHA: animName += "AllAlpha"; break;
		case MenuSceneFadeManager.FADE_TYPE.CENTER_CIRCLE: animName += "CenterCircle"; break;
		case MenuSceneFadeManager.FADE_TYPE.FROM_RIGHT_TOP: animName += "FromRightTop"; break;
		case MenuSceneFadeManager.FADE_TYPE.FROM_RIGHT_TOP_FAST: animName += "FromRightTopFast"; break;
		}

		return animName;
	}
	
	/// <summary>
	/// オブジェクトを見えなくするか
	/// </summary>
	private void visibleObject(FADE_TYPE type)
	{
		_gobjAnimFade.SetActive( (type == FADE_TYPE.ALLALPHA) 
								|| (type == FADE_TYPE.FROM_RIGHT_TOP) 
								|| (type == FADE_TYPE.FROM_RIGHT_TOP_FAST)) ;

		_gobuCircleFade.SetActive( type == FADE_TYPE.CENTER_CIRCLE ) ;
		_gobuSquareFade.SetActive( type == FADE_TYPE.SQUARE ) ;		
	}
	
	public void SetFadeEndAction(System.Action act)
	{
	    // Runs act once the current fade sets _blnFadeEnd, without starting a fade itself.
	    var act2 = act.ToPredicateAction(this.BlnIsFadeEnd, true);
	    StartCoroutine(act2);
	}
}
