/*
 * Announces an unlocked story chapter. It registers an unlock sound, places a chapter prefab
 * filled from m_customData, sets the chapter icon and loads the selected character's entry voice.
 * When that load completes, the unlock sound plays, followed by the voice clip if the bundle
 * loaded. onDestroy removes the sound, stops sound effects and disposes the voice resource.
 */
using UnityEngine;

public class StoryUnlockDialog : DialogBase
{
	private const string PREFAB_CHAPTER = "Prefabs/Story/StoryChapter";
	public UserStoryData m_customData;

    private TResourceAutoPtr<AssetBundleResourceObject> _resUnlock = new TResourceAutoPtr<AssetBundleResourceObject>();

	//初期設定
	protected override void initialization ()
	{
		_intDialogHeight=630;
		_strMsg = "\n\nストーリーが解放されました。"; 
		_enumButtonType=DialogButtonType.Single;

		AudioClip ac = Resources.Load("SE/unlock") as AudioClip;
		if(ac != null) {
			// Registered here and removed in onDestroy, so that PlaySE("unlock") below can find
			// it.
			Singleton<SoundManager>.Instance.AddSE(ac);
		}

		m_actButtonClick=delegate(DialogBase d, GameObject obj, DialogButtonPosition pos) {
			CloseDialog();
		};
		
		GameObject go = Instantiate(Resources.Load(PREFAB_CHAPTER)) as GameObject;
		if(go != null) {
			// Reparented under the story root, then scale and position are reset so the prefab
			// sits at the root's origin at its own size.
			go.transform.parent = this.transform.FindChild("DialogBase/DialogRoot/SprBodyBG/RootStory");
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			
			StoryChapter chapter = go.transform.GetComponent<StoryChapter>();
			if(chapter != null) {
				chapter.SetReleaseData(m_customData);
			}
		}

		Transform icon = this.transform.FindChild("DialogBase/DialogRoot/SprBodyBG/SprChapterIcon");
		if(icon != null) {
			//スプライト設定
			{
				UISprite sprIcon = icon.GetComponent<UISprite>();
				if(sprIcon != null) {
					//チャプターの数で改修
					MasterCharacterData data = new MasterCharacterData( (short)(m_customData.Chapter) );
					if(data != null)
						sprIcon.spriteName = data.StoryChapterImage;
					else
						sprIcon.spriteName = string.Empty;
				}
			}
		}

		//解放演出はボイスでね
		{
			MasterVoiceData vdata = new MasterVoiceData(ContentData.EnumVoiceGroup.ENTRY2, DataManager.GetUserStatusData().SelectCid);
			// Without a voice id nothing is loaded, so neither the unlock sound nor the voice
			// plays.
			if(vdata.IdVoice > 0)
            {
                _resUnlock.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>( vdata.GetDataName, delegate(ResourceObject o) {
					Singleton<SoundManager>.Instance.PlaySE("unlock");

					if(!o.IsFailed() && o.IsConstructed())
					{
						AssetBundleResourceObject obj = o as AssetBundleResourceObject;
						if(obj != null && obj.GetAssetBundle())
						{
							AudioClip clip = obj.GetAssetBundle().mainAsset as AudioClip;
							if(clip != null) {
								Singleton<SoundManager>.Instance.PlayVoiceOnlyOne(clip);
							}
						}
					}
				}) );
			}
		}
	}

	protected override void onDestroy()
	{
		Singleton<SoundManager>.Instance.RemoveSE("unlock");
		
		//音消す
		Singleton<SoundManager>.Instance.StopSE();
		
		CommonLib.SafeDispose(ref _resUnlock);
	}
}
