/*
 * Chains the login-time popups: the login bonus dialog if one is pending, then the weekly mission
 * reward, then the caller's action. Each later step is handed to the earlier dialog's callback, so
 * it waits on that callback. With nothing pending, the action runs at once. Also creates tip
 * labels.
 */
using UnityEngine;
using System;

/// <summary>
/// ログイン系ユーティリティ。
/// </summary>
public class LoginUtility {

	private const string PREFAB_LOGINBONUS = "Prefabs/Login/LoginBonus";
	private const string PREFAB_TIPS = "Prefabs/Title/TipsLabel";
	
	/// <summary>
	/// ログインボーナスを開く。
	/// </summary>
	public static void OpenLoginBonus( Transform tran, Action act ){
		LoginBonus bonus = DialogUtil.OpenDialog<LoginBonus>( PREFAB_LOGINBONUS, false );
		// The bonus list is cleared when the dialog's callback fires, before the continuation
		// runs.
		bonus.SetCallBack( () =>{
			UserLoginBonusData.ClearList();
			if( act != null ){
				act();
			}
		}
		);
	}

	/// <summary>
	/// ログインボーナスを開く。
	/// もらえるものがあるかチェックし、あればログインボーナスを開く
	/// </summary>
	/// <param name="tran">Tran.</param>
	/// <param name="act">Act.</param>
	public static void CheckAndOpenLoginBonus( Transform tran, Action act = null ){
		if( DataManager.GetUserLoginBonusData().IsExistLogin ){
			OpenLoginBonus( tran, ()=>{
				CheckAndOpenWMLoginBonus( tran, act );
			});
		}else{
			CheckAndOpenWMLoginBonus( tran, act );
		}
	}

	/// <summary>
	/// ログインボーナスを開く。
	/// もらえるものがあるかチェックし、あればログインボーナスを開く
	/// </summary>
	/// <param name="tran">Tran.</param>
	/// <param name="act">Act.</param>
	public static void CheckAndOpenWMLoginBonus( Transform tran, Action act = null ){
		if( DataManager.GetUserWeekryMissionRemunerationData().IsExistLogin ){
			UserWeekryMissionRemunerationData.OpenWMBonus( tran, act );
		}else if( act != null ){
			act();
		}
	}

	/// <summary>
	/// Tipsを生成する
	/// </summary>
	/// <returns>The tips.</returns>
	public static TipsLabel CreateTips( Transform tran ){
		// Unlike the item helpers, this creates a new label on every call.
		GameObject objNewTips = UnityEngine.Object.Instantiate( Resources.Load( PREFAB_TIPS ) ) as GameObject;
		objNewTips.transform.parent = tran;
		objNewTips.transform.localScale = Vector3.one;
		objNewTips.transform.localPosition = Vector3.zero;
		return objNewTips.transform.GetComponent<TipsLabel>();
	}
}
