/*
 * Holds one story clear condition: a number, a type code and two string values, each exposed
 * through a read-only property.
 */
using System;

/// <summary>
/// ストーリーのクリア条件
/// </summary>
public class StoryClearPoint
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
