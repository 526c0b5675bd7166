/*
 * Carries a user's restore code and the time it was registered, and formats that time for display.
 */
using UnityEngine;

/// <summary>
/// お引越し登録
/// </summary>
public class UserRestoreData : BaseData 
{
	#region フィールド
	[SerializeField] private string uid;
	[SerializeField] private string restore_code;
	[SerializeField] private long restore_code_date;
	#endregion

	#region プロパティ
	/// <summary>ユーザID</summary>
	public string Uid
	{
		get { return uid; }
		private set { uid = value; }
	}
	/// <summary>復元コード</summary>
	public string RestoreCode
	{
		get { return restore_code; }
		private set { restore_code = value; }
	}
	/// <summary>復元コード登録日時</summary>
	public long RestoreCodeDate
	{
		get { return restore_code_date; }
		private set { restore_code_date = value; }
	}

	public string DispRestoreDate
	{
		get
		{
			// Formats the stored registration time with DateUtility's J_MDHM format, while
			// RestoreCodeDate still returns the raw value.
			return DateUtility.GetStringTimeFromLong(restore_code_date, DateUtility.DATE_FORMAT_TYPE.J_MDHM);
		}
	}
	#endregion
}
