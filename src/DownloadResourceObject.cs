/*
 * Asset loader variant that always requests the file from the raw-data server URL and ignores any
 * local copy.
 */
using System;
using UnityEngine;

/// <summary>
/// アセットバンドル読み込みクラスの派生サンプル。
/// 直接サーバーへ要求する。
/// </summary>
public class DownloadResourceObject : AssetResourceObject
{
	public DownloadResourceObject( string name, bool isCache, Action<ResourceObject> act ) : base( name, isCache, act )
	{
	}
	
	//--------------------------------------
	// リクエストパスの設定処理
	//--------------------------------------
	public override bool SetFilePath()
	{
		// 必ず設定し直す
		_blnFileExists = false;
		
		// ダウンロード先を固定で設定
		_strRequestPath = ResourceManager.GetRawdataURL(
			GetName() + GetExtensionName()
		);
		
		// Always succeeds; because _blnFileExists is false, the base coroutine writes the response
		// to the local path whenever caching was requested.
		return true;
	}
}
