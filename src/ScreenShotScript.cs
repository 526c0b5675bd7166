/*
 * Uploads a thumbnail and a large image as signed PNG form posts, one after the other. Upload
 * starts doUpload through MonoUtility. For each non-null array it sets the shared _type and
 * _blnUploadEnd, then calls UploadFile and yields until the request callback sets _blnUploadEnd.
 * The callback stores 0 or 1 for that image type and clears _blnResult on failure; the final
 * callback receives that result.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class ScreenShotScript
{

	private const string ACCESS_KEY = "YOUR_AWS_ACCESS_KEY";
	private const string SECRET_KEY = "YOUR_AWS_SECRET_KEY";

	private static  bool _blnResult;
	private static bool _blnUploadEnd = false;

	private static  PlayerPrefsWrapper.EnumImageUpload _type;

	private static Action<WWW, ConnectionResponse> mp;
	
	/// <summary>
	/// バケットにアップロードする。
	/// </summary>
	/// <param name='file'>
	/// ファイルのパス。
	/// </param>
	/// <param name='png'>
	/// アップするファイル
	/// </param>
	private static void UploadFile( string file, byte[] png )
	{
		// The policy fixes the bucket, the ACL and the success status, and leaves key,
		// Content-Type and filename open. The form fields below must meet every condition or the
		// bucket refuses the post.
		string policy = "{\"expiration\":\"2100-01-01T12:00:00.000Z\",\"conditions\":[{\"acl\":\"public-read\"},{\"bucket\":\"" + AppConstant.BUCKET_RAW_DATA + "\"},{\"success_action_status\":\"201\"},[\"starts-with\",\"$key\",\"\"],[\"starts-with\",\"$Content-Type\",\"\"],[\"starts-with\",\"$filename\",\"\"]]}";
		string policyBase64 = Convert.ToBase64String(Encoding.GetEncoding("UTF-8").GetBytes(policy));
		
		// バイナリ文字列に変換する
		HMACSHA1 sha1 = new HMACSHA1(Encoding.GetEncoding("UTF-8").GetBytes(SECRET_KEY));
		// The signature is HMAC-SHA1 over the base64 policy text, not the raw JSON, and is then
		// base64-encoded.
		string signature = Convert.ToBase64String(sha1.ComputeHash(Encoding.GetEncoding("UTF-8").GetBytes(policyBase64)));
		
		// フォーム作成
		WWWForm form = new WWWForm();
		form.AddField( "key", ResourceManager.GetAWSPath(file) );
		form.AddField( "AWSAccessKeyId", ACCESS_KEY );
		form.AddField( "acl", "public-read" );
		form.AddField( "success_action_status", "201" );
		form.AddField( "policy", policyBase64 );
		form.AddField( "signature", signature );
		form.AddField( "Content-Type", "image/png" );
		form.AddField( "filename", "file" ); //画像ファイルの名前
		form.AddBinaryData("file", png, "file.png", "image/png");
				
		// リクエスト送信
		WWWManager wwwm = new WWWManager();
		wwwm.WWWRequestUpload( AppConstant.BUCKET_RESOURCE_URL, form, (w, res) =>
		{            		
			int result = 0;

			switch(res.statusCode)
			{
			case ConnectionResponse.STATUS_CODE.OK:
				// An OK status alone is not enough: a null WWW or an <Error> element in the body
				// also counts as failure.
				if (w == null || w.text.IndexOf("<Error>") > -1)
				{
					// エラー							
					result = 1;
					_blnResult = false;
					DebugLog.Default(((short)_type) + ":UploadFailed");
				}
				else
				{
					// エラーじゃない
					DebugLog.Default(((short)_type) + ":UploadSuccess");
				}
				break;

			default:
				result = 1;
				_blnResult = false;
				DebugLog.Default(((short)_type) + ":UploadFailed");
				break;
			}
			
			// Stored per _type, so the thumbnail result and the image result are kept apart.
			PlayerPrefsWrapper.WrapPPrefs.SetInt(_type, result);

			_blnUploadEnd = true;
			
		});
	}

	public static void Upload( byte[] thumb, byte[] image, Action<bool> act = null )
	{
		// アップロード用コルーチン開始
		MonoUtility.MonoStartCoroutine(doUpload(thumb, image, act));
	}


	/// <summary>
	/// サムネと画像を順にアップロードする
	/// </summary>
	private static IEnumerator doUpload( byte[] thumb, byte[] image, Action<bool> act )
	{
		// 戻り値
		_blnResult = true;
		
		// サムネ
		if( thumb != null )
		{
			// Each upload waits for its callback before the next begins, because both read the
			// shared _type and _blnUploadEnd.
			_blnUploadEnd = false;
			_type = PlayerPrefsWrapper.EnumImageUpload.THUMBNAIL;
			UploadFile( DataManager.GetUserStatusData().GetIconImage(), thumb );
			
			while (_blnUploadEnd == false)
				yield return null;
		}
		
		// そのほか
		if( image != null )
		{
			_blnUploadEnd = false;
			_type = PlayerPrefsWrapper.EnumImageUpload.IMAGE;
			UploadFile( DataManager.GetUserStatusData().GetLargeIconImage(), image );
			
			while (_blnUploadEnd == false)
				yield return null;
		}
		
		// コールバック
		if( null != act )
		{
			// act gets true only when every attempted upload succeeded, and also when both arrays
			// are null and nothing was sent.
			act( _blnResult );
		}
		
		MonoUtility.Reset();
	}
}
