/*
 * Holds a user's invitation code, filled by SetField from the "inviting_code" key and read-only to
 * other classes.
 */
using UnityEngine;
using MiniJSON;

///<summary>ユーザー基本データの表示データ</summary>
public class UserBasicSimpleData : BaseData
{
	#region データメンバ			

	/// <summary>招待コード.</summary>
	[SerializeField]
	private string inviting_code = null;

	#endregion

	/// <summary>招待コードプロパティ.</summary>
	public string InvitingCode
	{
		get { return this.inviting_code;}
		private set { this.inviting_code = value;}
	}
}
