/// <summary>
/// データ保持クラス
///		StoryGameは進行不能になっているストーリーを進行させるために直前にクリアする必要があるクエストを定義する
/// </summary>
public class StoryGame
{
	/// <summary>
	/// Together with challenge_level this picks the quest; the properties only read these fields.
	/// </summary>
	public int mid;
	public int challenge_level;
	
	public int Mid { get { return mid; } }
	public int Challenge_level { get { return challenge_level; } }
}
