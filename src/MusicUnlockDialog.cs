/*
 * Single-button dialog announcing a newly added song. It shows the jacket and title of
 * m_customData through the live-screen prefabs and plays an unlock sound and a voice line. The
 * caller must set m_customData before Start, because initialization reads it. The unlock sound
 * effect is registered with SoundManager here and removed again in onDestroy.
 */
using System;
using UnityEngine;

public class MusicUnlockDialog : DialogBase
{
    private const String PREFAB_MUSICDETAIL = "Prefabs/Live/LiveMusicDetail";
    private const String PREFAB_MUSIC = "Prefabs/Live/LiveMusic";
    //投げられる楽曲情報のクラス
    public UserMusicStatusData m_customData = default( UserMusicStatusData );
    private TResourceAutoPtr<AssetBundleResourceObject> _resUnlock = new TResourceAutoPtr<AssetBundleResourceObject>();
    
    public MusicUnlockDialog()
    {
    }
    
    protected override void initialization()
    {
        _intDialogHeight = 550;
        _strMsg = "\n\n楽曲が追加されました。";
        _enumButtonType = DialogButtonType.Single;

        // The clip is registered so that it can later be played by the name unlock.
        AudioClip clip = Resources.Load( "SE/unlock" ) as AudioClip;
        if ( clip != null )
        {
            Singleton<SoundManager>.Instance.AddSE( clip );
        }
        
        this.m_actButtonClick = delegate ( DialogBase d, GameObject o, DialogButtonPosition p )
        {
            CloseDialog();
        };
        
        GameObject objDetail = Instantiate( Resources.Load( PREFAB_MUSICDETAIL ) ) as GameObject;
        if ( objDetail != null )
        {
            // If the root is not found, the parent becomes null and the prefab is placed at the
            // top of the hierarchy.
            objDetail.transform.parent = this.transform.FindChild( "DialogBase/DialogRoot/SprBodyBG/RootJacket" );
            objDetail.transform.localScale = Vector3.one;
            objDetail.transform.localPosition = Vector3.zero;
            
            LiveMusicDetail detailComp = objDetail.transform.GetComponent<LiveMusicDetail>();
            if ( detailComp != null )
            {
                detailComp.SetJacketOnly( m_customData );
            }
        }
        
        GameObject objMusic = Instantiate( Resources.Load( PREFAB_MUSIC ) ) as GameObject;
        if ( objMusic != null )
        {
            objMusic.transform.parent = this.transform.FindChild( "DialogBase/DialogRoot/SprBodyBG/RootMusicTitle" );
            objMusic.transform.localScale = Vector3.one;
            objMusic.transform.localPosition = Vector3.zero;
            
            LiveMusic musicComp = objMusic.transform.GetComponent<LiveMusic>();
            if ( musicComp != null )
            {
                musicComp.SetReleaseData( m_customData );
            }
        }

        // The voice is chosen by the unlock voice group and the user's selected character id. When
        // IdVoice is 0 or less, nothing is loaded, so neither the unlock sound nor the voice
        // plays.
        MasterVoiceData voiceData = new MasterVoiceData( ContentData.EnumVoiceGroup.AD_CMN_0002_A_UNLOCK, ( Int32 )DataManager.GetUserStatusData().SelectCid );

        if ( voiceData.IdVoice > 0 )
        {
            _resUnlock.Reset( Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>( voiceData.GetDataName, delegate ( ResourceObject o )
            {
                // The unlock sound plays whenever loading finishes, even after a failure. The
                // voice plays only from a constructed bundle whose main asset is an AudioClip.
                Singleton<SoundManager>.Instance.PlaySE( "unlock" );
                //アンロックがフェイルじゃない場合
                if ( !o.IsFailed() && o.IsConstructed() )
                {
                    AssetBundleResourceObject boxAsset = o as AssetBundleResourceObject;
                    if ( boxAsset != null && boxAsset.GetAssetBundle() )
                    {
                        //取り出し
                        AudioClip voiceClip = boxAsset.GetAssetBundle().mainAsset as AudioClip;
                        if ( voiceClip != null )
                        {
                            Singleton<SoundManager>.Instance.PlayVoiceOnlyOne( voiceClip );
                        }
                    }
                }
            }
        ) );
        }
    }

    /// <summary>
    /// Undoes the AddSE from initialization and stops any sound effect still playing before
    /// releasing the voice bundle.
    /// </summary>
    protected override void onDestroy()
    {
        Singleton<SoundManager>.Instance.RemoveSE( "unlock" );
        Singleton<SoundManager>.Instance.StopSE();
        CommonLib.SafeDispose( ref _resUnlock );
    }
}
