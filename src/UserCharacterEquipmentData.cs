/*
 * Keeps the user's costume-unit equipment in a static two-level map from unit id to character id
 * to entry, and every instance shares it. The first constructor call builds the map with an empty
 * inner dictionary for each unit from 1 to COSTUME_UNIT_NUM. Add, reached through AddOwn,
 * range-checks the ids, resolves master data and stores the entry. Lookups read straight from that
 * map, and the unit-wide attribute summary is recomputed from it on every call. destroy drops the
 * map, so a constructor must run again before Add can be used.
 */
using System.Collections.Generic;

using UnityEngine;
using ServerDataUtility;

public class UserCharacterEquipmentData : BaseEquipData
{
	#region Serialize data

	/** unit_costume ID */
	[SerializeField] short id_unit_costume;
	
	/* Cid */
	[SerializeField] short cid;
	
	/* 属性ID */
	[SerializeField] short type_item;
	
	/* 属性値 */
	[SerializeField] long type_item_value;
	
	/* unit名 */
	[SerializeField] string unit_name;
	
	/* ユニットマスターデータ */
	[SerializeField] MasterCharacterData			master_charactor;
	
	/* 属性マスターデータ */
	[SerializeField] MasterMusicAttributeData		master_music_attribute;
	
	/** 現在選択しているUnitID **/
	[SerializeField] int select_unit_id;

	/** 現在選択しているUnit **/
	[SerializeField] Dictionary<short, UserCharacterEquipmentData> select_unit;
	public short	IdUnitCostume
	{
		get{ return this.id_unit_costume; }
		private set{ this.id_unit_costume = value; }
	}
	public short	Cid
	{
		get{ return this.cid; }
		private set{ this.cid = value; }
	}
	public short	TypeItem
	{
		get{ return this.type_item; }
		private set{ this.type_item = value; }
	}
	public long		TypeItemValue
	{
		get{ return this.type_item_value; }
		private set{ this.type_item_value = value; }
	}
	public string	UnitName
	{
		get{ return this.unit_name; }
		private set{ this.unit_name = value; }
	}
	public int SelectUnitId 
	{
		get { return this.select_unit_id; }
		set{ this.select_unit_id = value; }
	}
	#endregion
	#region Local data
	/// <summary>
	/// Outer keys are unit ids 1..COSTUME_UNIT_NUM and inner keys are character ids; being static,
	/// all instances read and write the same data.
	/// </summary>
	private static Dictionary<short, Dictionary<short, UserCharacterEquipmentData>> _lstUserCharacterEquipmentData = null;
	#endregion

	/// <summary>コンストラクタ
	/// </summary>
	public UserCharacterEquipmentData()
	{
		if( _lstUserCharacterEquipmentData == null ){
			_lstUserCharacterEquipmentData = new Dictionary<short, Dictionary<short, UserCharacterEquipmentData>>();
			// Creating every inner dictionary up front lets Add assign by index without checking
			// whether the unit exists.
			for( int unitId = 1; unitId < ContentData.COSTUME_UNIT_NUM + 1; unitId++ ){
				_lstUserCharacterEquipmentData[ (short)unitId ] = new Dictionary<short, UserCharacterEquipmentData>();
			}
		}
	}

	#region Destruction
	/// デストラクタ
	~UserCharacterEquipmentData()
	{
	}
	/// <summary>全破棄
	/// </summary>
	public void destroy()
	{
		ClearList();

		// ClearList runs first so the entries leave the inner dictionaries; setting the map to
		// null makes the next constructor call rebuild it in full.
		_lstUserCharacterEquipmentData = null;
	}
	#endregion
	#region Data update
	public override void AddOwn()
	{
		Add( this );
	}
	/// <summary>データ登録
	/// </summary>
	public static void Add(UserCharacterEquipmentData data)
	{
		if(data == null){
			return;
		}

		// Entries with a unit id outside 1..COSTUME_UNIT_NUM or a character id outside
		// 1..MAIN_CHARACTOR_NUM are dropped without notice; a later entry with the same pair
		// replaces the earlier one.
		short idx1	= data.id_unit_costume;
		if(idx1 < 1 || ContentData.COSTUME_UNIT_NUM < idx1){
			return;
		}

		short idx2	= data.cid;
		if(idx2 < 1 || ContentData.MAIN_CHARACTOR_NUM < idx2){
			return;
		}
		
		// Master data is resolved from cid and type_item before storing, so every stored entry
		// carries it.
		data.SetMaster();
		_lstUserCharacterEquipmentData[ data.id_unit_costume ][ data.cid ] = data;
	}
	
	
	/// リストクリア
	public static void ClearList()
	{
		if(_lstUserCharacterEquipmentData != null){
			foreach(Dictionary< short, UserCharacterEquipmentData > unit in _lstUserCharacterEquipmentData.Values)
			{
				// Only the inner dictionaries are emptied and the unit keys stay, so Add still
				// works after a clear.
				unit.Clear();
			}
		}
	}
	
	public override void Clear()
	{
		ClearList();
	}
	#endregion
	#region ユーザーデータ参照
	
	/// リスト取得
	public Dictionary<short, Dictionary<short, UserCharacterEquipmentData>> GetList()
	{
		return _lstUserCharacterEquipmentData;
	}

	/// ユニットを取得
	public Dictionary<short, UserCharacterEquipmentData> GetUnit(int unitId = 0)
	{
		// Only the unit ids the constructor created (1..COSTUME_UNIT_NUM) are keys, so any other
		// id makes the indexer throw KeyNotFoundException.
		return _lstUserCharacterEquipmentData[(short)unitId];
	}

	/// キャラクターを取得
	public UserCharacterEquipmentData GetChara(int id_unit, int cid)
	{
		// Unlike GetUnit, a missing unit or character id returns null here instead of throwing.
		if(!_lstUserCharacterEquipmentData.ContainsKey((short)id_unit)){
			return null;
		}
		if(!_lstUserCharacterEquipmentData[(short)id_unit].ContainsKey((short)cid)){
			return null;
		}
		return _lstUserCharacterEquipmentData[(short)id_unit][(short)cid];
	}
	

	/// <summary>
	/// Sums TypeItemValue per attribute across the unit's characters and picks the attribute with
	/// the largest sum. On a tie it prefers the selected character's attribute, and otherwise the
	/// smaller id, unless the current pick is already the selected one. Example: totals {3:50,
	/// 1:50, 2:20} with selected attribute 1 give attribute 1 and value 120. An empty unit gives
	/// attribute 0 and value 0.
	/// </summary>
	private UserCharacterEquipmentData setUnitItemValue(int unitId)
	{
		Dictionary<short, UserCharacterEquipmentData> chara = _lstUserCharacterEquipmentData[(short)unitId];

		Dictionary<short, long> type_item = new Dictionary<short, long>();
		foreach( UserCharacterEquipmentData sel in chara.Values )
		{
			if( !type_item.ContainsKey( sel.type_item ) ){
				type_item[ sel.type_item ] = 0;
			}
			type_item[ sel.type_item ] += sel.TypeItemValue;
		}
		short type_item_id	= 0;
		long sum			= 0;
		long total_sum		= 0;
		foreach( short key in type_item.Keys )
		{
			if( type_item[ key ] > sum ){
				type_item_id	= key;
				sum				= type_item[ key ];
			}else if( type_item[ key ] == sum ){
				// The tie rule reads the selected character's attribute from the shared equipment
				// data, so that character needs an entry in this unit whenever two totals are
				// equal.
				short main_type_item_id	= DataManager.GetCharacterEquipmentData().GetChara( unitId, DataManager.GetUserStatusData().SelectCid ).TypeItem;
				if( key == main_type_item_id ){
					type_item_id	= key;
				}else if( type_item_id != main_type_item_id && key < type_item_id ){
					type_item_id	= key;
				}
			}
			// Every attribute's total is added, so the returned value covers the whole unit rather
			// than only the winning attribute.
			total_sum	+= type_item[ key ];
		}
		
		// A fresh instance that is never passed to Add carries the result; its constructor leaves
		// the shared map alone because the map already exists.
		return new UserCharacterEquipmentData(){type_item=type_item_id, type_item_value=total_sum};
	}
	
	
	public string GetUnitName(int unitId)
	{
		return "Unit"+unitId;
	}
	public string GetUnitNameString(int unitId)
	{
		string result	= string.Empty;
		// The unit's name comes from its character 1, and an empty string is returned when that
		// character is not stored.
		UserCharacterEquipmentData charData	= GetChara( unitId, 1 );
		if( charData != null ){
			result	= charData.UnitName;
		}
		return result;
	}
	public string GetNameImage(int unitId, bool isSelect = true)
	{
		// For unit 2 this yields "Unit2_on" when selected and "Unit2" otherwise.
		string name = "Unit"+unitId;
		if(isSelect){
			name += "_on";
		}
		return name;
	}
	public MasterMusicAttributeData GetUnitItemType(int unitId)
	{
		// Each call recomputes the summary from the current contents of the map.
		UserCharacterEquipmentData unit = setUnitItemValue(unitId);
		return new MasterMusicAttributeData(unit.TypeItem);
	}
	public long GetUnitItemValue(int unitId)
	{
		UserCharacterEquipmentData unit = setUnitItemValue(unitId);
		return unit.TypeItemValue;
	}
	
	
	public MasterCharacterData				MasterCharactor
	{
		get{ return this.master_charactor; }
	}
	public MasterMusicAttributeData			MasterMusicAttributeData
	{
		get{ return this.master_music_attribute; }
	}
	/// <summary>
	/// Add calls this before storing; it has to run again whenever cid or type_item change, or the
	/// master objects will no longer match.
	/// </summary>
	public void SetMaster()
	{
		this.master_charactor		= new MasterCharacterData( cid );
		this.master_music_attribute = new MasterMusicAttributeData( type_item );
	}
	
	public Dictionary<short, UserCharacterEquipmentData> SelectUnit
	{
		// A selection of zero or below falls back to a one-character tutorial set instead of
		// reading the map.
		get{ return ( select_unit_id > 0 ) ? GetUnit( select_unit_id ) : TutorialEquipData(); }
	}
	public Dictionary<short, UserCharacterEquipmentData> TutorialEquipData()
	{
		// Built anew on each call and never passed to Add, so the shared map is left untouched.
		Dictionary<short, UserCharacterEquipmentData> tutorialEquipData	= new Dictionary<short, UserCharacterEquipmentData>();

		UserCharacterEquipmentData data	= new UserCharacterEquipmentData();
		data.id_unit_costume	= 1;
		data.cid				= 1;
		data.id_parts_0			= -1;
		data.id_parts_1			= -1;
		data.id_parts_2			= -1;
		data.id_parts_3			= -1;
		tutorialEquipData[data.cid]	= data;
		
		return tutorialEquipData;
	}

	#endregion
}
