/*
 * Holds a story scene's background picture number and action string.
 */
using System;

/// <summary>
/// データ保持クラス
///		StoryBackGroundは背景を定義する
/// </summary>
public class StoryBackGround
{
	public int image;
	public string action;
	
	public int Image { get { return image; } }
	public string Action { get { return action; } }
}
