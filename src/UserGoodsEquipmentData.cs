/*
 * Stores the user's goods equipment entries in a static dictionary keyed by unit goods id and
 * shared by every instance. Add, reached through AddOwn, ignores null and otherwise stores or
 * replaces the entry for its id. ClearList empties the dictionary, and destroy sets it to null,
 * after which the next constructor call builds a new one.
 */
using System.Collections.Generic;
using ServerDataUtility;

using UnityEngine;

public class UserGoodsEquipmentData : BaseEquipData
{
	#region Serialize data

	/** unit_goods ID */
	[SerializeField] short id_unit_goods ;
	
	/** cid_or_cidcommon */
	[SerializeField] short cid_add_parameter;
	
	/** 加算値 */
	[SerializeField] int value_add_parameter ;
	public short	IdUnitGoods
	{
		get{ return this.id_unit_goods; }
		private set{ this.id_unit_goods = value; }
	}
	public short	CidAddParameter
	{
		get{ return this.cid_add_parameter; }
		private set{ this.cid_add_parameter = value; }
	}
	public int		ValueAddParameter
	{
		get{ return this.value_add_parameter; }
		private set{ this.value_add_parameter = value; }
	}
	#endregion

	#region Local data
	private static Dictionary<short, UserGoodsEquipmentData> _lstUserGoodsEquipmentData = null;
	#endregion

	/// <summary>コンストラクタ
	/// </summary>
	public UserGoodsEquipmentData()
	{
		if( _lstUserGoodsEquipmentData == null ){
			_lstUserGoodsEquipmentData = new Dictionary<short, UserGoodsEquipmentData>();
		}
	}
	#region Destruction
	/// デストラクタ
	~UserGoodsEquipmentData()
	{
	}
	/// <summary>全破棄
	/// </summary>
	public void destroy()
	{
		ClearList();

		_lstUserGoodsEquipmentData = null;
	}
	#endregion
	#region Data update
	public override void AddOwn()
	{
		Add( this );
	}
	/// <summary>データ登録
	/// </summary>
	public static void Add(UserGoodsEquipmentData data)
	{
		if(data == null){
			return;
		}
		// Any id is accepted because no range check is made, and an entry with the same id is
		// overwritten.
		_lstUserGoodsEquipmentData [ data.id_unit_goods ] = data;
	}
	
	
	/// リストクリア
	public static void ClearList()
	{
		if(_lstUserGoodsEquipmentData != null){
			_lstUserGoodsEquipmentData.Clear();
		}
	}
	
	public override void Clear()
	{
		ClearList();
	}
	#endregion
	#region ユーザーデータ参照

	/// リスト取得
	public Dictionary<short, UserGoodsEquipmentData> GetList()
	{
		return _lstUserGoodsEquipmentData;
	}

	/// グッズを取得
	public UserGoodsEquipmentData GetUnit(int unit = 1)
	{
		// A goods id that is not stored makes the indexer throw KeyNotFoundException; without an
		// argument, id 1 is requested.
		return _lstUserGoodsEquipmentData [(short)unit];
	}
	#endregion
}
