/*
 * Builds a character model at runtime from several asset bundles and plays one motion on it.
 * CreateModel requests a base model, up to four equipment parts and two motion bundles, then
 * starts updateState, which waits for IsLoadEnd, steps createModelData (and through it
 * createPartsData and getBoneList) inside its own frames, and then waits for IsAnimLoadEnd. The
 * base model becomes BaseRoot, while each part mesh is skinned to a shared Root skeleton under
 * PartsRoot. One Animator sits on each root, and PlayAnim and StopAnim drive both together.
 * Failures set BlnFailed and call the same callback used for success, and OnDestroy releases the
 * bundles and created objects.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ModelComponent : MonoBehaviour
{
	//--------------------------------------------------
	// メンバ変数
	//--------------------------------------------------

	/// <summary>
	/// 処理時間.
	/// </summary>
	private float _fltProcessingTime = 0.0f;

	/// <summary>
	/// ベースアニメ制御.
	/// </summary>
	private Animator _animatorBase = null;

	/// <summary>
	/// パーツアニメ制御.
	/// </summary>
	private Animator _animatorParts = null;

	/// <summary>
	/// アニメ時間.
	/// </summary>
	private float _fltAnimLength = 0.0f;

	/// <summary>
	/// 生成完了.
	/// </summary>
	private bool _blnCreateModel = false;

	/// <summary>
	/// 色.
	/// </summary>
	private Color _TmpColor = Color.white;

	/// <summary>
	/// 光る服.
	/// </summary>
	private Color _LuminousColor = new Color( 1.7f , 1.7f , 1.7f , 1.0f );

	/// <summary>
	/// ベースリソース.
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resBase = new TResourceAutoPtr<AssetBundleResourceObject>();

	/// <summary>
	/// 上半身リソース.
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resUpper = new TResourceAutoPtr<AssetBundleResourceObject>();

	/// <summary>
	/// スカートリソース.
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resSkirt = new TResourceAutoPtr<AssetBundleResourceObject>();

	/// <summary>
	/// 下半身リソース.
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resLower = new TResourceAutoPtr<AssetBundleResourceObject>();

	/// <summary>
	/// アクセサリーリソース.
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resAccessory = new TResourceAutoPtr<AssetBundleResourceObject>();

	/// <summary>
	/// ベースアニメ.
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resBaseAnim = new TResourceAutoPtr<AssetBundleResourceObject>();

	/// <summary>
	/// パーツアニメ.
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resPartsAnim = new TResourceAutoPtr<AssetBundleResourceObject>();

	/// <summary>
	/// アニメ名.
	/// </summary>
	private string _strAnimName = string.Empty;

	/// <summary>
	/// ルート.
	/// </summary>
	private GameObject _gobjBaseRoot = null;

	/// <summary>
	/// ルート.
	/// </summary>
	private GameObject _gobjPartsRoot = null;

	/// <summary>
	/// プレハブ用ルート.
	/// </summary>
	private GameObject _gobjRootPrefab = null;

	/// <summary>
	/// キャラクタ装備データ.
	/// </summary>
	private UserCharacterEquipmentData _equipData = null;

	/// <summary>
	/// Joint named joint_Center under the instantiated Root object; Update uses its local height to
	/// place the shadow.
	/// </summary>
	private Transform _tranCenter = null;

	/// <summary>
	/// Shadow instance parented to _tranCenter in createModelData; it stays hidden until
	/// updateState shows it.
	/// </summary>
	private Transform _tranShadow = null;

	/// <summary>
	/// Base model transform whose name ends in joint_Head, found in createModelData; GetHeadPos
	/// returns Vector3.zero while it is null.
	/// </summary>
	private Transform _tranHead = null;

	/// <summary>
	/// Scratch copy of the shadow's local position, edited in Update because C# cannot change one
	/// axis of a struct returned by a property such as localPosition.
	/// </summary>
	private Vector3 _vecShadow = Vector3.zero;

	/// <summary>
	/// Pending blink wait created by setMorph. PlayAnim resumes it, StopAnim and OnDestroy stop it,
	/// and _UpdateMorph clears it when it finishes.
	/// </summary>
	private IEnumerator _coroutine_morph = null;

	/// <summary>
	/// Cleared in CreateModel when the accessory item id is 5000 or above; while false, no
	/// accessory bundle is loaded, waited for or built.
	/// </summary>
	private bool _blnEnableAccessory = true;

	/// <summary>
	/// Blink helper added to BaseRoot by the first PlayAnim call that gets past its checks; it is
	/// null until then.
	/// </summary>
	private BlinkMorphHelper _customMorph = null;
	
	/// <summary>
	/// Running updateState enumerator, kept so OnDestroy can stop it; updateState nulls it once
	/// construction completes.
	/// </summary>
	private IEnumerator _coroutine_state = null;
	
	//--------------------------------------------------
	// 外部プロパティ
	//--------------------------------------------------

	/// <summary>
	/// 生成完了.
	/// </summary>
	public bool BlnConstructed
	{
		// Set true by updateState only at the very end of construction and reset by CreateModel;
		// Update does nothing while it is false.
		get;
		set;
	}
	
	/// <summary>
	/// 失敗.
	/// </summary>
	public bool BlnFailed
	{
		// Set by setFailed; updateState checks it after model creation, and PlayAnim and StopAnim
		// do nothing once it is true.
		get;
		set;
	}

	/// <summary>
	/// 表示フラグ.
	/// </summary>
	public bool BlnVisible
	{
		// Mirrors the last value passed to SetVisible; updateState leaves it false once
		// construction finishes.
		get;
		set;
	}

	//--------------------------------------------------
	// 更新
	//--------------------------------------------------

	/// <summary>
	/// 更新。
	/// </summary>
	private void Update()
	{
		// Skipped until construction is complete, so the shadow is not moved while parts are still
		// being built.
		if ( ! BlnConstructed )
		{
			return;
		}
		
		if ( _tranCenter != null && _tranShadow != null )
		{
			// The shadow is a child of joint_Center, so giving it the negative of the center's
			// local y cancels the center's vertical offset. With the center at local y 0.8 the
			// shadow gets -0.8 and stays level with the Root object's origin, ignoring rotation
			// and scale, while the motion raises or lowers the body.
			_vecShadow = _tranShadow.localPosition;
			_vecShadow.y = -_tranCenter.localPosition.y;
			_tranShadow.localPosition = _vecShadow;
		}
	}

	/// <summary>
	/// 破棄される際に呼び出されます。
	/// </summary>
	private void OnDestroy()
	{
		// The build coroutine is stopped first so it cannot touch the resources and objects
		// released below.
		if ( _coroutine_state != null )
		{
			StopCoroutine( _coroutine_state );
			_coroutine_state = null;
		}
		
		// All seven bundle pointers are disposed here, including the accessory pointer that
		// CreateModel may never have filled.
		CommonLib.SafeDispose( ref _resBase );
		CommonLib.SafeDispose( ref _resUpper );
		CommonLib.SafeDispose( ref _resLower );
		CommonLib.SafeDispose( ref _resSkirt );
		CommonLib.SafeDispose( ref _resAccessory );
		CommonLib.SafeDispose( ref _resBaseAnim );
		CommonLib.SafeDispose( ref _resPartsAnim );

		// Root sits under PartsRoot, so destroying either of them removes it; each hierarchy is
		// still destroyed explicitly when present.
		if ( _gobjRootPrefab != null )
		{
			GameObject.Destroy( _gobjRootPrefab );
		}
		
		if ( _gobjBaseRoot != null )
		{
			GameObject.Destroy( _gobjBaseRoot );
		}

		if ( _gobjPartsRoot != null )
		{
			GameObject.Destroy( _gobjPartsRoot );
		}
		
		// The blink wait is stopped last; BlinkMorphHelper lives on BaseRoot and goes away with
		// it.
		if ( _coroutine_morph != null )
		{
			StopCoroutine( _coroutine_morph );
		}
	}

	//--------------------------------------------------
	// 機能関数
	//--------------------------------------------------

	/// <summary>
	/// 早期破棄.
	/// </summary>
	public void EarlyDelete()
	{
		// Releases each bundle that has finished loading without failure. _Delete skips bundles
		// that are still loading or have failed, and the pointers stay set for OnDestroy to
		// dispose.
		_Delete( this._resBase );
		_Delete( this._resUpper );
		_Delete( this._resLower );
		_Delete( this._resSkirt );
		_Delete( this._resAccessory );
		_Delete( this._resBaseAnim );
		_Delete( this._resPartsAnim );
	}

	/// <summary>
	/// 破棄.
	/// </summary>
	/// <param name="res">リソース</param>
	private void _Delete<T>( T res )
		where T : TResourceAutoPtr<AssetBundleResourceObject>
	{
		// Only a resource that exists, has not failed and has finished construction is released;
		// anything else returns silently.
		if ( res == null )
		{
			return;
		}
		if ( res.Ptr == null )
		{
			return;
		}
		if ( res.Ptr.IsFailed() )
		{
			return;
		}
		if ( ! res.Ptr.IsConstructed() )
		{
			return;
		}
		res.Ptr.EarlyDelete();
	}

	/// <summary>
	/// モデル作成.
	/// </summary>
	/// <param name="charactorId">キャラクターID</param>
	/// <param name="callback">コールバック</param>
	public void CreateModel( int charactorId , int motionIndex , Action callback )
	{
		//--------------------------------------------------
		// フラグ初期化
		//--------------------------------------------------

		BlnConstructed	= false;
		BlnFailed		= false;
		BlnVisible		= false;
		
		//--------------------------------------------------
		// 装備データチェック
		//--------------------------------------------------
		
		if ( DataManager.GetUserMusicStatusData() == null || DataManager.GetCharacterEquipmentData().SelectUnit == null || ! DataManager.GetCharacterEquipmentData().SelectUnit.ContainsKey( ( short )charactorId ) )
		{
			// Building needs an equipment entry for this character id. Without one the callback
			// fires with BlnFailed true, and no load is started.
			DebugLog.Error( "[ModelComponent]UserDataがない" );
			setFailed( callback );
			return ;
		}

		//--------------------------------------------------
		// アニメーション作成
		//--------------------------------------------------

		_strAnimName = String.Format( "{0:D04}" , motionIndex ) + ".vmd";
		
		// All bundle paths share the type prefix "01". For character 3 and motion 12 the state
		// name is "0012.vmd", the base motion path is "01/01/01_03_0012", the shared parts motion
		// path is "01/01/01_00_0012" and the base model path is "01/00/01_03".
		string type = "01";
		string path = string.Empty;

		// ベースアニメ
		path = string.Format( "{0}/01/{1}_{2:D02}_{3:D04}" , type , type , charactorId , motionIndex );
		// Every load follows this pattern: on failure the pointer is cleared and setFailed invokes
		// the callback. A cleared pointer never passes IsConstructed, so updateState keeps waiting
		// in its first loop until the component is destroyed.
		_resBaseAnim.Reset( ResourceManager.Instance.CreateResourceObject<AssetBundleResourceObject>( path , ( o ) => {
			if ( o.IsFailed() )
			{
				DebugLog.Error( "ベースアニメ読み込み失敗" );
				_resBaseAnim.Reset();
				setFailed( callback );
			}
		} ) );
		
		// パーツアニメ
		path = string.Format( "{0}/01/{1:D02}_00_{2:D04}" , type , type , motionIndex );
		_resPartsAnim.Reset( ResourceManager.Instance.CreateResourceObject<AssetBundleResourceObject>( path , ( o ) => {
			if ( o.IsFailed() )
			{
				DebugLog.Error( "パーツアニメ読み込み失敗" );
				_resPartsAnim.Reset();
				setFailed( callback );
			}
		} ) );

		//--------------------------------------------------
		// キャラ作成
		//--------------------------------------------------
		
		// ベースモデル.
		path = string.Format( "{0}/00/{1}_{2:D02}" , type , type , charactorId );
		_resBase.Reset( ResourceManager.Instance.CreateResourceObject<AssetBundleResourceObject>( path , ( o ) => {
			if ( o.IsFailed() )
			{
				DebugLog.Error( "ベースモデル読み込み失敗" );
				_resBase.Reset();
				setFailed( callback );
			}
		} ) );
		
		// 装備データ作成.
		_equipData = DataManager.GetCharacterEquipmentData().SelectUnit[ ( short )charactorId ];
		int itemId = 0;
		int individulId = charactorId;
		UserItemData itemData = null;
		
		// 上のパーツ読み込み.
		itemData = _equipData.ItemData( ( short )1 );
		itemId = itemData.IdItem;
		// When the costume's FlagIndividual is 0, the character id goes into the path; otherwise 0
		// does. For character 3, item 105 in slot 1 gives "01/00/01_03_0105_01" or
		// "01/00/01_00_0105_01".
		individulId = ( itemData.MasterCostume.FlagIndividual == 0 ) ? charactorId : 0;
		path = string.Format( "{0}/00/{1}_{2:D02}_{3:D04}_01" , type , type , individulId , itemId );
		_resUpper.Reset( ResourceManager.Instance.CreateResourceObject<AssetBundleResourceObject>( path , ( o ) => {
			if ( o.IsFailed() )
			{
				DebugLog.Error( "上半身モデル読み込み失敗" );
				_resUpper.Reset();
				setFailed( callback );
			}
		} ) );
		
		// スカート読み込み.
		itemData = _equipData.ItemData( ( short )2 );
		itemId = itemData.IdItem;
		individulId = ( itemData.MasterCostume.FlagIndividual == 0 ) ? charactorId : 0;
		path = string.Format( "{0}/00/{1}_{2:D02}_{3:D04}_02" , type , type , individulId , itemId );
		_resSkirt.Reset( ResourceManager.Instance.CreateResourceObject<AssetBundleResourceObject>( path , ( o ) => {
			if ( o.IsFailed() )
			{
				DebugLog.Error( "スカートモデル読み込み失敗" );
				_resSkirt.Reset();
				setFailed( callback );
			}
		} ) );

		// 下のパーツ読み込み.
		itemData = _equipData.ItemData( ( short )3 );
		itemId = itemData.IdItem;
		individulId = ( itemData.MasterCostume.FlagIndividual == 0 ) ? charactorId : 0;
		path = string.Format( "{0}/00/{1}_{2:D02}_{3:D04}_03" , type , type , individulId , itemId );
		_resLower.Reset( ResourceManager.Instance.CreateResourceObject<AssetBundleResourceObject>( path , ( o ) => {
			if ( o.IsFailed() )
			{
				DebugLog.Error( "下半身モデル読み込み失敗" );
				_resLower.Reset();
				setFailed( callback );
			}
		} ) );
		
		// アクセサリー読み込み.
		itemData = _equipData.ItemData( ( short )4 );
		itemId = itemData.IdItem;
		individulId = ( itemData.MasterCostume.FlagIndividual == 0 ) ? charactorId : 0;
		
		// An accessory item id of 5000 or more turns off accessory loading, so IsLoadEnd and
		// createModelData skip that slot.
		if ( itemId >= 5000 )
		{
			_blnEnableAccessory = false;
		}
		
		if ( _blnEnableAccessory )
		{
			path = string.Format( "{0}/00/{1}_{2:D02}_{3:D04}_04" , type , type , individulId , itemId );
			_resAccessory.Reset( ResourceManager.Instance.CreateResourceObject<AssetBundleResourceObject>( path , ( o ) => {
				if ( o.IsFailed() )
				{
					DebugLog.Error( "アクセサリーモデル読み込み失敗" );
					_resAccessory.Reset();
					setFailed( callback );
				}
			} ) );
		}

		//--------------------------------------------------
		// シーケンス
		//--------------------------------------------------
		
		_coroutine_state = updateState( charactorId , callback );
		// Started after all loads are requested. The coroutine polls the loads for completion,
		// because the load callbacks only report failure.
		StartCoroutine( _coroutine_state );
	}

	/// <summary>
	/// ロード完了.
	/// </summary>
	/// <returns>true 完了 / false 未完了</returns>
	public bool IsLoadEnd()
	{
		//--------------------------------------------------
		// 未完了
		//--------------------------------------------------
		
		if ( ! IsConstructed( _resBase ) )
		{
			return ( false );
		}

		if ( ! IsConstructed( _resUpper ) )
		{
			return ( false );
		}

		if ( ! IsConstructed( _resSkirt ) )
		{
			return ( false );
		}
		
		if ( ! IsConstructed( _resLower ) )
		{
			return ( false );
		}
	
		// The accessory is required only while _blnEnableAccessory is set. Every other pointer
		// must be constructed and not failed, and the first one that is not ends the check.
		if ( _blnEnableAccessory )
		{
			if ( ! IsConstructed( _resAccessory ) )
			{
				return ( false );
			}
		}

		if ( ! IsConstructed( _resBaseAnim ) )
		{
			return ( false );
		}
		
		if ( ! IsConstructed( _resPartsAnim ) )
		{
			return ( false );
		}
		
		return ( true );
	}

	/// <summary>
	/// アニメーションのロード完了
	/// </summary>
	/// <returns>true 準備完了 / false 未完了</returns>
	public bool IsAnimLoadEnd()
	{
		//--------------------------------------------------
		// 未完了
		//--------------------------------------------------

		if ( ! _blnCreateModel )
		{
			return ( false );
		}
		
		if ( _animatorBase == null )
		{
			return ( false );
		}
		
		if ( _fltAnimLength <= 0.0f )
		{
			// The clip length of layer 0's current state is read lazily and cached. Until the
			// Animator reports a positive length the method returns false, so updateState polls it
			// each frame.
			_fltAnimLength = _animatorBase.GetCurrentAnimatorStateInfo( 0 ).length;
		}

		if ( _fltAnimLength <= 0.0f )
		{
			return ( false );
		}
		
		if ( string.IsNullOrEmpty( _strAnimName ) )
		{
			return ( false );
		}

		return ( true );
	}

	/// <summary>
	/// アニメ再生.
	/// </summary>
	/// <param name="frame">アニメフレーム数(0～)</param>
	public void PlayAnim( float frame = 0.0f )
	{
		//--------------------------------------------------
		// 未完了
		//--------------------------------------------------
		
		if ( BlnFailed )
		{
			return ;
		}
		
		if ( string.IsNullOrEmpty( _strAnimName ) )
		{
			return ;
		}

		if ( _animatorBase == null )
		{
			return ;
		}
		
		if ( _animatorParts == null )
		{
			return ;
		}
		
		if ( _fltAnimLength <= 0.0f )
		{
			_fltAnimLength = _animatorBase.GetCurrentAnimatorStateInfo( 0 ).length;
		}

		// frame is divided by the cached clip length to get the normalized start time both
		// animators use. With a length of 10 and a frame of 2.5, playback starts at 0.25; zero or
		// negative input starts at 0.
		float time = ( ( frame <= 0.0f ) ? 0.0f : frame / _fltAnimLength );

		// アニメ再生.
		_animatorBase.Play( _strAnimName , 0 , time );
		// Speed is set back to 1 because createModelData and StopAnim leave both animators at 0.
		_animatorBase.speed = 1.0f;
		
		_animatorParts.Play( _strAnimName , 0 , time );
		_animatorParts.speed = 1.0f;
		
		// モーフ開始
		if ( _customMorph != null )
		{
			// Later calls resume blinking; starting the stored enumerator again continues its
			// existing wait rather than drawing a new delay.
			_customMorph.PlayMorph();
			
			if ( _coroutine_morph != null )
			{
				StartCoroutine( _coroutine_morph );
			}
		}
		else
		{
			// _animatorBase comes from BaseRoot, so BaseRoot exists here. This first call adds the
			// blink helper and starts the blink loop through setMorph.
			_customMorph = _gobjBaseRoot.AddComponent<BlinkMorphHelper>();
			setMorph();
		}
	}

	/// <summary>
	/// アニメ停止.
	/// </summary>
	public void StopAnim()
	{
		//--------------------------------------------------
		// 未完了
		//--------------------------------------------------
		
		if ( BlnFailed )
		{
			return ;
		}
		
		if ( _animatorBase == null )
		{
			return ;
		}
		
		if ( _animatorParts == null )
		{
			return ;
		}
		
		// アニメ停止.
		_animatorBase.speed = 0.0f;
		// Speed 0 freezes both animators at their current pose; a later PlayAnim call sets its own
		// start time.
		_animatorParts.speed = 0.0f;
		
		// モーフ停止
		if ( _customMorph != null )
		{
			_customMorph.StopMorph();
		}
		
		// The pending blink wait is stopped but kept in the field, so PlayAnim can resume it.
		if ( _coroutine_morph != null )
		{
			StopCoroutine( _coroutine_morph );
		}
		
	}

	/// <summary>
	/// 表示.
	/// </summary>
	/// <param name="visible">表示フラグ</param>
	public void SetVisible( bool visible )
	{
		// Shows or hides the whole component GameObject, including BaseRoot, PartsRoot and the
		// shadow beneath it.
		this.gameObject.SetActive( visible );
		BlnVisible = visible;
	}

	/// <summary>
	/// 頭のポス取得.
	/// </summary>
	/// <returns>座標</returns>
	public Vector3 GetHeadPos()
	{
		// Returns the head joint's world position, not its local one.
		if( _tranHead == null ) { return ( Vector3.zero ); }
		return ( _tranHead.position );
	}

	/// <summary>
	/// ロードが成功したか.
	/// </summary>
	/// <returns>true:成功</returns>
	private bool IsConstructed<T>( T res )
		where T : TResourceAutoPtr<AssetBundleResourceObject>
	{
		// Readiness test shared by IsLoadEnd: a null wrapper, a pointer cleared after a failed
		// load, a failed object, or one still loading all count as not ready.
		if ( res == null )
		{
			return ( false );
		}
		if ( res.Ptr == null )
		{
			return ( false );
		}
		if ( res.Ptr.IsFailed() )
		{
			return ( false );
		}
		if ( ! res.Ptr.IsConstructed() )
		{
			return ( false );
		}
		return ( true );
	}

	/// <summary>
	/// 失敗処理.
	/// </summary>
	/// <param name="callback">コールバック</param>
	private void setFailed( Action callback )
	{
		// The same callback serves both success and failure, so callers must read BlnFailed when
		// it runs.
		BlnFailed = true;
		
		if ( callback != null )
		{
			callback();
			callback = null;
		}
	}
	
	/// <summary>
	/// 更新処理.
	/// </summary>
	private IEnumerator updateState( int charactorId , Action callback )
	{
		// ロード完了チェック
		while ( ! IsLoadEnd() )
		{
			// Checks once per frame until every required bundle has loaded.
			yield return null;
		}

		// モデル作成
		IEnumerator co = createModelData( charactorId, callback );
		// createModelData is stepped by hand, so its yields become frames of this coroutine and
		// its end is known before the next step.
		while ( co.MoveNext() )
		{
			yield return co.Current;
		}
		
		// 失敗したら終了
		if ( BlnFailed )
		{
			// Each failure path in createModelData has already called setFailed and the callback,
			// so this exits without calling the callback again.
			yield break;
		}

		// アニメ作成
		while ( ! IsAnimLoadEnd() )
		{
			yield return null;
		}

		//--------------------------------------------------
		// 表示
		//--------------------------------------------------

		Transform baseObj = _gobjBaseRoot.transform.FindChild( "U_Char" );
		// U_Char was hidden at instantiation. It is switched on now together with every PartsRoot
		// child, meaning each built part and Root.
		if ( baseObj != null )
		{
			baseObj.gameObject.SetActive( true );
		}

		foreach ( Transform t in _gobjPartsRoot.transform )
		{
			t.gameObject.SetActive( true );
		}

		if ( _tranShadow != null )
		{
			_tranShadow.gameObject.SetActive( true );
		}

		// The finished model is then hidden as a whole. The lines after this still run because no
		// yield follows before the coroutine ends.
		SetVisible( false );

		//--------------------------------------------------
		// 終了
		//--------------------------------------------------

		BlnConstructed	= true;
		
		_coroutine_state = null;
		
		if ( callback != null )
		{
			callback();
			callback = null;
		}
	}

	/// <summary>
	/// モデル作成.
	/// </summary>
	/// <param name="charactorId">キャラクターID</param>
	/// <param name="callback">コールバック</param>
	private IEnumerator createModelData( int charactorId , Action callback )
	{
		// キャラ作成初期化
		_fltProcessingTime = Time.realtimeSinceStartup;
		
		// リソースチェック
		if ( ! IsLoadEnd() )
		{
			DebugLog.Error( "読み込みが終わっていない状態でモデルを作成しようとしています。" );
			setFailed( callback );
			yield break;
		}
		
		// AssetBundle取得.
		AssetBundle baseBundle = _resBase.Ptr.GetAssetBundle();
		
		if ( baseBundle == null )
		{
			DebugLog.Error( "AssetBundleがありませんでした" );
			setFailed( callback );
			yield break;
		}

		// PartsRoot carries the parts Animator. The Root skeleton and every part mesh are placed
		// under it, so that Animator drives the bones the parts are skinned to.
		_gobjPartsRoot = new GameObject( "PartsRoot" );
		_gobjPartsRoot.transform.parent = this.transform;
		_gobjPartsRoot.transform.localPosition = Vector3.zero;
		_gobjPartsRoot.transform.localScale = Vector3.one;
		_animatorParts = _gobjPartsRoot.AddComponent<Animator>();

		// 本体作成.
		UnityEngine.Object[] modelObj = baseBundle.LoadAll( typeof( GameObject ) );

		// _fltProcessingTime marks the start of the current slice of work. After each costly step,
		// when GameParam.CheckLimitProcessing reports true for it, the coroutine yields one frame
		// and restarts the mark.
		if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}
		
		Transform baseRootTransform = null; //ベースの描画制御用

		if ( ( modelObj != null ) && ( 0 < modelObj.Length ) )
		{
			// Only the object named for the character, such as "03_Base" for id 3, becomes
			// BaseRoot, and the one named "Root" becomes the parts skeleton; other GameObjects in
			// the bundle are ignored.
			string baseName = String.Format( "{0:D02}_Base" , charactorId );

			foreach ( UnityEngine.Object O in modelObj )
			{
				if ( O.name == baseName )
				{
					_gobjBaseRoot = UnityEngine.GameObject.Instantiate( ( GameObject )O , Vector3.zero , Quaternion.identity ) as GameObject;
					_gobjBaseRoot.transform.parent = this.transform;
					_gobjBaseRoot.transform.localPosition = Vector3.zero;
					_gobjBaseRoot.transform.localScale = Vector3.one;
					_gobjBaseRoot.name = "BaseRoot";
					// U_Char is hidden right away; updateState shows it again once everything is
					// built.
					baseRootTransform = _gobjBaseRoot.transform.FindChild( "U_Char" );
					if ( baseRootTransform != null )
					{
						baseRootTransform.gameObject.SetActive( false );
					}
					
					Transform[] all = _gobjBaseRoot.GetComponentsInChildren< Transform >();
					// The head is matched by suffix, so any prefix before joint_Head is accepted.
					// The first match in hierarchy order wins, and a miss is only logged.
					Transform find = Array.Find( all , ( t ) =>
					{
						return( t.name.EndsWith( "joint_Head" ) ); 
					} );
					
					if ( find == null )
					{
						DebugLog.Error( "[joint_Head] Not Find!" );
					}
					else
					{
						_tranHead = find;
					}
					
					if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
					{
						yield return null;
						_fltProcessingTime = Time.realtimeSinceStartup;
					}
				}
				else if ( O.name == "Root" )
				{
					_gobjRootPrefab = UnityEngine.GameObject.Instantiate( ( GameObject )O , Vector3.zero , Quaternion.identity ) as GameObject;
					_gobjRootPrefab.transform.parent = _gobjPartsRoot.transform;
					_gobjRootPrefab.transform.localPosition = Vector3.zero;
					_gobjRootPrefab.transform.localScale = Vector3.one;
					_gobjRootPrefab.name = "Root";
					// FindChild looks among direct children. If joint_Center is absent, the shadow
					// below is left without a parent, and Update skips it.
					_tranCenter = _gobjRootPrefab.transform.FindChild( "joint_Center" );

					if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
					{
						yield return null;
						_fltProcessingTime = Time.realtimeSinceStartup;
					}
					
					// Shadow prefab loaded from Resources and kept inactive until updateState
					// activates it.
					GameObject shadow = UnityEngine.GameObject.Instantiate( Resources.Load( "Prefabs/InGame/Shadow" ) ) as GameObject;
					_tranShadow = shadow.transform;
					_tranShadow.transform.parent = _tranCenter;
					_tranShadow.localPosition = Vector3.zero;
					_tranShadow.localScale = Vector3.one;
					_tranShadow.gameObject.SetActive( false );
				}
			}
		}
		else
		{
			DebugLog.Error( "ベースモデル作成に失敗しました。" );
			setFailed( callback );
			yield break;
		}
		
		// Only BaseRoot is required at this point; a missing Root object is caught later by
		// createPartsData.
		if ( _gobjBaseRoot == null )
		{
			DebugLog.Error( "モデル作成に失敗" );
			setFailed( callback );
			yield break;
		}

		// モデルデータ取得
		TextAsset modelData = null;
		TextAsset indexData = null;
		TextAsset vertexData = null;
		string extension = string.Empty;

		// モデル取得
		UnityEngine.Object[] textAssets = baseBundle.LoadAll( typeof( TextAsset ) );

		if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}
		
		// The model, index and vertex files are picked by extension. If an extension repeats, the
		// last asset in load order wins, and a missing file stays null.
		foreach ( UnityEngine.Object o in textAssets )
		{
			extension = Path.GetExtension( o.name );

			if ( extension == ".vertex" )
			{
				vertexData = o as TextAsset;
			}
			else if ( extension == ".index" )
			{
				indexData = o as TextAsset;
			}
			else if ( extension == ".model" )
			{
				modelData = o as TextAsset;
			}
		}

		// パーツアニメ取得
		AssetBundle animPartsBundle = _resPartsAnim.Ptr.GetAssetBundle();
		
		if ( animPartsBundle == null )
		{
			DebugLog.Error( "AssetBundleがありませんでした" );
			setFailed( callback );
			yield break;
		}
		
		UnityEngine.Object[] animPartsAsset = animPartsBundle.LoadAll( typeof( TextAsset ) );

		if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}

		// アニメ作成
		makeModel( _gobjBaseRoot , modelData, indexData , vertexData );
		// makeModel has just added the MMD4MecanimModel that setAnimData looks up, so the order
		// matters; only the first text asset of the parts motion bundle is registered.
		if ( animPartsAsset != null && 0 < animPartsAsset.Length )
		{
			setAnimData( _gobjBaseRoot, animPartsAsset[ 0 ] as TextAsset );
		}

		// The base bundle is released once its GameObjects and text files have been taken.
		_resBase.Ptr.EarlyDelete();
		
		if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}
		
		// 上半身作成.
		IEnumerator co = createPartsData( "top_" , _resUpper , ( short )1 , callback );
		// Parts are built in slot order top, skirt and lower, then the accessory. The build stops
		// at the first part whose creation set BlnFailed.
		while ( co.MoveNext() )
		{
			yield return co.Current;
		}

		if ( BlnFailed )
		{
			DebugLog.Error( "上半身モデル作成に失敗" );
			setFailed( callback );
			yield break;
		}
		
		// スカート作成.
		co = createPartsData( "skirt_" , _resSkirt , ( short )2 , callback );
		while ( co.MoveNext() )
		{
			yield return co.Current;
		}

		if ( BlnFailed )
		{
			DebugLog.Error( "スカートモデル作成に失敗" );
			setFailed( callback );
			yield break;
		}
		
		// 下半身作成.
		co = createPartsData( "under_" , _resLower , ( short )3 , callback );
		while ( co.MoveNext() )
		{
			yield return co.Current;
		}

		if ( BlnFailed )
		{
			DebugLog.Error( "下半身モデル作成に失敗" );
			setFailed( callback );
			yield break;
		}

		// アクセサリー作成.
		if ( _blnEnableAccessory )
		{
			co = createPartsData( "ac_" , _resAccessory , ( short )4 , callback );
			while ( co.MoveNext() )
			{
				yield return co.Current;
			}

			if ( BlnFailed )
			{
				DebugLog.Error( "アクセサリーモデル作成に失敗" );
				setFailed( callback );
				yield break;
			}
		}
		
		UnityEngine.Object[] animCtrls = null;
		
		// パーツアニメ.
		if ( _animatorParts != null )
		{
			// The first controller in the parts motion bundle drives PartsRoot; a missing
			// controller is only logged. Speed 0 holds the pose until PlayAnim.
			animCtrls = animPartsBundle.LoadAll( typeof( RuntimeAnimatorController ) );

			if ( animCtrls != null && 0 < animCtrls.Length )
			{
				_animatorParts.runtimeAnimatorController = animCtrls[ 0 ] as RuntimeAnimatorController;
			}
			else
			{
				DebugLog.Error( "パーツアニメが読み込めていません。" );
			}

			_animatorParts.speed = 0.0f;
		}
		
		if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}
		
		// ベースアニメ.
		AssetBundle animBaseBundle = _resBaseAnim.Ptr.GetAssetBundle();
		
		if ( animBaseBundle == null )
		{
			DebugLog.Error( "AssetBundleがありませんでした" );
			setFailed( callback );
			yield break;
		}

		// The base Animator must already be on the base prefab. Without it _animatorBase stays
		// null and IsAnimLoadEnd never reports ready.
		_animatorBase = _gobjBaseRoot.GetComponent< Animator >();
		
		if ( _animatorBase != null )
		{
			animCtrls = animBaseBundle.LoadAll( typeof( RuntimeAnimatorController ) );
			
			if ( animCtrls != null && 0 < animCtrls.Length )
			{
				_animatorBase.runtimeAnimatorController = animCtrls[ 0 ] as RuntimeAnimatorController;
			}
			else
			{
				DebugLog.Error( "ベースアニメが読み込めていません。" );
			}

			_animatorBase.speed = 0.0f;
		}
		
		if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}

		// U_Char is activated briefly because GetComponentsInChildren skips inactive objects by
		// default; it is hidden again at the end of this block.
		if ( baseRootTransform != null )
		{
			//キャラの透過処理
			baseRootTransform.gameObject.SetActive( true );
			SkinnedMeshRenderer[] skinneds = baseRootTransform.GetComponentsInChildren< SkinnedMeshRenderer >();
			
			foreach ( SkinnedMeshRenderer s in skinneds )
			{
				s.castShadows = false;
				s.receiveShadows = false;
				s.updateWhenOffscreen = true;
				
				if ( s.materials == null )
				{
					continue;
				}
				
				foreach ( Material m in s.materials )
				{
					if ( m.shader == null )
					{
						continue;
					}
					
					//ベースモデルの衣装部分は光らない
					if ( m.name.IndexOf( "hair" , StringComparison.OrdinalIgnoreCase ) >= 0 )
					{
						// Materials whose name contains "hair", in any letter case, get the
						// Luminous shader; all others get CustomFace.
						m.shader = Resources.Load< Shader >( "Shader/Model/Luminous" );
					}
					else
					{
						m.shader = Resources.Load< Shader >( "Shader/Model/CustomFace" );
					}

					//ベースモデルは変わらない
					Color c = m.GetColor( "_Color" );
					// RGB is replaced by _TmpColor, while alpha changes only when it is non-zero:
					// 0.5 becomes 1.0 and 0 stays 0, so fully transparent materials stay
					// transparent.
					c.r = _TmpColor.r;
					c.g = _TmpColor.g;
					c.b = _TmpColor.b;
					
					if ( c.a != 0.0f )
					{
						c.a = 1.0f;
					}

					m.SetColor( "_Color" , c );
				}
			}

			baseRootTransform.gameObject.SetActive( false );
		}
		
		// The base motion bundle is released after its controller has been assigned.
		_resBaseAnim.Ptr.EarlyDelete();
		
		if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}
		
		//--------------------------------------------------
		// 完了
		//--------------------------------------------------

		// アニメ作成OK
		_blnCreateModel = true;
	}

	/// <summary>
	/// ベースモデル作成.
	/// </summary>
	/// <param name="modelGameObject">ゲームオブジェクト</param>
	/// <param name="modelData">モデル</param>
	/// <param name="indexData">インデックス</param>
	/// <param name="vertexData">頂点</param>
	private void makeModel( GameObject modelGameObject , TextAsset modelData , TextAsset indexData , TextAsset vertexData )
	{
		// Nothing is added without a GameObject and a model file; the index and vertex files are
		// passed as found, possibly null.
		if ( ( modelGameObject != null ) && ( modelData != null ) )
		{
			MMD4MecanimModel model = modelGameObject.AddComponent< MMD4MecanimModel >();
			
			if ( model != null )
			{
				model.importScale = 0.01f;
				model.modelFile = modelData;
				model.indexFile = indexData;
				model.vertexFile = vertexData;
				// Renderring.
				model.postfixRenderQueue = false;
				model.updateWhenOffscreen = false;
				// Bullet.
				model.bulletPhysics = new MMD4MecanimModel.BulletPhysics();
				model.bulletPhysics.worldProperty = new MMD4MecanimInternal.Bullet.WorldProperty();
			}
		}
	}
	
	/// <summary>
	/// アニメーションデータ作成.
	/// </summary>
	/// <param name="modelGameObject">ゲームオブジェクト</param>
	/// <param name="animData">アニメーションデータ</param>
	private void setAnimData( GameObject modelGameObject , TextAsset animData )
	{
		if ( modelGameObject != null && animData != null )
		{
			MMD4MecanimModel model = modelGameObject.GetComponent< MMD4MecanimModel >();
			
			if( model != null )
			{
				// The list grows by one entry on each call, so repeated calls append rather than
				// replace.
				if ( model.animList == null )
				{
					model.animList = new MMD4MecanimModel.Anim[ 1 ];
				}
				else
				{
					Array.Resize( ref( model.animList ) , model.animList.Length + 1 );
				}
				
				MMD4MecanimModel.Anim anim = new MMD4MecanimModel.Anim();
				anim.animFile = animData;
				// The state name is the asset name without its extension plus ".vmd". An asset
				// named "0012.vmd" gives "Base Layer.0012.vmd", the layer 0 state that PlayAnim
				// plays as "0012.vmd".
				anim.animatorStateName = "Base Layer." + Path.GetFileNameWithoutExtension( animData.name ) + ".vmd";

				model.animList[ model.animList.Length - 1 ] = anim;
			}
		}
	}

	/// <summary>
	/// Builds one equipment part. It loads the part's meshes, bone list text and materials, creates
	/// a hidden GameObject under PartsRoot with a SkinnedMeshRenderer, sets shaders and colors, and
	/// binds bones through getBoneList. Failures call setFailed and stop, and the caller checks
	/// BlnFailed after stepping it.
	/// </summary>
	private IEnumerator createPartsData( string objName , TResourceAutoPtr<AssetBundleResourceObject> res , short index , Action callback )
	{
		if ( res == null || res.Ptr == null )
		{
			DebugLog.Error( "モデル作成に失敗" );
			setFailed( callback );
			yield break;
		}

		AssetBundle bundle = res.Ptr.GetAssetBundle();
		
		if ( bundle == null )
		{
			DebugLog.Error( "モデル作成に失敗" );
			setFailed( callback );
			yield break;
		}
		
		UserItemData itemData = _equipData.ItemData( index );
		Mesh[] meshs = null;
		TextAsset[] textAssets = null;
		Material[] mats = null;
		CommonLib.CopyArray( bundle.LoadAll( typeof( Mesh ) ) , ref meshs );
		CommonLib.CopyArray( bundle.LoadAll( typeof( TextAsset ) ) , ref textAssets );
		CommonLib.CopyArray( bundle.LoadAll( typeof( Material ) ) , ref mats );
		
		// All three asset kinds must be present; only the first mesh and the first text asset are
		// used.
		if ( meshs == null || meshs.Length <= 0 ||
		     textAssets == null || textAssets.Length <= 0 ||
		     mats == null || mats.Length <= 0 )
		{
			DebugLog.Error( "モデル読み込みに失敗" );
			setFailed( callback );
			yield break;
		}

		if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}

		// コンポーネント作成.
		UnityEngine.GameObject obj = new UnityEngine.GameObject( meshs[ 0 ].name );
		obj.transform.parent = _gobjPartsRoot.transform;
		SkinnedMeshRenderer _renderer = obj.AddComponent< SkinnedMeshRenderer >();

		// シェーダー
		foreach ( Material m in mats )
		{
			// Material names containing "glass", in any letter case, get CustomGlass; all others
			// get Luminous.
			if ( m.name.IndexOf( "glass" , StringComparison.OrdinalIgnoreCase ) >= 0 )
			{
				m.shader = Resources.Load< Shader >( "Shader/Model/CustomGlass" );
			}
			else
			{
				m.shader = Resources.Load< Shader >( "Shader/Model/Luminous" );
			}
			
			// A costume level above 1 lights materials with "emission" in their name using
			// _LuminousColor, 1.7 per RGB channel. At level 2 a material named "Emission_A" gets
			// 1.7, while at level 1 it gets plain _TmpColor.
			if ( itemData.LevelCostume > 1 )
			{
				if ( m.name.IndexOf( "emission" , StringComparison.OrdinalIgnoreCase ) >= 0 )
				{
					m.SetColor( "_Color" , _LuminousColor );
				}
				else
				{
					m.SetColor( "_Color" , _TmpColor );
				}
			}
			else
			{
				m.SetColor( "_Color" , _TmpColor );
			}
		}
		
		_renderer.materials = mats;
		
		if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}

		// Bone lookup needs both the base hierarchy and the Root skeleton, so a missing Root
		// object fails the build here.
		if ( _gobjBaseRoot == null || _gobjRootPrefab == null )
		{
			DebugLog.Error( "SDボーン読み込みに失敗" );
			setFailed( callback );
			yield break;
		}

		// ボーン情報取得.
		IEnumerator co = getBoneList( _renderer , _gobjBaseRoot , _gobjRootPrefab , textAssets[ 0 ] );
		while ( co.MoveNext() )
		{
			yield return co.Current;
		}

		// The first bone bound becomes the root bone, and the mesh is assigned after the bone
		// array.
		_renderer.rootBone = _renderer.bones[ 0 ];
		_renderer.sharedMesh = meshs[ 0 ];
		_renderer.castShadows = false;
		_renderer.receiveShadows = false;
		_renderer.updateWhenOffscreen = true;
		// The part stays hidden until updateState activates every PartsRoot child.
		obj.SetActive( false );
		
		// 個別の時はすぐ消す
		if ( itemData.MasterCostume.FlagIndividual == 0 )
		{
			// Released only when FlagIndividual is 0, the case where CreateModel put the character
			// id in the path. Other part bundles stay held until OnDestroy or EarlyDelete.
			res.Ptr.EarlyDelete();
		}
		
		if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}
	}
	
	/// <summary>
	/// ボーンリスト取得.
	/// </summary>
	/// <param name="skin">スキン</param>
	/// <param name="target">ターゲット</param>
	private IEnumerator getBoneList( SkinnedMeshRenderer skin , GameObject target , GameObject root , TextAsset textAsset )
	{
		// 文字列分解.
		string[] str = textAsset.text.Split( new char[] { ',' } );
		// The text is a comma list whose first entry is skipped, so the array has one slot per
		// remaining entry. "x,Hips,Spine," splits into four entries and gives three slots: Hips
		// and Spine fill two, the trailing empty entry is skipped, and count 2 against length 3 is
		// logged.
		Transform[] bones = new Transform[ str.Length - 1 ];
		int count = 0;

		// 検索.
		Transform[] rootObjects = root.GetComponentsInChildren< Transform >();
		Transform[] targetObjects = target.GetComponentsInChildren< Transform >();

		if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}

		// １つ目は文字列が入っていないので無視
		for ( int i = 1 ; i < str.Length ; i ++ )
		{
			// カンマのみ
			if ( string.IsNullOrEmpty( str[ i ] ) )
			{
				continue;
			}
			
			// ルートのボーン検索
			Transform rootFind = System.Array.Find( rootObjects , ( t ) => { return( t.name.Equals( str[ i ] ) ); } );

			if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
			{
				yield return null;
				_fltProcessingTime = Time.realtimeSinceStartup;
			}

			// while内で呼ぶと重すぎる...
			if ( rootFind != null )
			{
				// An exact name match in the Root skeleton is preferred. Otherwise the base model
				// hierarchy is searched for a name ending in the entry, and the first match wins.
				bones[ count ] = rootFind;
				count++;
			}
			else //Rootになかったら全部から探してみる
			{
				Transform find = System.Array.Find( targetObjects , ( t ) => { return( t.name.EndsWith( str[ i ] ) ); } );

				if ( GameParam.CheckLimitProcessing( _fltProcessingTime ) )
				{
					yield return null;
					_fltProcessingTime = Time.realtimeSinceStartup;
				}

				if ( find == null )
				{
					DebugLog.Error( "sd:" + i + "/" + str[ i ] + "/" + textAsset.name );
				}
				else
				{
					// count only advances on a hit, so a missing bone shifts later bones to lower
					// indices and leaves null slots at the end.
					bones[ count ] = find;
					count++;
				}
			}
		}

		// 長さが足りない場合は入っていない.
		if ( str.Length - 1 != count )
		{
			DebugLog.Error( "Parts 一致しない count=" + count + " Length=" + ( str.Length - 1 ) + "/" + transform.parent.name );
		}

		// The array is assigned whole, including any trailing null slots.
		skin.bones = bones;
	}

	/// <summary>
	/// モーフのまばたき再設定
	/// </summary>
	/// <returns></returns>
	private IEnumerator _UpdateMorph()
	{
		// Waits a random 0 to 299 frames, since the int Range excludes its maximum, then triggers
		// one blink with a float weight between 1 and 5. The completion callback calls setMorph,
		// which schedules the next wait, so blinking repeats until the wait is stopped.
		int seek = UnityEngine.Random.Range( 0 , 300 );
		int counter = 0;
		
		while ( seek > counter )
		{
			counter ++;
			yield return null;
		}
		
		float weight = UnityEngine.Random.Range( 1.0f , 5.0f );
		
		_customMorph.SetMorph( () =>
		{
			setMorph();
		} , 0.05f , weight );
		
		// Cleared after the hand-off, so PlayAnim only resumes a wait that has not yet finished.
		_coroutine_morph = null;
	}
	
	/// <summary>
	/// モーフ設定
	/// </summary>
	private void setMorph()
	{
		// Does nothing before PlayAnim has added the helper.
		if ( _customMorph == null )
		{
			return ;
		}
		
		_coroutine_morph = _UpdateMorph();
		StartCoroutine( _coroutine_morph );
	}
}
