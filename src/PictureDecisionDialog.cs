/*
 * Asks the player to confirm one chosen photo. It loads the captured image at index m_intSelectNum
 * minus 1, so selection 1 reads slot 0, and shows the character's default image when the file is
 * missing or fails to load. The right button passes the loaded image bytes to m_clickCallback, or
 * null when nothing loaded, without closing, so the caller decides when to close; other buttons
 * close the dialog.
 */
using UnityEngine;

public class PictureDecisionDialog : DialogBase
{
	public System.Action<byte[]> m_clickCallback;
	public int m_intSelectNum;
    TResourceAutoPtr<LocalResourceObject> _resTex = new TResourceAutoPtr<LocalResourceObject>();

	//初期設定
	protected override void initialization()
	{
		_strTitle = "写真選択";
		_strMsg = "この写真をサポートに設定しますか？\n※設定した写真は元に戻すことができません。";
		_intDialogHeight = 600;
		_enumButtonType=DialogButtonType.Double;

		UISprite sprDefault = DialogUtil.GetSelectComponent<UISprite>(gameObject,"DialogBase/DialogRoot/SprDefault");

		string path = FrameCaptureManager.GetTmpFilePath(m_intSelectNum-1);
		if(!string.IsNullOrEmpty(path) && System.IO.File.Exists(ResourceManager.GetRawdataLocalPath(path)))
		{
            // Loaded without cache and flagged for early deletion. A failed load, or a result that
            // is not a LocalResourceObject, releases the pointer, so a later confirm passes null.
            _resTex.Reset(Singleton<ResourceManager>.Instance.CreateResourceObjectNoCache<LocalResourceObject>(path, delegate(ResourceObject o) {
                if (_resTex.Ptr != null)
                {
						_resTex.Ptr.BlnEarlyDeleteFlg = true;
				}
				if(o.IsFailed())
				{
                    _resTex.Reset();
					if(sprDefault != null) {
						sprDefault.gameObject.SetActive(true);
						sprDefault.spriteName = DataManager.GetUserStatusData().MasterCharactor.DefaultImage;
					}
				}
				else
				{
					if(sprDefault != null) {
						sprDefault.gameObject.SetActive(false);
					}
					
					LocalResourceObject obj = o as LocalResourceObject;
					if(obj != null)
					{
						UITexture uiTexture = DialogUtil.GetSelectComponent<UITexture>(gameObject,"DialogBase/DialogRoot/Tex");
						if(uiTexture != null)
						{
							uiTexture.mainTexture = obj.GetTexture2D();
						}
					}
					else
					{
						_resTex.Reset();
					}
				}
			}));
		}
		else if(sprDefault != null) {
			sprDefault.gameObject.SetActive(true);
			sprDefault.spriteName = DataManager.GetUserStatusData().MasterCharactor.DefaultImage;
		}
	}

	//ボタン(0:左 1:中央 2:右)
	protected override void onButtonClick(GameObject obj, DialogButtonPosition pos)
	{
		//右
		if(pos == DialogButtonPosition.Right) {
			//ロジック直結なのでm_objectにして取得したい感じで作ってあるけど
			//今回はイベント使用
			m_object = true;

			if(m_clickCallback != null)
			{
				if(_resTex != null && _resTex.Ptr != null) {
					m_clickCallback( _resTex.Ptr.GetBytes() );
				}
				else {
					m_clickCallback( null );
				}
			}
		}
		else{
			CloseDialog();
		}
	}

	protected override void onDestroy()
	{
		// Releases the loaded image when the dialog is destroyed.
		_resTex.Reset();
	}
}
