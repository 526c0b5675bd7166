/*
 * Fills record objects from key-value dictionaries by reflection and adds helpers for equipment
 * and friend records. SetFields and SetField match each key to a non-public instance field of the
 * same name and unbox the value into the field's type. SetProperties and SetProperty match keys to
 * public property names instead. BaseEquipData maps a part number to one of its four part ids to
 * find an equipped item. BaseFriendData builds icon paths and character master data from a
 * friend's fields. Clear and AddOwn are no-op hooks that UserCharacterData overrides.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for records whose snake_case fields take their names from the incoming dictionary keys, so
/// a field is filled only when a key spells its name exactly.
/// </summary>
public class BaseData
{
	/// <summary>データ種別.</summary>
    [SerializeField]
	protected int type = 0;

    /// <summary>データ更新時間.</summary>
    [SerializeField]
    protected long update_date = 0;

	public BaseData()
	{

	}

	/// <summary>データ種別プロパティ.</summary>
	public int Type
    {
        get{return this.type;}
        set{this.type = value;}
    }

    /// <summary>データ更新時間プロパティ.</summary>
    public long UpdateDate
    {
        get{return this.update_date;}
        set{this.update_date = value;}
    }

    /// <summary>データをフィールドにセットする関数.</summary>
    public void SetFields(Dictionary<string, object> dic)
    {
        // A null dictionary leaves every field unchanged.
        if (dic == null) {
        	return;
        }

        // Each entry goes through SetField, which skips unknown keys and null values, so a partial
        // dictionary updates only the fields it names.
        foreach (KeyValuePair<string, object> kv in dic)
        {
            SetField(kv.Key, kv.Value);
        }
    }

    /// <summary>データをフィールドにセットする関数.</summary>
    public void SetField(string key, object value)
    {
        // Null values are skipped, so an explicit null never clears a field.
        if (value == null) {
            return;
        }

        // Lookup is by exact, case-sensitive field name among non-public instance fields. For
        // example, key "update_date" finds update_date, and protected fields declared on BaseData
        // are also found from a subclass.
        FieldInfo field = GetType().GetField(key, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
        if (field == null) {
            return;
        }

        // Whole-number fields expect a boxed long and unbox it before narrowing, so 5L becomes int
        // 5. A value boxed as int or double fails the unboxing cast with InvalidCastException.
        // Fields of any other type, such as master_charactor, are left untouched.
        if (field.FieldType == typeof(int)) {
            field.SetValue(this, (int)(long)value);
        }
        else if (field.FieldType == typeof(long)) {
            field.SetValue(this, (long)value);
        }
        else if (field.FieldType == typeof(short)) {
            field.SetValue(this, (short)(long)value);
        }
        else if (field.FieldType == typeof(string)) 
        {
            field.SetValue(this, (string)value);
        }
        else if (field.FieldType == typeof(double))
        {
            // Floating fields expect a boxed double, and a float field receives it narrowed with a
            // cast.
            field.SetValue(this, (double)value);
        }
        else if (field.FieldType == typeof(float)) {
            field.SetValue(this, (float)(double)value);
        }
    }

    /// <summary>データをプロパティにセットする関数.</summary>
    public void SetProperties(Dictionary<string, object> dic)
    {
        // A null dictionary leaves every property unchanged, as in SetFields.
        if (dic == null) {
        	return;
        }

        foreach (KeyValuePair<string, object> kv in dic)
        {
            SetProperty(kv.Key, kv.Value);
        }
    }

    /// <summary>データをプロパティにセットする関数.</summary>
    public void SetProperty(string key, object value)
    {
        // Matches a public instance property by its exact, case-sensitive name, so keys here use
        // PascalCase names such as "UpdateDate", unlike the field names SetField expects. An
        // unmatched key is ignored.
        PropertyInfo property = GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance);
        if (property == null) {
        	return;
        }

        // Int, short and float values are converted to the property type, so a long passed for an
        // int or short property is accepted; a null value throws here for long and double
        // properties and reads as zero for int, short and float.
        if (property.PropertyType == typeof(int)) {
            property.SetValue(this, Convert.ToInt32(value), null);
        }
        else if (property.PropertyType == typeof(long)) {
            property.SetValue(this, (long)value, null);
        }
        else if (property.PropertyType == typeof(short)) {
            property.SetValue(this, Convert.ToInt16(value), null);
        }
        else if (property.PropertyType == typeof(string)) 
        {
            property.SetValue(this, (string)value, null);
        }
        else if (property.PropertyType == typeof(double))
        {
            property.SetValue(this, (double)value, null);
        }
        else if (property.PropertyType == typeof(float)) {
            property.SetValue(this, Convert.ToSingle(value), null);
        }
    }

    /// <summary>
    /// No-op here; UserCharacterData overrides it to empty its shared list.
    /// </summary>
    public virtual void Clear()
    {

    }

    /// <summary>
    /// No-op here; UserCharacterData overrides it to register the instance in its shared list.
    /// </summary>
    public virtual void AddOwn()
    {
        
    }
}

/// <summary>装備アイテムデータ</summary>
public class BaseEquipData : BaseData
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public BaseEquipData()
    {
    }

    #region データメンバ          

    /// <summary>ユーザーID.</summary>
    [SerializeField]
    protected string uid = null;

    /// <summary>パノイコン0 id.</summary>
    [SerializeField]
    protected int id_parts_0 = 0;
    /// <summary>パノイコン1 id.</summary>
    [SerializeField]
    protected int id_parts_1 = 0;
    /// <summary>パノイコン2 id.</summary>
    [SerializeField]
    protected int id_parts_2 = 0;
    /// <summary>パノイコン3 id.</summary>
    [SerializeField]
    protected int id_parts_3 = 0;

    #endregion

    #region プロパティ

    /// <summary>ユーザーIDプロパティ.</summary>
    public string Uid
    {
        get { return this.uid;}
        private set { this.uid = value;}
    }

    /// <summary>パノイコン0 id.</summary>
    public int IdParts0
    {
        get{return this.id_parts_0;}
        private set{this.id_parts_0 = value;}
    }

    /// <summary>パノイコン1 id.</summary>
    public int IdParts1
    {
        get{return this.id_parts_1;}
        private set{this.id_parts_1 = value;}
    }

    /// <summary>パノイコン2 id.</summary>
    public int IdParts2
    {
        get{return this.id_parts_2;}
        private set{this.id_parts_2 = value;}
    }

    /// <summary>パノイコン3 id.</summary>
    public int IdParts3
    {
        get{return this.id_parts_3;}
        private set{this.id_parts_3 = value;}
    }
    #endregion

    #region 関数

    /// <summary>武器アイテムのデータを返す.</summary>
    public UserItemData ItemData(short pid)
    {
        // The id stored in the part slot for pid becomes the sub-id. pid itself is passed as the
        // item id only when its data type is goods, otherwise 0.
        int subId = ItemGetNumber(pid);
        int id = pid;
        if (DataUtility.GetItemDataType(0, pid, 0) != ContentData.EnumItemDataType.TypeItemGoods) {
            id = 0;
        }

        // パノの武器がまだ作成されていない時に、初期状態として登録
        UserItemData data = DataManager.GetUserItemData().GetItem(subId, (short)id);
        // The fallback receives the original pid, not the adjusted id.
        if (data == null) {
            data = DataManager.GetUserItemData().TutorialEquipItem(pid);
        }
        return data;
    }

    /// <summary>itemの何番目のidなのかを返す</summary>
    public int ItemGetNumber(short pid) {
        // Slots are chosen by pid 1 to 3 or by the matching offset from
        // ContentData.GOODS_PARTS_START, so pid 2 returns id_parts_1.
        int ret = 0;
        if (pid == 1 || pid == ContentData.GOODS_PARTS_START)
            ret = this.id_parts_0;
        else if (pid == 2 || pid == ContentData.GOODS_PARTS_START + 1)
            ret = this.id_parts_1;
        else if (pid == 3 || pid == ContentData.GOODS_PARTS_START + 2)
            ret = this.id_parts_2;
        else {
            // Every other pid, including 0 and 4, falls through to the fourth slot.
            ret = this.id_parts_3;
        }
       return ret;
    }
    #endregion
}

/// <summary>フレンド一覧データ</summary>
public class BaseFriendData : BaseData
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public BaseFriendData()
	{
	}
	
	#region データメンバ			

	/// <summary>ユーザーID.</summary>
    [SerializeField]
    protected string uid = null;

    /// <summary>ユーザーIDフレンド.</summary>
    [SerializeField]
    protected string uid_friend = null;

    /// <summary>ユーザー名.</summary>
    [SerializeField]
    protected string uname = null;

    /// <summary>CID.</summary>
    [SerializeField]
    protected short select_cid = 0;

    /// <summary>ランク.</summary>
    [SerializeField]
    protected short rank = 0;

    /// <summary>
    /// SetField has no branch for this type, so this stays null until SetMaster runs.
    /// </summary>
    [SerializeField]
    protected MasterCharacterData master_charactor = null;

	#endregion

    #region プロパティ

    /// <summary>ユーザーIDプロパティ.</summary>
    public string Uid
    {
        get { return this.uid;}
        private set { this.uid = value;}
    }

    /// <summary>ユーザーIDプロパティ.</summary>
    public string UidFriend
    {
        get { return this.uid_friend;}
        private set { this.uid_friend = value;}
    }

    /// <summary>ユーザー名.</summary>
    public string Uname
    {
        get { return this.uname;}
        private set { this.uname = value;}
    }

    /// <summary>CIDプロパティ.</summary>
    public short SelectCid
    {
        get { return this.select_cid;}
        private set { this.select_cid = value;}
    }

    /// <summary>ランクプロパティ.</summary>
    public short Rank
    {
        get { return this.rank;}
        private set { this.rank = value;}
    }
    #endregion

    #region 関数

    /// <summary>ユーザアイコン画像パスを返す.</summary>
    public string GetIconImage()
    {
        // Builds the path from uid_friend, not uid. With a friend id of "abc", the result is the
        // User root followed by "/00/t_abc_001.png".
        return ContentData.GetServerRawdataFileCode(ContentData.EnumServerRawdataFileCode.User) + "/" + "00" + "/t_"+ uid_friend + "_" + "001" + ".png";
    }

    /// <summary>ユーザアイコン画像パスを返す.</summary>
    public string GetLargeIconImage()
    {
        // Same scheme as GetIconImage, but under "/01/" with an "i_" prefix.
        return ContentData.GetServerRawdataFileCode(ContentData.EnumServerRawdataFileCode.User) + "/01/i_"+ uid_friend + "_" + "001" + ".png";
    }

    ///<summary>キャラクターマスタデータを取得</summary>
    public MasterCharacterData MasterCharactor {
        get {
            return this.master_charactor;
        }
    }

    ///<summary>キャラクターマスタデータをセット</summary>
    public void SetMaster()
    {
        // Builds the master data from select_cid, so it must run after select_cid is filled. Each
        // call replaces the previous object.
        this.master_charactor = new MasterCharacterData(select_cid);
    }
    #endregion
}
