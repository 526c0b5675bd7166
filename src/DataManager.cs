/*
 * Holds one shared store of the player's data, with one object per category, and fills it from a
 * parsed server response. SetUserData is the entry point. It first records the top-level
 * dictionary as exist data. It then walks the "data" list and routes each entry by its numeric
 * "type" to a private setter. A setter either fills the stored instance in place with SetFields,
 * or fills a fresh instance and hands it to AddOwn. The public getters create an empty instance on
 * demand, and AllClear clears and drops every instance; account data lives in PlayerPrefsWrapper
 * instead of a field.
 */
using System;
using System.Collections;
using System.Reflection;

using System.Collections.Generic;

/// <summary>
/// Static members reach the one instance through _instance from SingletonWithoutMono, so every
/// field below is state shared by all callers of these static methods.
/// </summary>
public class DataManager : SingletonWithoutMono<DataManager>{
	/// <summary>
	/// Each category field starts null and is created on first use by its getter or setter;
	/// AllClear calls Clear on it and sets it back to null, so the next access builds a new empty
	/// object.
	/// </summary>
	private UserStatusData _customUserStatusData;

	private UserParameterData _customUserParameterData;

	private UserFlagData _customUserFlagData;

	private UserItemData _customUserItemData;

	private UserPhotoData _customUserPhotoData;

	private UserStoryData _customUserStoryData;

	private UserCharacterData _customCharacterData;

	private UserCharacterEquipmentData _customCharacterEquipmentData;

	private UserGoodsEquipmentData _customGoodsEquipmentData;

	private UserItemStatusData _customUserItemStatusData;

	private UserFriendData _customUserFriendData;

	private UserLoginBonusData _customUserLoginBonusData;

	private UserInfoData _customUserInfoData;

	private UserMailData _customUserMailData;

	private UserMusicStatusData _customUserMusicStatusData;

	private UserRankingData _customUserRankingData;

	private UserScoreData _customUserScoreData;

	private UserTributeData _customUserTributeData;

	private UserEventData _customUserEventData;

	private UserExistData _customUserExistData;

	private UserRestoreData _customUserRestoreData;

	private UserCreateData _customUserCreateData;

	private UserSupportData _customUserSupportData;

	private UserAccountData _customUserAccountData;

	private UserBasicSimpleData _customUserBasicSimpleData;

	private UserErrorData _customUserErrorData;

	private UserWeekryMissionData _customUserWeekryMissionData;

	private UserWeekryMissionRemunerationData _customUserWeekryMissionRemunerationData;


	/// <summary>
	/// Write-only switch read by SetUserData. Setting it true before a run makes that run yield
	/// once after each entry, and a run that reaches the end of its list sets it back to false.
	/// </summary>
	public static bool BlnFrameWait {
		set { _blnFrameWait = value; }
	}

	private static bool _blnFrameWait = false;	// 1frame 待つかフラグ

	//=================================
	//___ 全てのデータをクリア
	//=================================

	public static void AllClear(){

		// Clear is called only on categories that exist; a null field was never created or was
		// already dropped, so there is nothing to clear.
		if(_instance._customUserStatusData!=null){
			_instance._customUserStatusData.Clear();
		}
		if(_instance._customUserParameterData!=null){
			_instance._customUserParameterData.Clear();
		}
		if(_instance._customUserFlagData!=null){
			_instance._customUserFlagData.Clear();
		}
		if(_instance._customUserItemData!=null){
			_instance._customUserItemData.Clear();
		}
		if(_instance._customUserPhotoData!=null){
			_instance._customUserPhotoData.Clear();
		}
		if(_instance._customUserStoryData!=null){
			_instance._customUserStoryData.Clear();
		}
		if(_instance._customCharacterData!=null){
			_instance._customCharacterData.Clear();
		}
		if(_instance._customCharacterEquipmentData!=null){
			_instance._customCharacterEquipmentData.Clear();
		}
		if(_instance._customGoodsEquipmentData!=null){
			_instance._customGoodsEquipmentData.Clear();
		}
		if(_instance._customUserItemStatusData!=null){
			_instance._customUserItemStatusData.Clear();
		}
		if(_instance._customUserLoginBonusData!=null){
			_instance._customUserLoginBonusData.Clear();
		}
		if(_instance._customUserInfoData!=null){
			_instance._customUserInfoData.Clear();
		}
		if(_instance._customUserMailData!=null){
			_instance._customUserMailData.Clear();
		}
		if(_instance._customUserMusicStatusData!=null){
			_instance._customUserMusicStatusData.Clear();
		}
		if(_instance._customUserRankingData!=null){
			_instance._customUserRankingData.Clear();
		}
		if(_instance._customUserScoreData!=null){
			_instance._customUserScoreData.Clear();
		}
		if(_instance._customUserTributeData!=null){
			_instance._customUserTributeData.Clear();
		}
		if(_instance._customUserEventData!=null){
			_instance._customUserEventData.Clear();
		}
		if(_instance._customUserExistData!=null){
			_instance._customUserExistData.Clear();
		}
		if(_instance._customUserRestoreData!=null){
			_instance._customUserRestoreData.Clear();
		}
		if(_instance._customUserCreateData!=null){
			_instance._customUserCreateData.Clear();
		}
		if(_instance._customUserSupportData!=null){
			_instance._customUserSupportData.Clear();
		}
		if(_instance._customUserAccountData!=null){
			_instance._customUserAccountData.Clear();
		}
		if(_instance._customUserBasicSimpleData!=null){
			_instance._customUserBasicSimpleData.Clear();
		}
		if(_instance._customUserErrorData!=null){
			_instance._customUserErrorData.Clear();
		}
		if(_instance._customUserFriendData!=null){
			_instance._customUserFriendData.Clear();
		}
		if(_instance._customUserWeekryMissionData!=null){
			_instance._customUserWeekryMissionData.Clear();
		}
		if(_instance._customUserWeekryMissionRemunerationData!=null){
			_instance._customUserWeekryMissionRemunerationData.Clear();
		}

		// Dropping the references after Clear means each getter builds a new empty instance on its
		// next call instead of handing out the cleared one.
		_instance._customUserStatusData = null;
		_instance._customUserParameterData = null;
		_instance._customUserFlagData = null;
		_instance._customUserItemData = null;
		_instance._customUserPhotoData = null;
		_instance._customUserStoryData = null;
		_instance._customCharacterData = null;
		_instance._customCharacterEquipmentData = null;
		_instance._customGoodsEquipmentData = null;
		_instance._customUserItemStatusData = null;
		_instance._customUserFriendData = null;
		_instance._customUserLoginBonusData = null;
		_instance._customUserInfoData = null;
		_instance._customUserMailData = null;
		_instance._customUserMusicStatusData = null;
		_instance._customUserRankingData = null;
		_instance._customUserScoreData = null;
		_instance._customUserTributeData = null;
		_instance._customUserEventData = null;
		_instance._customUserExistData = null;
		_instance._customUserRestoreData = null;
		_instance._customUserCreateData = null;
		_instance._customUserSupportData = null;
		_instance._customUserAccountData = null;
		_instance._customUserBasicSimpleData = null;
		_instance._customUserErrorData = null;
		_instance._customUserWeekryMissionData = null;
		_instance._customUserWeekryMissionRemunerationData = null;
		
	}
	/// <summary>
	/// Teardown is the same as AllClear; _instance itself is not touched here.
	/// </summary>
	public static void Destroy(){
		AllClear();
	}

	//=================================
	//___ New情報のクリア
	//=================================

	public static void ClearNewData(){
		// These resets go through static ClearNewList calls on the types, so they take effect even
		// when the matching field is null.
		UserItemData.ClearNewList();
		UserMusicStatusData.ClearNewList();
		UserMailData.ClearNewList();
		UserInfoData.ClearNewList();
		UserSupportData.ClearNewList();
		UserStoryData.ClearNewList();

		// Account and error objects are replaced with new empty ones only when they already exist;
		// a null field stays null until its getter or setter creates it.
		if(_instance._customUserAccountData!=null){_instance._customUserAccountData=new UserAccountData();}
		if(_instance._customUserErrorData!=null){_instance._customUserErrorData=new UserErrorData();}
		
	}

	//=================================
	//___ 全ての情報が入ったあと(または更新されたあと)に呼ばれる
	//=================================
	public static void DataSetAfter(){

		// Runs after a full pass of SetUserData, so story and music data are sorted once all
		// entries of the response have been added, not after each AddOwn.
		UserStoryData.DoSort();
		UserMusicStatusData.DoSort();
	}


	//=================================
	//___ 取得情報のセット
	//=================================

	public static IEnumerator SetUserData(IDictionary userData,Boolean isClear=true){

		// A null response ends the coroutine at once: no NEW data is cleared, nothing is sorted
		// and the frame-wait flag keeps its value.
		if(userData == null){
			yield break;
		}

		// Passing isClear false keeps the existing NEW lists and the account and error objects, so
		// a partial update adds to what an earlier response left.
		if(isClear){
			ClearNewData();	// NEW情報をクリアしておく
		}

		// The whole top-level dictionary, not one entry, goes to the exist data, and this happens
		// before "data" is checked. The cast requires userData to be a Dictionary<string,object>;
		// any other IDictionary throws InvalidCastException here.
		SetUserExistData((Dictionary<string,object>)userData);

		// Through the non-generic IDictionary indexer, a missing "data" key yields null rather
		// than throwing, which the next check handles.
		IList list = (IList)userData["data"];

		// Leaving here skips DataSetAfter, MonoUtility.Reset and the reset of the frame-wait flag,
		// so only the exist data from this response is stored.
		if( list == null ){

			yield break;
		}


		Object typeObj = null ;

		// Every element must be a Dictionary<string,object>; otherwise the foreach cast throws,
		// ending the coroutine with the earlier entries already stored.
		foreach(Dictionary<string,object> dic in list){

			typeObj = null ;

			// TryGetValue leaves typeObj null when the key is missing, which sends the entry to
			// the log branch below.
			dic.TryGetValue( "type" , out typeObj );

			if( typeObj != null ){

				// The boxed type must be a long. A long 105 unboxes to Int64, narrows to int 105
				// and reaches SetUserCharacterData, while a boxed int would throw
				// InvalidCastException. Case order has no effect; only the value picks the setter.
				switch((int)(Int64)typeObj){
				case 101:	// ユーザーステータス
					SetUserStatusData( dic );
					break;
				case 102:	// ユーザーパラメーター
					SetUserParameterData( dic );
					break;
				case 103:	// ユーザーフラグ
					SetUserFlagData( dic );
					break;
				case 104:	// ユーザーストーリー
					SetUserStotryData( dic );
					break;
				case 105:	// ユーザーキャラクター
					SetUserCharacterData( dic );
					break;
				case 106:	// ユーザーキャラクター装備
					SetUserCharacterEquipmentData( dic );
					break;
				case 110:	// ユーザーフレンド
					SetUserFriendData( dic );
					break;
				case 107:	// ユーザー装備
					SetUserGoodsEquipmentData( dic );
					break;
				case 112:	// ユーザー情報
					SetUserInfoData( dic );
					break;
				case 108:	// ユーザーアイテム
					SetUserItemData( dic );
					break;
				case 109:	// ユーザーアイテムステータス
					SetUserItemStatusData( dic );
					break;
				case 111:	// ユーザーログインボーナス
					SetUserLoginBonusData( dic );
					break;
				case 113:	// ユーザーメール
					SetUserMailData( dic );
					break;
				case 114:	// ユーザー楽曲ステータス
					SetUserMusicStatusData( dic );
					break;
				case 115:	// ユーザー写真
					SetUserPhotoData( dic );
					break;
				case 116:	// ユーザーランキング
					SetUserRankingData( dic );
					break;
				case 117:	// ユーザースコア
					SetUserScoreData( dic );
					break;
				case 118:	// ユーザー貢献度
					SetUserTributeData( dic );
					break;
				case 403:	// ユーザー移行
					SetUserRestoreData( dic );
					break;
				case 401:	// ユーザー作成
				// Both codes share one setter and therefore one stored UserCreateData instance.
				case 402:	// ユーザー移行作成
					SetUserCreateData( dic );
					break;
				case 410:	// ユーザー サポート
					SetUserSupportData( dic );
					break;
				case 119:	// ユーザー イベント
					SetUserEventData( dic );
					break;
				case 120:	// ユーザー アカウント
					SetUserAccountData( dic );
					break;
				case 411:	// ユーザー ユーザー基本情報簡易版
					SetUserBasicSimpleData( dic );
					break;
				case 500:	// ユーザー エラー
					SetUserErrorData( dic );
					break;
				case 126:	// ユーザー 週間予報
					SetUserWeekryMissionData( dic );
					break;
				case 127:	// ユーザー 週間予報ごほうび
					SetUserWeekryMissionRemunerationData( dic );
					break;

				// An unknown code is only logged, and the loop goes on with the next entry.
				default : 
					UnityEngine.Debug.Log("Error : DataManager type is not found. : "+ (Int64)typeObj); 
					break;
				}
			}
			else{
				// An entry without "type" is logged and skipped, but it still takes part in the
				// frame wait below.
				UnityEngine.Debug.Log("Error : DataManager type data not have.");
			}
			// With the flag set, each entry costs one frame. A list of 40 entries therefore
			// spreads over 40 frames when this runs as a Unity coroutine; without the flag, the
			// whole list is handled without yielding.
			if(_blnFrameWait){
				yield return null;
			}
		}
		// Sorting runs only when the loop has reached the end of the list.
		DataSetAfter();		// 全ての情報が入ったあと ソートなどを行う

		MonoUtility.Reset();

		// The frame wait applies to one complete run; the next run handles entries without
		// yielding unless the flag is set again.
		_blnFrameWait = false;

		UnityEngine.Debug.Log("Data Set End");
	}


	
	// user_exist を格納
	private static void SetUserExistData( Dictionary<string,object> dic )
	{
		// Like the status setter, this writes straight into the stored instance, so each response
		// updates the object that GetUserExistData hands out.
		if(_instance._customUserExistData==null){_instance._customUserExistData=new UserExistData();}
		_instance._customUserExistData.SetFields( dic );
	}
	
	// user_exist を取得
	public static UserExistData GetUserExistData()
	{
		if(_instance._customUserExistData==null){_instance._customUserExistData=new UserExistData();}
		return _instance._customUserExistData;
	}


	// ユーザーステータスを格納
	private static void SetUserStatusData( Dictionary<string,object> dic )
	{
		// Stored-instance pattern: the field is created if needed and SetFields fills it in place,
		// so a caller that already holds the object from GetUserStatusData sees the new values.
		if(_instance._customUserStatusData==null){_instance._customUserStatusData=new UserStatusData();}
		_instance._customUserStatusData.SetFields( dic );
	}

	// ユーザーステータスを取得
	public static UserStatusData GetUserStatusData()
	{
		// Getters never return null: a missing instance is created empty and kept. A later
		// SetUserStatusData then fills the same object this call returned.
		if(_instance._customUserStatusData==null){_instance._customUserStatusData=new UserStatusData();}
		return _instance._customUserStatusData;
	}


	// ユーザーパラメーターを格納
	private static void SetUserParameterData( Dictionary<string,object> dic )
	{
		if(_instance._customUserParameterData==null){_instance._customUserParameterData=new UserParameterData();}
		_instance._customUserParameterData.SetFields( dic );
	}
	
	// ユーザーパラメーターを取得
	public static UserParameterData GetUserParameterData()
	{
		if(_instance._customUserParameterData==null){_instance._customUserParameterData=new UserParameterData();}
		return _instance._customUserParameterData;
	}


	// ユーザーフラグを格納
	private static void SetUserFlagData( Dictionary<string,object> dic )
	{
		// Here the field is only made to exist. The response goes into a separate new UserFlagData
		// that is registered through AddOwn, so this setter does not write to the stored field
		// itself.
		if(_instance._customUserFlagData==null){_instance._customUserFlagData=new UserFlagData();}
		UserFlagData newUserFlagData = new UserFlagData();
		newUserFlagData.SetFields( dic );

		// This class keeps no reference to newUserFlagData after AddOwn; what is stored, and
		// where, is decided inside UserFlagData.
		newUserFlagData.AddOwn();
	}

	// ユーザーフラグを取得
	public static UserFlagData GetUserFlagData()
	{
		if(_instance._customUserFlagData==null){_instance._customUserFlagData=new UserFlagData();}
		return _instance._customUserFlagData;
	}


	// ユーザーストーリーを格納
	private static void SetUserStotryData( Dictionary<string,object> dic )
	{
		if(_instance._customUserStoryData==null){_instance._customUserStoryData=new UserStoryData();}
		// Same AddOwn pattern as the flag setter. Entries added here are sorted by
		// UserStoryData.DoSort in DataSetAfter at the end of the run, not on each add.
		UserStoryData newUserStoryData = new UserStoryData();
		newUserStoryData.SetFields( dic );

		newUserStoryData.AddOwn();

	}

	// ユーザーストーリーを取得
	public static UserStoryData GetUserStoryData()
	{
		if(_instance._customUserStoryData==null){_instance._customUserStoryData=new UserStoryData();}
		return _instance._customUserStoryData;
	}


	// ユーザーキャラクター情報を格納
	private static void SetUserCharacterData( Dictionary<string,object> dic )
	{
		// AddOwn pattern: the stored field is only created, and the filled copy is handed to
		// AddOwn.
		if(_instance._customCharacterData==null){_instance._customCharacterData=new UserCharacterData();}

		UserCharacterData newUserCharacterData = new UserCharacterData();
		newUserCharacterData.SetFields( dic );

		newUserCharacterData.AddOwn();
	}

	// ユーザーキャラクター情報を取得
	public static UserCharacterData GetUserCharacterData()
	{
		if(_instance._customCharacterData==null){_instance._customCharacterData=new UserCharacterData();}
		return _instance._customCharacterData;
	}



	// ユーザー装備情報を格納
	private static void SetUserGoodsEquipmentData( Dictionary<string,object> dic )
	{
		// AddOwn pattern, as for characters.
		if(_instance._customGoodsEquipmentData==null){_instance._customGoodsEquipmentData=new UserGoodsEquipmentData();}

		UserGoodsEquipmentData newUserGoodsEquipmentData = new UserGoodsEquipmentData();
		newUserGoodsEquipmentData.SetFields( dic );

		newUserGoodsEquipmentData.AddOwn();
	}
	
	// ユーザー装備情報を取得
	public static UserGoodsEquipmentData GetUserGoodsEquipmentData()
	{
		if(_instance._customGoodsEquipmentData==null){_instance._customGoodsEquipmentData=new UserGoodsEquipmentData();}
		return _instance._customGoodsEquipmentData;
	}
	
	// ユーザーキャラクター装備情報を格納
	private static void SetUserCharacterEquipmentData( Dictionary<string,object> dic )
	{
		// AddOwn pattern, as for characters.
		if(_instance._customCharacterEquipmentData==null){_instance._customCharacterEquipmentData=new UserCharacterEquipmentData();}
		
		UserCharacterEquipmentData newUserCharacterEquipmentData = new UserCharacterEquipmentData();
		newUserCharacterEquipmentData.SetFields( dic );
		
		newUserCharacterEquipmentData.AddOwn();
	}
	
	// ユーザーキャラクター装備情報を取得
	public static UserCharacterEquipmentData GetCharacterEquipmentData()
	{
		if(_instance._customCharacterEquipmentData==null){_instance._customCharacterEquipmentData=new UserCharacterEquipmentData();}
		return _instance._customCharacterEquipmentData;
	}



	// ユーザーアイテム情報を格納
	private static void SetUserItemData( Dictionary<string,object> dic )
	{
		// AddOwn pattern. The NEW list of UserItemData is reset separately, through the static
		// ClearNewList call in ClearNewData.
		if(_instance._customUserItemData==null){_instance._customUserItemData=new UserItemData();}

		UserItemData newUserItemData = new UserItemData();
		newUserItemData.SetFields( dic );

		newUserItemData.AddOwn();
	}

	// ユーザーアイテム情報を取得
	public static UserItemData GetUserItemData()
	{
		if(_instance._customUserItemData==null){_instance._customUserItemData=new UserItemData();}
		return _instance._customUserItemData;
	}


	// ユーザーアイテムステータスを格納
	private static void SetUserItemStatusData( Dictionary<string,object> dic )
	{
		// AddOwn pattern, as for items.
		if(_instance._customUserItemStatusData==null){_instance._customUserItemStatusData=new UserItemStatusData();}

		UserItemStatusData newUserItemStatusData = new UserItemStatusData();
		newUserItemStatusData.SetFields( dic );

		newUserItemStatusData.AddOwn();
	}
	
	// ユーザーアイテムステータスを取得
	public static UserItemStatusData GetUserItemStatusData()
	{
		if(_instance._customUserItemStatusData==null){_instance._customUserItemStatusData=new UserItemStatusData();}
		return _instance._customUserItemStatusData;
	}


	// ユーザーフレンドを格納
	private static void SetUserFriendData( Dictionary<string,object> dic )
	{
		// AddOwn pattern. AllClear clears and drops this field like the others, although it is
		// checked near the end of that method.
		if(_instance._customUserFriendData==null){_instance._customUserFriendData=new UserFriendData();}

		UserFriendData newUserFriendData = new UserFriendData();
		newUserFriendData.SetFields( dic );

		newUserFriendData.AddOwn();
	}
	
	// ユーザーフレンドを取得
	public static UserFriendData GetUserFriendData()
	{
		if(_instance._customUserFriendData==null){_instance._customUserFriendData=new UserFriendData();}
		return _instance._customUserFriendData;
	}




	// ユーザーログインボーナスを格納
	private static void SetUserLoginBonusData( Dictionary<string,object> dic )
	{
		// AddOwn pattern, as for items.
		if(_instance._customUserLoginBonusData==null){_instance._customUserLoginBonusData=new UserLoginBonusData();}

		UserLoginBonusData newUserLoginBonusData = new UserLoginBonusData();
		newUserLoginBonusData.SetFields( dic );

		newUserLoginBonusData.AddOwn();
	}

	// ユーザーログインボーナスを取得
	public static UserLoginBonusData GetUserLoginBonusData()
	{
		if(_instance._customUserLoginBonusData==null){_instance._customUserLoginBonusData=new UserLoginBonusData();}
		return _instance._customUserLoginBonusData;
	}


	// ユーザー情報を格納
	private static void SetUserInfoData( Dictionary<string,object> dic )
	{
		if(_instance._customUserInfoData==null){_instance._customUserInfoData=new UserInfoData();}

		// AddOwn pattern. The NEW list is reset by the static UserInfoData.ClearNewList when
		// isClear is true.
		UserInfoData newUserInfoData = new UserInfoData();
		newUserInfoData.SetFields( dic );

		newUserInfoData.AddOwn();
	}
	
	// ユーザー情報を取得
	public static UserInfoData GetUserInfoData()
	{
		if(_instance._customUserInfoData==null){_instance._customUserInfoData=new UserInfoData();}
		return _instance._customUserInfoData;
	}


	// ユーザーメールを格納
	private static void SetUserMailData( Dictionary<string,object> dic )
	{
		if(_instance._customUserMailData==null){_instance._customUserMailData=new UserMailData();}

		// AddOwn pattern. The NEW list is reset by the static UserMailData.ClearNewList when
		// isClear is true.
		UserMailData newUserMailData = new UserMailData();
		newUserMailData.SetFields( dic );

		newUserMailData.AddOwn();
	}
	
	// ユーザーメールを取得
	public static UserMailData GetUserMailData()
	{
		if(_instance._customUserMailData==null){_instance._customUserMailData=new UserMailData();}
		return _instance._customUserMailData;
	}

	// 楽曲ステータスを格納
	private static void SetUserMusicStatusData( Dictionary<string,object> dic )
	{
		if(_instance._customUserMusicStatusData==null){_instance._customUserMusicStatusData=new UserMusicStatusData();}

		// AddOwn pattern. Music entries are ordered once per run by UserMusicStatusData.DoSort in
		// DataSetAfter.
		UserMusicStatusData newUserMusicStatusData = new UserMusicStatusData();
		newUserMusicStatusData.SetFields( dic );

		newUserMusicStatusData.AddOwn();
	}

	// 楽曲ステータスを取得
	public static UserMusicStatusData GetUserMusicStatusData()
	{
		if(_instance._customUserMusicStatusData==null){_instance._customUserMusicStatusData=new UserMusicStatusData();}
		return _instance._customUserMusicStatusData;
	}


	// アイテム写真を格納
	private static void SetUserPhotoData( Dictionary<string,object> dic )
	{
		if(_instance._customUserPhotoData==null){_instance._customUserPhotoData=new UserPhotoData();}
		// Stored-instance pattern: SetFields fills the existing photo object in place.
		_instance._customUserPhotoData.SetFields( dic );
	}
	
	// アイテム写真を取得
	public static UserPhotoData GetUserPhotoData()
	{
		if(_instance._customUserPhotoData==null){_instance._customUserPhotoData=new UserPhotoData();}
		return _instance._customUserPhotoData;
	}



	// ランキングを格納
	private static void SetUserRankingData( Dictionary<string,object> dic )
	{
		if(_instance._customUserRankingData==null){_instance._customUserRankingData=new UserRankingData();}

		// AddOwn pattern, as for items.
		UserRankingData newUserRankingData = new UserRankingData();
		newUserRankingData.SetFields( dic );

		newUserRankingData.AddOwn();
	}
	
	// ユーザーランキングを取得
	public static UserRankingData GetUserRankingData()
	{
		if(_instance._customUserRankingData==null){_instance._customUserRankingData=new UserRankingData();}
		return _instance._customUserRankingData;
	}

	// スコアランキングを格納
	private static void SetUserScoreData( Dictionary<string,object> dic )
	{
		if(_instance._customUserScoreData==null){_instance._customUserScoreData=new UserScoreData();}
		
		// AddOwn pattern, as for items.
		UserScoreData newUserScoreData = new UserScoreData();
		newUserScoreData.SetFields( dic );
		
		newUserScoreData.AddOwn();
	}

	//スコアランキングを取得
	public static UserScoreData GetUserScoreData()
	{
		if(_instance._customUserScoreData==null){_instance._customUserScoreData=new UserScoreData();}
		return _instance._customUserScoreData;
	}

	// 貢献度を格納
	private static void SetUserTributeData( Dictionary<string,object> dic )
	{
		if(_instance._customUserTributeData==null){_instance._customUserTributeData=new UserTributeData();}
		// Stored-instance pattern: SetFields fills the existing tribute object in place.
		_instance._customUserTributeData.SetFields( dic );
	}
	
	// 貢献度を取得
	public static UserTributeData GetUserTributeData()
	{
		if(_instance._customUserTributeData==null){_instance._customUserTributeData=new UserTributeData();}
		return _instance._customUserTributeData;
	}

	// イベントを格納
	private static void SetUserEventData( Dictionary<string,object> dic )
	{
		if(_instance._customUserEventData==null){_instance._customUserEventData=new UserEventData();}
		
		// AddOwn pattern, as for items.
		UserEventData newUserEventData = new UserEventData();
		newUserEventData.SetFields( dic );
		
		newUserEventData.AddOwn();
	}
	
	// ユーザーイベントを取得
	public static UserEventData GetUserEventData()
	{
		if(_instance._customUserEventData==null){_instance._customUserEventData=new UserEventData();}
		return _instance._customUserEventData;
	}
	
	// ユーザーアカウントを格納
	private static void SetUserAccountData( Dictionary<string,object> dic )
	{
		// 課金チケットがあるかどうか
		if(dic.ContainsKey("no_purchase") == true)
		{
			// The value is cast to string, so "no_purchase" must hold a string or the cast throws.
			// It is saved under the NOPURCHASE key of PlayerPrefsWrapper rather than in
			// _customUserAccountData.
			PlayerPrefsWrapper.WrapPPrefs.SetString<PlayerPrefsWrapper.EnumCryptography>(PlayerPrefsWrapper.EnumCryptography.NOPURCHASE,(string)dic["no_purchase"]);
		}
		else
		{
			// A response entry without "no_purchase" removes the stored value, so an absent value
			// ends up the same as a deleted one.
			DeleteUserAccountData();
		}
	}
	
	// ユーザーアカウントを取得
	public static string GetUserAccountData()
	{
		bool isDecryption;
		// The out flag reports whether the stored value could be decrypted; the returned string is
		// used only when that flag is true.
		string value = PlayerPrefsWrapper.WrapPPrefs.GetString<PlayerPrefsWrapper.EnumCryptography>(PlayerPrefsWrapper.EnumCryptography.NOPURCHASE, out isDecryption);
		
		// Only a decrypted, non-empty value is returned. For example, a failed decryption, or a
		// decrypted but empty string, deletes both keys and returns string.Empty.
		if(isDecryption == true && string.IsNullOrEmpty(value) == false)
		{
			return value;
		}
		
		DeleteUserAccountData();
		return string.Empty;
	}
	
	// 指定のデータを削除
	public static void DeleteUserAccountData()
	{
		// Both keys are removed together, so a missing value in SetUserAccountData and each
		// failure in GetUserAccountData clear NOPURCHASE and CRYPT alike.
		PlayerPrefsWrapper.WrapPPrefs.DeleteKey<PlayerPrefsWrapper.EnumCryptography>(PlayerPrefsWrapper.EnumCryptography.NOPURCHASE);
		PlayerPrefsWrapper.WrapPPrefs.DeleteKey<PlayerPrefsWrapper.EnumCryptography>(PlayerPrefsWrapper.EnumCryptography.CRYPT);
	}

	// 週間予報を格納
	private static void SetUserWeekryMissionData( Dictionary<string,object> dic )
	{
		if(_instance._customUserWeekryMissionData==null){_instance._customUserWeekryMissionData=new UserWeekryMissionData();}
		// Stored-instance pattern: SetFields fills the existing weekly mission object in place.
		_instance._customUserWeekryMissionData.SetFields( dic );
	}

	// 週間予報の取得
	public static UserWeekryMissionData GetUserWeekryMissionData()
	{
		if(_instance._customUserWeekryMissionData==null){_instance._customUserWeekryMissionData=new UserWeekryMissionData();}
		return _instance._customUserWeekryMissionData;
	}

	// 週間予報報酬を格納
	private static void SetUserWeekryMissionRemunerationData( Dictionary<string,object> dic )
	{
		if(_instance._customUserWeekryMissionRemunerationData==null){_instance._customUserWeekryMissionRemunerationData=new UserWeekryMissionRemunerationData();}
		// Unlike the other AddOwn setters, this one fills the stored instance in place and then
		// calls AddOwn on that same object. GetUserWeekryMissionRemunerationData therefore returns
		// the object that was registered.
		_instance._customUserWeekryMissionRemunerationData.SetFields( dic );
		_instance._customUserWeekryMissionRemunerationData.AddOwn();
	}
	
	// 週間予報報酬の取得
	public static UserWeekryMissionRemunerationData GetUserWeekryMissionRemunerationData()
	{
		if(_instance._customUserWeekryMissionRemunerationData==null){_instance._customUserWeekryMissionRemunerationData=new UserWeekryMissionRemunerationData();}
		return _instance._customUserWeekryMissionRemunerationData;
	}

	// 移行作成の入った時用
	private static void SetUserCreateData( Dictionary<string,object> dic )
	{
		if(_instance._customUserCreateData==null){_instance._customUserCreateData=new UserCreateData();}
		// Stored-instance pattern; both creation codes from SetUserData arrive here.
		_instance._customUserCreateData.SetFields( dic );
	}

	// 移行作成を取得
	public static UserCreateData GetUserCreateData()
	{
		if(_instance._customUserCreateData==null){_instance._customUserCreateData=new UserCreateData();}
		return _instance._customUserCreateData;
	}

	// 移行
	private static void SetUserRestoreData( Dictionary<string,object> dic )
	{
		if(_instance._customUserRestoreData==null){_instance._customUserRestoreData=new UserRestoreData();}
		// Stored-instance pattern: SetFields fills the existing restore object in place.
		_instance._customUserRestoreData.SetFields( dic );
	}
	
	// 移行
	public static UserRestoreData GetUserRestoreData()
	{
		if(_instance._customUserRestoreData==null){_instance._customUserRestoreData=new UserRestoreData();}
		return _instance._customUserRestoreData;
	}

	// サポートページ    // 登録
	private static void SetUserSupportData( Dictionary<string,object> dic )
	{
		if(_instance._customUserSupportData==null){_instance._customUserSupportData=new UserSupportData();}

		// AddOwn pattern. The NEW list is reset by the static UserSupportData.ClearNewList when
		// isClear is true.
		UserSupportData newUserSupportData = new UserSupportData();
		newUserSupportData.SetFields( dic );

		newUserSupportData.AddOwn();
	}
	
	// サポートページ    // 取得
	public static UserSupportData GetUserSupportData()
	{
		if(_instance._customUserSupportData==null){_instance._customUserSupportData=new UserSupportData();}
		return _instance._customUserSupportData;
	}

	// ユーザー基本情報簡易版を格納
	private static void SetUserBasicSimpleData( Dictionary<string,object> dic )
	{
		if(_instance._customUserBasicSimpleData==null){_instance._customUserBasicSimpleData=new UserBasicSimpleData();}
		// Stored-instance pattern: SetFields fills the existing object in place.
		_instance._customUserBasicSimpleData.SetFields( dic );
	}
	
	// ユーザー基本情報簡易版を取得
	public static UserBasicSimpleData GetUserBasicSimpleData()
	{
		if(_instance._customUserBasicSimpleData==null){_instance._customUserBasicSimpleData=new UserBasicSimpleData();}
		return _instance._customUserBasicSimpleData;
	}

	// 通信エラーを格納
	private static void SetUserErrorData( Dictionary<string,object> dic )
	{
		if(_instance._customUserErrorData==null){_instance._customUserErrorData=new UserErrorData();}
		// ClearNewData replaces an existing error object with an empty one. With isClear true,
		// only errors from the current response can be read afterwards.
		_instance._customUserErrorData.SetFields( dic );
	}

	// 通信エラーを取得
	public static UserErrorData GetUserErrorData()
	{
		if(_instance._customUserErrorData==null){_instance._customUserErrorData=new UserErrorData();}
		return _instance._customUserErrorData;
	}








	/// <summary>
	/// Debug entry point that logs the JSON-target properties of the status data; the list returned
	/// by getDataToJson is not used here.
	/// </summary>
	public static void ToJsonStringTest(){

		_instance.getDataToJson();
	}


	private IList getDataToJson(){
		IList list = new List<Object>();

		// Only the stored status field is inspected, read directly without going through
		// GetUserStatusData.
		Dictionary<string,object> dic = getJsonTarget( typeof(UserStatusData) , _customUserStatusData );


		// Each collected pair is written to the log as its property name followed by its current
		// value.
		foreach(KeyValuePair<string,Object> obj in dic ){
			UnityEngine.Debug.Log("___ key="+obj.Key + "  " + obj.Value );
		}



		return list;
	}


	// リフレクションでJsonを排出するかどうか
	private Dictionary<string,object> getJsonTarget( Type t , BaseData data ){
		// Every public property of t is read once for the log line, whether or not it carries the
		// attribute. Only properties marked with JsonTargetAttribute are added, keyed by property
		// name; a marked property named Uid becomes the key "Uid" holding its current value.
		Dictionary<string,object> dic = new Dictionary<string,object>();

		// 指定クラスのプロパティ一覧を取得
		PropertyInfo[] propertys = t.GetProperties();

		foreach( PropertyInfo p in propertys ){

			UnityEngine.Debug.Log("+++=" + p.Name + "  " + p.GetValue(data,null) );


			// アトリビュートを検索
			Attribute[] attributes = Attribute.GetCustomAttributes(t.GetProperty( p.Name ) , typeof(JsonTargetAttribute) );

			foreach( Attribute a in attributes ){
				JsonTargetAttribute json = a as JsonTargetAttribute;

				// The attribute's TargetLevel is only logged; it does not change whether the
				// property is added.
				if(json!=null){	// アトリビュートが見つかったとき、Jsonの生成対象になれる
					Type type = p.GetType();
					UnityEngine.Debug.Log("\ttarget targetLevel: "+json.TargetLevel +"  " + type);

					dic.Add( p.Name , p.GetValue(data,null) );
				}

			}


		}



		return dic;
	}


	//===============================================
	// 確認用off関数
	//===============================================


	public static void PrintUserStatusData(){
		// Logs the field without creating it, unlike GetUserStatusData. A null field concatenates
		// as an empty string, and the detail lines below are then skipped.
		UnityEngine.Debug.Log("_customUserStatusData="+_instance._customUserStatusData);

		if(_instance._customUserStatusData!=null){
			UnityEngine.Debug.Log("  type="+_instance._customUserStatusData.Type);
			UnityEngine.Debug.Log("  uid="+_instance._customUserStatusData.Uid);
			UnityEngine.Debug.Log("  uname="+_instance._customUserStatusData.Uname);
			UnityEngine.Debug.Log("  update_date="+_instance._customUserStatusData.UpdateDate);

		}
	}

}
