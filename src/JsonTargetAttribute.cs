using UnityEngine;

using System;

/// <summary>
/// リフレクション用属性クラス
/// </summary>
[AttributeUsage( AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true, Inherited = true )]
public class JsonTargetAttribute : Attribute
{
	/// <summary>
	/// リフレクション処理開放レベル/常に開放
	/// </summary>
	public const string TARGET_LEVEL_ALWAYS = "always";
	/// <summary>
	/// リフレクション処理開放レベル/低レベル処理
	/// </summary>
	public const string TARGET_LEVEL_NUMBER = "number";
	/// <summary>
	/// リフレクション処理開放レベル/データ復元処理
	/// </summary>
	public const string TARGET_LEVEL_DATA = "data";
	
	/// <summary>
	/// Opening level passed to the constructor: one of the TARGET_LEVEL_ constants above, or any
	/// other string.
	/// </summary>
	private string		targetLevel;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="targetLevel">リフレクション処理開放レベル</param>
	public JsonTargetAttribute( string targetLevel )
	{
		this.targetLevel = targetLevel;
	}
	
	/// <summary>
	/// Read-only. The level is fixed when the attribute is applied, and AllowMultiple lets one
	/// member carry several levels.
	/// </summary>
	public string TargetLevel{ 
		get{ return targetLevel;}
	}
}
