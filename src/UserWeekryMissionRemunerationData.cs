/*
 * Holds the weekly challenge reward items in a static list shared by all instances and opens the
 * reward dialog for them. Add appends entries with no de-duplication, and IsExistLogin reports
 * whether any are waiting. The dialog's callback empties the list before running the caller's
 * action. The first constructor call creates the list and destroy sets it to null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ユーザ：ウィークリー報酬
/// </summary>
public class UserWeekryMissionRemunerationData : BaseData 
{
	#region フィールド
	[SerializeField] private short cid;	// キャラクターID
	[SerializeField] private short pid;	// ポジションID
	[SerializeField] private int id_item;
	[SerializeField] private int num;
	[SerializeField] private int no_class;
	private const string PREFAB_LOGINBONUS = "Prefabs/Login/WMLoginBonus";
	
	/// <summary>報酬情報一覧リスト</summary>
	private static List<UserWeekryMissionRemunerationData> _listWeekryMissionRemunerationData = null;
	#endregion

	/// <summary>
	/// デストラクタ
	/// </summary>
	~UserWeekryMissionRemunerationData () {}
	/// <summary>
	/// 明示的に破棄する
	/// </summary>
	public void destroy ()
	{
		ClearList();
		_listWeekryMissionRemunerationData = null;
	}
	
	#region プロパティ
	/// <summary>キャラクターID</summary>
	public short Cid
	{
		get { return cid; }
		private set { cid = value; }
	}
	/// <summary>ポジションID</summary>
	public short Pid
	{
		get { return pid; }
		private set { pid = value; }
	}
	/// <summary>アイテムID</summary>
	public int IdItem
	{
		get { return id_item; }
		private set { id_item = value; }
	}
	/// <summary>アイテム数</summary>
	public int Num
	{
		get { return num; }
		private set { num = value; }
	}
	/// <summary>NoClass</summary>
	public int NoClass
	{
		get { return no_class; }
		private set { no_class = value; }
	}
	#endregion
	#region public
	/// <summary>
	/// コンストラクター
	/// </summary>
	public UserWeekryMissionRemunerationData ()
	{
		if(_listWeekryMissionRemunerationData == null)	_listWeekryMissionRemunerationData = new List<UserWeekryMissionRemunerationData>();
	}
	/// <summary>
	/// リストクリア
	/// </summary>
	public static void ClearList ()
	{
		if(_listWeekryMissionRemunerationData != null)	_listWeekryMissionRemunerationData.Clear ();
	}
	/// <summary>
	/// クラス名取得
	/// </summary>
	public string GetClassName()
	{
		MasterWeeklyChallengeClassData master = new MasterWeeklyChallengeClassData(NoClass);
		return master.ClassName;
	}

	/// <summary>ログインボーナスがあるか</summary>
	public bool IsExistLogin
	{
		// False both when the list is empty and after destroy has set it to null.
		get { return (_listWeekryMissionRemunerationData != null && _listWeekryMissionRemunerationData.Count > 0); }
	}

	/// <summary>
	/// インスタンスをリストに格納
	/// </summary>
	public override void AddOwn ()
	{
		Add (this);
	}
	/// <summary>
	/// インスタンスをリストに格納
	/// </summary>
	public static void Add (UserWeekryMissionRemunerationData data)
	{
		// Appends without checking for an equal item, so the same reward added twice appears
		// twice; it needs the list created by a constructor since the last destroy.
		_listWeekryMissionRemunerationData.Add (data);
	}
	/// <summary>
	/// ボーナス画面表示
	/// </summary>
	public static void OpenWMBonus(Transform tran, Action act)
	{
		WMLoginBonus dialog = DialogUtil.OpenDialog<WMLoginBonus>(PREFAB_LOGINBONUS, false);
		// The list is cleared only when the dialog calls back, so the rewards stay readable while
		// it is open; act may be null.
		dialog.SetCallBack(() => {
			ClearList();
			if(act != null)		act();
		});
	}


	/// <summary>
	/// アイテム画像
	/// </summary>
	public string IconImage
	{
		get
		{
			ContentData.EnumItemDataType type = DataUtility.GetItemDataType(cid, pid, id_item);
			// Only smile heart, crystal and stamina items get an icon name, built from the numeric
			// type value; any other type gives an empty string.
			if(type == ContentData.EnumItemDataType.TypeItemSmileHeart ||
				type == ContentData.EnumItemDataType.TypeItemCrystal ||
				type == ContentData.EnumItemDataType.TypeItemStamina)
			{
				return "BonusIcon" + (int)type;
			}
			return string.Empty;
		}
	}
	#endregion
}
