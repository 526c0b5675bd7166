/// <summary>
/// None is reserved. Playable levels start at 1 with Lesson.
/// </summary>
public enum DifficultyLevel
{
	None = 0,	//予備として

    Lesson, // レッスン用（入門）
    Easy,   //イージー
    Normal, //ノーマル
    Hard,   //ハード
    Extra,  //エクストラ
}
