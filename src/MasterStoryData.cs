/*
 * Loads one story row by chapter and selection, giving its titles and story file name. It also
 * builds the name of the story's JSON asset bundle.
 */
using UnityEngine;

public class MasterStoryData : BaseMasterData
{
	// Column Names
	// chapter
	// selection
	// index_title
	// story_title
	// filename_story

	[SerializeField]
	private int chapter;
	[SerializeField]
	private int selection;
	[SerializeField]
	private string index_title;
	[SerializeField]
	private string story_title;
	[SerializeField]
	private string filename_story;

	public MasterStoryData(int chapter, int selection){
		string sql = string.Format(ContentData.SqlStrings.StrSelectMasterStory, chapter, selection);
		ExecSql(sql);
	}
	
	public int Chapter
	{
		get{ return chapter; }
		private set{ chapter = value; }
	}
	
	public int Selection
	{
		get{ return selection; }
		private set{ selection = value; }
	}
	
	public string IndexTitle
	{
		get{ return index_title; }
		private set{ index_title = value; }
	}
	
	public string StoryTitle
	{
		get{ return story_title; }
		private set{ story_title = value; }
	}
	
	public string FilenameStory
	{
		get{ return filename_story; }
		private set{ filename_story = value; }
	}

	~MasterStoryData(){
	}
	
	//
	// 以下にマスター以外のラッパー変数、メソッド。
	//
	/// <summary> アセットバンドル名を取得。</summary>
	public string StoryJsonAsset(){
		// Chapter and selection are each padded to four digits. For example, chapter 3 and
		// selection 12 give the server code plus "/00/sjs_0003_0012".
		return ContentData.GetServerFileCode( ContentData.EnumServerFileCode.Story ) + "/00/sjs_" + chapter.ToString("0000") + "_" + selection.ToString("0000");
	}
}
