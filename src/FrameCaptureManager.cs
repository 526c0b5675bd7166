/*
 * Captures the screen after a frame is drawn into a numbered PNG file under the user's rawdata tmp
 * folder, and keeps a quarter-size PNG thumbnail in memory under the same number.
 * DeleteScreenCapture then copies the chosen capture to the large support photo path, writes its
 * thumbnail to the icon path, deletes the tmp file of every number up to the array's length, and
 * empties the array. The object persists across scene loads, so the thumbnails survive until that
 * call.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// ライブ中の画面キャプチャを一時ファイルに保存し、サムネイルを保持するクラス
/// </summary>
public class FrameCaptureManager : Singleton<FrameCaptureManager>
{
	// サムネイルの縮小率（画面サイズの1/4）
	private const int THUMBNAIL_SCALE = 4;

	// キャプチャ番号ごとのサムネイル（PNG）
	private byte[][] _bytThumbnails = new byte[0][];

	public byte[][] ListTumbnail
	{
		get { return _bytThumbnails; }
	}

	public override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// 現在のサポート写真のサムネイルのパス（rawdataからの相対パス）
	/// </summary>
	public static string GetThumbnailFilePath()
	{
		return DataManager.GetUserStatusData().GetIconImage();
	}

	/// <summary>
	/// キャプチャの一時ファイルのパス（rawdataからの相対パス）。-1は現在のサポート写真
	/// </summary>
	public static string GetTmpFilePath(int index)
	{
		if( index < 0 )
		{
			return DataManager.GetUserStatusData().GetLargeIconImage();
		}
		return ContentData.GetServerRawdataFileCode(ContentData.EnumServerRawdataFileCode.User) + "/tmp/capture_" + index + ".png";
	}

	/// <summary>
	/// 画面をキャプチャする。failedには失敗時にtrueを渡す
	/// </summary>
	public void Shutter(int index, Action<bool> failed)
	{
		StartCoroutine(capture(index, failed));
	}

	private IEnumerator capture(int index, Action<bool> failed)
	{
		// 描画が終わってから読み込む
		yield return new WaitForEndOfFrame();

		bool blnFailed = false;
		try
		{
			Texture2D tex = new Texture2D(Screen.width, Screen.height);
			tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			tex.Apply();

			// For example, a 1920x1080 screen gives a 480x270 thumbnail; Max keeps at least one
			// pixel on a side when the screen is under four pixels.
			Texture2D thumb = new Texture2D(Mathf.Max(1, Screen.width / THUMBNAIL_SCALE), Mathf.Max(1, Screen.height / THUMBNAIL_SCALE));
			for( int y = 0; y < thumb.height; y++ )
			{
				for( int x = 0; x < thumb.width; x++ )
				{
					// Each thumbnail pixel samples the full capture bilinearly at the same
					// fraction of width and height.
					thumb.SetPixel(x, y, tex.GetPixelBilinear((float)x / thumb.width, (float)y / thumb.height));
				}
			}
			thumb.Apply();

			string path = ResourceManager.GetRawdataLocalPath(GetTmpFilePath(index));
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, tex.EncodeToPNG());

			// The array grows to index+1, so numbers skipped in between stay null.
			if( _bytThumbnails.Length <= index )
			{
				Array.Resize(ref _bytThumbnails, index + 1);
			}
			_bytThumbnails[index] = thumb.EncodeToPNG();

			Destroy(tex);
			Destroy(thumb);
		}
		catch( Exception e )
		{
			DebugLog.Error("画面キャプチャ失敗 " + e.Message);
			blnFailed = true;
		}

		// On success the callback gets false; an exception above is logged and gives true instead.
		if( failed != null )
		{
			failed(blnFailed);
		}
	}

	/// <summary>
	/// 選んだキャプチャを現在のサポート写真として保存し、一時ファイルをすべて消す。failedには失敗時にtrueを渡す
	/// </summary>
	public void DeleteScreenCapture(int index, Action<bool> failed)
	{
		bool blnFailed = false;
		try
		{
			string large = ResourceManager.GetRawdataLocalPath(GetTmpFilePath(-1));
			string small = ResourceManager.GetRawdataLocalPath(GetThumbnailFilePath());
			Directory.CreateDirectory(Path.GetDirectoryName(large));
			Directory.CreateDirectory(Path.GetDirectoryName(small));
			// An existing support photo is overwritten.
			File.Copy(ResourceManager.GetRawdataLocalPath(GetTmpFilePath(index)), large, true);
			// An index outside the array throws here and is reported as a failure after the large
			// file has already been copied.
			File.WriteAllBytes(small, _bytThumbnails[index]);

			// Numbers that never got a capture have no file, which File.Delete passes over.
			for( int i = 0; i < _bytThumbnails.Length; i++ )
			{
				File.Delete(ResourceManager.GetRawdataLocalPath(GetTmpFilePath(i)));
			}
			_bytThumbnails = new byte[0][];
		}
		catch( Exception e )
		{
			DebugLog.Error("キャプチャの削除または移動に失敗 " + e.Message);
			blnFailed = true;
		}

		if( failed != null )
		{
			failed(blnFailed);
		}
	}
}
