/*
 * Stateless static helpers. They cover: dispose-and-reset of a reference, a generic clamp,
 * counting and trimming leading lines of text, thousands-separator formatting, copying an array
 * with resizing, and evaluating cubic Bezier curves on floats and Vector2.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

static public class CommonLib
{
	static public void SafeDispose<Type>(ref Type obj) where Type : IDisposable
	{
		if (obj != null) {
			obj.Dispose();
			// Resets the caller's variable through ref, so a second call finds null and does
			// nothing.
			obj = default(Type);
		}
	}
	
#region 汎用
	static public T DLClamp<T>(T a, T _min, T _max) where T : IComparable
	{
		// When _min is greater than _max the result is always _min, because the lower bound is
		// checked first.
		if ( a.CompareTo( _min ) < 0 ) {
			return _min;
		}
		if ( a.CompareTo ( _max ) > 0 ) {
			return _max;
		}
		return a;
	}
	
#endregion

#region string操作系
	/// <summary>
	/// 文字列の行数を数えます。
	/// </summary>
	/// <returns>
	/// 文字列の行数を返します。
	/// </returns>
	static public int GetStringLineNum(string s)
	{
		int p = 0;
		
		// Counting starts at 1, so "" gives 1 and "a\nb\n" gives 3; a null string throws.
		int count = 1;
		while(true){
			int pos = s.IndexOf('\n', p);
			
			if (pos < 0) {
				break;
			}
			
			count++;
			p = pos+1;
		}
		
		return count;
	}
	
	static public void TrimStringTopLine(ref string s, int num)
	{
		// Removes the first num lines. For "a\nb\nc" with num 2, the second newline is at index 3,
		// so Remove(0, 4) leaves "c". With num 0 or 1 only the first line goes, and if there are
		// fewer newlines than num the string becomes empty.
		int pos = -1;
		int p = 0;
		
		int count = 1;
		while(true){
			int pp = s.IndexOf('\n', p);
			pos = pp;
			
			if (pp < 0) {
				break;
			}
			
			if (count >= num) {
				break;
			}
			
			count++;
			p = pp+1;
		}
		
		if (pos >= 0) {
			s = s.Remove(0, pos+1);
		}
		else {
			s = string.Empty;
		}
	}
	
	
	#region カンマを追加
	/// <summary>
	/// カンマを追加し、先頭と末尾に文字列を追加します。
	/// </summary>
	/// <returns>
	/// カンマを追加した文字列を返します。
	/// </returns>
	/// <example><code>
	/// (10000).ToStringWithComma()       => "10,000"
	/// (1000).ToStringWithComma("$")     => "$1,000"
	/// (-10000).ToStringWithComma("&yen;") => "&yen;-10,000"
	/// (12345.678F).ToStringWithComma("+") => "+12,346"
	/// (-9876.543M).ToStringWithComma("", " p") => "-9,877 p"
	/// </code></example>
	/// <param name="prefix">先頭に付ける文字列</param>
	/// <param name="suffix">末尾に付ける文字列</param>
	static public string ToStringWithComma<T>(this T value, string prefix = "", string suffix = "") where T : struct,IFormattable
	{
		// The "#,0" format rounds to a whole number using the current culture's group separator.
		return String.Format("{1}{0:#,0}{2}", value, prefix, suffix);
	}
	#endregion 	// カンマを追加
#endregion 	// 文字列操作系

#region 配列操作
	static public void CopyArray<SrcType, DstType>(SrcType[]src, ref DstType[] dst)
	{
		if (src == null) {
			dst = null;
			return;
		}
		
		// The existing dst array is reused only when its length already matches; otherwise it is
		// reallocated.
		if (dst == null || dst.Length != src.Length) {
			dst = new DstType[src.Length];
		}
		
		try {
			// Array.Copy throws when the element types cannot be converted; the error is logged
			// and dst becomes null.
			Array.Copy(src, dst, src.Length);
		}
		catch (Exception e) {
			DebugLog.Error(e.ToString());
			dst = null;
		}
	}
#endregion	// 配列操作

#region ベジエ曲線
	//ベジエ曲線による位置計算(x) t は0以上1以下
	static public float BezierCurveX(float x1,float x2,float x3, float x4, float t)
	{
		// Cubic Bernstein form: t = 0 returns x1, t = 1 returns x4, and t = 0.5 returns (x1 + 3x2
		// + 3x3 + x4) / 8.
		return Mathf.Pow((1-t),3) * x1 + 3 * Mathf.Pow((1-t),2) * t * x2 + 3 * (1 - t) * Mathf.Pow(t,2) * x3 + Mathf.Pow(t,3) * x4;
	}

	//ベジエ曲線による位置計算(y) t は0以上1以下
	static public float BezierCurveY(float y1,float y2,float y3, float y4, float t)
	{
		return Mathf.Pow((1-t),3) * y1 + 3 * Mathf.Pow((1-t),2) * t * y2 + 3 * (1 - t) * Mathf.Pow(t,2) * y3 + Mathf.Pow(t,3) * y4;
	}
	
	//ベジエ曲線による位置計算 t は0以上1以下
	static public Vector2 BezierCurve(Vector2 p1,Vector2 p2,Vector2 p3, Vector2 p4,float t){
		return new Vector2(BezierCurveX(p1.x, p2.x, p3.x, p4.x, t),BezierCurveY(p1.y, p2.y, p3.y, p4.y, t));
	}
#endregion


}
