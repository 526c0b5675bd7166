/*
 * Holds one character slot of a story scene; CharaLargeIcon reads Id, Image and Face for its
 * sprites and runs each Action entry once.
 */
using System;

/// <summary>
/// データ保持クラス
///		StoryCharacterはキャラクターを定義する
/// </summary>
public class StoryCharacter
{
	public int id;
	public string position;
	public int image;
	public int face;
	public string[] action;
	
	public int Id { get { return id; } }
	public string Position { get { return position; } }
	public int Image { get { return image; } }
	public int Face { get { return face; } }
	public string[] Action { get { return action; } }
}
