/*
 * Tracks the user's story progress, one instance per chapter and selection, in two static lists
 * shared by all instances: one with every stored entry and one with the entries flagged for new
 * display. Add replaces any entry with the same chapter and selection in the main list and
 * attaches master story data. It also appends to the new list when the entry's status is the
 * new-display flag. DoSort reorders both lists and the lookup methods search the main list, while
 * GetSpecialStoryData and TutorialStory build entries that are not stored.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

//=============================================================================
/// <summary>
/// ゲームクリアデータ
/// </summary>
//=============================================================================
public class UserStoryData : BaseData 
{
	#region フィールド
	[SerializeField] private string uid;
	[SerializeField] private int chapter;
	[SerializeField] private int selection;
	[SerializeField] private short flag_status;
	[SerializeField] private int clear_count;
	[SerializeField] private long clear_date;
	[SerializeField] private MasterStoryData master_story;
	/// <summary>
	/// Set and read only through PlayingStory.
	/// </summary>
	[SerializeField] private UserStoryData playing_story;
	private static List<UserStoryData> _lstUserStoryData = null;
	private static List<UserStoryData> _lstUserStoryNewData = null;
	#endregion

	#region プロパティ
	/// <summary>ユーザID</summary>
	public string Uid
	{
		get { return uid; }
		private set { uid = value; }
	}
	/// <summary>チャプター</summary>
	public int Chapter
	{
		get { return chapter; }
		private set { chapter = value; }
	}
	/// <summary>select</summary>
	public int Selection
	{
		get { return selection; }
		private set { selection = value; }
	}
	/// <summary>ステータスフラグ</summary>
	public short FlagStatus
	{
		get { return flag_status; }
		private set { flag_status = value; }
	}
	/// <summary>クリア回数</summary>
	public int ClearCount
	{
		get { return clear_count; }
		private set { clear_count = value; }
	}
	/// <summary>クリア日</summary>
	public long ClearDate
	{
		get { return clear_date; }
		private set { clear_date = value; }
	}
	#endregion
	#region public
	/// <summary>
	/// コンストラクター
	/// </summary>
	public UserStoryData()
	{
		if (_lstUserStoryData == null)		_lstUserStoryData = new List<UserStoryData>();
		if (_lstUserStoryNewData == null)	_lstUserStoryNewData = new List<UserStoryData>();
	}
	
	/// <summary>
	/// デストラクタ
	/// </summary>
	~UserStoryData() {}

	/// <summary>
	/// コンストラクタで作られた要素を明示的に破棄する
	/// </summary>
	public void destroy()
	{
		ClearList();
		_lstUserStoryData = null;
		_lstUserStoryNewData = null;
	}

	/// <summary>
	/// リストをクリア
	/// </summary>
	public static void ClearList()
	{
		if (_lstUserStoryData != null)		_lstUserStoryData.Clear();
		// Clearing the main list also clears the new list, so both empty together through this
		// call.
		ClearNewList();
	}
	
	/// <summary>
	/// ニュー一覧を初期化
	/// </summary>
	public static void ClearNewList()
	{
		if (_lstUserStoryNewData != null)		_lstUserStoryNewData.Clear();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public override void Clear() 
	{
		ClearList();
	}

	/// <summary>
	/// インスタンスをリストに格納する
	/// </summary>
	public override void AddOwn() 
	{
		Add(this);
	}
	/// <summary>
	/// インスタンスをリストに格納する
	/// </summary>
	/// <param name="data">ストーリークリアデータ</param>
	public static void Add(UserStoryData data) 
	{
		// Only the main list drops an earlier entry with the same chapter and selection; the new
		// list only appends.
		UserStoryData dataDel = _lstUserStoryData.Find(obj => obj.Chapter == data.chapter && obj.Selection == data.selection);
		if (dataDel != null) {
			_lstUserStoryData.Remove(dataDel);
		}
		
		data.SetMaster();
		_lstUserStoryData.Add(data);
		// Checked after SetMaster and after the main list update, using the status the incoming
		// data already carries.
		if(data.isNewStory())	_lstUserStoryNewData.Add(data);
	}

	/// <summary>
	/// ソートする
	/// </summary>
	public static void DoSort()
	{
		// OrderBy is a stable sort, so ordering by chapter after selection keeps the selection
		// order inside each chapter: the main list ends up chapter ascending and selection
		// descending, for example (1,2), (1,1), (2,3).
		if (_lstUserStoryData != null)		_lstUserStoryData	= _lstUserStoryData.OrderByDescending(d => d.Selection).OrderBy(d => d.Chapter).Select(d => d).ToList();
		// Same technique with both keys ascending, for example (1,1), (1,2), (2,3).
		if (_lstUserStoryNewData != null)	_lstUserStoryNewData = _lstUserStoryNewData.OrderBy(d => d.Selection).OrderBy(d => d.Chapter).Select(d => d).ToList();
	}

	/// <summary>
	/// データリストを取得する
	/// </summary>
	/// <returns>データリスト</returns>
	public List<UserStoryData> GetList()
	{
		return _lstUserStoryData;
	}

	/// <summary>
	/// 新データリストを取得する
	/// </summary>
	/// <returns>新データリスト</returns>
	public IList<UserStoryData> GetNewDataList()
	{
		return _lstUserStoryNewData;
	}

	/// <summary>
	/// セレクション一覧を取得(chapterIdから)
	/// </summary>
	/// <param name="chapter">チャプターID</param>
	/// <returns>セレクション一覧</returns>
	public List<UserStoryData> GetSelections(int chapter)
	{
		// Returns a new list of the matching entries, which is empty when the chapter has none.
		return _lstUserStoryData.FindAll(obj => obj.Chapter == chapter);
	}

	/// <summary>
	/// チャプターデータを取得(chapterIdから)
	/// </summary>
	/// <param name="chapter">チャプターID</param>
	/// <param name="selection">セレクションID</param>
	/// <returns>チャプターデータ</returns>
	public UserStoryData GetChapter(int chapter, int selection)
	{
		return _lstUserStoryData.Find(obj => obj.Chapter == chapter && obj.Selection == selection);
	}

	/// <summary>
	/// 個別ストーリーを指定して、仮のデータを取得する
	/// </summary>
	/// <param name="chapter">チャプターID</param>
	/// <param name="selection">セレクションID</param>
	/// <returns>ユーザのストーリークリアステータスを指定して仮のデータを取得する</returns>
	public UserStoryData GetSpecialStoryData(int chapter, int selection)
	{
		UserStoryData data = GetChapter(chapter, selection);
		if(data == null)
		{
			// When nothing is stored, a fresh entry marked for new display with zero clears is
			// returned instead; it is not added to either list.
			data = new UserStoryData();
			data.chapter		= chapter;
			data.selection		= selection;
			data.flag_status	= (int)ContentData.EnumStoryStatusFlag.StatusNewDisp;
			data.clear_count	= 0;
			data.clear_date		= 0;
			data.SetMaster();
		}
		return data;
	}

	/// <summary>
	/// 新しいストーリーかどうか
	/// </summary>
	public bool isNewStory()
	{
		return flag_status == (short)ContentData.EnumStoryStatusFlag.StatusNewDisp;
	}
	/// <summary>
	/// クリアしたストーリーかどうか
	/// </summary>
	public bool isClearStory()
	{
		return flag_status == (short)ContentData.EnumStoryStatusFlag.StatusClear;
	}

	/// <summary>ストーリー情報</summary>
	public MasterStoryData MasterStory
	{
		get { return master_story; }
	}
	public void SetMaster()
	{
		master_story = new MasterStoryData(chapter, selection);
	}
	/// <summary>
	/// プレイ中のストーリー
	/// </summary>
	public UserStoryData PlayingStory
	{
		get { return playing_story; }
		set { playing_story = value; }
	}
	/// <summary>
	/// チュートリアル用ユーザストーリー
	/// </summary>
	public UserStoryData TutorialStory()
	{
		UserStoryData data = new UserStoryData();
		// Chapter 999, selection 1, with the StatusLib flag; like GetSpecialStoryData's fallback,
		// it is built with its master data but never stored.
		data.chapter		= 999;
		data.selection		= 1;
		data.flag_status	= (int)ContentData.EnumStoryStatusFlag.StatusLib;
		data.SetMaster();
		return data;
	}
	#endregion
}
