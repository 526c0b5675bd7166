/*
 * Fetches a file by URL through WWWManager and writes the received bytes to a local path in 1 MB
 * chunks, one chunk per frame, in a coroutine hosted by MonoUtility. The outcome is reported only
 * through static flags: each start method clears them, the callback or the write coroutine sets
 * them, and callers poll the properties. All calls share one set of flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// HTTP通信でデータ取得するためのユーティリティメソッド。
/// </summary>
public class HttpDataGetUtility
{
	// ローカルへデータ書き込みに失敗したか
	private static bool _blnError = false;

	// 書き込みに失敗したか
	private static bool _blnWriteError = false;

	// 容量オーバのエラーか
	private static bool _blnCapacityOver = false;

	// 書き込み進捗
	public static int WritePar = 0;

	/// <summary>
	/// Set only after the last chunk is written. It stays false on any failure, so pollers must
	/// also watch _BlnError to know the copy has ended.
	/// </summary>
	private static bool _blnCopyFinish = false;
	public static bool _BlnCopyFinish
	{
		get{ return _blnCopyFinish; }
	}

	public static bool _BlnError
	{
		// Also true for a non-OK response, which sets only _blnError. _BlnWriteError is true only
		// for folder or write failures.
		get{ return _blnError || _blnWriteError; }
	}

	public static bool _BlnWriteError
	{
		get{ return _blnWriteError; }
	}

	public static bool _BlnCapacityOver
	{
		get{ return _blnCapacityOver; }
	}

	/// <summary>
	/// WebサーバーからローカルPathにpathのデータを書き込みします。
	/// </summary>
	/// <param name="path">Path.</param>
	public static void DataCopy( string path )
	{
		string strSrcUrl = ResourceManager.GetDownloadURL( path ) + ContentData.FILENAME_EXTENSION;
		string strDstPath = ResourceManager.GetLocalPath( path ) + ContentData.FILENAME_EXTENSION;

		DebugLog.Default( strSrcUrl );
		_blnError = false;
		_blnCopyFinish = false;
		_blnWriteError = false;
		_blnCapacityOver = false;

		if( File.Exists( strDstPath ) ){
			File.Delete( strDstPath );
		}

		WWWManager www = new WWWManager();
		// The destination path goes in as the third argument and is read back from info.userInfo
		// in Download_callback.
		www.WWWRequest( strSrcUrl
		              , Download_callback
		              , strDstPath
		              , null
		             );
	}

	/// <summary>
	/// On OK, creates the destination folder and starts writeByte. Any other status, or a folder
	/// failure, sets the error flags, writes nothing and starts no coroutine.
	/// </summary>
	private static void Download_callback( WWW www, ConnectionResponse info ){
		ConnectionResponse.STATUS_CODE code = info.statusCode;
		switch( code ){
		case ConnectionResponse.STATUS_CODE.OK:
			{
				string strDstPath = info.userInfo.ToString();
				byte[] bytes = www.bytes;
				bool blnCreateDir = CreateDirectory( Path.GetDirectoryName( strDstPath ) );
				if( !blnCreateDir ){
					_blnError = true;
					_blnWriteError = true;
					break;
				}
				MonoUtility.MonoStartCoroutine( writeByte( bytes, strDstPath ) );
			}break;
		default:
			{
				Debug.Log( "Nodata:" + info.userInfo.ToString() );
				_blnError = true;
			}break;
		}
	}

	private static IEnumerator writeByte( byte[] bytes, string path ){
		using( FileStream fs = new FileStream( path, FileMode.Create, FileAccess.Write ) ){
			int idx = 0;
			// Example: for 2,621,440 bytes, maxCount is 3. Chunks at idx 0, 1 and 2 write
			// 1,048,576, 1,048,576 and 524,288 bytes, and WritePar reports 0, 33 and 66. It is
			// never set to 100 here.
			int maxCount = bytes.Length / 1048576 + 1;
			while( bytes.Length > idx * 1048576 ){
				try{
					WritePar = idx * 100 / maxCount;
					fs.Write( bytes
						  , idx * 1048576
						  , Mathf.Min( bytes.Length - idx * 1048576, 1048576 )
						 );
					DebugLog.Default( "write:" + idx );
				}catch{
					_blnWriteError = true;
				}
				if( _blnWriteError ){
					_blnError = true;
					DebugLog.Default( "書き込み失敗" );
					// Free space is multiplied by 1024*1024 before it is compared with the byte
					// length. Only when it is smaller is the failure also flagged as a capacity
					// overrun.
					long memSize = FileIOUtility.GetInternalMemoryAvailableSize();
					if( memSize * 1024 * 1024 < bytes.Length ){
						_blnCapacityOver = true;
						DebugLog.Default( "容量オーバー" );
					}
					break;
				}
				++idx;
				yield return null;
			}
		}
		// The using block has closed the stream by now, so the partial file can be deleted. Both
		// branches call MonoUtility.Reset to balance the MonoStartCoroutine that started this
		// coroutine.
		if( _blnWriteError ){
			// エラーの場合はデータを強制削除する
			if( File.Exists( path ) ){
				File.Delete( path );
			}
			MonoUtility.Reset();
		}else{
			_blnCopyFinish = true;
			MonoUtility.Reset();
		}
	}

	/// <summary>
	/// Uses the same flag reset and chunked write as the download path, but takes bytes already in
	/// memory. An existing file is left untouched and reported finished at once.
	/// </summary>
	public static void DebugWriteByte( byte[] bytes, string path ){
		_blnError = false;
		_blnWriteError = false;
		_blnCopyFinish = false;
		_blnCapacityOver = false;

		bool blnCreateDir = CreateDirectory( Path.GetDirectoryName( path ) );
		if( !blnCreateDir ){
			_blnError = true;
			_blnWriteError = true;
			return;
		}
		if( !File.Exists( path ) ){
			MonoUtility.MonoStartCoroutine( debugWriteByte( bytes, path ) );
		}else{
			_blnCopyFinish = true;
		}
	}

	private static IEnumerator debugWriteByte( byte[] bytes, string path ){
		using( FileStream fs = new FileStream( path, FileMode.Create, FileAccess.Write ) ){
			int idx = 0;
			int maxCount = bytes.Length / 1048576 + 1;
			while( bytes.Length > idx * 1048576 ){
				try{
					WritePar = idx * 100 / maxCount;
					fs.Write( bytes
						  , idx * 1048576
						  , Mathf.Min( bytes.Length - idx * 1048576, 1048576 )
						 );
					DebugLog.Default( "write:" + idx );
				}catch{
					_blnWriteError = true;
				}
				if( _blnWriteError ){
					_blnError = true;
					DebugLog.Default( "書き込み失敗" );
					long memSize = FileIOUtility.GetInternalMemoryAvailableSize();
					if( memSize * 1024 * 1024 < bytes.Length ){
						_blnCapacityOver = true;
						DebugLog.Default( "容量オーバー" );
					}
					break;
				}
				++idx;
				yield return null;
			}
		}
		if( _blnWriteError ){
			MonoUtility.Reset();
		}else{
			_blnCopyFinish = true;
			MonoUtility.Reset();
		}
	}

	/// <summary>
	/// StreamingAssetsフォルダよりローカルPathにpathのデータを書き込みします。
	/// PCコピー用
	/// </summary>
	/// <param name="path">Path.</param>
	public static void StreamingDataCopy( string path )
	{
		string strSrcUrl = @"file:///" + Application.streamingAssetsPath + "/" + path;
		string strDstPath = ResourceManager.GetLocalPath( path );
		
		_blnError = false;
		_blnCopyFinish = false;
		_blnWriteError = false;
		_blnCapacityOver = false;

		if( File.Exists( strDstPath ) ){
			File.Delete( strDstPath );
		}
		
		WWWManager www = new WWWManager();
		www.WWWRequest( strSrcUrl
		              , Download_callback
		              , strDstPath
		              , null
		             );
	}

	/// <summary>
	/// Returns false instead of throwing when creation fails. An existing folder counts as success.
	/// </summary>
	public static bool CreateDirectory( string filepath ){
		bool blnResult = false;
		try{
			Directory.CreateDirectory( filepath );
			blnResult = true;
		}catch{
			//エラー
		}
		return blnResult;
	}
}
