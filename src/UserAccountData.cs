/*
 * Holds a user's account record: a user ID and a no-purchase flag string, filled by SetField from
 * matching keys and read-only to other classes.
 */
using UnityEngine;
using MiniJSON;


/// <summary>ユーザーアカウント情報</summary>
public class UserAccountData : BaseData
{
	#region データメンバ			

	/// <summary>ユーザーID.</summary>
	[SerializeField]
	private string uid = null;

	/// <summary>未購入者フラグ.</summary>
	[SerializeField]
	private string no_purchase = null;

	#endregion

	/// <summary>ユーザーIDプロパティ.</summary>
	public string Uid
	{
		get { return this.uid;}
		private set { this.uid = value;}
	}

	/// <summary>未購入者フラグプロパティ.</summary>
	public string NoPurchase
	{
		get { return this.no_purchase;}
		private set { this.no_purchase = value;}
	}
}
