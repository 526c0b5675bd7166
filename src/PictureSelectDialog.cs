/*
 * Lets the player pick which photo becomes the support picture. SetPicture fills slot 0 from the
 * current thumbnail file and slots 1 to num from the given image bytes, hides the remaining slots
 * up to 5 and lays out the grid. Clicking a slot opens PictureDecisionDialog. Its callback either
 * closes both dialogs without sending, or uploads the chosen thumbnail and image, removes that
 * capture and closes, with an error dialog on each failure path. A blinking selection sprite
 * starts only after the opening animation, signalled through onAnimEnd.
 */
using System.Collections;
using UnityEngine;

public class PictureSelectDialog : DialogBase
{
	/// <summary>
	/// Selection highlight taken from slot 0, moved to the root and blinked by updateText.
	/// </summary>
	UISprite _sprTmp;
	/// <summary>
	/// Set by onAnimEnd; updateText waits on it.
	/// </summary>
	bool _blnAnimEnd;
    /// <summary>
    /// Full image bytes handed back by the decision dialog and sent together with the thumbnail.
    /// </summary>
    byte[] _imageData;
    /// <summary>
    /// Thumbnail bytes where entry i belongs to slot i+1.
    /// </summary>
    byte[][] _thumbnailDatas;
    TResourceAutoPtr<LocalResourceObject> _resTex = new TResourceAutoPtr<LocalResourceObject>();

	//写真設定
    public void SetPicture(byte[][] datas, int num) {
        _thumbnailDatas = new byte[datas.Length][];
        for (var i = 0; i < datas.Length; i++)
        {
            CommonLib.CopyArray<byte, byte>(datas[i], ref _thumbnailDatas[i]);
        }

        var trans = this.transform.FindChild("DialogBase/DialogRoot");

		Transform pic0 = (trans != null) ? trans.FindChild("RootPicture0") : null;
		UISprite sprDefault = null;
		if(pic0 != null) {
			setEvent(pic0,0);

			_sprTmp = DialogUtil.GetSelectComponent<UISprite>(pic0.gameObject, "SprSelect");
			StartCoroutine(updateText(trans));
			sprDefault = DialogUtil.GetSelectComponent<UISprite>(pic0.gameObject, "SprDefault");
		}

		string path = FrameCaptureManager.GetThumbnailFilePath();
		if(!string.IsNullOrEmpty(path) && System.IO.File.Exists(ResourceManager.GetRawdataLocalPath(path)))
		{
            _resTex.Reset(Singleton<ResourceManager>.Instance.CreateResourceObjectNoCache<LocalResourceObject>(path, delegate(ResourceObject o) {
				_resTex.Ptr.BlnEarlyDeleteFlg = true;
				if(o.IsFailed())
				{
                    _resTex.Reset();
					if(sprDefault != null) {
						sprDefault.gameObject.SetActive(true);
						sprDefault.spriteName = DataManager.GetUserStatusData().MasterCharactor.DefaultThumbnail;
					}
				}
				else
				{
					if(sprDefault != null) {
						sprDefault.gameObject.SetActive(false);
					}
					
					LocalResourceObject obj = o as LocalResourceObject;
					if(obj != null && pic0 != null)
					{
						UITexture uiTexture = DialogUtil.GetSelectComponent<UITexture>(pic0.gameObject, "Tex");
						if(uiTexture != null) {
							uiTexture.mainTexture = obj.GetTexture2D();
						}
					}
				}
			}));
		}
		else if(sprDefault != null) {
			sprDefault.gameObject.SetActive(true);
			sprDefault.spriteName = DataManager.GetUserStatusData().MasterCharactor.DefaultThumbnail;
		}

        // Slot i reads datas[i-1], so datas needs at least num entries, and trans must exist at
        // this point. A slot with null bytes keeps its current texture.
        for (int i = 1; i <= 5; i++)
        {
            Transform pic = trans.FindChild(string.Format("RootPicture{0}", i));
            if (pic != null)
            {
                if (i <= num)
                {
                    pic.gameObject.SetActive(true);
                    setEvent(pic, i);
                    if (datas[i - 1] != null)
                    {
                        var tex = DialogUtil.GetSelectComponent<UITexture>(pic.gameObject, "Tex");
                        if (tex != null)
                        {
                            // Created at the widget size; LoadImage then replaces its size and
                            // contents with the decoded image.
                            var _tmpTex = new Texture2D(tex.width, tex.height);
                            _tmpTex.LoadImage(datas[i - 1]);
                            tex.mainTexture = _tmpTex;
                        }
                    }
                }
                else
                {
                    pic.gameObject.SetActive(false);
                }
            }
        }
		
		// The grid is repositioned one frame later, after the slot activations above.
		StartCoroutine(resetPosition(trans, num));
	}
	
	private void setEvent(Transform obj,int pos){
		DialogUtil.SetButtonClickEvent(obj, "EvtPicture", new EventDelegate(delegate() {
			onClick(pos);
		}));
	}
	
	/// <summary>
	/// num counts the extra photos, so the total is num+1. With num 3 (four photos) the grid is
	/// forced to two per line. With num 4 the last two slots are set to x = -cellWidth/2 and
	/// +cellWidth/2, for example -100 and 100 with a cell width of 200, which centres that pair on
	/// x 0.
	/// </summary>
	private IEnumerator resetPosition(Transform root, int num){
		UIGrid grid = root.GetComponent<UIGrid>();
		if(grid != null){
			yield return null;
			if(num == 3) {
				grid.maxPerLine = 2;
			}
			grid.Reposition();
			if(num == 4){
				{
					Transform obj = root.FindChild("RootPicture3");
					if(obj != null){
						Vector3 vec = obj.localPosition;
						vec.x = -(grid.cellWidth/2);
						obj.localPosition = vec;
					}
				}
				{
					Transform obj = root.FindChild("RootPicture4");
					if(obj != null){
						Vector3 vec = obj.localPosition;
						vec.x = (grid.cellWidth/2);
						obj.localPosition = vec;
					}
				}
			}
		}
	}

	//初期設定
	protected override void initialization()
	{
		_strTitle = "写真選択";
		_strMsg = "どの写真をサポートに設定しますか？";
		_intDialogHeight = 550;
	}

	//ダイアログ
	protected override void onDestroy()
	{
        // Releases the thumbnail loaded for slot 0.
        _resTex.Reset();
	}

	protected override void onAnimEnd(bool isReverse)
	{
		base.onAnimEnd(isReverse);

		// Releases updateText's wait; isReverse is not checked, so any animation end counts.
		_blnAnimEnd = true;
	}

	//クリック時処理
	public void onClick(int pos)
    {
        // Each click opens a new decision dialog. pos is handed over as m_intSelectNum after
        // opening, and the callback captures both pos and the dialog.
        var dialog = DialogUtil.OpenDialog<PictureDecisionDialog>("Prefabs/Dialog/PictureDecisionDialog", false);
        if(dialog != null)
        {
            dialog.m_clickCallback =
            (data) => {
                if (data == null)
                {// デフォルト画像なので送信する必要はありません
                    DebugLog.Default("デフォルト画像が選択されたので送信の必要はありません。");
                    dialog.CloseDialog();
                    CloseDialog();
                    return;
                }

                CommonLib.CopyArray<byte, byte>(data, ref _imageData);
                // (メッセージダイアログ)は閉じれないように設定
                dialog.GrayOut();
                DialogUtil.SetColorTexture(dialog.transform, Color.gray);

                if (pos == 0)
                {// 元々の写真を選択しているので送信の必要はありません。
                    DebugLog.Default("元々の画像が選択されたので送信の必要はありません。");
                    dialog.CloseDialog();
                    CloseDialog();
                    return;
                }

                // Slot pos uses thumbnail entry pos-1, so slot 2 sends _thumbnailDatas[1] along
                // with _imageData.
                if(_thumbnailDatas.Length > pos - 1)
                {
                    if(_thumbnailDatas[pos - 1] != null && _imageData != null) {
                        ScreenShotScript.Upload(_thumbnailDatas[pos - 1], _imageData,
                        (bool result) => {
                            if(result)
                            {
                                DebugLog.Default("送信成功 サムネイルサイズ="
                                    + _thumbnailDatas[pos - 1].Length + " イメージサイズ=" + _imageData.Length);
                                // After a successful upload the capture at index pos-1 is removed.
                                // A true result is logged as a failed delete or move and opens an
                                // error dialog. In both cases the decision dialog and this dialog
                                // are then closed.
                                Singleton<FrameCaptureManager>.Instance.DeleteScreenCapture(pos - 1,
                                (bool b) => {
                                    if(b)
                                    {
                                        dialog.CloseDialog();
                                        DebugLog.Error("キャプチャの削除または移動に失敗");
                                        DialogUtil.OpenDefaultDialogError("エラー","画像の保存に失敗しました。",()=>CloseDialog());
                                    }

                                    dialog.CloseDialog();
                                    CloseDialog();
                                });
                            }
                            else
                            {
                                // Each failure path closes the decision dialog and leaves this one
                                // behind an error dialog that closes it when dismissed.
                                DebugLog.Error("画像の送信に失敗しました。");
                                dialog.CloseDialog();
                                DialogUtil.OpenDefaultDialogError("エラー", "画像の保存に失敗しました。", () => CloseDialog());
                            }
                        });
                    }
                    else{
                        DebugLog.Error("送信データがない");
                        dialog.CloseDialog();
                        DialogUtil.OpenDefaultDialogError("エラー", "画像の保存に失敗しました。", () => CloseDialog());
                    }
                }else{
                    DebugLog.Error("送信データ（サムネイル）がない");
                    dialog.CloseDialog();
                    DialogUtil.OpenDefaultDialogError("エラー", "画像の保存に失敗しました。", () => CloseDialog());
                }
            };

            dialog.m_intSelectNum = pos;
        }
	}

	/// <summary>
	/// Blinks the selection sprite for the life of the dialog. It stays transparent until the
	/// opening animation ends and then moves under root. Its alpha then bounces between 0 and 1 by
	/// GameParam.GetRate(1,1) per frame, so a step of 0.05 takes 20 frames for a full fade. The
	/// loop never exits by itself and stops when the dialog's object is destroyed.
	/// </summary>
	private IEnumerator updateText(Transform root)
	{
		if(_sprTmp == null) {
			yield break;
		}

		_sprTmp.alpha = 0;//最初は透明
		
		//アニメ終わるまで待つ
        while(!_blnAnimEnd) {
            yield return null;
		}

        _sprTmp.transform.parent = root;
		
		//つけかえたらenableが効かなくなるので一工夫
		_sprTmp.enabled = false;
		_sprTmp.enabled = true;
		
		//透明度操作
		float add = GameParam.GetRate(1,1);
		float alpha = _sprTmp.alpha;
		bool change = true;
		while(true)
		{
			// Because alpha starts at 0 while fading down, the first pass clamps to 0 and turns
			// around, so the visible blink begins by fading in.
			if(change){
				alpha -= add;
				if(alpha < 0){
					alpha = 0;
					change = false;
				}
			}else{
				alpha += add;
				if(alpha > 1){
					alpha = 1;
					change = true;
				}
			}
			_sprTmp.alpha = alpha;
			yield return new WaitForEndOfFrame();
		}
	}
}
