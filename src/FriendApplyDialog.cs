/*
 * Asks whether to send a friend request to the support user of the music being played, and shows
 * that user's name, rank and downloaded icon. The right button sends the request and, once it
 * succeeds, may first update a user flag, then opens a result dialog. Any other button closes this
 * dialog. The icon download is held in _resTex and disposed in onDestroy.
 */
using System;
using UnityEngine;

public class FriendApplyDialog : DialogBase
{
    private TResourceAutoPtr<DownloadResourceObject> _resTex = new TResourceAutoPtr<DownloadResourceObject>();

    public FriendApplyDialog()
    {
    }
    
    protected override void initialization()
    {
        _strTitle = "フレンド申請";
        _strMsg = "フレンド申請をしますか？";
        _intDialogHeight = 485;
        _enumButtonType = DialogButtonType.Double;

        // The support data is read once and captured by both the click handler and the icon
        // callback.
        UserSupportData supportData = DataManager.GetUserMusicStatusData().PlayingMusic.Support;
        m_actButtonClick = delegate ( DialogBase d, GameObject o, DialogButtonPosition p )
        {
            switch ( p )
            {
                case DialogButtonPosition.Right:
                    // The click sound is turned off for the sending button.
                    d.GetCustomButton( p ).SetSeType( CustomButton.SEType.None );
                    DebugLog.Default( "フレンド申請" );
                    Connect306UpdateFriendPrefer.StartConnection
                    (
                        supportData.UidFriend,
                        () =>
                        {
                            // If the error check fails, the handler returns and this dialog stays
                            // open.
                            if ( !ConnectErrorCheckUtility.Check306Error() )
                            {
                                return;
                            }

                            // When the first-friend flag is not yet set, Connect318UpdateUserFlag
                            // runs before the result dialog opens.
                            if ( DataManager.GetUserFlagData().IsFirstFriendEnd )
                            {
                                openFinishFriendRequestDialog();
                            }
                            else
                            {
                                Connect318UpdateUserFlag.StartConnection(4,1,() =>
                                {
                                	openFinishFriendRequestDialog();
                                },true);
                            }
                        }
                    );
                    break;
                
                // The left button, and any other position, closes the dialog without sending a
                // request.
                default:
                    CloseDialog();
                    break;
            }
        };
        
        Transform root = this.transform.FindChild( "DialogBase/DialogRoot/SprBodyBG" );
        if ( root != null )
        {
            LabelExtension lblUserName = DialogUtil.GetSelectComponent<LabelExtension>( root.gameObject, "LblUserName" );
            if ( lblUserName != null )
            {
                lblUserName.text = supportData.Uname;
            }
            
            LabelExtension lblRank = DialogUtil.GetSelectComponent<LabelExtension>( root.gameObject, "LblRank" );
            if ( lblRank != null )
            {
                lblRank.text = supportData.Rank.ToString();
            }
            
            UISprite sprDefault = DialogUtil.GetSelectComponent<UISprite>( root.gameObject, "SprDefault" );
            
            _resTex.Reset( Singleton<ResourceManager>.Instance.CreateResourceObjectNoCache<DownloadResourceObject>( supportData.GetIconImage(), delegate ( ResourceObject o )
            {
                // On failure the resource is released and the character's default thumbnail sprite
                // is shown instead of the icon.
                if ( o.IsFailed() || !o.IsConstructed() )
                {
                    _resTex.Reset();
                    if (sprDefault != null)
                    {
                        sprDefault.gameObject.SetActive(true);
                        sprDefault.spriteName = supportData.MasterCharactor.DefaultThumbnail; 
                    }
                    return;
                }
                if (sprDefault != null)
                    sprDefault.gameObject.SetActive(false);
                DownloadResourceObject res = o as DownloadResourceObject;
                if ( res != null )
                {
                    UITexture texTex = DialogUtil.GetSelectComponent<UITexture>( root.gameObject, "Tex" );
                    if ( texTex != null )
                    {
                        texTex.mainTexture = res.GetTexture2D();
                    }
                }
                else
                {
                    _resTex.Reset();
                }
            } ) );
        }
    }

    /// <summary>
    /// The result dialog's button closes only that dialog, and the second callback then closes this
    /// confirmation dialog.
    /// </summary>
    private void openFinishFriendRequestDialog()
    {
        DialogUtil.OpenDefaultDialogSingleButton( "FriendApplyResultDialog", "フレンド申請", "フレンド申請を行いました。", 300, string.Empty,
                                                 (DialogBase d, GameObject o, DialogButtonPosition p) =>
                                                 {
                                                     d.CloseDialog();
                                                 },
                                                  (DialogBase d, System.Object o)=>
                                                  {
                                                      CloseDialog();
                                                  }
                                                 );
    }
    /// <summary>
    /// Disposes the download holder so that its resource is released together with the dialog.
    /// </summary>
    protected override void onDestroy()
    {
        base.onDestroy();
        CommonLib.SafeDispose( ref _resTex );
    }
}
