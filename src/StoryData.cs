/// <summary>
/// データ保持クラス
///		StoryDataは、各条件でのストーリーの全内容を保持する
/// </summary>
public class StoryData
{
	/// <summary>
	/// The lowercase public fields hold the data; each capitalised property below only returns its
	/// field, so any writes go through the fields.
	/// </summary>
	public int story_no;
	public int story_type;
	/// <summary>
	/// Message lines of this scene, held as an array of strings.
	/// </summary>
	public string[] story_message;
	public int story_character_id;
	public string story_character_name;
	public string music;
	public int music_loop;
	public string se;
	public StoryBackGround background;
	/// <summary>
	/// Character slots of this scene, each a StoryCharacter of the kind CharaLargeIcon displays.
	/// </summary>
	public StoryCharacter[] charactor;
	/// <summary>
	/// The quest that has to be cleared before this story can move on, as StoryGame describes.
	/// </summary>
	public StoryGame game;
	
	public int Story_no { get { return story_no; } }
	public int Story_type { get { return story_type; } }
	public string[] Story_message { get { return story_message; } }
	public int Story_character_id { get { return story_character_id; } }
	public string Story_character_name { get { return story_character_name; } }
	public string Music { get { return music; } }
	public int Music_loop { get { return music_loop; } }
	public string Se { get { return se; } }
	public StoryBackGround Background { get { return background; } }
	public StoryCharacter[] Charactor { get { return charactor; } }
	public StoryGame Game { get { return game; } }
}
