/*
 * Expands #tag# markers in message text, and measures or wraps text by display width. A character
 * counts as 1 when it is a single UTF-8 byte and as 2 otherwise. Widths are given in two-unit
 * characters, so a length of 10 allows 20 units per line.
 */
using System;
using UnityEngine;
using System.Text;

/// <summary>
/// 文字列変換用ユーティリティ。
/// </summary>
public class StringUtility {

	private const char DELIMITER_CHAR = '#';
	
	private const string TAG_NAME = "name";

	/// <summary>
	/// 特殊記号（#[tag]#）を置換する。
	/// ユーザ名等を文章内に反映させる。
	/// </summary>
	/// <returns>The chara group string.</returns>
	/// <param name="str">ベースとなる文字列</param>
	public static string ExchangeMessageString( string str )
	{
		string strResult= string.Empty;
		// Text between '#' signs alternates plain, tag, plain: "Hi #name#!" splits into "Hi ",
		// "name" and "!" and becomes "Hi ユーザ名!". An unpaired '#' makes the rest a tag, so "a#b"
		// gives "a".
		string[] strTags = str.Split( DELIMITER_CHAR );
		for( int i=0; i<strTags.Length; ++i ){
			if( i % 2 == 0 ){
				strResult += strTags[i];
			}else{
				strResult += tagExchange( strTags[i] );
			}
		}
		return strResult;
	}

	/// <summary>
	/// Returns the expanded text, and in the second slot the raw name of an unknown tag: "x#se1#y"
	/// gives "xy" and "se1". With several unknown tags the last one wins; with none the slot is
	/// empty.
	/// </summary>
	public static string[] ExchangeMessageEffectString( string str )
	{
		string[] strResult = new string[ 2 ];
		string sWk = string.Empty;
		string sSE = string.Empty;
		string[] strTags = str.Split( DELIMITER_CHAR );
		for( int i=0; i<strTags.Length; ++i ){
			if( i % 2 == 0 ){
				sWk += strTags[i];
			}else{
				string sTag = tagExchange( strTags[i] );
				sWk += sTag;
				if( sTag == string.Empty ){
					sSE = strTags[i];
				}
			}
		}
		strResult[0] = sWk;
		strResult[1] = sSE;
		return strResult;
	}

	/// <summary>
	/// Only "name" is known; any other tag expands to an empty string.
	/// </summary>
	private static string tagExchange( string tag )
	{
		string strResult = string.Empty;
		if( tag == TAG_NAME ){
			strResult = "ユーザ名";
		}
		return strResult;
	}

	/// <summary>
	/// 指定された改行コードが適切であるか検証を行います。
    /// ※末尾が改行コードの場合はOK
	/// </summary>
	/// <param name="str">改行チェック対象の文字列。</param>
	/// <param name="length">１行の最大文字数。</param>
	/// <returns><c>true</c>, if line feed was checked, <c>false</c> otherwise.</returns>
	public static bool CheckLineFeed(string str, int length)
	{
		// Null, empty or a length below 1 counts as valid. Otherwise each line between '\n' must
		// be at most length*2 units; with length 10, eleven full-width characters on one line give
		// false.
		if (string.IsNullOrEmpty(str) || length < 1)
		{
			return true;
		}

		int byteCount = GetByteCount(str);
		int maxLength = length * 2;
		if (byteCount < maxLength)
		{
			return true;
		}
		
		string[] lines = str.Split('\n');
		foreach (string line in lines)
		{
			if (GetByteCount(line) > maxLength)
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// 自動改行処理.
	/// </summary>
	/// <param name='str'>Str.</param>
	/// <param name='length'>Length.</param>
	public static string AutomaticLineFeed( string str, int length )
	{	
		if (string.IsNullOrEmpty(str) || length < 1)
		{
			return str;
		}
		
		int byteCount = GetByteCount(str);
		int maxLength = length * 2;
		if (byteCount < maxLength)
		{
			return str;
		}
				
		string one = string.Empty;
		string lineStr = string.Empty;
		string result = string.Empty;
		int newLength = 0;
		// Walks one character at a time. A line is closed when it reaches maxLength exactly, or
		// when the next character would pass it, which moves that character to the next line. With
		// length 2 (4 units), "abcあ" becomes "abc\nあ" and "あいう" becomes "あい\nう". A final '\n' in
		// the input is dropped.
		for (int i = 0; i < str.Length; ++i)
		{
			one = str[i].ToString();
			if (one.Equals("\n"))
			{
				// 最後が改行の場合は改行を追加しない
				if (i == str.Length - 1)
				{
					continue;
				}
				// 行と改行を追加する
				result += lineStr;
				result += one;
				lineStr = string.Empty;
			} else {
				newLength = GetByteCount(lineStr) + GetByteCount(one);
				if (newLength == maxLength)
				{
					result += lineStr;
					result += one;
					// 文が終わらない場合は改行を入れる
					if (i < str.Length - 1)
					{
						result += "\n";
					}
					lineStr = string.Empty;
				}
				else if (newLength > maxLength)
				{
					result += lineStr;
					result += "\n";
					lineStr = one;
				}
				else 
				{
					lineStr += one;
				}				
			}
		}
		
		// 残り文字列がある場合はresultに連結する
		if (!string.IsNullOrEmpty(lineStr))
		{
			result += lineStr;
		}
		
		return result;
	}

	/// <summary>
	/// 文字列のバイト数を計算する。
	/// 
	/// ※全角文字を２の倍数で数えるため、文字色タグの全角文字は設定してはいけない。
	/// ex.)"&lt;color=#f59400ff&gt;あああ&lt;/color&gt;"
	/// 
	/// </summary>
	/// <param name="str"></param>
	/// <returns></returns>
	private static int GetByteCount(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return 0;
		}
		
		int count = 0;
		for (int i = 0; i < str.Length; ++i)
		{
			// ASCII characters count 1; everything else, including half-width katakana, counts 2.
			if (Encoding.UTF8.GetByteCount(str[i].ToString()) == 1)
			{
				++count;
			}
			else 
			{
				count += 2;
			}
		}
		
		return count;
	}
}
