/*
 * Loads a voice or BGM asset bundle named by master data and plays its main asset as an AudioClip
 * when the load callback reports success. Voice and BGM each have their own resource pointer, and
 * each new request passes a new resource to Reset on that pointer. A failed or unexpected result
 * resets the pointer, and OnDestroy disposes both.
 */
using UnityEngine;

/// <summary>
/// 音声、BGM切り替えクラス
/// </summary>
public class SoundObject : MonoBehaviour
{
	// 音声リソース
	private TResourceAutoPtr<AssetBundleResourceObject> _resVoice = new TResourceAutoPtr<AssetBundleResourceObject>();

	// BGMリソース
	private TResourceAutoPtr<AssetBundleResourceObject> _resBGM = new TResourceAutoPtr<AssetBundleResourceObject>();

	// ボイス再生
	public void ExecVoice(MasterVoiceData voiceMaster)
	{
		// An IdVoice of 0 or less requests nothing and leaves the held voice resource as it is.
		if (voiceMaster.IdVoice > 0)
		{
			this._resVoice
				.Reset(Singleton<ResourceManager>.Instance
					.CreateResourceObject<AssetBundleResourceObject>(voiceMaster.GetDataName,
						(ResourceObject o) =>
						{
							if (o.IsFailed())
							{
								this._resVoice.Reset();
							}
							else
							{
								AssetBundleResourceObject xTextureResObj = o as AssetBundleResourceObject;
								if (xTextureResObj != null)
								{
									// The clip is null if the bundle's main asset is not an
									// AudioClip.
									AudioClip clip = xTextureResObj.GetAssetBundle().mainAsset as AudioClip;
									Singleton<SoundManager>.Instance.PlayVoiceOnlyOne(clip);
								}
								else
								{
									this._resVoice.Reset();
								}
							}
						}
					)
			);
		}
	}

	// BGM再生
	public void ExecBGM(MasterVoiceData BGMMaster)
	{
		// Same steps as ExecVoice, except that the clip replaces the BGM through ChangeToFade, the
		// call SceneChanger also uses.
		if (BGMMaster.IdVoice > 0)
		{
			this._resBGM
				.Reset(Singleton<ResourceManager>.Instance
					.CreateResourceObject<AssetBundleResourceObject>(BGMMaster.GetDataName,
						(ResourceObject o) =>
						{
							if (o.IsFailed())
							{
								this._resBGM.Reset();
							}
							else
							{
								AssetBundleResourceObject xTextureResObj = o as AssetBundleResourceObject;
								if (xTextureResObj != null)
								{
									AudioClip clip = xTextureResObj.GetAssetBundle().mainAsset as AudioClip;

									// BGMを変更（切り替え）
									Singleton<SoundManager>.Instance.ChangeToFade(clip, true);
								}
								else
								{
									this._resBGM.Reset();
								}
							}
						}
					)
			);
		}
	}

	// 解放
	void OnDestroy()
	{
		CommonLib.SafeDispose(ref this._resVoice);
		CommonLib.SafeDispose(ref this._resBGM);
	}
}
