/*
 * Shows one character model on the collection screen, loaded only when the player taps a button
 * surrounded by two spinning rings. Start builds a root and a model child under this object,
 * places the loading prefab under "UI Root" and wires its button to onClick. onClick starts the
 * ring animation and the model-creation coroutine, whose callback sets either the constructed flag
 * or the failed flag. Each frame, Update reads these flags: before construction it only manages
 * the button, and after construction it shows the model and loops its animation while no screen
 * lock or display change is active. CharaChange tears the model down and resets every flag, so the
 * next click loads the id last passed to IntSelectCharaId.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// コレクション画面のキャラ表示用
/// </summary>
public class CollectionModelLoader : MonoBehaviour {

	/// <summary>
	/// Read only when onClick starts the creation coroutine, so changing it during a load does not
	/// affect that load.
	/// </summary>
	private int _intSelectCharaId = 1;
	
	/// <summary>
	/// Added to the character id to form the second CreateModel argument; id 5 gives 9005.
	/// </summary>
	private const int WAIT_ANIM_INDEX = 9000;

	//コレクションロード中演出 PREFAB
	private const string PREFAB_MODEL_LOADING = "Prefabs/Collection/RootModelLoading";

	//モデル格納用GameObject
	private GameObject _gobjRoot;
	/// <summary>
	/// The SingleModelComponent is added here, while _UpdateRotation turns the parent _gobjRoot.
	/// </summary>
	private GameObject _gobjModel;

	//ローディングフラグ
	private bool _blnLoadingModel;
	//ローテーション中
	private bool _blnRotation;
	//読み込み失敗
	private bool _blnIsFailed;
	//モデル生成完了
	private bool _blnConstructedModel;
	//表示ステータス
	private bool _blnIsVisible;

	private SingleModelComponent _modelComponent;

	//コルーチン保持
	private IEnumerator _coroutine;
	
	//ローディング演出部分のオブジェクト
	private GameObject _gobjRootLoading;
	private Transform _transformRing1;
	private Transform _transformRing2;
	private Transform _transformButton;
	
	/// <summary>
	/// Kept as fields, so the ring angles carry over when the loading coroutine is restarted.
	/// </summary>
	private Vector3 _vecOutRing = Vector3.zero;
	private Vector3 _vecInRing = Vector3.zero;

	//ローディング演出時のコルーチン
	private IEnumerator _coroutine_Loading;
	
	/// <summary>
	/// Sets the int selected chara id.
	/// </summary>
	public int IntSelectCharaId {
		/// <summary>
		/// Sets the int selected.
		/// </summary>
		set {
			this._intSelectCharaId = value;
		}
	}
	#region MonoBehavier methods.
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start() {

		//モデル用のGameObject生成
		this._gobjRoot = new GameObject("ModelRoot");
		this._gobjRoot.transform.parent = this.transform;
		this._gobjRoot.transform.localPosition = Vector3.zero;
		this._gobjRoot.transform.localRotation = Quaternion.identity;

		//モデル管理用
		this._gobjModel = new GameObject("Model");
		this._gobjModel.transform.parent = this._gobjRoot.transform;
		this._gobjModel.transform.localPosition = Vector3.zero;
		this._gobjModel.transform.localRotation = Quaternion.identity;
		
		//生成演出の作成
		this._gobjRootLoading = Instantiate(Resources.Load(PREFAB_MODEL_LOADING)) as GameObject;
		if(this._gobjRootLoading != null) {
			// The loading effect is parented to the scene object named "UI Root", not to this
			// object, so OnDestroy must destroy it separately.
			this._gobjRootLoading.transform.parent = GameObject.Find ("UI Root").transform;
			this._gobjRootLoading.transform.localPosition = Vector3.zero;
			this._gobjRootLoading.transform.localScale = Vector3.one;
			
			//リング
			this._transformRing1 = this._gobjRootLoading.transform.FindChild("SprRing1");
			this._transformRing2 = this._gobjRootLoading.transform.FindChild("SprRing2");
			//ボタン
			this._transformButton = this._gobjRootLoading.transform.FindChild("BtnCharaLoad");
			CustomButton cb = this._transformButton.GetComponent<CustomButton>();
			if(cb != null) {
				// Existing handlers are cleared so that a click runs only this component's
				// onClick.
				cb.onClick.Clear ();
				cb.onClick.Add(new EventDelegate(delegate() {
					this.onClick();
				}));
			}
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update() {

		// Until a model is built (or a failure is flagged), Update handles only the button and the
		// loading effect, then returns before the visibility branch below.
		if(this._blnIsFailed == false && this._blnConstructedModel == false) {
			if(DisplayChanger.BlnChanging) {
				//キャラ変更中は要素を消しておく
				this.setButtonVisible(false);
			} else {
				//向こう側のボタン要素が消えてたら表示しておく
				this.setButtonVisible(true);
			}

			// setButtonVisible(true) above also enabled the button, so it is hidden again here
			// while loading. The rings stay on and keep spinning.
			if(this._blnLoadingModel == true) {
				//ここ処理被りそうだからこっち残し
				if(this._transformButton != null) {
					this._transformButton.gameObject.SetActive(false);
				}
				
				//生成演出
				if(this._modelComponent != null) {
					// _blnIsVisible stays false during loading because setVisible is not reached
					// in this branch.
					this._modelComponent.CollectionChange(this._blnIsVisible);
				}
			}
			return;
		}

		//カメラ演出中の処理
		if(ScreenLock.IsActive == false && DisplayChanger.BlnChanging == false) {
			
			//カメラリサイズが終了して以降にモデルを表示
			this.setVisible(true);
			
			// Once a model is built, it is shown only while neither ScreenLock nor DisplayChanger
			// is active; otherwise setVisible(false) hides it again.
			if(this._modelComponent != null && this._blnIsVisible == true) {
				this._modelComponent.LoopAnimation();
			}
			
		} else {
			//リサイズ中の処理
			//表示状態を下げておく
			this.setVisible(false);
		}
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy() {
		//コルーチンがあれば削除
		if(this._coroutine != null) {
			// Stopping the coroutines first keeps them from touching objects destroyed below.
			StopCoroutine(this._coroutine);
		}
		//ローディング演出
		if(this._coroutine_Loading != null) {
			StopCoroutine(this._coroutine_Loading);
		}
		//モデルコンポーネントがあれば削除
		if(this._modelComponent != null) {
			Destroy(_modelComponent);
			
			Resources.UnloadUnusedAssets();
		}
		//モデルオブ
		if(this._gobjModel != null) {
			Destroy(this._gobjModel);
		}
		//上位Obj
		if(this._gobjRoot != null) {
			Destroy(this._gobjRoot);
		}
		//Load演出用
		if(this._gobjRootLoading != null) {
			// Needed because this object lives under "UI Root" and is not destroyed with this
			// component's hierarchy.
			Destroy(this._gobjRootLoading);
		}
	}
	#endregion
	#region Public methods.
	/// <summary>
	/// コレクションのキャラ変更処理
	/// </summary>
	public void CharaChange() {

		this.setVisible(false);

		// The field is nulled so that onClick, which starts a coroutine only when its field is
		// null, can start a new one.
		if(this._coroutine != null) {
			StopCoroutine(this._coroutine);
			this._coroutine = null;
		}

		//ローディング演出
		if(this._coroutine_Loading != null) {
			StopCoroutine(this._coroutine_Loading);
			this._coroutine_Loading = null;
		}

		if(this._modelComponent != null) {
			// DestroyImmediate removes the component at once rather than at the end of the frame,
			// so a following load starts without it.
			this._modelComponent.EarlyDelete();

			DestroyImmediate(this._modelComponent);
			this._modelComponent = null;
			
			Resources.UnloadUnusedAssets();
		}

		this.setButtonVisible(true);

		// With every flag reset, Update goes back to the pre-construction branch and the load
		// button appears again.
		this._blnIsVisible = false;
		this._blnIsFailed = false;
		this._blnConstructedModel = false;
		this._blnLoadingModel = false;
	}

	/// <summary>
	/// Rotation
	/// </summary>
	/// <param name="right">If set to <c>true</c> right.</param>
	public void Rotation(bool right) {

		// Ignores the request while a spin is running, while the model is hidden, or before a
		// model exists.
		if(this._blnRotation == true || this._blnIsVisible == false || this._blnConstructedModel == false) {
			return;
		}

		this.StartCoroutine(_UpdateRotation(right));
	}
	
	/// <summary>
	/// Rotation
	/// </summary>
	/// <returns>The rotation.</returns>
	/// <param name="right">If set to <c>true</c> right.</param>
	private IEnumerator _UpdateRotation(bool right) {
		
		if(this._gobjRoot == null) {
			yield break;
		}
		
		// Blocks overlapping spins until this one finishes.
		this._blnRotation = true;
		
		//回転用ベクトル
		Vector3 vec = Vector3.zero;
		//1周360度を1秒
		float rate = GameParam.GetRate(360, 1.0f);
		
		if(right == true) {
			// A right turn counts the y angle downward.
			rate *= -1;
		}
		
		//フラグ
		bool end = false;
		
		while(true) {
			
			//360度ならループしない
			vec.y += rate;
			
			if(right == true) {
				// The angle grows by rate each frame until it passes ±360. It then snaps to 0 and
				// is applied once more before the loop exits, so each call makes exactly one full
				// turn.
				if(vec.y <= -360.0f) {
					vec.y = 0;
					
					end = true;
				}
			} else {
				if(vec.y >= 360.0f) {
					vec.y = 0;
					
					end = true;
				}
			}
			
			this._gobjRoot.transform.localEulerAngles = vec;
			
			//終了判定
			if(end == true) {
				break;
			}
			
			//次のフレームまで待機
			yield return null;
		}
		
		this._gobjRoot.transform.localEulerAngles = Vector3.zero;
		this._blnRotation = false;
	}	
	#endregion
	#region Private methods.
	/// <summary>
	/// Updates the visible.
	/// </summary>
	/// <param name="visible">If set to <c>true</c> visible.</param>
	private void setVisible(bool visible) {
		// Returns early, so the model and button are touched only when the visibility actually
		// changes.
		if(this._blnIsVisible == visible) {
			return;
		}
		
		this._blnIsVisible = visible;
		
		if(this._modelComponent != null) {
			// The button and rings always take the opposite state to the model.
			this._modelComponent.SetVisible(visible);
		}

		//表示状態と逆の表示にしないとダメ確認
		this.setButtonVisible(!visible);
	}

	/// <summary>
	/// Ons the click button.
	/// </summary>
	private void onClick() {

		if(this._transformButton != null) {
			this._transformButton.gameObject.SetActive(false);
		}

		//演出用アニメーション
		if(this._coroutine_Loading == null) {
			// Each coroutine starts only if its field is null, so repeated clicks do not stack
			// them.
			this._coroutine_Loading = this._UpdateLoadingAnim();
			StartCoroutine(this._coroutine_Loading);
		}

		//モデル生成開始
		if(this._coroutine == null) {
			this._coroutine = this._UpdateCreating(this._intSelectCharaId);
			StartCoroutine(this._coroutine);
		}
	}

	/// <summary>
	/// Updates the loading anim.
	/// </summary>
	/// <returns>The loading anim.</returns>
	private IEnumerator _UpdateLoadingAnim() {

		if(this._transformRing1 == null ||
		   this._transformRing2 == null) {

			yield break;
		}

		float rate = GameParam.GetRate(360, 8.0f);

		while(true) {

			// The outer ring turns negative and the inner ring positive. Each wraps at ±180, which
			// is the same orientation, so the values stay bounded.
			_vecOutRing.z -= rate;

			if(_vecOutRing.z <= -180.0f) {
				_vecOutRing.z = 180.0f;
			}
			_vecInRing.z += rate;
			
			if(_vecInRing.z >= 180.0f) {
				_vecInRing.z = -180.0f;
			}

			this._transformRing1.localEulerAngles = _vecOutRing;
			//逆向きに回転
			this._transformRing2.localEulerAngles = _vecInRing;

			//次のフレームまで待機
			yield return null;
		}
	}

	/// <summary>
	/// 3Dモデル生成
	/// インスペクタのプレビューでもたまに表示されない感じの問題は発生するので
	/// 再表示を試すかリトライボタンで対応
	/// </summary>
	/// <returns>The creating.</returns>
	/// <param name="cid">Cid.</param>
	private IEnumerator _UpdateCreating(int cid) {

		// Clearing these flags first makes Update treat the component as loading until the
		// callback reports a result.
		_blnIsVisible = false;
		_blnIsFailed = false;
		_blnConstructedModel = false;
		_blnLoadingModel = true;
		
		if(this._modelComponent != null) {
			this._modelComponent.EarlyDelete();
			
			DestroyImmediate(this._modelComponent);
			this._modelComponent = null;

			// Waits a frame after removing the old component. It then waits for the high-priority
			// unload to finish before ResourceManager cleanup, and only then creates the new
			// model.
			yield return null;

			AsyncOperation unload = Resources.UnloadUnusedAssets();
			unload.priority = 1000;
			
			while(true) {
				if(unload == null || unload.isDone) {
					break;
				}
				
				yield return null;
			}
			
			ResourceManager rm = ResourceManager.Instance;
			rm.CleanupOnJust();

			yield return null;
		}
		
		// The model object is re-activated if needed before the component is added to it.
		if(this._gobjModel.activeSelf == false) {
			this._gobjModel.SetActive(true);
		}
		
		this._modelComponent = this._gobjModel.AddComponent<SingleModelComponent>();
		// The callback decides the outcome. On success it stops the ring animation and hides the
		// button and rings; on failure it only raises _blnIsFailed for the loop below.
		this._modelComponent.CreateModel(cid, WAIT_ANIM_INDEX + cid, delegate {
			
			if(this._modelComponent.BlnFailed == false) {
				
				this._modelComponent.EarlyDelete();
				
				_blnConstructedModel = true;

				if(this._coroutine_Loading != null) {
					StopCoroutine(this._coroutine_Loading);
					this._coroutine_Loading = null;
				}

				this.setButtonVisible(false);
			} else {
				_blnIsFailed = true;
			}
		}, false, false);
			
		//生成完了まで待機
		while(_blnConstructedModel == false && _blnIsFailed == false) {
			yield return null;
		}
		
		//生成失敗
		if(_blnIsFailed == true) {
			DebugLog.Error("Create Model Failed");
			// Clearing the flags and _coroutine returns Update to showing the button, so another
			// click retries. The ring coroutine is left running.
			this._blnIsFailed = false;
			this._blnLoadingModel = false;
			this._coroutine = null;
			yield break;
		}
		
		//生成完了
		this._blnLoadingModel = false;
		this._coroutine = null;
		
		// Starts the model's animation from time 0 after a successful load.
		this._modelComponent.PlayAnim(0f);
	}

	/// <summary>
	/// Sets the button visible.
	/// </summary>
	/// <param name="visible">If set to <c>true</c> visible.</param>
	private void setButtonVisible(bool visible) {
		//リング
		if(this._transformRing1 != null) {
			// The rings and button are always switched together.
			this._transformRing1.gameObject.SetActive(visible);
		}
		if(this._transformRing2 != null) {
			this._transformRing2.gameObject.SetActive(visible);
		}
		//ボタン
		if(this._transformButton != null) {
			this._transformButton.gameObject.SetActive(visible);
		}
	}

	/// <summary>
	/// ローディング演出表示切り替え
	/// </summary>
	/// <param name="isActive">If set to <c>true</c> is active.</param>
	public void SetPrefabLoadingActive(bool isActive) {
		// Toggles the whole loading-effect root, independent of the per-element toggling in
		// setButtonVisible.
		if(this._gobjRootLoading != null) {
			this._gobjRootLoading.SetActive(isActive);			
		}
	}
	#endregion
}
