/*
 * Keeps the player's owned costumes and goods in two static lists shared by every instance, so any
 * instance works on the same collection. Records enter through Add, which builds their master data
 * with SetMaster. The main list feeds the lookup, count and equip queries. The second list gathers
 * everything added since its last clear and feeds GetNewList, GetLiveCostume and GetLiveGoods. The
 * sort position is per instance: SortNext advances it, DoSort reorders the shared main list by it
 * and SortImage names its label image, while the tutorial methods save generated ids in player
 * prefs so later calls rebuild the same items.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ユーザ衣装データ
/// </summary>
public class UserItemData : BaseData
{
		
	// 衣装データ
	[SerializeField]
	private string uid;							// UID
	/// <summary>
	/// Unique number of the owned record; Add uses it to replace an earlier copy, and GetItem and
	/// IsEquip match on it.
	/// </summary>
	[SerializeField]
	private int item_get_number;				// 取得ユニークID
	[SerializeField]
	private short cid;							// charaid
	[SerializeField]
	private short pid;							// partsid
	[SerializeField]
	private int id_item;						// itemid
	/// <summary>
	/// Besides 0 and 2, a status of 3 keeps the record out of the main list in Add; IsNew,
	/// IsFavorite, IntFavorite and StatusImage read only 0 and 2.
	/// </summary>
	[SerializeField]
	private short flag_status;					// アイテムのステータス 0:new 2:お気に入り
	[SerializeField]
	private int level_costume;					// レベル
	[SerializeField]
	private int experience_point_costume;		// 経験値
	[SerializeField]
	private MasterCostumeData master_costume;
	[SerializeField]
	private MasterGoodsData master_goods;
	[SerializeField]
	private MasterCharacterData master_character;
	[SerializeField]
	protected MasterLevelPatternData master_level_pattern;
	/// <summary>
	/// Positions in ContentData.SortOrderCostume, SortOrderGoods and SortOrderGradeUp; SortNext
	/// wraps them back to 0 at the array length and DoSort and SortImage index with them, so they
	/// belong to each instance while the sorted list is shared.
	/// </summary>
	[SerializeField]
	private int sort_index_costume;
	[SerializeField]
	private int sort_index_goods;
	[SerializeField]
	private int sort_index_gradeup;

	/** 静的変数（ユーザ衣装データ一覧） */
	protected static List<UserItemData> _lstItemData = null;

	/** 静的変数（ユーザ衣装データ一覧） */
	protected static List<UserItemData> _lstItemNewData = null;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public UserItemData() : base()
	{
		// Only the first construction, or the first one after destroy nulls the lists, creates
		// them; later instances reuse the same static lists, which Add and the lookup methods need
		// to exist.
		if (_lstItemData == null)
		{
			_lstItemData = new List<UserItemData>();
		}
		if (_lstItemNewData == null)
		{
			_lstItemNewData = new List<UserItemData>();
		}
	}

	public string Uid
	{
		get { return uid; }
		private set { this.uid = value; }
	}

	public int ItemGetNumber
	{
		get { return item_get_number; }
		private set { this.item_get_number = value; }
	}

	public short Cid
	{
		get { return cid; }
		private set { this.cid = value; }
	}

	public short Pid
	{
		get { return pid; }
		private set { this.pid = value; }
	}

	public int IdItem
	{
		get { return id_item; }
		private set { this.id_item = value; }
	}

	public short FlagStatus
	{
		get { return flag_status; }
		private set { this.flag_status = value; }
	}

	public int LevelCostume
	{
		get { return level_costume; }
		private set { this.level_costume = value; }
	}

	public int ExperiencePointCostume
	{
		get { return experience_point_costume; }
		private set { this.experience_point_costume = value; }
	}

	/// <summary>
	/// デストラクタ
	/// </summary>
	~UserItemData()
	{
	}

	/// <summary>
	/// 破棄処理
	/// </summary>
	public void destroy()
	{
		// Clears the shared lists before dropping them, so every instance loses the data, not only
		// this one; a new UserItemData must be constructed before Add works again.
		ClearList();

		_lstItemData = null;
		_lstItemNewData = null;
	}
	
	public override void AddOwn()
	{
		Add(this);
	}
	
	public static void Add(UserItemData data)
	{
		// A record with the same ItemGetNumber is removed first, so re-adding a number replaces
		// the old entry instead of duplicating it.
		UserItemData c = _lstItemData.Find(delegate(UserItemData obj) { return obj.ItemGetNumber == data.item_get_number; });
		if (c != null)
		{
			_lstItemData.Remove(c);
		}
		data.SetMaster();
		// The removal above still runs for status 3, so number 42 stored with status 0 and sent
		// again with status 3 disappears from the main list.
		if (data.flag_status != 3)
		{
			_lstItemData.Add(data);
		}

		// The new list takes every call, including status 3 and repeated numbers, until
		// ClearNewList or ClearList empties it.
		_lstItemNewData.Add(data);
	}
	
	public static void ClearList()
	{
		if(_lstItemData != null)
		{
			_lstItemData.Clear();
		}
		ClearNewList();
	}
	
	public static void ClearNewList()
	{
		if(_lstItemNewData != null)
		{
			_lstItemNewData.Clear();
		}
	}
	
	public override void Clear()
	{
		ClearList();
	}
	
	/// <summary>
	/// Advances only the index of the given kind; with a three-entry order array the index goes 0,
	/// 1, 2, then back to 0.
	/// </summary>
	public void SortNext(ContentData.SortOrderKind kind)
	{
		switch (kind) 
		{
		case ContentData.SortOrderKind.COSTUME:
			this.sort_index_costume++;
			if (this.sort_index_costume >= ContentData.SortOrderCostume.Length) {
				this.sort_index_costume = 0;
			}
			break;
		case ContentData.SortOrderKind.GOODS:
			this.sort_index_goods++;
			if (this.sort_index_goods >= ContentData.SortOrderGoods.Length) {
				this.sort_index_goods = 0;
			}
			break;
		case ContentData.SortOrderKind.GRADEUP:
			this.sort_index_gradeup++;
			if (this.sort_index_gradeup >= ContentData.SortOrderGradeUp.Length) {
				this.sort_index_gradeup = 0;
			}
			break;
		}
	}
	
	/// <summary>
	/// Each chain calls OrderBy or OrderByDescending again instead of ThenBy; since these sorts are
	/// stable, the last key applied decides the order and earlier keys only break ties. The result
	/// replaces the shared list, so every instance sees the new order.
	/// </summary>
	public void DoSort(ContentData.SortOrderKind kind)
	{
		if (_lstItemData == null) return;

		ContentData.SortOrder sortOrder = ContentData.SortOrder.GET_DATE;

		switch (kind) 
		{
		case ContentData.SortOrderKind.COSTUME:
			sortOrder = ContentData.SortOrderCostume [this.sort_index_costume];
			if (sortOrder == ContentData.SortOrder.FAVORITE) {
				// For FAVORITE this gives favorites first, then lower NoMusicAttribute, then
				// higher ValueParameter, then higher ItemGetNumber.
				_lstItemData = _lstItemData.OrderByDescending (d => d.ItemGetNumber).OrderByDescending (d => d.GetItemBase ().ValueParameter).OrderBy (d => d.GetItemBase ().NoMusicAttribute).OrderByDescending (d => d.IntFavorite ()).Select (d => d).ToList ();
			} else if (sortOrder == ContentData.SortOrder.ATTRIBUTE) {
				_lstItemData = _lstItemData.OrderByDescending (d => d.ItemGetNumber).OrderByDescending (d => d.GetItemBase ().ValueParameter).OrderBy (d => d.GetItemBase ().NoMusicAttribute).Select (d => d).ToList ();
			} else if (sortOrder == ContentData.SortOrder.STATUS) {
				// For STATUS the two master keys swap roles: higher ValueParameter leads and
				// NoMusicAttribute breaks ties.
				_lstItemData = _lstItemData.OrderByDescending (d => d.ItemGetNumber).OrderBy (d => d.GetItemBase ().NoMusicAttribute).OrderByDescending (d => d.GetItemBase ().ValueParameter).Select (d => d).ToList ();
			} else {
				// Any other order, such as the GET_DATE default, sorts by ItemGetNumber only,
				// highest first.
				_lstItemData = _lstItemData.OrderByDescending (d => d.ItemGetNumber).Select (d => d).ToList ();
			}
			break;
		case ContentData.SortOrderKind.GOODS:
			sortOrder = ContentData.SortOrderGoods [this.sort_index_goods];
			if (sortOrder == ContentData.SortOrder.FAVORITE) {
				_lstItemData = _lstItemData.OrderByDescending (d => d.ItemGetNumber).OrderByDescending (d => d.GetItemBase ().Rare).OrderBy (d => d.Cid).OrderByDescending (d => d.IntFavorite ()).Select (d => d).ToList ();
			} else if (sortOrder == ContentData.SortOrder.CHARACTOR) {
				_lstItemData = _lstItemData.OrderByDescending (d => d.ItemGetNumber).OrderByDescending (d => d.GetItemBase ().Rare).OrderBy (d => d.Cid).Select (d => d).ToList ();
			} else if (sortOrder == ContentData.SortOrder.STATUS) {
				_lstItemData = _lstItemData.OrderByDescending (d => d.ItemGetNumber).OrderBy (d => d.Cid).OrderByDescending (d => d.GetItemBase ().Rare).Select (d => d).ToList ();
			} else {
				_lstItemData = _lstItemData.OrderByDescending (d => d.ItemGetNumber).Select (d => d).ToList ();
			}
			break;
		case ContentData.SortOrderKind.GRADEUP:
			sortOrder = ContentData.SortOrderGradeUp[this.sort_index_gradeup];
			if (sortOrder == ContentData.SortOrder.PARTS) {
				// For PARTS the result is Pid ascending, then Cid, then higher Rare, then higher
				// ItemGetNumber; the CHARACTOR branch below swaps Pid and Cid.
				_lstItemData = _lstItemData.OrderByDescending (d => d.ItemGetNumber).OrderByDescending (d => d.GetItemBase ().Rare).OrderBy (d => d.Cid).OrderBy (d => d.Pid).Select (d => d).ToList ();
			} else if (sortOrder == ContentData.SortOrder.CHARACTOR) {
				_lstItemData = _lstItemData.OrderByDescending (d => d.ItemGetNumber).OrderByDescending (d => d.GetItemBase ().Rare).OrderBy (d => d.Pid).OrderBy (d => d.Cid).Select (d => d).ToList ();
			} else if (sortOrder == ContentData.SortOrder.STATUS) {
				_lstItemData = _lstItemData.OrderByDescending (d => d.ItemGetNumber).OrderBy (d => d.Cid).OrderBy (d => d.Pid).OrderByDescending (d => d.GetItemBase ().Rare).Select (d => d).ToList ();
			} else {
				_lstItemData = _lstItemData.OrderByDescending (d => d.ItemGetNumber).Select (d => d).ToList ();
			}
			break;
		}
	}

	/// <summary>
	/// ユーザ衣装データリストから種類ごとのユーザデータを取得.
	/// </summary>
	/// <returns>The list.</returns>
	/// <param name="type">Type.</param>
	public List<UserItemData> GetList(ContentData.EnumItemDataType type)
	{
		// FindAll returns a new list, so adding or removing on the result leaves the shared list
		// as it is.
		return _lstItemData.FindAll(delegate(UserItemData obj) { return obj.GetDataType() == type; });
	}

	/// <summary>
	/// ユーザ衣装データリストから増えた分のユーザデータを取得.
	/// </summary>
	/// <returns>The list.</returns>
	public List<UserItemData> GetNewList()
	{
		// Returns the shared list itself rather than a copy, so a later Add or ClearNewList
		// changes what the caller holds.
		return _lstItemNewData;
	}

	/// <summary>
	/// ユーザ衣装データリストからキャラ・衣装IDのキャラクター衣装が何個あるかを取得
	/// </summary>
	/// <returns>The list.</returns>
	/// <param name="type">Type.</param>
	public int GetEquipCount(short cid, short pid)
	{
		return GetItemList(cid, pid).Count;
	}

	/// <summary>
	/// ユーザ衣装データリストから持ってるアイテム数を取得
	/// </summary>
	/// <returns>The list.</returns>
	/// <param name="type">Type.</param>
	public int GetGoodsCount(short pid = 0) {
		int count = 0;
		// A pid of 0 counts every goods record; any other value counts only goods with that pid.
		if (pid == 0) {
			count = GetList (ContentData.EnumItemDataType.TypeItemGoods).Count;
		} else {
			count = GetItemList (ContentData.EnumItemDataType.TypeItemGoods, pid).Count;
		}
		return count;
	}

	/// <summary>
	/// ユーザ衣装データリストからキャラ・衣装IDのキャラクター衣装一覧の取得
	/// </summary>
	/// <returns>The list.</returns>
	/// <param name="cid">Type.</param>
	public List<UserItemData> GetItemList(short cid, short pid)
	{
		// A cid of 0 is read as goods, so the match switches to data type plus pid.
		if (cid == 0) {
			return GetItemList (ContentData.EnumItemDataType.TypeItemGoods, pid);
		}
		return _lstItemData.FindAll(delegate(UserItemData obj) { return obj.cid == cid && obj.pid == pid; });
	}

	/// <summary>
	/// ユーザ衣装データリストからキャラ・衣装IDのキャラクター衣装一覧の取得
	/// </summary>
	/// <returns>The list.</returns>
	/// <param name="cid">Type.</param>
	public List<UserItemData> GetItemListAllParts(short cid)
	{
		// As in GetItemList, a cid of 0 selects all goods, here without any pid filter.
		if (cid == 0) {
			return GetItemListAllParts (ContentData.EnumItemDataType.TypeItemGoods);
		}
		return _lstItemData.FindAll(delegate(UserItemData obj) { return obj.cid == cid; });
	}

	/// <summary>
	/// ユーザ衣装データリストからデータ種類ごとの衣装一覧の取得
	/// </summary>
	/// <returns>The list.</returns>
	/// <param name="type">Type.</param>
	public List<UserItemData> GetItemList(ContentData.EnumItemDataType type, short pid)
	{
		return _lstItemData.FindAll(delegate(UserItemData obj) { return obj.GetDataType() == type && obj.pid == pid; });
	}

	/// <summary>
	/// ユーザ衣装データリストからデータ種類ごとの衣装一覧の取得
	/// </summary>
	/// <returns>The list.</returns>
	/// <param name="type">Type.</param>
	public List<UserItemData> GetItemListAllParts(ContentData.EnumItemDataType type)
	{
		return _lstItemData.FindAll(delegate(UserItemData obj) { return obj.GetDataType() == type; });
	}

	/// <summary>
	/// ユニークNoからユーザ衣装データの取得
	/// </summary>
	/// <returns>The list.</returns>
	/// <param name="getNumber">Type.</param>
	public UserItemData GetItem(int getNumber, short pid = 0)
	{
		UserItemData item = _lstItemData.Find(delegate(UserItemData obj) { return obj.ItemGetNumber == getNumber; });
		// When the number is not owned and a pid is given, a level-1 record with cid 0 and item id
		// 0 is built; it is not added to the list and keeps ItemGetNumber 0. With pid 0 a missing
		// number returns null.
		if (item == null && pid > 0) {
			// ノーマル装備だった場合
			item = new UserItemData ();
			item.cid = 0;
			item.pid = pid;
			item.id_item = 0;
			item.level_costume = 1;
			item.SetMaster ();
		}
		return item;
	}

	public ContentData.EnumItemDataType GetDataType()
	{
		return DataUtility.GetItemDataType(cid, pid, id_item);
	}

	public bool AllowGradeUp()
	{
		// True only for costumes below LevelMax of the costume master; for example level 4 with a
		// max of 5 allows it, level 5 does not.
		bool isOk = IsCostume () && this.level_costume < this.GetItemBase().LevelMax;
		return isOk;
	}
	/// <summary>
	/// コスチュームデータかどうか
	/// </summary>
	public bool IsCostume()
	{
		return GetDataType () == ContentData.EnumItemDataType.TypeItemCostume;
	}

	/// <summary>
	/// Favoriteフラグが立ってるか
	/// </summary>
	public bool IsFavorite()
	{
		return flag_status == 2;
	}

	/// <summary>
	/// newフラグが立ってるか
	/// </summary>
	public bool IsNew()
	{
		return flag_status == 0;
	}
	
	/// <summary>
	/// Numeric favorite flag, 1 or 0, so DoSort can put favorites first with OrderByDescending.
	/// </summary>
	public int IntFavorite()
	{
		int value = 0;
		if (this.flag_status == 2) {
			value = 1;
		}
		return value;
	}


	public bool IsEquip(int unitid = 0)
	{
		// Goods compare against unit 1 of the goods equipment data whatever unitid is, because
		// GetEquipBase ignores it for goods.
		if (GetDataType () == ContentData.EnumItemDataType.TypeItemGoods) {
			return item_get_number == GetEquipBase (unitid).ItemGetNumber (pid);
		} else {
			if(unitid == 0) {
				// どのユニットかわからないのでALLの場合は全部チェックする
				bool isOk = false;
				// Units run from 1 to COSTUME_UNIT_NUM inclusive; the loop stops at the first unit
				// whose equipped number for this pid matches.
				for (int index = 1; index <= ContentData.COSTUME_UNIT_NUM; index++) {
					if (item_get_number == GetEquipBase (index).ItemGetNumber (pid)) {
						isOk = true;
						break;
					}
				}
				return isOk;
			} else {
				return item_get_number == GetEquipBase (unitid).ItemGetNumber (pid);
			}
		}
	}
	
	public int IntNextExp()
	{
		// Experience left to the next level; for example NeedExpValue 100 with 40 points gives 60.
		// SetMaster must have run first, since it builds the level pattern.
		return master_level_pattern.NeedExpValue - experience_point_costume;
	}
	
	public string StatusImage()
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder ();
		sb.Append ("Status");
		// Yields StatusNew, StatusFavorite or plain Status; both flags are values of the same
		// field, so at most one suffix applies.
		if (IsNew ()) {
			sb.Append ("New");
		} else if (IsFavorite ()) {
			sb.Append ("Favorite");
		}
		return sb.ToString ();
	}

	/// <summary>
	/// 種別ごとの現在のソート画像パスを返す
	/// </summary>
	public string SortImage(ContentData.SortOrderKind kind)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder ();
		// The numeric value of the current SortOrder is appended, so an order whose enum value is
		// 2 gives SortText2.
		sb.Append ("SortText");
		switch (kind) 
		{
		case ContentData.SortOrderKind.COSTUME:
			sb.Append ((int)ContentData.SortOrderCostume [this.sort_index_costume]);
			break;
		case ContentData.SortOrderKind.GOODS:
			sb.Append ((int)ContentData.SortOrderGoods [this.sort_index_goods]);
			break;
		case ContentData.SortOrderKind.GRADEUP:
			sb.Append ((int)ContentData.SortOrderGradeUp [this.sort_index_gradeup]);
			break;
		}
		return sb.ToString ();
	}
	
	/// <summary>
	/// Returns null for any data type other than costume or goods.
	/// </summary>
	public BaseEquipData GetEquipBase(int unitid = 0)
	{
		BaseEquipData equipData = null;
		if (GetDataType () == ContentData.EnumItemDataType.TypeItemCostume) {
			equipData = DataManager.GetCharacterEquipmentData ().GetChara (unitid, this.cid);
		} else if (GetDataType () == ContentData.EnumItemDataType.TypeItemGoods) {
			equipData = DataManager.GetUserGoodsEquipmentData ().GetUnit (1); // UnitIDは特に使わないのでとりあえず1番目を取れるようにしておく
		}
		return equipData;
	}

	public BaseMasterItemData GetItemBase()
	{
		BaseMasterItemData masterData = null;
		// Both masters exist after SetMaster; the data type at call time only picks which one
		// applies.
		if (IsCostume ()) {
			masterData = this.master_costume;
		} else {
			masterData = this.master_goods;
		}
		return masterData;
	}

	/// <summary>
	/// 増えた分の衣装データを取得
	/// </summary>
	public MasterCostumeData GetLiveCostume()
	{
		MasterCostumeData costume = null;
		// A non-empty new list is used even when it holds no costume, giving null; the user info
		// is asked only when the new list is empty or null.
		if (_lstItemNewData != null && _lstItemNewData.Count > 0) {
			UserItemData item = _lstItemNewData.Find(delegate(UserItemData obj) { return obj.GetDataType() == ContentData.EnumItemDataType.TypeItemCostume; });
			if (item != null) {
				costume = item.MasterCostume;
			}
		} else {
			costume = DataManager.GetUserInfoData ().GetLiveCostume ();
		}
		return costume;
	}

	/// <summary>
	/// 増えた分のアイテムデータを取得
	/// </summary>
	public List<MasterGoodsData> GetLiveGoods()
	{
		List<MasterGoodsData> lstItem = new List<MasterGoodsData> ();
		if (_lstItemNewData != null && _lstItemNewData.Count > 0) {
			List<UserItemData> lstNew = _lstItemNewData.FindAll(delegate(UserItemData obj) { return obj.GetDataType() == ContentData.EnumItemDataType.TypeItemGoods; });
			if (lstNew != null) {
				foreach (UserItemData item in lstNew) {
					lstItem.Add (item.MasterGoods);
				}
			}
		}

		// User info goods are added whether or not the new list had entries, so both sources are
		// combined.
		List<MasterGoodsData> lstInfo = DataManager.GetUserInfoData ().GetLiveGoods ();
		if (lstInfo != null) {
			foreach (MasterGoodsData goods in lstInfo) {
				lstItem.Add (goods);
			}
		}

		if (lstItem != null) {
			// With the chained stable sorts, Rare ascending leads, then Cid, Pid and IdItem break
			// ties.
			lstItem = lstItem.OrderBy (d => d.IdItem).OrderBy (d => d.Pid).OrderBy (d => d.Cid).OrderBy (d => d.Rare).Select (d => d).ToList ();
		}
		return lstItem;
	}
	
	public MasterCostumeData MasterCostume { 
		get {return master_costume;}
	}
	public MasterGoodsData MasterGoods { 
		get {return master_goods;}
	}
	public MasterCharacterData MasterCharacter { 
		get {return master_character;}
	}
	public MasterLevelPatternData MasterLevelPatternData { 
		get {return master_level_pattern;}
	}

	/// <summary>
	/// Builds all four masters from the current cid, pid, id_item and level, whatever the data
	/// type, so it must run again after any of them changes; the level pattern comes from the
	/// costume master's IdLevelPattern.
	/// </summary>
	public void SetMaster()
	{
		this.master_character = new MasterCharacterData(cid);
		this.master_costume = new MasterCostumeData (cid, pid, id_item, level_costume);
		this.master_goods = new MasterGoodsData (cid, pid, id_item, level_costume);
		this.master_level_pattern = new MasterLevelPatternData (master_costume.IdLevelPattern, level_costume);
	}

	/// <summary>
	/// チュートリアルキャラクターの衣装データを取得
	/// </summary>
	/// <returns>The tutorial costume.</returns>
	public MasterCostumeData GetTutorialCostume()
	{
		bool hasData = false;
		// hasData is overwritten by each read, so only the result of the last GetInt decides the
		// branch below.
		int tmpCid = PlayerPrefsWrapper.WrapPPrefs.GetInt (PlayerPrefsWrapper.EnumTutorialScore.COSTUME_CID, out hasData);
		int tmpPid = PlayerPrefsWrapper.WrapPPrefs.GetInt (PlayerPrefsWrapper.EnumTutorialScore.COSTUME_PID, out hasData);
		int tmpId = PlayerPrefsWrapper.WrapPPrefs.GetInt (PlayerPrefsWrapper.EnumTutorialScore.COSTUME_ID, out hasData);

		MasterCostumeData item;
		if (hasData) {
			item = new MasterCostumeData((short)tmpCid, (short)tmpPid, tmpId, 1);
			if (item != null) {
				// 一度作ったやつがあったらそれを使い回す
				return item;
			}
		}

		// 衣装データ部分
		item = new MasterCostumeData();
		// Saves the ids of the default-built costume so the next call rebuilds this same costume
		// from prefs.
		PlayerPrefsWrapper.WrapPPrefs.SetInt (PlayerPrefsWrapper.EnumTutorialScore.COSTUME_CID, item.Cid);
		PlayerPrefsWrapper.WrapPPrefs.SetInt (PlayerPrefsWrapper.EnumTutorialScore.COSTUME_PID, item.Pid);
		PlayerPrefsWrapper.WrapPPrefs.SetInt (PlayerPrefsWrapper.EnumTutorialScore.COSTUME_ID, item.IdItem);
		return item;
	}

	/// <summary>
	/// チュートリアルアイテムデータを取得
	/// </summary>
	/// <returns>The tutorial goods.</returns>
	public List<MasterGoodsData> GetTutorialGoods()
	{
		List<MasterGoodsData> lstItem = new List<MasterGoodsData> ();
		bool hasData = false;
		int tmpRank = PlayerPrefsWrapper.WrapPPrefs.GetInt (PlayerPrefsWrapper.EnumTutorialScore.RANK, out hasData);
		int rare = 1;

		// Ranks add slots cumulatively: rank 3 fills slots 1 to 3 and rank 6 or more fills all
		// six, while a rank of 0 or below returns an empty list. Each slot saves its own ids, so
		// the rolled rarity matters only when a slot is first filled.
		if (tmpRank >= 1) {
			// スコアの低い人向けのアイテムデータ
			rare = 1;
			// Next(10) is at least 9 for 1 of 10 values, a 10% chance of rarity 2.
			if (new System.Random ().Next (10) >= 9) {
				rare = 2;
			}
			lstItem.Add (GetTutorialGoodsFromRank (rare, PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_1, PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_1, PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_1));
		}
		if (tmpRank >= 2) {
			// スコアが普通の人向けのアイテムデータ
			rare = 1;
			// 5 of the 20 values reach 15, a 25% chance of rarity 2.
			if (new System.Random ().Next (20) >= 15) {
				rare = 2;
			}
			lstItem.Add (GetTutorialGoodsFromRank (rare, PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_2, PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_2, PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_2));
		}

		if (tmpRank >= 3) {
			// スコアが普通以上の人向けのアイテムデータ
			rare = 1;
			// 20 of the 40 values reach 20, a 50% chance.
			if (new System.Random ().Next (40) >= 20) {
				rare = 2;
			}
			lstItem.Add (GetTutorialGoodsFromRank (rare, PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_3, PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_3, PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_3));
		}
		if (tmpRank >= 4) {
			// スコアが普通以上の人向けのアイテムデータ
			rare = 1;
			// 30 of the 40 values reach 10, a 75% chance.
			if (new System.Random ().Next (40) >= 10) {
				rare = 2;
			}
			lstItem.Add (GetTutorialGoodsFromRank (rare, PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_4, PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_4, PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_4));
		}

		if (tmpRank >= 5) {
			// スコアが高い人向けのアイテムデータ
			rare = 1;
			// 72 of the 80 values reach 8, a 90% chance.
			if (new System.Random ().Next (80) >= 8) {
				rare = 2;
			}
			lstItem.Add (GetTutorialGoodsFromRank (rare, PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_5, PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_5, PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_5));
		}

		if (tmpRank >= 6) {
			// スコアが高い人向けのアイテムデータ
			rare = 2;
			// This slot starts at rarity 2, and 1 of 100 values, a 1% chance, raises it to 3.
			if (new System.Random ().Next (100) >= 99) {
				rare = 3;
			}
			lstItem.Add (GetTutorialGoodsFromRank (rare, PlayerPrefsWrapper.EnumTutorialScore.GOODS_CID_6, PlayerPrefsWrapper.EnumTutorialScore.GOODS_PID_6, PlayerPrefsWrapper.EnumTutorialScore.GOODS_ID_6));
		}

		if (lstItem != null) {
			// Same ordering as GetLiveGoods: Rare ascending first, then Cid, Pid and IdItem.
			lstItem = lstItem.OrderBy (d => d.IdItem).OrderBy (d => d.Pid).OrderBy (d => d.Cid).OrderBy (d => d.Rare).Select (d => d).ToList ();
		}
			
		return lstItem;
	}

	private MasterGoodsData GetTutorialGoodsFromRank(int rare, PlayerPrefsWrapper.EnumTutorialScore cid, PlayerPrefsWrapper.EnumTutorialScore pid, PlayerPrefsWrapper.EnumTutorialScore id) {
		MasterGoodsData item;

		bool hasData = false;
		int tmpCid = PlayerPrefsWrapper.WrapPPrefs.GetInt (cid, out hasData);
		int tmpPid = PlayerPrefsWrapper.WrapPPrefs.GetInt (pid, out hasData);
		int tmpId = PlayerPrefsWrapper.WrapPPrefs.GetInt (id, out hasData);
		// As in GetTutorialCostume, only the last read sets hasData, and a stored item always
		// wins over the rare value passed in.
		if (hasData) {
			item = new MasterGoodsData((short)tmpCid, (short)tmpPid, tmpId, 1);
			if (item != null) {
				// 一度作ったやつがあったらそれを使い回す
				return item;
			}
		}

		// With nothing stored, a goods master is built from the rare value and its ids are saved
		// under the three keys passed in, so the slot stays fixed afterwards.
		item = new MasterGoodsData(rare);
		PlayerPrefsWrapper.WrapPPrefs.SetInt (cid, item.Cid);
		PlayerPrefsWrapper.WrapPPrefs.SetInt (pid, item.Pid);
		PlayerPrefsWrapper.WrapPPrefs.SetInt (id, item.IdItem);
		return item;
	}

	/// <summary>
	/// チュートリアルの累計ランクを保存しておく
	/// </summary>
	/// <param name="rank"></param>
	public void SetTutorialRank(LiveRank rank)
	{
		// Stores the enum's integer value, which GetTutorialGoods compares against 1 to 6.
		PlayerPrefsWrapper.WrapPPrefs.SetInt (PlayerPrefsWrapper.EnumTutorialScore.RANK, (int)rank);
	}

	/// <summary>
	/// 既存データからのチュートリアル用装備品データ作成処理
	/// </summary>
	/// <param name="pid"></param>
	public UserItemData TutorialEquipItem(short pid) {
		// 基本変更があったらこの作成部分も変更する必要があるろうかと思われる。。
		UserItemData userItemData = new UserItemData ();
		// Uses a fixed cid of 1, item id 0 and level 1 for the given part; the record is returned
		// without Add, so it stays out of the shared lists.
		userItemData.cid = 1;
		userItemData.pid = pid;
		userItemData.id_item = 0;
		userItemData.level_costume = 1;
		userItemData.SetMaster ();
		return userItemData;
	}
}
