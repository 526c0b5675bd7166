/*
 * Shows one story character's standing picture and face as a pair of UISprites under this object,
 * loading each atlas from an asset bundle when needed and revealing both only after both loads are
 * done. A caller first passes in the StoryCharacter with SetChara, then calls SetMain with the id
 * of the speaking character. SetMain resets the object, swaps the sprites, raises the speaker
 * above the others and runs the character's one-shot action strings (fades, shake, emotion
 * effects). Every step shares the character reference and the two resource holders, and a fade-out
 * action clears the character.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ストーリー用：画面上部キャラ画像
/// </summary>
public class CharaLargeIcon : MonoBehaviour
{
	/// <summary>
	/// エフェクトタイプ
	/// </summary>
	private enum EFFECT_TYPE
	{
		/// <summary>
		/// Each enum value is used as an index into vecEffectPosition, so the order of these values
		/// and that array's entries must stay in step.
		/// </summary>
		DEFAULT     = 0,	// 感嘆符（デフォルト）
		EXCLAMATION = 1,	// ！
		SWEAT       = 2,	// 汗
		HEART       = 3,	// ハート	
		ANGRY       = 4,	// 怒り
	}
	
	// 各エフェクトの座標は、キャラの顔座標 + Vector3
	// Inspectorで設定されている座標はあまり信頼ならないので、
	// ここに座標を記述して調整する
	private Vector3[] vecEffectPosition = {
		Vector3.zero,					// DEFAULT:     感嘆符（デフォルト）
		new Vector3(-100.0f, 600.0f, 0), // EXCLAMATION: ！
		new Vector3(-100.0f, 600.0f, 0), // SWEAT:       汗
		new Vector3(-100.0f, 600.0f, 0), // HEART:       ハート
		new Vector3(-100.0f, 600.0f, 0), // ANGRY:       怒り
	};

	/// <summary>
	/// ストーリーキャラクター情報
	/// </summary>
	private StoryCharacter _customChara;
    /// <summary>
    /// 主役かどうかのフラグ
    /// </summary>
    private bool _blnIsMain;
    
    /// <summary>
    /// ストーリーキャラクター情報
    /// </summary>
    public StoryCharacter CustomChara { get { return _customChara; } }

	/// <summary>
	/// キャラクター画像
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resIcon = new TResourceAutoPtr<AssetBundleResourceObject>();
    /// <summary>
    /// キャラクター画像(表情)
    /// </summary>
    private TResourceAutoPtr<AssetBundleResourceObject> _resFace = new TResourceAutoPtr<AssetBundleResourceObject>();

    /// <summary>
    /// 演出アニメーション名リスト
    /// </summary>
    private readonly string[] LIST_ANIMATION = new string[] { "CharaFadeOnLeft", "CharaFadeOnRight", "CharaFadeAlpha", "ObjectShake" };

    /// <summary>
    /// ストーリーキャラクター情報をセットする
    /// </summary>
    /// <param name="chara"></param>
    public void SetChara(StoryCharacter chara) {
		// Only stores the reference; nothing is shown or loaded until SetMain is called.
		_customChara = chara;
	}

    /// <summary>
    /// メインのキャラかどうかを設定する
    /// </summary>
    public void SetMain(int chara, bool NoAction) {
		// Children are found by path on every call, so the prefab must keep SprChara,
		// SprChara/SprFace and SprChara/RootEffect under exactly these names.
		UISprite sprIcon = transform.FindChild("SprChara").GetComponent<UISprite>();
        UISprite sprFace = transform.FindChild("SprChara/SprFace").GetComponent<UISprite>();
		GameObject gobjEffect = transform.FindChild("SprChara/RootEffect").gameObject;
		AnimationState anime = null;

		// Any effect left from the previous line is hidden first; doAction turns it back on only
		// if the current actions include an effect.
		gobjEffect.SetActive(false);
		transform.localPosition = Vector3.zero;
		// With no character the whole icon is hidden and nothing else runs, which is also the
		// state after a fade-out action has cleared the character.
		if(_customChara == null) {
			gameObject.SetActive(false);
			return;
		}
		gameObject.SetActive(true);
		sprIcon.alpha = 1.0f;
		//アニメーションがあれば停止
		animStop();
		// Sprites are swapped before depth and scale change; their atlases may still be loading,
		// which diplayCharacter waits for.
		setLargeIcon();
		setFace();
		//主役の場合は前面にし、スケールを変える
		int intDepth = 7;
		Vector3 scale = Vector3.one;
		// The speaker is drawn two depth steps above the others (9 and 10 for picture and face
		// instead of 7 and 8) and scaled to 105%.
		if(chara == _customChara.Id)  {
			intDepth = 9;
			scale *= 1.05f;
			// _blnIsMain remembers the previous call, so CharaSetMain plays forward only when a
			// character becomes the speaker, and in reverse (from the clip's end at speed -1) only
			// when it stops being one; keeping the same role plays nothing.
			if(_blnIsMain) {
				anime = null;
			} else {
				anime = gameObject.animation["CharaSetMain"];
	            anime.time = 0.0f;
	            anime.speed = 1.0f;
	            _blnIsMain = true;
			}
		}
        //主役ではないキャラ
        else {
	        if (_blnIsMain) {
	            anime = gameObject.animation["CharaSetMain"];
	            anime.time = anime.clip.length;
	            anime.speed = -1.0f;
	            _blnIsMain = false;
	        }
		}
        // With NoAction the clip is not played but _blnIsMain is still updated, so the next role
        // change still runs in the right direction.
        if(anime != null && !NoAction)
            gameObject.animation.Play("CharaSetMain");
		sprIcon.depth = intDepth;
		sprFace.depth = intDepth + 1;
		sprIcon.transform.localScale = scale;
		//キャラクター単位での演出
		doAction(NoAction);
		//アクティブなら表示を開始
		if(gameObject.activeSelf) {
			// Checked after doAction because a fade-out with no matching clip deactivates the
			// object, and Unity cannot start a coroutine on an inactive object.
			StopCoroutine(diplayCharacter());
	        StartCoroutine(diplayCharacter());
		}
	}

	/// <summary>
	/// アクション実行
	/// </summary>
	private void doAction(bool NoAction) {
		// Each action string is split on '|' into kind, argument and an optional animation name;
		// entries with fewer than two parts are skipped. After the loop the character's action
		// list is set to null, so these actions run only once per StoryCharacter.
		if(_customChara == null || _customChara.Action == null || _customChara.Action.Length == 0)
			return;
		//キャラ表示の演出処理
		for(int i = 0; i < _customChara.Action.Length; i++) {
			string[] action = _customChara.Action[i].Split('|');
			if(action.Length < 2)
				continue;
			GameObject gobjEffect = transform.FindChild("SprChara/RootEffect").gameObject;
			string strType = action[1];
			//フェイド
			if("fade-in".Equals(action[0]) ||
			   "fade-out".Equals(action[0])) {
				// For example "fade-in|Alpha" gives CharaFadeAlpha, and the picture's alpha is
				// first set to 0.01 so the fade starts nearly invisible; a fade-in then also
				// activates the object whether or not the clip exists.
				strType = "CharaFade" + strType;
				AnimationState anime = gameObject.animation[strType];
				if(anime != null) {
					//IN
					if("fade-in".Equals(action[0])) {
			            anime.time = 0.0f;
			            anime.speed = 1.0f;
			            if("Alpha".Equals(action[1]))
							transform.FindChild("SprChara").GetComponent<UISprite>().alpha = 0.01f;
						if(!NoAction)
				            gameObject.animation.Play(strType);
	                }
					//OUT
					else if("fade-out".Equals(action[0])) {
						// A fade-out plays the fade clip in reverse, clears the character and
						// returns at once, so any later actions in the list are skipped.
						gobjEffect.SetActive(false);
						_customChara = null;
			            anime.time = anime.clip.length;
			            anime.speed = -1.0f;
						if(!NoAction)
				            gameObject.animation.Play(strType);
						return;
					}
				}
                //IN
                if ("fade-in".Equals(action[0]))
                    gameObject.SetActive(true);
                //OUT
                else {
                    // Without a matching clip a fade-out hides the object immediately and clears
                    // the character the same way.
                    gameObject.SetActive(false);
                    _customChara = null;
                    return;
                }
            }
            else if("effect".Equals(action[0])) {
				if("Shake".Equals(action[1])) {
					if(!NoAction)
			            gameObject.animation.Play("ObjectShake");
				}
                else {
                    gobjEffect.SetActive(true);
                    // Example: "effect|Heart" places the effect at the face position plus (-100,
                    // 600, 0) and uses sprites EffectFrameHeart and EffectHeart and the animation
                    // EffectHeart; a third part changes only the animation name, to "Effect" plus
                    // that part.
                    gobjEffect.transform.localPosition = getPosition(action[1]);
					gobjEffect.transform.FindChild("SprEffectFrame").GetComponent<UISprite>().spriteName = "EffectFrame" + action[1];
					gobjEffect.transform.FindChild("RootEffectIcon/SprEffect").GetComponent<UISprite>().spriteName = "Effect" + action[1];
					if(action.Length > 2)
						strType = action[2];
					strType = "Effect" + strType;
					// The effect animation is held back in diplayEffect until both sprite atlases
					// have loaded.
					StopCoroutine(diplayEffect(NoAction, strType));
		            StartCoroutine(diplayEffect(NoAction, strType));
				}
			}
		}
		//既に使用済みのアクションはnullにする
		_customChara.action = null;
	}

	/// <summary>
	/// 座標取得
	/// </summary>
	private Vector3 getPosition(string effect = "") {
		Vector3 vecResult = Vector3.zero;
		// Strings other than the four names, including the default empty string, stay DEFAULT,
		// whose offset is zero, so the effect sits exactly on the face position.
		EFFECT_TYPE effect_type = EFFECT_TYPE.DEFAULT;

		// エフェクトタイプの設定
		if("Exclamation".Equals(effect)) {
			effect_type = EFFECT_TYPE.EXCLAMATION;
		}
		else if("Heart".Equals(effect)) {
			effect_type = EFFECT_TYPE.HEART;
		}
		else if("Angry".Equals(effect)) {
			effect_type = EFFECT_TYPE.ANGRY;
		}
		else if("Sweat".Equals(effect)) {
			effect_type = EFFECT_TYPE.SWEAT;
		}

		// 座標の計算
		MasterCharacterData chara = new MasterCharacterData((short)_customChara.Id);
		if(chara != null) {
			// The face position comes from the character's master data by Id, so _customChara must
			// be set; Sweat, for example, adds (-100, 600, 0) to it.
			vecResult = chara.GetFacePosition() + vecEffectPosition[(int)effect_type];
		}
		return vecResult;
	}
	
	/// <summary>
	/// 立ち絵の設定
	/// </summary>
	private void setLargeIcon() {
		string strName = StoryUtility.StoryLargeIconImage(CustomChara.Id, CustomChara.Image);
		UISprite sprite = transform.FindChild("SprChara").GetComponent<UISprite>();
        // If the sprite already shows this picture nothing is loaded; if it already uses the story
        // picture atlas only the sprite name changes.
        if(sprite.atlas != null && sprite.spriteName.Equals(strName))
            return;
		sprite.gameObject.SetActive(true);
		if(sprite.atlas != null && sprite.atlas.name.Equals(StoryUtility.StoryLargeIconAssetName())) {
			sprite.spriteName = strName;
            return;
		}
		// Only otherwise is the bundle requested, and the new request replaces whatever _resIcon
		// held. The callback leaves the sprite inactive whether or not the load worked, and
		// diplayCharacter shows it later. On failure the holder is emptied, so that wait keeps the
		// character hidden.
		_resIcon.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(StoryUtility.StoryLargeIconAsset(), (o) => {
            if(sprite == null)
                return;
            sprite.gameObject.SetActive(false);
            if(o.IsFailed()) {
                _resIcon.Reset();
                return;
            }
            AssetBundleResourceObject checkTyped = o as AssetBundleResourceObject;
            if(checkTyped != null) {
                AssetBundle work = checkTyped.GetAssetBundle();
                if(work != null) {
                    sprite.gameObject.SetActive(true);
                    sprite.atlas = ((GameObject)work.mainAsset).GetComponent<UIAtlas>();
                    sprite.spriteName = strName;
                    sprite.gameObject.SetActive(false);
                }
            }
            else {
                _resIcon.Reset();
            }
            return;
        }));
	}
	
	/// <summary>
	/// 表情の設定
	/// </summary>
	private void setFace() {
		// Same steps as setLargeIcon, using the face atlas and _resFace.
		string strName = StoryUtility.StoryFaceImage(CustomChara.Id, CustomChara.Face);
		UISprite sprite = transform.FindChild("SprChara/SprFace").GetComponent<UISprite>();
        if(sprite.atlas != null && sprite.spriteName.Equals(strName))
            return;
		sprite.gameObject.SetActive(true);
		if(sprite.atlas != null && sprite.atlas.name.Equals(StoryUtility.StoryFaceAssetName())) {
			sprite.spriteName = strName;
            return;
		}
		_resFace.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(StoryUtility.StoryFaceAsset(), (o) => {
			sprite.gameObject.SetActive(false);
			if(o.IsFailed()) {
		        _resFace.Reset();
				return;
			}
			AssetBundleResourceObject checkTyped = o as AssetBundleResourceObject;
	        if(checkTyped != null) {
	            AssetBundle work = checkTyped.GetAssetBundle();
	            if(work != null) {
					sprite.gameObject.SetActive(true);
					sprite.atlas = ((GameObject)work.mainAsset).GetComponent<UIAtlas>();
					sprite.spriteName = strName;
					sprite.gameObject.SetActive(false);
				}
			}
            else {
                _resFace.Reset();
            }
            return;
		}));
	}

	/// <summary>
	/// キャラの表示待ち
	/// </summary>
	private IEnumerator diplayCharacter() {
		GameObject gobjFace = transform.FindChild("SprChara/SprFace").gameObject;
		GameObject gobjIcon = transform.FindChild("SprChara").gameObject;
		// Hides face and picture, polls once per frame until both resource holders hold a
		// constructed resource, then shows both, so the pair appears together.
		gobjFace.SetActive(false);
		gobjIcon.SetActive(false);
		while(_resIcon.Ptr == null ||
			  _resFace.Ptr == null ||
			  !_resIcon.Ptr.IsConstructed() ||
			  !_resFace.Ptr.IsConstructed()) {
			yield return null;
		}
		gobjFace.SetActive(true);
		gobjIcon.SetActive(true);
	}
	
	/// <summary>
	/// エフェクトの演出
	/// </summary>
	private IEnumerator diplayEffect(bool NoAction, string strAnim) {
		GameObject gobjEffect = transform.FindChild("SprChara/RootEffect").gameObject;
		// The effect root's active state is saved before hiding it, so after the wait it comes
		// back only if doAction had switched it on.
		bool blnEffect = gobjEffect.activeSelf;
		gobjEffect.SetActive(false);
		while(_resIcon.Ptr == null ||
			  _resFace.Ptr == null ||
			  !_resIcon.Ptr.IsConstructed() ||
			  !_resFace.Ptr.IsConstructed()) {
			yield return null;
		}
		//1フレームずらす
		yield return null;
		gobjEffect.SetActive(blnEffect);
		AnimationState anime = gobjEffect.animation[strAnim];
		// The clip is looked up on the effect root itself, and a missing clip just leaves the
		// effect without animation.
		if(!NoAction && anime != null)
			gobjEffect.animation.Play(strAnim);
	}

	/// <summary>
	/// 演出アニメーションのストップ
	/// </summary>
	private void animStop() {
		// Only the four listed clips are stopped, so CharaSetMain is never cut off here; after a
		// clip is stopped the object is put back at its origin.
		for(int i = 0; i < LIST_ANIMATION.Length; i++) {
			if(gameObject.animation.IsPlaying(LIST_ANIMATION[i])) {
				gameObject.animation.Stop(LIST_ANIMATION[i]);
				gameObject.transform.localPosition = Vector3.zero;
			}
		}
	}

    /// <summary>
    /// 片付け
    /// </summary>
	private void OnDestroy() {
		// Releases both atlas resource holders when the object is destroyed.
		CommonLib.SafeDispose(ref _resIcon);
		CommonLib.SafeDispose(ref _resFace);
	}
}
