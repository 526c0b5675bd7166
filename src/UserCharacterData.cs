/*
 * Each instance is one character record, and all instances share a static dictionary keyed by cid.
 * Constructing any instance creates the dictionary if it is missing. AddOwn and Add build the
 * master data and store the record, and GetDataList and GetValue read the same dictionary from any
 * instance. Clear and ClearList empty it, while destroy also discards it, so Add and GetValue
 * throw until another instance is constructed.
 */
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

/// <summary>キャラクターデータ</summary>
///<note>
/// シングルトン実装を行う
///</note>
public class UserCharacterData : BaseData
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public UserCharacterData()
    {
        // Creates the shared dictionary only once; later instances reuse it.
        if (_lstUserCharacterData == null) {
            UserCharacterData._lstUserCharacterData = new Dictionary<short, UserCharacterData>();
        }
    }
	#region データメンバ			

	/// <summary>ユーザーID.</summary>
	[SerializeField]
	private string uid = null;

	/// <summary>CID.</summary>
	[SerializeField]
	private short cid = 0;

	/// <summary>パシオン経験値.</summary>
	[SerializeField]
	private int passion_charactor = 0;

	/// <summary>パシオンランク.</summary>
	[SerializeField]
	private int rank = 0;

	[SerializeField]
	private MasterCharacterData master_charactor = null;
	#endregion

    /// <summary>キャラクターのリスト 自分をシングルトンで持つ</summary>
    private static Dictionary<short, UserCharacterData> _lstUserCharacterData = null;

	/// <summary>ユーザーIDプロパティ.</summary>
	public string Uid
	{
		get { return this.uid;}
		private set { this.uid = value;}
	}

	/// <summary>CIDプロパティ.</summary>
	public short Cid
	{
		get { return this.cid;}
		private set { this.cid = value;}
	}

	/// <summary>パシオン経験値プロパティ.</summary>
	public int PassionCharactor
	{
		get { return this.passion_charactor;}
		private set { this.passion_charactor = value;}
	}

	/// <summary>ランクプロパティ.</summary>
	public int Rank
	{
		get { return this.rank;}
		private set { this.rank = value;}
	}
    /// <summary>
    /// デストラクタ
    /// </summary>
    ~UserCharacterData() {}

    public void destroy()
    {
        ClearList();

        // After this, the dictionary is gone until the constructor runs again.
        UserCharacterData._lstUserCharacterData = null;
    }
    /// <summary>このクラスのインスタンス登録.</summary>
    public override void AddOwn()
    {
        UserCharacterData.Add(this);
    }
    ///<summary>登録関数</summary>
    public static void Add(UserCharacterData data)
    {
        // Builds master data from cid, so cid must be set, for example through SetFields, before
        // registering.
        data.SetMaster();

        // A second record with the same cid replaces the first.
        UserCharacterData._lstUserCharacterData[data.cid] = data;
    }

    /// <summary>一覧データの消去</summary>
    public static void ClearList()
    {
        if (_lstUserCharacterData != null) {
            _lstUserCharacterData.Clear();
        }
    }

    /// <summary>
    /// 一覧データの消去
    /// </summary>
    public override void Clear()
    {
        UserCharacterData.ClearList();
    }

    /// <summary>キャラクター一覧を返す</summary>
    public Dictionary<short, UserCharacterData> GetDataList()
    {
        return _lstUserCharacterData;
    }

    /// <summary>指定の値の要素を返す</summary>
    public UserCharacterData GetValue(int cid)
    {
        // cid is narrowed to short to match the keys, so 70000 looks up 4464.
        if (!_lstUserCharacterData.ContainsKey((short)cid)) {
            return null;
        }

        return _lstUserCharacterData[(short)cid];
    }

	///<summary>キャラクターマスタデータのゲット</summary>
	public MasterCharacterData MasterCharactor
	{
		get {
			return this.master_charactor;
		}
	}

	///<summary>CIDからキャラクターマスタデータをセット</summary>
	public void SetMaster()
	{
		// Each call replaces the previous master object with one built from the current cid.
		this.master_charactor = new MasterCharacterData(cid);
	}
}
