/*
 * Loads one character's model and motion from asset bundles, builds it under this object, and
 * controls its animator. CreateModel requests the bundles: animation, base body, upper, skirt,
 * lower and an optional accessory. It then starts updateState, which waits for every requested
 * bundle and runs createModelData. createModelData instantiates the base, adds the MMD4Mecanim
 * model, shadow and hand effects, and builds each clothing part through createPartsData and
 * getBoneList. The finished character is left hidden with BlnConstructed set, and the callback is
 * called; any failure goes through setFailed instead. The playback methods act only after the
 * animator exists, and OnDestroy releases every bundle and root.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;

public class SingleModelComponent : MonoBehaviour
{
	/// <summary>
	/// State name that updateRollover plays and then waits for through IsName, so it has to match a
	/// state in the controller loaded from the animation bundle.
	/// </summary>
	private const string			ROLLOVER_ANIM_NAME = "rollover.vmd";

	// 装備パーツ番号（ModelComponentと同じ1～4）
	private enum EQUIP_TYPE : short { UPPER = 1, SKIRT, UNDER, ACCESORRY }

	/// <summary>
	/// Start stamp from Time.realtimeSinceStartup shared by createModelData, createPartsData and
	/// getBoneList. Whenever GameParam.CheckLimitProcessing returns true for it, the running
	/// coroutine yields one frame and resets the stamp, so the build is spread over frames.
	/// </summary>
	private float					_fltProcessingTime				= 0f;					//!< 処理予約時間
	/// <summary>
	/// Each holder gets a new request in CreateModel, is emptied by its own failure callback, and
	/// is disposed in OnDestroy; IsConstructed and _Delete read it through Ptr.
	/// </summary>
	private TResourceAutoPtr< AssetBundleResourceObject >	_resBaseModelBundle			= new TResourceAutoPtr< AssetBundleResourceObject >();	//!< 読み込みオブジェクト
	private TResourceAutoPtr< AssetBundleResourceObject >	_resUpperModelBundle		= new TResourceAutoPtr< AssetBundleResourceObject >();	//!< 読み込みオブジェクト
	private TResourceAutoPtr< AssetBundleResourceObject >	_resLowerModelBundle		= new TResourceAutoPtr< AssetBundleResourceObject >();	//!< 読み込みオブジェクト
	private TResourceAutoPtr< AssetBundleResourceObject >	_resSkirtModelBundle		= new TResourceAutoPtr< AssetBundleResourceObject >();	//!< 読み込みオブジェクト
	private TResourceAutoPtr< AssetBundleResourceObject >	_resAccessoryModelBundle	= new TResourceAutoPtr< AssetBundleResourceObject >();	//!< 読み込みオブジェクト
	private TResourceAutoPtr< AssetBundleResourceObject >	_resAnimBundle				= new TResourceAutoPtr< AssetBundleResourceObject >();	//!< 読み込みオブジェクト

	/// <summary>
	/// Set only as the last step of createModelData, so IsAnimLoadEnd stays false until the base,
	/// every part and the shader setup are finished.
	/// </summary>
	private bool					_blnCreateModel					= false;				//!< モデル作成有無
	private Animator				_animator						= null;					//!< アニメーター

	/// <summary>
	/// Built in CreateModel from the motion index, e.g. motionIndex 7 gives "0007.vmd"; PlayAnim
	/// uses it as the state name to play.
	/// </summary>
	private string					_strAnimName					= string.Empty;			//!< アニメファイル名
	/// <summary>
	/// Length in seconds of layer 0's current state, read lazily while it is zero or less; PlayAnim
	/// and IsPlayingAnim divide by it to turn seconds into normalized time.
	/// </summary>
	private float					_fltAnimLength					= 0f;					//!< アニメ再生時間

	private GameObject				_gobjBaseRoot					= null;					//!< 頭、体モデルのデータの親

	private GameObject				_gobjPartsRoot					= null;					//!< 服モデルのデータの親

	private UserCharacterEquipmentData	_equipData					= null;					//!< 装備情報

	/// <summary>
	/// The first bone whose name ends with "joint_Center"; the shadow is parented to it and Update
	/// offsets the shadow against its height.
	/// </summary>
	private Transform				_tranCenter						= null;					//!< 影の基準位置
	private Transform				_tranShadow						= null;					//!< 影
	private Vector3					_vecShadow						= Vector3.zero;			//!< 影の位置

	/// <summary>
	/// Kept so OnDestroy and CollectionChange can stop or resume this same enumerator; updateState
	/// sets it to null once construction has completed.
	/// </summary>
	private IEnumerator				_coroutine_state				= null;					//!< コルーチン
	private bool					_blnShadow						= true;					//!< 影を出すフラグ
	private bool					_blnEnableEffect				= true;					//!< 手足にエフェクトを出すフラグ
	/// <summary>
	/// Remembers whether CollectionChange last started or stopped the stored coroutine, so repeated
	/// calls with the same value do nothing.
	/// </summary>
	private bool					_blnCollectionChange			= false;				//!< コレクション変更フラグ
	/// <summary>
	/// Cleared in CreateModel when the accessory item id is 5000 or more; no accessory bundle is
	/// then requested, IsLoadEnd ignores it and createModelData builds no accessory part.
	/// </summary>
	private bool					_blnEnableAccessory				= true;					//!< アクセサリーの表示をするかどうか
	/// <summary>
	/// Slot 0 holds the left-hand effect and slot 1 the right-hand one; a slot stays null when
	/// effects are off or its bone was not found.
	/// </summary>
	private ParticleSystem[]		_parSystem						= new ParticleSystem[ 2 ];	//!< パーティクル

	//! 完了フラグ
	public bool BlnConstructed
	{
		get;
		set;
	}
	//! 失敗フラグ
	public bool BlnFailed
	{
		get;
		set;
	}
	//! 表示フラグ
	public bool BlnVisible
	{
		get;
		set;
	}

	/// <summary>
	/// Runs only after construction and only when shadows were requested.
	/// </summary>
	void Update()
	{
		if ( BlnConstructed == false )
		{
			return;
		}

		if( _blnShadow == false )
		{
			return;
		}

		// The shadow is a child of the center bone, which moves up and down with the animation.
		// Setting its local y to the negated center height keeps it at a fixed level; e.g. a
		// center local y of 0.9 puts the shadow at local y -0.9.
		if( _tranCenter != null && _tranShadow != null )
		{	
			// 影の位置調整
			_vecShadow				= _tranShadow.localPosition;
			_vecShadow.y			= -_tranCenter.localPosition.y;
			_tranShadow.localPosition	= _vecShadow;
		}
	}

	void OnDestroy()
	{
		// The build coroutine is stopped first so it cannot step again against bundles and roots
		// that are released just below.
		if ( _coroutine_state != null )
		{
			StopCoroutine( _coroutine_state );
			_coroutine_state = null;
		}
		
		CommonLib.SafeDispose( ref _resBaseModelBundle );
		CommonLib.SafeDispose( ref _resUpperModelBundle );
		CommonLib.SafeDispose( ref _resLowerModelBundle );
		CommonLib.SafeDispose( ref _resSkirtModelBundle );
		CommonLib.SafeDispose( ref _resAccessoryModelBundle );
		CommonLib.SafeDispose( ref _resAnimBundle );

		if( _gobjBaseRoot != null )
		{
			Destroy( _gobjBaseRoot );
		}

		if( _gobjPartsRoot != null )
		{
			Destroy( _gobjPartsRoot );
		}
	}

	/// <summary>
	/// Asks each bundle resource that has finished loading to release itself early; resources still
	/// loading, failed or absent are skipped by _Delete.
	/// </summary>
	public void EarlyDelete()
	{
		_Delete( _resBaseModelBundle );
		_Delete( _resUpperModelBundle );
		_Delete( _resLowerModelBundle );
		_Delete( _resSkirtModelBundle );
		_Delete( _resAccessoryModelBundle );
		_Delete( _resAnimBundle );
	}

	/// <summary>
	/// Uses the same four checks as IsConstructed, so EarlyDelete is only called on a loaded,
	/// non-failed resource.
	/// </summary>
	private void _Delete< T >( T res ) where T : TResourceAutoPtr< AssetBundleResourceObject >
	{
		if( res == null )
		{
			return;
		}

		if( res.Ptr == null )
		{
			return;
		}
		
		if( res.Ptr.IsFailed() == true )
		{
			return;
		}

		if( res.Ptr.IsConstructed() == false )
		{
			return;
		}

		res.Ptr.EarlyDelete();
	}
		
	/// <summary>
	/// モデル読み込みリクエスト発行
	/// motionIndex	モーション番号 1～30
	/// charactorId	キャラクター番号
	/// </summary>
	public void CreateModel( int charactorId , int motionIndex , Action callback , bool isShadow = true , bool isEffect = true )
	{
		// Flags are reset first so a caller polling BlnConstructed or BlnFailed sees the state of
		// this request, not of an earlier one.
		BlnConstructed		= false;
		BlnFailed			= false;
		BlnVisible			= false;
		_blnShadow			= isShadow;
		_blnEnableEffect	= isEffect;

		// Without an equipment entry for this character no part bundle can be named, so the
		// request fails before anything is loaded.
		if( DataManager.GetCharacterEquipmentData() == null ||  DataManager.GetCharacterEquipmentData().SelectUnit == null
			|| DataManager.GetCharacterEquipmentData().SelectUnit.ContainsKey((short)charactorId) == false )
		{
			DebugLog.Error( "[SingleModelComponent]UserDataがない" );
			setFailed( callback );
			return;
		}

		// The file name is padded to four digits, e.g. motionIndex 12 gives "0012.vmd".
		_strAnimName = string.Format( "{0:D04}" , motionIndex ) + ".vmd";

		string managementId	= "00"; 
		string name			= string.Empty;

		{
			// Motion bundle path, e.g. charactorId 3 and motionIndex 12 give "00/01/00_03_0012".
			name = string.Format( "{0}/01/{1}_{2:D02}_{3:D04}" , managementId  , managementId , charactorId , motionIndex );
			
			_resAnimBundle.Reset( Singleton< ResourceManager >.Instance.CreateResourceObject< AssetBundleResourceObject >( name , delegate ( ResourceObject o )
			{
				// On failure the holder is emptied and setFailed sets BlnFailed and calls the
				// caller's callback.
				if( o.IsFailed() == true )
				{
					DebugLog.Error( "アニメ読み込み失敗" );
					_resAnimBundle.Reset();
					setFailed( callback );
				}
			} ) );
		}
		
		{
			// Base body bundle path, e.g. charactorId 3 gives "00/00/00_03".
			name = string.Format( "{0}/00/{1}_{2:D02}" ,managementId , managementId , charactorId );
			
			_resBaseModelBundle.Reset( Singleton< ResourceManager >.Instance.CreateResourceObject< AssetBundleResourceObject >( name , delegate ( ResourceObject o )
			{
				if( o.IsFailed() == true )
				{
					DebugLog.Error( "ベースモデル読み込み失敗" );
					_resBaseModelBundle.Reset();
					setFailed( callback );
				}
			} ) );
		}

		// Safe to index here because ContainsKey was checked above; the same entry is read again
		// by createPartsData.
		_equipData = DataManager.GetCharacterEquipmentData().SelectUnit[ (short)charactorId ];
		{
			int id = 0;
			int character = charactorId;
			UserItemData equipdata = _equipData.ItemData( (short)EQUIP_TYPE.UPPER );
			
			id = equipdata.IdItem;
			// Part bundles end in the slot number, e.g. character 3 wearing upper item 120 gives
			// "00/00/00_03_0120_01"; skirt, lower and accessory use _02, _03 and _04.
			name = string.Format( "{0}/00/{1}_{2:D02}_{3:D04}_01" ,managementId , managementId , character , id );
			
			_resUpperModelBundle.Reset( Singleton< ResourceManager >.Instance.CreateResourceObject< AssetBundleResourceObject >( name , delegate ( ResourceObject o )
			{
				if( o.IsFailed() == true )
				{
					DebugLog.Error( "上半身モデル読み込み失敗" );
					_resUpperModelBundle.Reset();
					setFailed( callback );
				}
			} ) );
			
			equipdata = _equipData.ItemData( (short)EQUIP_TYPE.SKIRT );
			id = equipdata.IdItem;
			name = string.Format( "{0}/00/{1}_{2:D02}_{3:D04}_02" , managementId , managementId , character , id );
			
			_resSkirtModelBundle.Reset( Singleton< ResourceManager >.Instance.CreateResourceObject< AssetBundleResourceObject >( name , delegate ( ResourceObject o )
			{
				if( o.IsFailed() == true )
				{
					DebugLog.Error( "スカートモデル読み込み失敗" );
					_resSkirtModelBundle.Reset();
					setFailed( callback );
				}
			} ) );
			
			equipdata = _equipData.ItemData( (short)EQUIP_TYPE.UNDER );
			id = equipdata.IdItem;
			name = string.Format( "{0}/00/{1}_{2:D02}_{3:D04}_03" , managementId , managementId , character , id );
			
			_resLowerModelBundle.Reset( Singleton< ResourceManager >.Instance.CreateResourceObject< AssetBundleResourceObject >( name , delegate ( ResourceObject o )
			{
				if( o.IsFailed() == true )
				{
					DebugLog.Error( "下半身モデル読み込み失敗" );
					_resLowerModelBundle.Reset();
					setFailed( callback );
				}
			} ) );
			
			equipdata = _equipData.ItemData( (short)EQUIP_TYPE.ACCESORRY );
			id = equipdata.IdItem;
			// An accessory id of 5000 or more turns the accessory off for this model, so its
			// bundle is never requested below.
			if( id >= 5000 )
			{
				_blnEnableAccessory = false;
			}

			if( _blnEnableAccessory == true )
			{
				name = string.Format( "{0}/00/{1}_{2:D02}_{3:D04}_04" , managementId , managementId , character , id );
				
				_resAccessoryModelBundle.Reset( Singleton< ResourceManager >.Instance.CreateResourceObject< AssetBundleResourceObject >( name , delegate ( ResourceObject o )
				{
					if( o.IsFailed() == true )
					{
						DebugLog.Error( "アクセサリーモデル読み込み失敗" );
						_resAccessoryModelBundle.Reset();
						setFailed( callback );
					}
				} ) );
			}
		}

		// Stored before it is started so OnDestroy and CollectionChange can reach the same
		// enumerator.
		_coroutine_state = updateState( charactorId , callback );
		StartCoroutine( _coroutine_state );
	}

	/// <summary>
	/// コレクションのキャラ変更処理
	/// </summary>
	public void CollectionChange( bool visible )
	{
		// Stopping and later restarting the same enumerator resumes it from its last yield,
		// because the iterator keeps its position.
		if( visible == true )
		{
			if( _blnCollectionChange == false )
			{
				if( _coroutine_state != null )
				{
					StartCoroutine( _coroutine_state );
					_blnCollectionChange = true;
				}
			}
		}
		else
		{
			if( _blnCollectionChange == true )
			{
				if( _coroutine_state != null )
				{
					StopCoroutine( _coroutine_state );
					_blnCollectionChange = false;
				}
			}
		}

		// Once construction has finished the coroutine is null, so visibility is applied directly;
		// while it is still building, updateState hides the object at its end.
		if( _coroutine_state == null )
		{
			SetVisible( visible );
		}
	}

	/// <summary>
	/// リソースの読み込みがおわっているとき
	/// </summary>
	public bool IsLoadEnd()
	{
		// anim
		if( IsConstructed( _resAnimBundle ) == false )
		{
			return false;
		}

		if( IsConstructed( _resBaseModelBundle ) == false )
		{
			return false;
		}

		if( IsConstructed( _resUpperModelBundle ) == false )
		{
			return false;
		}

		if( IsConstructed( _resLowerModelBundle ) == false )
		{
			return false;
		}

		if( IsConstructed( _resSkirtModelBundle ) == false )
		{
			return false;
		}

		// The accessory counts only when it was requested in CreateModel.
		if( _blnEnableAccessory == true )
		{
			if( IsConstructed( _resAccessoryModelBundle ) == false )
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// アニメーションが途中まで読み込まれているか
	/// </summary>
	public bool IsAnimLoadEnd()
	{
		// Reports whether the animator is usable: the model is built, an Animator exists, the
		// current state has a positive length and a motion name is set; updateState polls this
		// every frame.
		if( _blnCreateModel == false )
		{
			return false;
		}

		if( _animator == null )
		{
			return false;
		}

		if( _fltAnimLength <= 0f )
		{
			// The length is cached on the first positive read, so later calls skip the animator
			// query.
			_fltAnimLength = _animator.GetCurrentAnimatorStateInfo(0).length;
		}

		if( _fltAnimLength <= 0f )
		{
			return false;
		}

		if( string.IsNullOrEmpty( _strAnimName ) == true )
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// キャラ表示設定
	/// </summary>
	public void SetVisible( bool visible )
	{
		// Deactivating the GameObject also stops coroutines running on this component, such as a
		// rollover in progress.
		gameObject.SetActive( visible );

		BlnVisible = visible;
	}

	/// <summary>
	/// アニメーションを止めた状態で指定秒数時点のアニメ再生
	/// </summary>
	public void PlayAnim( float frame = 0f )
	{
		if( BlnFailed == true || _animator == null || string.IsNullOrEmpty( _strAnimName ) == true )
		{
			return;
		}

		if( _fltAnimLength <= 0f )
		{
			_fltAnimLength = _animator.GetCurrentAnimatorStateInfo(0).length;
		}

		// Converts seconds to normalized time; e.g. frame 1.5 with a 3-second clip gives 0.5, and
		// zero or less starts at 0.
		float fltframe = ( frame <= 0f ) ? 0f : frame / _fltAnimLength;

		_animator.Play( _strAnimName , 0 , fltframe );
		// Speed goes back to 1 because createModelData and StopAnim leave it at 0.
		_animator.speed = 1f;
	}

	/// <summary>
	/// アニメが指定秒の時ち初を再生しているか
	/// </summary>
	public bool IsPlayingAnim( float frame = 0f )
	{
		if( BlnFailed == true || _animator == null || string.IsNullOrEmpty( _strAnimName ) == true )
		{
			return false;
		}

		// Uses the same conversion as PlayAnim; a small tolerance is then subtracted, so frame 1.5
		// on a 3-second clip tests normalizedTime against 0.499.
		float fltframe	= ( frame <= 0f ) ? 0f : frame / _fltAnimLength;
		fltframe		-= 0.001f;		//!< 誤差吸収

		return ( _animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= fltframe );
	}

	/// <summary>
	/// ループ用アニメーション
	/// </summary>
	public void LoopAnimation()
	{
		if( BlnFailed == true || _animator == null || string.IsNullOrEmpty( _strAnimName ) == true )
		{
			return;
		}


		//再生が終了してたら
		if( _animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f )
		{
			StopAnim();
			PlayAnim( 0f );
		}
	}

	/// <summary>
	/// アニメーションを止める
	/// </summary>
	public void StopAnim()
	{
		if( BlnFailed == true || _animator == null )
		{
			return;
		}
		
		// Speed 0 freezes the current pose; PlayAnim and RePlayRollover set it back to 1.
		_animator.speed = 0f;
	}

	/// <summary>
	/// ロールオーバーアニメーション再開
	/// </summary>
	public void RePlayRollover()
	{
		if( BlnFailed == true || _animator == null )
		{
			return;
		}

		_animator.speed = 1f;
	}

	/// <summary>
	/// ロールオーバーアニメーション
	/// </summary>
	public void PlayRollover( Action callback , float interval = 0.01f )
	{
		// interval is the wait in seconds between the end of the rollover clip and the callback.
		StartCoroutine( updateRollover( callback , interval ) );
	}

	/// <summary>
	/// ロールオーバーアニメーション再生コルーチン
	/// </summary>
	private IEnumerator updateRollover( Action callback , float interval )
	{
		if( _animator == null )
		{
			DebugLog.Error( "Animatorがありません。" );
			// The callback still runs when there is no animator, so the caller is not left
			// waiting.
			if( callback != null )
			{
				callback();
			}
			yield break;
		}

		// Hand effects are cleared and hidden for the rollover, and shown again only after the
		// callback.
		foreach( ParticleSystem sys in _parSystem )
		{
			if( sys != null )
			{
				sys.Clear();
				sys.gameObject.SetActive( false );
			}
		}

		{
			var	info = _animator.GetCurrentAnimatorStateInfo(0);
			// Starts the rollover state on layer 0 at normalized time 0.17.
			_animator.Play( ROLLOVER_ANIM_NAME , 0 , 0.17f );
		}
		
		// Play is applied on a later animator update, so the loop waits until the state info names
		// the rollover state; before that, normalizedTime would still belong to the previous
		// state.
		while( true )
		{
			var	info = _animator.GetCurrentAnimatorStateInfo(0);
			if( info.IsName( ROLLOVER_ANIM_NAME ) == false )
			{
				yield return null;
			}
			else
			{
				break;
			}
		}
		
		// Waits frame by frame until the rollover has reached its end at normalized time 1.
		while( true )
		{
			var	info = _animator.GetCurrentAnimatorStateInfo(0);
			if( info.normalizedTime < 1f )
			{
				yield return null;
			}
			else
			{
				break;
			}
		}

		yield return new WaitForSeconds( interval );

		if( callback != null )
		{
			callback();
		}

		foreach( ParticleSystem sys in _parSystem )
		{
			if( sys != null )
			{
				sys.gameObject.SetActive( true );
			}
		}
	}

	/// <summary>
	/// 引数のリソースをチェック
	/// </summary>
	private bool IsConstructed< T >( T res ) where T : TResourceAutoPtr< AssetBundleResourceObject >
	{
		if( res == null )
		{
			return false;
		}
		
		if( res.Ptr == null )
		{
			return false;
		}
		
		if( res.Ptr.IsFailed() == true )
		{
			return false;
		}
		
		if( res.Ptr.IsConstructed() == false )
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// 失敗時の処理
	/// </summary>
	private void setFailed( Action callback )
	{
		// Marks the build as failed and notifies the caller; updateState and createModelData check
		// BlnFailed to stop building.
		BlnFailed = true;
		if ( callback != null )
		{
			callback();
			callback = null;
		}
	}

	private IEnumerator updateState( int charactorId , Action callback )
	{
		// Polls once per frame until every requested bundle reports constructed.
		while( IsLoadEnd() == false )
		{
			yield return null;
		}
		
		IEnumerator co = createModelData( charactorId , callback );
		// Stepping the nested enumerator by hand forwards its yields, so the whole build runs
		// inside the stored coroutine and stopping that one also stops the build.
		while( co.MoveNext() )
		{
			yield return co.Current;
		}
		
		// createModelData has already called setFailed, so this only exits; BlnConstructed stays
		// false.
		if( BlnFailed == true )
		{
			yield break;
		}

		while( IsAnimLoadEnd() == false )
		{
			yield return null;
		}

		// BodyとHeadのルートを戻すのと、lightの追加
		Transform baseObj = _gobjBaseRoot.transform.FindChild( "U_Char" );
		if( baseObj != null )
		{
			baseObj.gameObject.SetActive( true );
		}

		foreach( Transform t in _gobjPartsRoot.transform )
		{
			t.gameObject.SetActive( true );
		}

		if( _tranShadow != null )
		{
			_tranShadow.gameObject.SetActive( true );
		}

		// The finished character is left hidden; callers show it through SetVisible or
		// CollectionChange.
		SetVisible( false );
		BlnConstructed = true;

		_coroutine_state = null;

		if ( callback != null )
		{
			callback();
			callback = null;
		}
	}

	private IEnumerator createModelData( int charactorId , Action callback )
	{
		// Starts the shared stamp for the processing checks in this build.
		_fltProcessingTime = Time.realtimeSinceStartup; // 最初にだけ起動
		
		if( IsLoadEnd() == false )
		{
			DebugLog.Error( "読み込みが終わっていない状態でモデルを作成しようとしています。" );
			setFailed( callback );
			yield break;
		}

		AssetBundle baseBundle = _resBaseModelBundle.Ptr.GetAssetBundle();
		if( baseBundle == null )
		{
			DebugLog.Error( "AssetBundleがありませんでした" );
			setFailed( callback );
			yield break;
		}

		// The first GameObject asset in the base bundle is taken as the base model prefab.
		UnityEngine.Object[] modelObj = baseBundle.LoadAll( typeof( GameObject ) );
		if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}
		
		Transform baseRootTransform = null;
		if( modelObj != null && modelObj.Length > 0 )
		{
			// The instance is placed under this object with identity local position, rotation and
			// scale.
			_gobjBaseRoot = ( Instantiate( (GameObject)modelObj[ 0 ] , Vector3.zero , Quaternion.identity ) as GameObject ).gameObject;
			_gobjBaseRoot.transform.parent			= transform;
			_gobjBaseRoot.transform.localPosition	= Vector3.zero;
			_gobjBaseRoot.transform.localRotation	= Quaternion.identity;
			_gobjBaseRoot.transform.localScale		= Vector3.one;
			_gobjBaseRoot.name = "BaseRoot";

			baseRootTransform = _gobjBaseRoot.transform.FindChild( "U_Char" );
			if( baseRootTransform != null )
			{
				// The body stays inactive during the build and is switched on again by
				// updateState.
				baseRootTransform.gameObject.SetActive( false );
			}

			if( _blnShadow == true || _blnEnableEffect == true )
			{
				// The bone list is gathered once and shared by the shadow and hand lookups; each
				// lookup takes the first transform whose name ends with the given suffix.
				Transform[] boneRoot = _gobjBaseRoot.GetComponentsInChildren<Transform>();

				if( _blnShadow == true )
				{
					Transform center = Array.Find( boneRoot
													, delegate( Transform t ) { return t.name.EndsWith( "joint_Center" ); }
													);

					if( center == null )
					{
						DebugLog.Error( "[joint_Center] Not Find!" );
					}
					else
					{
						_tranCenter = center;
					}

					// 影
					if( _tranCenter != null )
					{
						// The shadow is parented to the center bone at 0.7 scale and kept inactive
						// until updateState enables it.
						var shadow	= Instantiate( Resources.Load( "Prefabs/InGame/Shadow" ) ) as GameObject;
						_tranShadow = shadow.transform;
						_tranShadow.transform.parent		= _tranCenter;
						_tranShadow.localPosition			= Vector3.zero;
						_tranShadow.localScale				= Vector3.one * 0.7f;

						_tranShadow.gameObject.SetActive( false );
					}
				}

				if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
				{
					yield return null;
					_fltProcessingTime = Time.realtimeSinceStartup;
				}

				if( _blnEnableEffect == true )
				{
					//左の手
					{
						Transform leftHand = Array.Find( boneRoot
														, delegate( Transform t ) { return t.name.EndsWith( "joint_LeftHandTip" ); }
														);

						if( leftHand == null )
						{
							DebugLog.Error( "[joint_LeftHandTip] Not Find!" );
						}
						else
						{
							var objLeftHand						= Instantiate( Resources.Load( "Prefabs/Particle/HandEffect" ) ) as GameObject;
							objLeftHand.transform.parent		= leftHand;
							objLeftHand.transform.localPosition = Vector3.zero;
							objLeftHand.transform.localScale	= Vector3.one;
							
							_parSystem[ 0 ] = objLeftHand.GetComponent< ParticleSystem >();
						}
					}

					if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
					{
						yield return null;
						_fltProcessingTime = Time.realtimeSinceStartup;
					}

					//右の手
					{
						Transform rightHand = Array.Find( boneRoot
													, delegate( Transform t ) { return t.name.EndsWith( "joint_RightHandTip" ); }
													);

						if( rightHand == null )
						{
							DebugLog.Error( "[joint_RightHandTip] Not Find!" );
						}
						else
						{
							var objRightHand					= Instantiate( Resources.Load( "Prefabs/Particle/HandEffect" ) ) as GameObject;
							objRightHand.transform.parent		= rightHand;
							objRightHand.transform.localPosition = Vector3.zero;
							objRightHand.transform.localScale	= Vector3.one;
							
							_parSystem[ 1 ] = objRightHand.GetComponent< ParticleSystem >();
						}	
					}

					if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
					{
						yield return null;
						_fltProcessingTime = Time.realtimeSinceStartup;
					}
				}
			}
		}

		// The base root is still null when the base bundle held no GameObject, which ends the
		// build as failed.
		if( _gobjBaseRoot == null )
		{
			//	失敗
			DebugLog.Error( "モデル作成に失敗" );
			setFailed( callback );
			yield break;
		}

		//ベースモデルの読み込み
		TextAsset	modelData	= null;
		TextAsset	indexData	= null;
		TextAsset	vertexData	= null;
		string		ext 		= string.Empty;

		UnityEngine.Object[] assets	= baseBundle.LoadAll( typeof( TextAsset ) );
		if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}
		
		// TextAssets are sorted by extension; a later asset with the same extension replaces an
		// earlier one, and other extensions are ignored.
		foreach( UnityEngine.Object obj in assets )
		{
			ext = Path.GetExtension( obj.name );
			
			if( ext == ".vertex" )
			{
				vertexData = obj as TextAsset;
			}
			else if( ext == ".index" )
			{
				indexData = obj as TextAsset;
			}
			else if( ext == ".model" )
			{
				modelData = obj as TextAsset;
			}
		}

		AssetBundle animBundle = _resAnimBundle.Ptr.GetAssetBundle();
		if( animBundle == null )
		{
			DebugLog.Error( "AssetBundleがありませんでした" );
			setFailed( callback );
			yield break;
		}

		//アニメーションの読み込み
		UnityEngine.Object[] animAsset	= animBundle.LoadAll( typeof( TextAsset ) );
		if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}

		// makeModel has to run before setAnimData, which finds the MMD4MecanimModel component
		// through GetComponent and does nothing without it.
		makeModel( _gobjBaseRoot , modelData , indexData , vertexData );
		
		if( animAsset != null && animAsset.Length > 0 )
		{
			foreach( UnityEngine.Object obj in animAsset )
			{
				setAnimData( _gobjBaseRoot , obj as TextAsset );
			}
		}

		if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}

		// The controller is the first RuntimeAnimatorController in the motion bundle, and speed 0
		// keeps the model paused until PlayAnim.
		_animator = _gobjBaseRoot.GetComponent< Animator >();
		if( _animator != null )
		{
			UnityEngine.Object[] ctrls =  animBundle.LoadAll( typeof( RuntimeAnimatorController ) );
			if( ctrls != null && ctrls.Length > 0 )
			{
				_animator.runtimeAnimatorController = ctrls[ 0 ] as RuntimeAnimatorController;
			}
			else
			{
				DebugLog.Error( "アニメが読み込めていません。" );
			}

			_animator.speed = 0f;
		}

		// Parts hang from a root of their own, separate from the base root; OnDestroy destroys
		// both.
		_gobjPartsRoot						= new GameObject( "PartsRoot" );
		_gobjPartsRoot.transform.parent		= transform;
		_gobjPartsRoot.transform.localPosition	= Vector3.zero;
		_gobjPartsRoot.transform.localRotation	= Quaternion.identity;

		if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}
		
		//モデル作成
		//上半身
		{
			// Each part is built inline through the same forwarding loop, and BlnFailed is checked
			// after each one so no later part is built once one has failed.
			IEnumerator co = createPartsData( "top_" , _resUpperModelBundle , (short)EQUIP_TYPE.UPPER , callback );
			while( co.MoveNext() )
			{
				yield return co.Current;
			}
		}

		if( BlnFailed == true )
		{
			DebugLog.Error( "上半身モデル作成に失敗" );
			//	失敗
			setFailed( callback );
			yield break;
		}

		//スカート
		{
			IEnumerator co = createPartsData( "skirt_" , _resSkirtModelBundle , (short)EQUIP_TYPE.SKIRT , callback );
			while( co.MoveNext() )
			{
				yield return co.Current;
			}
		}

		if( BlnFailed == true )
		{
			DebugLog.Error( "スカートモデル作成に失敗" );
			//	失敗
			setFailed( callback );
			yield break;
		}

		//下半身
		{
			IEnumerator co = createPartsData( "under_" , _resLowerModelBundle , (short)EQUIP_TYPE.UNDER , callback );
			while( co.MoveNext() )
			{
				yield return co.Current;
			}
		}

		if( BlnFailed == true )
		{
			DebugLog.Error( "下半身モデル作成に失敗" );
			//	失敗
			setFailed( callback );
			yield break;
		}

		//アクセサリー
		if( _blnEnableAccessory == true )
		{
			IEnumerator co = createPartsData( "ac_" , _resAccessoryModelBundle , (short)EQUIP_TYPE.ACCESORRY , callback );
			while( co.MoveNext() )
			{
				yield return co.Current;
			}

			if( BlnFailed == true )
			{
				DebugLog.Error( "アクセサリーモデル作成に失敗" );
				//	失敗
				setFailed( callback );
				yield break;
			}
		}

		if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}

		// GetComponentsInChildren skips inactive objects by default, so the body is switched on
		// briefly to reach its renderers. Materials whose name contains "hair" (any case) get
		// CullOffShader; all others get CustomUnlit.
		if( baseRootTransform != null )
		{
			baseRootTransform.gameObject.SetActive( true );

			SkinnedMeshRenderer[] skinneds = baseRootTransform.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach( SkinnedMeshRenderer s in skinneds )
			{
				s.castShadows			= false;
				s.receiveShadows		= false;
				s.updateWhenOffscreen	= true;
				
				if( s.materials == null )
				{
					continue;
				}

				foreach( Material m in s.materials )
				{
					if( m.shader == null )
					{
						continue;
					}
					
					if( m.name.IndexOf( "hair" , StringComparison.OrdinalIgnoreCase ) >= 0 )
					{
						m.shader = Resources.Load( "Shader/Model/CullOffShader" ) as Shader;
					}
					else
					{
						m.shader = Resources.Load( "Shader/Model/CustomUnlit" ) as Shader;
					}
				}
			}

			baseRootTransform.gameObject.SetActive( false );
		}

		// Final step; IsAnimLoadEnd can only succeed from here on.
		_blnCreateModel = true;
	}

	/// <summary>
	/// Adds and configures the MMD4Mecanim model on the base object, at import scale 0.01 and with
	/// a fresh Bullet physics setup; nothing is added when the bundle had no .model asset.
	/// </summary>
	private void makeModel( GameObject modelGameObject , TextAsset modelData , TextAsset indexData , TextAsset vertexData )
	{
		if( modelGameObject != null && modelData != null )
		{
			MMD4MecanimModel mmd = modelGameObject.AddComponent< MMD4MecanimModel >();
			if( mmd != null )
			{
				mmd.importScale					= 0.01f;
				mmd.modelFile					= modelData;
				mmd.indexFile					= indexData;
				mmd.vertexFile					= vertexData;
				mmd.postfixRenderQueue			= false;	
				mmd.updateWhenOffscreen			= false;
				mmd.bulletPhysics				= new MMD4MecanimModel.BulletPhysics();
				mmd.bulletPhysics.worldProperty	= new MMD4MecanimInternal.Bullet.WorldProperty();
			}
		}
	}

	/// <summary>
	/// Grows animList by one entry per call and fills the new last slot. The state name is "Base
	/// Layer." plus the asset name without extension plus ".vmd", e.g. an asset named "0012.vmd"
	/// gives "Base Layer.0012.vmd".
	/// </summary>
	private void setAnimData( GameObject modelGameObject , TextAsset animData )
	{
		if( modelGameObject != null && animData != null )
		{
			MMD4MecanimModel mmd = modelGameObject.GetComponent< MMD4MecanimModel >();
			if( mmd != null )
			{
				if( mmd.animList == null )
				{
					mmd.animList = new MMD4MecanimModel.Anim[ 1 ];
				}
				else
				{
					Array.Resize( ref mmd.animList , mmd.animList.Length +1 );
				}
				
				MMD4MecanimModel.Anim anim	= new MMD4MecanimModel.Anim();
				anim.animFile				= animData;
				anim.animatorStateName		= "Base Layer." + Path.GetFileNameWithoutExtension( animData.name ) + ".vmd";
				mmd.animList[ mmd.animList.Length -1 ] = anim;
			}
		}
	}

	/// <summary>
	/// Builds one clothing part: the first mesh, first TextAsset and all materials from the part
	/// bundle go into a new SkinnedMeshRenderer under the parts root. Shaders are chosen by slot
	/// and costume level, bones are bound through getBoneList, and the part is left inactive for
	/// updateState to enable.
	/// </summary>
	private IEnumerator createPartsData( string objName , TResourceAutoPtr< AssetBundleResourceObject > res , short index , Action callback )
	{
		if( res == null || res.Ptr == null )
		{
			DebugLog.Error( "モデル作成に失敗" );
			//	失敗
			setFailed( callback ) ;
			yield break;
		}

		AssetBundle		bundle		= res.Ptr.GetAssetBundle();
		if( bundle == null )
		{
			DebugLog.Error( "モデル作成に失敗" );
			//	失敗
			setFailed( callback ) ;
			yield break;
		}

		UserItemData itemData		= _equipData.ItemData( index );
		Mesh[] meshs				= null;
		TextAsset[] textAssets		= null;
		Material[] mats				= null;
		CommonLib.CopyArray< UnityEngine.Object , Mesh >( bundle.LoadAll( typeof( Mesh ) ) , ref meshs );
		CommonLib.CopyArray< UnityEngine.Object , TextAsset >( bundle.LoadAll( typeof( TextAsset ) ) , ref textAssets );
		CommonLib.CopyArray< UnityEngine.Object , Material >( bundle.LoadAll( typeof( Material ) ) , ref mats );

		// Mesh, bone list and materials are all required; missing any of them fails the whole
		// build.
		if( meshs == null || meshs.Length == 0 || textAssets == null || textAssets.Length == 0 || mats == null || mats.Length == 0 )
		{
			DebugLog.Error( "モデル読み込みに失敗" );
			//	失敗
			setFailed( callback ) ;
			yield break;
		}

		if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}

		GameObject obj						= new GameObject( meshs[ 0 ].name );
		obj.transform.parent				= _gobjPartsRoot.transform;
		
		SkinnedMeshRenderer _renderer		= obj.AddComponent< SkinnedMeshRenderer >();
		// Emission materials with a costume level above 1 get Luminous and a color brightened by
		// adding white with alpha 1, e.g. (0.2,0.3,0.4,0.5) becomes (1.2,1.3,1.4,1). Otherwise the
		// skirt and accessory get CullOffShader and the upper and lower get CustomUnlit.
		foreach( Material m in mats )
		{
			if( m.name.IndexOf( "emission" , StringComparison.OrdinalIgnoreCase ) >= 0 )
			{
				if( index == (short)EQUIP_TYPE.SKIRT || index == (short)EQUIP_TYPE.ACCESORRY )
				{
					if( itemData.LevelCostume > 1 )
					{
						m.shader = Resources.Load("Shader/Model/Luminous") as Shader;

						Color c = m.GetColor( "_Color" );
						c += Color.white;
						c.a = 1f;
						m.SetColor( "_Color" , c );
					}
					else
					{
						m.shader = Resources.Load( "Shader/Model/CullOffShader" ) as Shader;
					}
				}
				else
				{
					if( itemData.LevelCostume > 1 )
					{
						m.shader = Resources.Load("Shader/Model/Luminous") as Shader;
						
						Color c = m.GetColor( "_Color" );
						c += Color.white;
						c.a = 1f;
						m.SetColor( "_Color" , c );
					}
					else
					{
						m.shader = Resources.Load( "Shader/Model/CustomUnlit" ) as Shader;
					}
				}
			}
			else
			{
				if( index == (short)EQUIP_TYPE.SKIRT || index == (short)EQUIP_TYPE.ACCESORRY )
				{
					m.shader = Resources.Load("Shader/Model/CullOffShader") as Shader;
				}
				else
				{
					m.shader = Resources.Load("Shader/Model/CustomUnlit") as Shader;
				}	
			}
		}

		_renderer.materials					= mats;

		if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}
		
		// Bones have to be assigned before the next line reads bones[0] as the root bone.
		IEnumerator co = getBoneList( _renderer , _gobjBaseRoot , textAssets[ 0 ] );
		while( co.MoveNext() )
		{
			yield return co.Current;
		}
		
		_renderer.rootBone						= _renderer.bones[ 0 ];
		_renderer.sharedMesh					= meshs[ 0 ];
		_renderer.castShadows					= false;
		_renderer.receiveShadows				= false;
		_renderer.updateWhenOffscreen			= true;

		obj.SetActive( false );

		// When FlagIndividual is 0, the part bundle is released as soon as the part has been
		// built.
		if( itemData.MasterCostume.FlagIndividual	== 0)
		{
			res.Ptr.EarlyDelete();
		}

		if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}
	}

	private IEnumerator getBoneList( SkinnedMeshRenderer skin , GameObject target , TextAsset textAsset )
	{
		// The bone list is comma-separated and its first field is skipped. For example, "x,a,b"
		// yields two slots filled with the transforms whose names end in "a" and "b".
		string[] str			= textAsset.text.Split( new char[] { ',' } );
		Transform[] bones		= new Transform[ str.Length - 1 ];
		int count				= 0;

		Transform[] targetObjects	= target.GetComponentsInChildren< Transform >();
		if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
		{
			yield return null;
			_fltProcessingTime = Time.realtimeSinceStartup;
		}
		
		// Empty fields are skipped, and found bones are packed from slot 0 in list order. For
		// example, "x,a,b," has three slots but at most two matches, which the count check below
		// logs.
		for( int i = 1 ; i < str.Length ; i++ )
		{
			if( string.IsNullOrEmpty( str[ i ] ) == true )
			{
				continue;
			}

			Transform findBone = Array.Find( targetObjects
											, delegate( Transform t ) { return t.name.EndsWith( str[ i ] ); }
											);

			if( findBone == null )
			{
				DebugLog.Error( "large:" + i + "/" + str[ i ] + "/" + textAsset.name );
			}
			else
			{
				bones[ count ] = findBone;
				count++;
			}

			if( GameParam.CheckLimitProcessing( _fltProcessingTime ) == true )
			{
				yield return null;
				_fltProcessingTime = Time.realtimeSinceStartup;
			}
		}

		// Logs when fewer bones were found than the list has slots, naming this object's parent.
		if( (str.Length - 1) != count )
		{		
			DebugLog.Error( "Parts 一致しない count=" + count + " Length=" + (str.Length - 1) + "/" + transform.parent.name );
		}

		skin.bones = bones;
	}
}
