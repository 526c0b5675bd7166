/*
 * Holds a user identifier and an older identifier used when moving an account, each with a public
 * read-write property.
 */
using UnityEngine;

public class UserCreateData : BaseData
{
	#region Serialize data
	/** ユーザー識別子 */
	[SerializeField] protected string		uid;
	
	/** 古いユーザー識別子(移行時に使用) */
	[SerializeField] protected string		old_uid;
	
	#endregion

	public string Uid { get{ return this.uid; } set{ this.uid = value; } }
	public string OldUid { get{ return this.old_uid; } set{ this.old_uid = value; } }
}
