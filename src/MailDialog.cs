/*
 * Detail dialog for one mail or one notice. SetData records which kind it is, builds the body with
 * HomeUtility.CreateDetail and starts a coroutine. The coroutine waits for the open animation,
 * then for onStart, and then sets up the buttons, repositioning the body table while the animation
 * runs. A button click becomes a status flag. The flag stays StatusNew when nothing changes, and
 * then the dialog just closes. Otherwise the matching status API is called, and its callback
 * refreshes the received count, which onDestroy passes to the Home parent.
 */
using System;
using System.Collections;
using UnityEngine;
using CommonData;

public class MailDialog : DialogBase
{
    /// <summary>
    /// The status to send. StatusNew is the "no change" value that makes onButtonClick simply
    /// close.
    /// </summary>
    private ContentData.EnumMailStatusFlag _customFlg;
    private ContentData.EnumMailType _customType;
    private Home _customParent;
    /// <summary>
    /// Received count handed to the parent on destroy. It stays 0 if the dialog closes without a
    /// successful API callback.
    /// </summary>
    private int _intCount;
    private UserMailData _customMail;
    private UserInfoData _customInfo;
    /// <summary>
    /// Set by onStart. detailSet waits on it so button setup happens only after the base dialog has
    /// started.
    /// </summary>
    private bool isStartEnd;

    protected override void onStart()
    {
        isStartEnd = true;
    }

    protected override void onButtonClick(GameObject obj, DialogButtonPosition pos)
    {
        _customFlg = ContentData.EnumMailStatusFlag.StatusNew;
        switch (pos)
        {
            case DialogButtonPosition.Left:
                // Delete asks for confirmation first. The API runs only if the user confirms, and
                // cancelling leaves the dialog open.
                _customFlg = ContentData.EnumMailStatusFlag.StatusDelete;
                DialogUtil.OpenDefaultDialogConfirm("削除確認", "\n\n削除してもよろしいですか？", () =>
                {
                    doAPI();
                });
                return;
            case DialogButtonPosition.Center:
                // For mail the centre button toggles keep: a kept mail goes back to read and an
                // unkept one becomes kept. For a notice it leaves StatusNew, so the dialog closes.
                if (_customType == ContentData.EnumMailType.MAIL)
                {
                    if (_customMail.IsKeep)
                    {
                        _customFlg = ContentData.EnumMailStatusFlag.StatusRead;
                    }
                    else
                    {
                        _customFlg = ContentData.EnumMailStatusFlag.StatusKeep;
                    }
                }
                break;
            case DialogButtonPosition.Right:
                // The right button marks an unread item as read. For one that is already read, the
                // flag stays StatusNew and the dialog closes.
                if (_customType == ContentData.EnumMailType.INFO)
                {
                    if (_customInfo.IsNew)
                    {
                        _customFlg = ContentData.EnumMailStatusFlag.StatusRead;
                    }
                }
                else
                {
                    if (_customMail.IsNew)
                    {
                        _customFlg = ContentData.EnumMailStatusFlag.StatusRead;
                    }
                }
                break;
        }

        if (_customFlg != ContentData.EnumMailStatusFlag.StatusNew)
        {
            if (_customType == ContentData.EnumMailType.INFO)
            {
                // Before an unread notice of item genre is marked, DataUtility.CheckItemGet must
                // pass. If it fails the method returns and the dialog stays open. Mail does this
                // check for every unread mail, whatever its genre.
                if (_customInfo.IsNew && _customInfo.IsItemGenre)
                {
                    if (!DataUtility.CheckItemGet(_customInfo.Cid, _customInfo.Pid, _customInfo.IdItem))
                    {
                        return;
                    }
                }
                doAPI();
            }
            else
            {
                if (_customMail.IsNew)
                {
                    if (!DataUtility.CheckItemGet(_customMail.MasterMail.Cid, _customMail.MasterMail.Pid, _customMail.MasterMail.IdItem))
                    {
                        return;
                    }
                }

                doAPI();
            }
        }
        else
        {
            CloseDialog();
        }
    }
    private void doAPI()
    {
        if (_customType == ContentData.EnumMailType.INFO)
        {
            // Only this one id is sent. The callback reads _customFlg again, so the flag is what
            // it was when the request was made unless another click changed it in the meantime.
            Connect302UpdateInfoStatus.StartConnection(new int[] { _customInfo.IdInfo }, (int)_customFlg, () =>
            {
                mailCallback(_customFlg);
            });
        }
        else
        {
            Connect301UpdateMailStatus.StartConnection(new int[] { _customMail.NoMail }, (int)_customFlg, () =>
            {
                mailCallback(_customFlg);
            });
        }
    }

    private void mailCallback(ContentData.EnumMailStatusFlag flag)
    {
        // If the error check fails, nothing is refreshed and the dialog is not closed.
        if (!ConnectErrorCheckUtility.Check302Error())
        {
            return;
        }

        if (_customType == ContentData.EnumMailType.INFO)
        {
            if (_customInfo.IsNew && flag != ContentData.EnumMailStatusFlag.StatusDelete)
            {
                AppConstant.SendKpiEvent(29811);
            }
            // The received count is read after the update, so the parent gets the new total.
            _intCount = DataManager.GetUserInfoData().GetReceiveNum();
        }
        else
        {
            _intCount = DataManager.GetUserMailData().GetReceiveNum();
        }
        MenuStatusSetting.SetStatusValue();
        // A completion message is shown only when an unread item-genre notice was marked and not
        // deleted. The dialog closes when that message is dismissed.
        if ((flag != ContentData.EnumMailStatusFlag.StatusDelete) && _customType == ContentData.EnumMailType.INFO && _customInfo.IsNew && _customInfo.IsItemGenre)
        {
            DialogUtil.OpenDefaultDialogComplete("受取完了", "\n\n受け取りが完了しました。", CloseDialog, 350);
        }
        else
        {
            CloseDialog();
        }
    }

    protected override void onDestroy()
    {
        // Needs _customParent, so SetData must have been called before this dialog is destroyed.
        _customParent.mailReset(_intCount);
    }    

    public void SetData(UserMailData mail, Home parent)
    {
        _customType = ContentData.EnumMailType.MAIL;
        _customParent = parent;
        _customMail = mail;
        SetData(
            mail.MasterMail.MailTitle,
            mail.DeliveryTerm,
            mail.MasterMail.MailBody,
            mail.MasterMail.GenreImage,
            mail.MasterMail.BannerPrefix,
            null);
    }

    public void SetData(UserInfoData info, Home parent)
    {
        _customType = ContentData.EnumMailType.INFO;
        _customParent = parent;
        _customInfo = info;
        SetData(
            info.Title,
            info.DeliveryTerm,
            info.Body,
            info.GenreImage,
            info.BannerPrefix,
            info.GetItemBase(),
            info.Num);
    }

    public void SetData(string title, string date, string body, string genreImage, string bannerPrefix, BaseMasterItemData item, int num = 0)
    {
        // Expects the path DialogBase/SrvMail, with TblBody, LblTitle, LblDate and SprGenre under
        // it.
        Transform tranRoot = transform.FindChild("DialogBase/SrvMail");
        Transform tranTable = tranRoot.FindChild("TblBody");
        UILabel lblTitle = tranRoot.FindChild("LblTitle").GetComponent<UILabel>();
        UILabel lblDate = tranRoot.FindChild("LblDate").GetComponent<UILabel>();
        UISprite sprGenre = tranRoot.FindChild("SprGenre").GetComponent<UISprite>();

        lblTitle.text = title;
        lblDate.text = date;

        sprGenre.spriteName = genreImage;

        HomeUtility.CreateDetail(tranTable, body, bannerPrefix, item, num);
        // The body objects were just added, so the table and scroll view are laid out over the
        // next frames.
        StartCoroutine(tableReset());
    }

    private void setDetail()
    {
        // Sets the button layout. Notices of item genre get three buttons and other notices get
        // two. Mail always gets three, and the third is hidden once the mail is kept.
        _intDialogHeight = 600;
        _strTitle = string.Empty;
        _strMsg = string.Empty;
        _strButton1 = BUTTON_OK;
        if (_customType == ContentData.EnumMailType.INFO)
        {
            if (_customInfo.IsItemGenre)
            {
                _strButton2 = BUTTON_CANCEL;
                _enumButtonType = DialogButtonType.Triple;
            }
            else
            {
                _strButton2 = BUTTON_DELETE;
                _enumButtonType = DialogButtonType.Double;
            }
        }
        else
        {
            if (_customMail.IsKeep)
            {
                _strButton2 = BUTTON_NOTKEEP;
                _blnButton3 = false;
            }
            else
            {
                _strButton2 = BUTTON_KEEP;
            }
            _strButton3 = BUTTON_OK;
            _enumButtonType = DialogButtonType.Triple;
        }
        // Runs on every branch, so the third button's text is delete whatever was set above.
        _strButton3 = BUTTON_DELETE;

        // Applies the fields above to the dialog. It must come after they are all set.
        SetAllControll();
    }

    // テーブルを移動
    private IEnumerator tableReset()
    {
        // The scroll view is reset at once, then again after each frame while the dialog animation
        // plays, so the new body settles at the top.
        Transform tranRoot = transform.FindChild("DialogBase/SrvMail");
        UITable tblTable = tranRoot.FindChild("TblBody").GetComponent<UITable>();
        UIScrollView scView = tranRoot.GetComponent<UIScrollView>();
        scView.ResetPosition();
        // Waits until the open animation starts before setting up the buttons. If it never starts,
        // the coroutine waits forever.
        while (!transform.FindChild("DialogBase").gameObject.animation.isPlaying)
        {
            yield return null;
        }
        yield return StartCoroutine(detailSet());
        while (transform.FindChild("DialogBase").gameObject.animation.isPlaying)
        {
            scView.ResetPosition();
            tblTable.repositionNow = true;
            yield return null;
        }
        tblTable.repositionNow = true;
        scView.ResetPosition();
        yield return null;
    }

    private IEnumerator detailSet()
    {
        while (!isStartEnd)
        {
            yield return null;
        }
        setDetail();
    }
}
