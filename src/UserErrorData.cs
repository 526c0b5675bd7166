/*
 * Holds an error report made up of an API number, an error code and a message, filled by
 * serialization and read-only from outside because every setter is private.
 */
using UnityEngine;

public class UserErrorData : BaseData
{
	#region Serialize data

	/* Api名 */
	[SerializeField] int api;
	
	/* エラーコード */
	[SerializeField] int error_code;
	
	/* 文字列 */
	[SerializeField] string error_str;
	public int	Api
	{
		get{ return this.api; }
		private set{ this.api = value; }
	}
	public int	ErrorCode
	{
		get{ return this.error_code; }
		private set{ this.error_code = value; }
	}
	public string	ErrorStr
	{
		get{ return this.error_str; }
		private set{ this.error_str = value; }
	}
	#endregion
}
