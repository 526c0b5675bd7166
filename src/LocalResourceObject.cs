/*
 * Asset loader variant that reads only from the raw-data local path and never writes a cache copy.
 */
using System;
using UnityEngine;

/// <summary>
/// アセットバンドル読み込みクラスの派生サンプル。
/// 常にローカルに求める。
/// </summary>
public class LocalResourceObject : AssetResourceObject
{
	/// <summary>
	/// The isCache argument is ignored; false is always passed to the base constructor.
	/// </summary>
	public LocalResourceObject( string name, bool isCache, Action<ResourceObject> act ) : base( name, false, act )
	{
	}
	
	//--------------------------------------
	// リクエストパスの設定処理
	//--------------------------------------
	public override bool SetFilePath()
	{
		// 必ず設定し直す
		_blnFileExists	= false;
		_blnFileCache	= false;
		_strRequestPath	= "file://";
		
		string strRawPath	= ResourceManager.GetRawdataLocalPath(GetName());
		_strRequestPath		= _strRequestPath + strRawPath;
		
		if(!System.IO.File.Exists(strRawPath)){
        	return false;
       	}
		
		return true;
	}
}
