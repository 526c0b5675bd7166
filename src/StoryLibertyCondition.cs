/*
 * Holds one unlock condition with the same layout as StoryClearPoint: a number, a type code and
 * two string values.
 */
using System;

/// <summary>
/// ライベーション開封条件
/// </summary>
public class StoryLibertyCondition
{
	public int no;
	public int type;
	public string value1;
	public string value2;
	
	public int No { get { return no; } }
	public int Type { get { return type; } }
	public string Value1 { get { return value1; } }
	public string Value2 { get { return value2; } }
}
