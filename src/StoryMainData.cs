/// <summary>
/// ストーリーの全条件を保持するクラス
/// </summary>
public class StoryMainData
{
	public int story_mode;
	public int stage;
	/// <summary>
	/// Unlock conditions for this story, one StoryLibertyCondition per entry.
	/// </summary>
	public StoryLibertyCondition[] liberty_condition;
	public string title;
	public string title_bg_pic;
	/// <summary>
	/// One StoryData per scene, each with its own messages, music, background and characters.
	/// </summary>
	public StoryData[] data;
	/// <summary>
	/// Sound effect names listed at story level, apart from the single se string each StoryData
	/// carries.
	/// </summary>
	public string[] se_list;
	public StoryClearPoint[] clear_point;
	public string format_version;
	public int create_date;
	
	public int Story_mode { get { return story_mode; } }
	public int Stage { get { return stage; } }
	public StoryLibertyCondition[] Liberty_condition { get { return liberty_condition; } }
	public string Title { get { return title; } }
	public string Title_bg_pic { get { return title_bg_pic; } }
	public StoryData[] Data { get { return data; } }
	public string[] SeList { get { return se_list; } }
	public StoryClearPoint[] Clear_point { get { return clear_point; } }
	public string Format_version { get { return format_version; } }
	public int Create_date { get { return create_date; } }
}
