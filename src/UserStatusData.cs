/*
 * Holds the user's profile and resource counters and derives display values from them. The crystal
 * helpers add the recovered and normal crystal counts. IsItemMax compares a per-type limit against
 * a count from this object or from other DataManager data, and the path helpers build icon file
 * names from the user id. The rank members build master rank records for the rank below, at and
 * above the current one each time they are read, and GetExpRatio combines them into the fraction
 * of progress toward the next rank.
 */
using UnityEngine;

//=============================================================================
/// <summary>
/// ユーザーステータス
/// </summary>
//=============================================================================
public class UserStatusData : BaseData 
{
	#region フィールド
	[SerializeField] private string uid;
	[SerializeField] private string uname;
	[SerializeField] private long chage_uname_date;
	[SerializeField] private short rank;
	[SerializeField] private int experience_point;
	[SerializeField] private int max_crystal;
	[SerializeField] private int possession_crystal_charge;
	[SerializeField] private int possession_crystal;
	[SerializeField] private int max_smile;
	[SerializeField] private int possession_smile;
	[SerializeField] private int charge_amount;
	[SerializeField] private long change_cid_date;
	[SerializeField] private short select_cid;
	[SerializeField] private short select_cid_ranking;
	[SerializeField] private short equipment_id_photo;
	[SerializeField] private short equipment_id_unit_costume;
	[SerializeField] private short equipment_id_unit_goods;
	[SerializeField] private int max_costume;
	[SerializeField] private int max_goods;
	[SerializeField] private short max_take_photo;
	[SerializeField] private short max_photo;
	[SerializeField] private short max_friend;
	[SerializeField] private short max_unit_costume;
	[SerializeField] private short max_unit_goods;
	[SerializeField] private int count_login_bonus;
	#endregion

	#region プロパティ
	/// <summary>ユーザID</summary>
	public string Uid
	{
		get { return uid; }
		private set { uid = value; }
	}
	/// <summary>ユーザー名</summary>
	public string Uname
	{
		get { return uname; }
		private set { uname = value; }
	}
	/// <summary>ユーザー名変更日</summary>
	public long ChageUnameDate
	{
		get { return chage_uname_date; }
		private set { chage_uname_date = value; }
	}
	/// <summary>ランク</summary>
	public short Rank
	{
		get { return rank; }
		private set { rank = value; }
	}
	/// <summary>経験値</summary>
	public int ExperiencePoint
	{
		get { return experience_point; }
		private set { experience_point = value; }
	}
	/// <summary>最大クリスタル</summary>
	public int MaxCrystal
	{
		get { return max_crystal; }
		private set { max_crystal = value; }
	}
	/// <summary>所持クリスタル（回復分）</summary>
	public int PossessionCrystalCharge
	{
		get { return possession_crystal_charge; }
		private set { possession_crystal_charge = value; }
	}
	/// <summary>所持クリスタル</summary>
	public int PossessionCrystal
	{
		get { return possession_crystal; }
		private set { possession_crystal = value; }
	}
	/// <summary>最大スマイル</summary>
	public int Max_smile
	{
		get { return max_smile; }
		private set { max_smile = value; }
	}
	/// <summary>所持スマイル</summary>
	public int Possession_smile
	{
		get { return possession_smile; }
		private set { possession_smile = value; }
	}
	/// <summary>無料/購入回復再チャージ量（スタミナ）</summary>
	public int ChargeAmount
	{
		get { return charge_amount; }
		private set { charge_amount = value; }
	}
	/// <summary>キャラクター変更日</summary>
	public long ChangeCidDate
	{
		get { return change_cid_date; }
		private set { change_cid_date = value; }
	}
	/// <summary>選択中キャラクターID</summary>
	public short SelectCid
	{
		get { return select_cid; }
		private set { select_cid = value; }
	}
	/// <summary>選択中キャラクターID アプデ時ランキング用</summary>
	public short SelectCidRanking
	{
		get { return select_cid_ranking; }
		private set { select_cid_ranking = value; }
	}
	/// <summary>装着フォトID</summary>
	public short EquipmentIdPhoto
	{
		get { return equipment_id_photo; }
		private set { equipment_id_photo = value; }
	}
	/// <summary>ユニット「衣装」ID</summary>
	public short EquipmentIdUnitCostume
	{
		get { return equipment_id_unit_costume; }
		private set { equipment_id_unit_costume = value; }
	}
	/// <summary>ユニット「グッズ」ID</summary>
	public short EquipmentIdUnitGoods
	{
		get { return equipment_id_unit_goods; }
		private set { equipment_id_unit_goods = value; }
	}
	/// <summary>最大装備数 衣服</summary>
	public int MaxCostume
	{
		get { return max_costume; }
		private set { max_costume = value; }
	}
	/// <summary>最大装備数 グッズ</summary>
	public int MaxGoods
	{
		get { return max_goods; }
		private set { max_goods = value; }
	}
	/// <summary>最大撮影数</summary>
	public short MaxTakePhoto
	{
		get { return max_take_photo; }
		private set { max_take_photo = value; }
	}
	/// <summary>最大フォト召喚数</summary>
	public short MaxPhoto
	{
		get { return max_photo; }
		private set { max_photo = value; }
	}
	/// <summary>最大フレンド数</summary>
	public short MaxFriend
	{
		get { return max_friend; }
		private set { max_friend = value; }
	}
	/// <summary>最大ユニット「衣装」数</summary>
	public short MaxUnitCostume
	{
		get { return max_unit_costume; }
		private set { max_unit_costume = value; }
	}
	/// <summary>最大ユニット「グッズ」数</summary>
	public short MaxUnitGoods
	{
		get { return max_unit_goods; }
		private set { max_unit_goods = value; }
	}
	/// <summary>ログインボーナスカウント</summary>
	public int CountLoginBonus
	{
		get { return count_login_bonus; }
		private set { count_login_bonus = value; }
	}

	/// <summary>持ち石のトータル</summary>
	public int PossessionCrystalSum
	{
		// Sum of recovered and normal crystals; for example, 5 recovered plus 20 normal gives 25.
		get { return possession_crystal_charge + possession_crystal; }
	}
	#endregion

	#region public
	/// <summary>
	/// クリスタルを持っているか
	/// </summary>
	public bool IsExistCrystal()
	{
		// Uses the same sum as PossessionCrystalSum, so either kind of crystal is enough to return
		// true.
		return (possession_crystal_charge + possession_crystal) > 0;
	}

	/// <summary>
	/// アイテムがマックスに達したか
	/// </summary>
	public bool IsItemMax(ContentData.EnumItemDataType type, short cid = 0, short pid = 0)
	{
		// Each type has its own test: goods and equipment compare a limit with a count from the
		// user item data, stamina defers to the parameter data, and smile and crystal compare the
		// max with the amount held.
		bool flag = false;
		if(type == ContentData.EnumItemDataType.TypeItemGoods)
		{
			flag = ((max_goods <= DataManager.GetUserItemData().GetGoodsCount(pid)));
		}
		else if(type == ContentData.EnumItemDataType.TypeItemStamina)
		{
			flag = DataManager.GetUserParameterData().IsStaminaMax();
		}
		else if(type == ContentData.EnumItemDataType.TypeItemSmileHeart)
		{
			flag = ((max_smile <= possession_smile));
		}
		else if(type == ContentData.EnumItemDataType.TypeItemCrystal)
		{
			// Only possession_crystal is compared here, not the recovered crystals that
			// PossessionCrystalSum also counts.
			flag = ((max_crystal <= possession_crystal));
		}
		else
		{
			// Every other type is treated as equipment and checked against max_costume, using the
			// equip count for cid and pid, which both default to 0.
			flag = ((max_costume <= DataManager.GetUserItemData().GetEquipCount(cid, pid)));
		}
		return flag;
	}

	/// <summary>
	/// フレーム取得
	/// </summary>
	public string GetStatusFrame()
	{
		// Appends the current rank's StatusCard value to a fixed prefix to form the frame name.
		return "StatusFrame" + MasterRank.StatusCard;
	}

	/// <summary>
	/// アイコン画像パス取得
	/// </summary>
	public string GetIconImage()
	{
		// For uid "u1" this gives the code returned for the User raw-data entry followed by
		// "/00/t_u1_001.png"; the large icon differs only in folder "01" and prefix "i_".
		return ContentData.GetServerRawdataFileCode(ContentData.EnumServerRawdataFileCode.User) + "/00/t_" + uid + "_001.png";
	}
	/// <summary>
	/// アイコン画像パス取得
	/// </summary>
	public string GetLargeIconImage()
	{
		return ContentData.GetServerRawdataFileCode(ContentData.EnumServerRawdataFileCode.User) + "/01/i_" + uid + "_001.png";
	}


	/// <summary>経験値ゲージ計算用数値取得</summary>
	public float GetRankExp()
	{
		// Integer rank plus the fraction toward the next rank, so rank 5 halfway through gives
		// 5.5.
		return (rank + GetExpRatio());
	}
	/// <summary>経験値ゲージ用の割合数値</summary>
	public float GetExpRatio()
	{
		MasterRankData masterDataNext = MasterRankNext;
		// When the record for the next rank does not carry rank + 1, the gauge is shown just short
		// of full instead of computing a ratio.
		if(masterDataNext == null || masterDataNext.Rank != (rank+1))	return 0.9999f;
		int preNum = BeforeExp();
		// Progress is measured between the rank below's threshold and the current rank's
		// threshold; for example, with thresholds 100 and 200 and 150 experience, (150 - 100) /
		// (200 - 100) = 0.5.
		return (float)(experience_point - preNum) / (float)(MasterRank.NeedExpValue - preNum);
	}

	public MasterCharacterData MasterCharactor
	{
		get { return new MasterCharacterData(select_cid); }
	}
	public int BeforeExp()
	{
		MasterRankData data = MasterRankBefore;
		// With no record for the rank below, the lower bound of the gauge is 0.
		if(data == null)	return 0;
		return data.NeedExpValue;
	}
	public MasterRankData MasterRankBefore
	{
		// Each read builds a new record, so the rank below, the current rank and the next rank are
		// looked up again on every access; at rank 1 this asks for rank 0.
		get { return new MasterRankData((short)(rank-1)); }
	}
	public MasterRankData MasterRank
	{
		get { return new MasterRankData((short)rank); }
	}
	public MasterRankData MasterRankNext
	{
		get { return new MasterRankData((short)(rank+1)); }
	}
	#endregion
}
