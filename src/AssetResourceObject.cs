/*
 * Loads a named resource through Unity's WWW, either from the local cache path or from a download
 * URL. It keeps the finished request so callers can read it as an asset bundle, game object,
 * texture, text, bytes or audio clip. OnOpen resolves the request path with SetFilePath and then
 * calls StartCoroutine. The coroutine in GetEnumerator waits up to 30 seconds, records success or
 * failure, writes downloaded data to the local path when caching applies, and then runs the
 * registered actions. IsConstructed requires both the opened state and the success flag, and each
 * getter returns null until it holds. Subclasses change where data comes from by overriding
 * SetFilePath and GetExtensionName.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

public class AssetResourceObject : ResourceObject {
	// フィールド
	protected bool		_blnFileExists = false;		// ファイルチェックフラグ
	/// <summary>
	/// Set only when a request finishes without error, and cleared by OnClose, so the next OnOpen
	/// requests the resource again.
	/// </summary>
	private bool		_blnConstructed = false;	// Constructedにする為のフラグ
	private WWW			_wwwFile = null;			// ロードファイル
	/// <summary>
	/// A cache write also requires _blnFileExists to be false, so data that was read from the local
	/// path is never written back.
	/// </summary>
	protected bool		_blnFileCache = true;		// キャッシュ保存するならTrue
	
	protected string	_strRequestPath = string.Empty;

	/// <summary>
	/// The action is registered here, so it runs when the first load ends, and again right away on
	/// any later OnOpen of an already constructed object.
	/// </summary>
	public AssetResourceObject( string name, bool isCache, Action<ResourceObject> act ) : base( name )
	{
		_blnFileCache = isCache;

		AddAction( act );
	}

	//--------------------------------------
	// 拡張子フィールド
	//--------------------------------------
	// 拡張子
	public static readonly string	BUNDLE_SUFFIX = ".smile";	

	//--------------------------------------
	// オーバーライドメソッド
	//--------------------------------------
	// オープン時処理
	public override void OnOpen()
	{
		// 既に読み込みが完了しているならスルー
		if( IsConstructed() ){
			// Already loaded: the request is skipped, but the actions still run so that a new
			// caller is notified.
			DebugLog.Default("「"+GetName()+"」は既に構築済み");
			CallAction();
			return;
		}
		
		base.OnOpen();
		
		// When no path can be resolved, the object is marked failed and the actions still run, so
		// callbacks must check the state rather than assume a loaded asset.
		if( !SetFilePath() ){
			DebugLog.Default("「"+GetName()+"」の読み込みパス変換で失敗。NOMASTERエラー");
			SetFailed();
			CallAction();
			return;
		}
		
		StartCoroutine();
	}
	
	//--------------------
	// 拡張子名取得
	//--------------------
	// なしだと拡張子はなしでロードを試みる
	public virtual string GetExtensionName()
	{
		// An empty string means names are requested exactly as given, with no suffix.
		return string.Empty;
	}
	
	//--------------------
	// 読み込みパスをセット
	//--------------------
	public virtual bool SetFilePath()
	{
		// ファイル名からファイルパス判定
		FileDownloadUtility.FILE_STATUS	status = 
			FileDownloadUtility.CheckFileExistAndHash(GetName());
		string tmpPath = string.Empty;
		
		// DOWNLOAD and NOMASTER both build the URL as download base + platform name + "/" + name +
		// suffix, e.g. name "a/b" with the bundle suffix ends in PLATFORM_NAME + "/a/b.smile".
		// Only LOCAL sets _blnFileExists, which later stops the coroutine from rewriting the cache
		// file.
		switch(status)
		{
		case FileDownloadUtility.FILE_STATUS.DOWNLOAD:
			// URLからDL
			tmpPath = ResourceManager.DOWNLOAD_URL + AppConstant.PLATFORM_NAME
						+ "/" + GetName() + GetExtensionName();
			
			_strRequestPath = tmpPath;
			break;
			
		case FileDownloadUtility.FILE_STATUS.LOCAL:
			// ローカルファイルから
			_blnFileExists	= true;
			
			tmpPath = "file://";
			tmpPath = tmpPath + ResourceManager.LOCAL_PATH 
							+ GetName() + GetExtensionName();
			
			_strRequestPath	= tmpPath;
			break;
			
		case FileDownloadUtility.FILE_STATUS.NOMASTER:
			// URLからDL
			tmpPath = ResourceManager.DOWNLOAD_URL + AppConstant.PLATFORM_NAME
						+ "/" + GetName() + GetExtensionName();
			
			_strRequestPath = tmpPath;
			break;
			
		// Any other status leaves _strRequestPath unchanged and makes OnOpen fail the object.
		default:
			return false;
		}
		
		return true;
	}

	//--------------------
	// コルーチン
	//--------------------
	public override IEnumerator GetEnumerator()
	{
		// Set when creating the folder or writing the file fails; in that case an error dialog
		// replaces the normal action call.
		bool	writeError = false;
		
		DebugLog.Default("「"+GetName()+"」リクエスト開始");
		
		// The request headers from AppConstant are sent on every load, including local file reads.
		_wwwFile = new WWW( _strRequestPath, null, AppConstant.DicRequestHeader );

		// 例外失敗
		if( _wwwFile == null ){
			SetFailed();
			DebugLog.Error("「"+GetName()+"」リクエスト失敗 WWWクラスがNULL");
		}else{
			// タイムアウトフラグ
			bool	isTimeout = false;
	
			// タイムアウトタイマー
			float	requestTime = Time.time;

			while( !_wwwFile.isDone ){
				// The timeout is measured with Time.time, so it counts scaled game time; a request
				// still pending after 30 seconds ends the wait and is treated as failed.
				if( Time.time - requestTime < 30f ){
					yield return null;
				}else{
					isTimeout = true;
					break;
				}
			}
	
			if( isTimeout ){
				// タイムアウト
				SetFailed();
				DebugLog.Error("「"+GetName()+"」リクエスト失敗 タイムアウト");
			}else{
				if( _wwwFile != null ){
					
					if( string.IsNullOrEmpty(_wwwFile.error) ){
						if( !_wwwFile.isDone ){
							// 読み込めなかったので強制解放
							if(_wwwFile.assetBundle != null){
								_wwwFile.assetBundle.Unload(true);
							}
							_wwwFile.Dispose();
							_wwwFile = null;
							SetFailed();
							DebugLog.Error("「"+GetName()+"」リクエスト受信失敗 WWWクラスisDone　False");
						}else{
							// Success is recorded before the cache write, so the loaded data stays
							// readable even if the write fails and the actions are skipped.
							_blnConstructed = true;
							
							// ローカルファイルを新規作成
							if( !_blnFileExists && _blnFileCache ){
								try {
									DebugLog.Default("「"+GetName()+"」ファイル出力開始");
									string strPath = ResourceManager.LOCAL_PATH + GetName() + GetExtensionName();
									
									// フォルダがなかった時のfsフォルダ作成失敗情報が欲しい
									try{
										// A folder failure is logged and flagged, but the write
										// below is still attempted, and any exception from it is
										// caught by the outer handler.
										System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(strPath));
									}catch(System.Exception e){
										DebugLog.Error("「"+GetName()+"」フォルダ作成に失敗:"+e.ToString());
										writeError = true;
									}
									
									// FileMode.Create truncates any existing file at this path
									// before the full response is written.
									using( FileStream fs = new FileStream(
										strPath, 
										FileMode.Create, 
										FileAccess.Write
									) )
									{
										fs.Write( _wwwFile.bytes, 0, _wwwFile.bytes.Length );
									}
			                		
			                		// ハッシュ値書き出し
			                		FileDownloadUtility.UpdateDownloadFlag(GetName());
								} catch( Exception e ) {
									DebugLog.Error("「"+GetName()+"」ファイル出力に失敗:"+e.ToString());
									writeError = true;
								}
							}
						}
					}else{
						DebugLog.Error("「"+GetName()+"」リクエスト失敗 WWWクラスがERROR:"+_wwwFile.error);
						_wwwFile.Dispose();
						_wwwFile = null;
						SetFailed();
					}
				}
			}
		}
		
		// After a write failure the actions are never called; closing the dialog loads TitleScene
		// instead.
		if(writeError)
		{
			// 空きサイズ取得
			long memSize = FileIOUtility.GetInternalMemoryAvailableSize();
			
			DialogUtil.OpenDefaultDialogError(
				"エラー",
				"ダウンロードファイルの書き込みに失敗しました。"
					+"\n内蔵ストレ－ジなどの容量をご確認下さい。",
				() => {
					// ゲーム継続不能 -> タイトルに戻す
					Application.LoadLevel("TitleScene");
				}
			);
		}
		else
		{
			CallAction();
		}
		// Clears the coroutine handle held by the base class once the load has ended, whichever
		// branch it took.
		_monoCoroutine = null;
	}

	// クローズ時処理
	public override void OnClose()
	{
		// Closing drops the constructed state; only a finished request is released here, and
		// unloading the bundle with true also destroys objects loaded from it.
		base.OnClose();
		_blnConstructed = false;
		
		if( _wwwFile != null && _wwwFile.isDone ){
			if(_wwwFile.assetBundle != null){
				_wwwFile.assetBundle.Unload(true);
			}
			_wwwFile.Dispose();
			_wwwFile = null;
		}
	}

	// 削除時処理
	public override void OnDelete()
	{
		base.OnDelete();
		
		// Unlike OnClose, deletion releases the WWW even if the request has not finished.
		if( _wwwFile != null ){
			if(_wwwFile.assetBundle != null){
				_wwwFile.assetBundle.Unload(true);
			}
			_wwwFile.Dispose();
			_wwwFile = null;
		}
	}
	
	// 構築完了判定
	public override bool IsConstructed()
	{
		// Both checks must hold, so a closed object never reports itself as constructed.
		return IsOpened() && _blnConstructed;
	}

	/// <summary>
	/// Each getter returns null until IsConstructed is true, and after the WWW has been released;
	/// the bundle-based getters also return null when the response holds no asset bundle.
	/// </summary>
	public WWW GetWWW()
	{
		if( !IsConstructed() )return null;

		return _wwwFile;
	}

	public AssetBundle GetAssetBundle()
	{
		if( !IsConstructed() )return null;
		
		if( _wwwFile == null || _wwwFile.assetBundle == null )return null;

		return _wwwFile.assetBundle;
	}

	public GameObject GetGameObject()
	{
		if( !IsConstructed() )return null;

		if( _wwwFile == null || _wwwFile.assetBundle == null )return null;

		// The main asset is cast with as, so a bundle whose main asset is not a GameObject gives
		// null.
		return _wwwFile.assetBundle.mainAsset as GameObject;
	}

	public Texture2D GetTexture2D()
	{
		if( !IsConstructed() )return null;

		if( _wwwFile == null )return null;

		return _wwwFile.texture;
	}
	
	public string GetText()
	{
		if( !IsConstructed() )return null;

		if( _wwwFile == null )return null;

		return _wwwFile.text;
	}
	
	public byte[] GetBytes()
	{
		if( !IsConstructed() )return null;
		
		if( _wwwFile == null )return null;

		return _wwwFile.bytes;
	}
	
	public AudioClip GetAudioClip()
	{
		if( !IsConstructed() )return null;

		if( _wwwFile == null )return null;

		return _wwwFile.audioClip;
	}
	
	// 強制解放
	// リセットさせるまで不完全なオブジェクトを返し続ける
	public void EarlyDelete()
	{
		// Acts only on a constructed object that has a bundle. Unload(false) frees the bundle but
		// keeps objects already loaded from it, and the cleared _wwwFile makes the later getters
		// return null.
		if( !IsConstructed() )return;

		if( _wwwFile == null || _wwwFile.assetBundle == null )return;
		
		BlnEarlyDeleteFlg = true;
		
		// 強制解放フラグをオン
		_wwwFile.assetBundle.Unload(false);

		// 解放
		_wwwFile.Dispose();
		_wwwFile = null;

		SetFailed();
	}
	
	//--------------------
	// デバッグ文字表示処理
	//--------------------
	protected override void OnDebugGUI(DebugGUINode node)
	{
		// Passes the current WWW, which is null after a failure or a release.
		OnDefaultDebugGUI(node, _wwwFile);
	}
}
