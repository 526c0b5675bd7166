/*
 * Shows an item-obtained result: SetData first starts an asynchronous load of the result atlas,
 * then plays a sound and fills the text, icon, character and image of the item info parts from a
 * MasterCostumeData. When the atlas load finishes, its callback gives the same atlas to six
 * decorative sprites. The loaded bundle is held in _resAtlas until OnDestroy disposes it.
 */
using UnityEngine;

public class ItemGetAnimation : MonoBehaviour {

	/// <summary>
	/// Holds the asset-bundle resource for the result atlas, so the bundle lives as long as this
	/// component.
	/// </summary>
	TResourceAutoPtr<AssetBundleResourceObject>	_resAtlas = new TResourceAutoPtr<AssetBundleResourceObject>();

	public void SetData(MasterCostumeData item)
	{
		// The atlas request is only started here, so the decorative sprites may get their atlas
		// after the rest of SetData has run.
		setAtlas();

		// Sound
		AudioClip acSEEnd = Resources.Load("SE/GatyaEnd") as AudioClip;
		Singleton<SoundManager>.Instance.PlaySEOnlyOne(acSEEnd);
		
		Transform RootImage = transform.FindChild("RootImage");
		UILabel lblItem = transform.FindChild("RootItemInfo/LblItem").GetComponent<UILabel>();
		UISprite sprChara = transform.FindChild("RootItemInfo/SprChara").GetComponent<UISprite>();
		UISprite sprStatusIcon = transform.FindChild("RootItemInfo/RootCostume/SprStatusIcon").GetComponent<UISprite> ();
		UILabel lblStatus = transform.FindChild ("RootItemInfo/RootCostume/LblStatus").GetComponent<UILabel> ();

		sprStatusIcon.spriteName = item.MasterMusicAttributeData.SmallIconMusicAttribute;
		lblStatus.text = item.ValueParameter.ToString ();

			lblItem.text = item.Name;
		// The character sprite name comes from the item's Cid and Pid, passed with the fixed
		// arguments 4 and 3.
		sprChara.spriteName = MenuStatusSetting.CustomGetSceneChanger.GetTitleSprite(4, 3, item.Cid, item.Pid);

		ItemUtility.CreateImage(RootImage, item);
	}

	void setAtlas()
	{
		// Reset takes the newly created resource object; the delegate runs when loading ends.
		_resAtlas.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(
			FileDownloadUtility.GetAtlasPath(ContentData.EnumBundleAtlasCode.GatyaResult),
			delegate(ResourceObject o)
			{
				if(o.IsFailed())
				{
					// On failure the held resource is released and the sprites keep their current
					// atlas.
					_resAtlas.Reset();
					return;
				}

				AssetBundleResourceObject ao = o as AssetBundleResourceObject;
				if(ao != null)
				{
					AssetBundle assetBundle = ao.GetAssetBundle();
					// If the bundle is null, nothing is changed and the resource stays held.
					if(assetBundle != null)
					{
						transform.FindChild("SprCircleSmall").GetComponent<UISprite>().atlas = (UIAtlas)((GameObject)assetBundle.mainAsset).GetComponent<UIAtlas>();
						transform.FindChild("SprCircleLarge").GetComponent<UISprite>().atlas = (UIAtlas)((GameObject)assetBundle.mainAsset).GetComponent<UIAtlas>();
						transform.FindChild("SprDotSmall").GetComponent<UISprite>().atlas = (UIAtlas)((GameObject)assetBundle.mainAsset).GetComponent<UIAtlas>();
						transform.FindChild("SprDotLarge").GetComponent<UISprite>().atlas = (UIAtlas)((GameObject)assetBundle.mainAsset).GetComponent<UIAtlas>();
						transform.FindChild("SprRadiateDeep").GetComponent<UISprite>().atlas = (UIAtlas)((GameObject)assetBundle.mainAsset).GetComponent<UIAtlas>();
						transform.FindChild("SprRadiateLight").GetComponent<UISprite>().atlas = (UIAtlas)((GameObject)assetBundle.mainAsset).GetComponent<UIAtlas>();
					}
				}
				else
				{
					// A result that is not an AssetBundleResourceObject is released the same way
					// as a failure.
					_resAtlas.Reset();
				}
			}));
	}
	void OnDestroy()
	{
		CommonLib.SafeDispose(ref _resAtlas);
	}
}
