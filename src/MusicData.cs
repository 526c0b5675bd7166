// =============================================================
//			暗記クラス
//			.json形式のデータをパースするためのクラス
// =============================================================

public class MusicData
{
	public int				music_no;
	public int				music_level;
	/// <summary>
	/// Holds whether the piece is a live or a festival.
	/// </summary>
	public string			music_type;				// ライブかフェスティバルか
	public string			music_title;
	public string 			music_path;
	public double 			music_modeStartFrame;	// サビ（途中変更モード）開始
	public double 			music_modeEndFrame;		// サビ（途中変更モード）終了
	public double 			music_endFrame;			// 終了フレーム
	public int				max_score;
	public int				max_combo;
	public int				motion_pattern;
	/// <summary>
	/// This value adjusts the start time of the piece.
	/// </summary>
	public double 			music_frame_offset; 	// 開始時間の調整
	public MusicCharactor[] charactor;
	public int[] 			item_position;
	public int				item_rate;
	public MusicVoice[] 	voice_position;
	/// <summary>
	/// Each entry holds one note's raw timing and lane, which TrackData.Initialization later turns
	/// into movement values.
	/// </summary>
	public TrackData[]		track;
	public int				format_version;

	/// <summary>
	/// These are float views over the double mode frames: reading narrows the value to float, and
	/// writing stores it back into the same double field.
	/// </summary>
	public	float FltEyeContactStart { get { return (float)music_modeStartFrame; } set { music_modeStartFrame = value; } }				// 視線移動 開始
	public	float FltEyeContactEnd { get { return (float)music_modeEndFrame; } set { music_modeEndFrame = value; } }					// 視線移動 終了
	/// <summary>
	/// The end frame is exposed the same way, as a float view over music_endFrame.
	/// </summary>
	public	float FltMusicEndFrame { get { return (float)music_endFrame; } set { music_endFrame = value; } }
}

public class MusicCharactor{
	public int	cid;
	public int	position;
	public int	motion_index;
}

public class MusicVoice{
	public int	id;
	public int	rate;
	public int	voice_group;
}
