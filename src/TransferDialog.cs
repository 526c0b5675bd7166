/*
 * Dialog that carries play data over from another device using a transfer code. Pressing the right
 * button sends the typed code. Once the server accepts it, the old and new user ids are read,
 * cached data is cleared and user info is received again. Then the two images stored under the old
 * id are fetched, saved under the new id and uploaded, after which a completion dialog appears.
 * Closing that dialog checks for a login bonus and closes this dialog.
 */
using UnityEngine;
using System.Collections;
using PlayerPrefsWrapper;

public class TransferDialog : DialogBase {

    #region|function

    /// <summary>
    /// リソース
    /// </summary>
    private TResourceAutoPtr<DownloadResourceObject> _resTex_s = new TResourceAutoPtr<DownloadResourceObject>();

    /// <summary>
    /// リソース
    /// </summary>
    private TResourceAutoPtr<DownloadResourceObject> _resTex_l = new TResourceAutoPtr<DownloadResourceObject>();

    /// <summary>
    /// Uid（引継ぎの旧アカウントユーザID）
    /// </summary>
	private string _strOldUid = string.Empty;

	/// <summary>
	/// Uid（新アカウントユーザID）
	/// </summary>
	private string _strNewUid = string.Empty;


	/// <summary>
	/// ダイアログ初期化処理
	/// </summary>
	protected override void initialization() {
		// Sets the base dialog's height, texts and a two-button layout.
		_intDialogHeight = 505;
		_strTitle = "引き継ぎコード入力";
		_strMsg = "\n他の端末でプレイしていたデータを\n引き継ぐことができます。\n引き継ぎコードを入力してください。";
		_strNotes = "\n\n\n\n※以前の端末ではプレイできなくなります。\n※入力したコードは破棄され使用できなくなります。";
		_enumButtonType = DialogButtonType.Double;
	}
	
	/// <summary>
	/// ボタンクリック時
	/// </summary>
	protected override void onButtonClick(GameObject obj, DialogButtonPosition pos) {
		switch (pos) {
			case DialogButtonPosition.Right:
					// Turns off the button sound for the submit button.
					GetCustomButton(pos).SetSeType(CustomButton.SEType.None);
				
					string strInputText = transform.FindChild ("DialogBase/RootMain/TxtInput/LblInput").GetComponent<UILabel> ().text;
	
					// An empty input does nothing and leaves the dialog open.
					if (string.Empty.Equals (strInputText)) {
						return;
					}
	
					//コードを送りユーザーチェンジ
					Connect401SignifyRestoreCode.StartConnection(strInputText, apiCallback);
					
				break;
			case DialogButtonPosition.Left:
				CloseDialog();
				break;
		}
	}
	
	/// <summary>
	/// api401実行後コールバック
	/// </summary>
	private void apiCallback() {
		// Stops when the 401 error check fails, leaving the dialog open.
		if (!ConnectErrorCheckUtility.Check401Error()) {
			return;
		}
		// Both ids are read before AllClear runs, because they are used after it to name the image
		// files.
		_strOldUid = DataManager.GetUserCreateData().OldUid;
		_strNewUid = DataManager.GetUserCreateData().Uid;
		DataManager.AllClear();

  		Connect201ReceiveUserInfos.StartConnection(userGetCallback);
	}
	
	/// <summary>
	/// ユーザー情報取得コールバック
	/// </summary>
	private void userGetCallback() {
		StartCoroutine(downloadPicture());
	}
	
	/// <summary>
	/// ダウンロード
	/// </summary>
	private IEnumerator downloadPicture() {
		// The screen stays locked from the image requests until the upload callback.
		ScreenLockAll.Begin(this.gameObject);

		// Both images are requested without cache under the old id; the callbacks are empty, so
		// completion is polled below.
		this._resTex_s.Reset(Singleton<ResourceManager>.Instance.CreateResourceObjectNoCache<DownloadResourceObject>(this.GetRefFileName(this._strOldUid, false), (ResourceObject o) => {}));
		this._resTex_l.Reset(Singleton<ResourceManager>.Instance.CreateResourceObjectNoCache<DownloadResourceObject>(this.GetRefFileName(this._strOldUid, true), (ResourceObject o) => {}));
		
		// Each wait ends when the resource fails or finishes loading.
		while(!this._resTex_s.Ptr.IsFailed() && !this._resTex_s.Ptr.IsConstructed()) {
			yield return null;
		}

		while(!this._resTex_l.Ptr.IsFailed() && !this._resTex_l.Ptr.IsConstructed()) {
			yield return null;
		}

        byte[] data_s = null;
        byte[] data_l = null;
        // GetTexBytes gives null for a failed image; nothing is written for it, but the null is
        // still passed to Upload.
        CommonLib.CopyArray<byte, byte>(this.GetTexBytes(this._resTex_s), ref data_s);
        CommonLib.CopyArray<byte, byte>(this.GetTexBytes(this._resTex_l), ref data_l);

        string fullPath_s = ResourceManager.GetRawdataLocalPath(this.GetRefFileName(this._strNewUid, false));
        string fullPath_l = ResourceManager.GetRawdataLocalPath(this.GetRefFileName(this._strNewUid, true));

        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fullPath_s));
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(fullPath_l));

        if(data_s != null) {
		    System.IO.File.WriteAllBytes(fullPath_s, data_s);
        }
		
        if(data_l != null) {
		    System.IO.File.WriteAllBytes(fullPath_l, data_l);
        }

		bool result = false;
		// The upload result value is not checked; any callback ends the wait.
		ScreenShotScript.Upload(data_s, data_l, (r) => {
			result = true;
		});

		while (!result) {
			yield return null;
		}
        
        ScreenLockAll.End(this.gameObject);

		this.dispCompDialog();
	}

	/// <summary>
	/// 参照ファイル名を作る
	/// </summary>
	private string GetRefFileName(string uid, bool large) {
        // Large images go under /01/ with an i_ prefix and small ones under /00/ with a t_ prefix;
        // for example, id abc gives <code>/00/t_abc_001.png for the small image.
        if(large) {
            return ContentData.GetServerRawdataFileCode(ContentData.EnumServerRawdataFileCode.User) + "/01/" + "i_" + uid + "_001.png";
        } else {
			return ContentData.GetServerRawdataFileCode(ContentData.EnumServerRawdataFileCode.User) + "/00/" + "t_" + uid + "_001.png";
        }
	}

	/// <summary>
	/// テクスチャのバイナリを得る
	/// </summary>
	private byte[] GetTexBytes(TResourceAutoPtr<DownloadResourceObject> res) {
        // Returns null unless the resource exists, did not fail, and finished loading with a
        // texture; the texture is then re-encoded as PNG bytes.
        if (res == null) {
            return null;
        }

        if (res.Ptr == null) {
            return null;
        }

        if (res.Ptr.IsFailed()) {
            return null;
        }

        if (res.Ptr.IsConstructed() == false) {
            return null;
        }

        DownloadResourceObject dlRes = res.Ptr;
        if (dlRes == null || dlRes.GetTexture2D() == null) {
            return null;
        }

        return dlRes.GetTexture2D().EncodeToPNG();
    }

    /// <summary>
    /// ダイアログ削除時の処理
    /// </summary>
    protected override void onDestroy() {
        // Releases both image resource handles when the dialog is destroyed.
        CommonLib.SafeDispose(ref _resTex_s);
        CommonLib.SafeDispose(ref _resTex_l);
    }

	/// <summary>
	/// 引き継ぎ完了ダイアログ
	/// </summary>
	private void dispCompDialog() {
		DialogUtil.OpenDefaultDialogComplete (string.Empty, "\n引き継ぎが完了しました。", transferComp, 350);
	}

	/// <summary>
	/// 引き継ぎ完了ダイアログを閉じる
	/// </summary>
	private void transferComp() {
		// The login bonus check runs against the parent transform before this dialog closes.
		LoginUtility.CheckAndOpenLoginBonus(this.transform.parent, null);
		
		CloseDialog();
	}
	#endregion|function
}
