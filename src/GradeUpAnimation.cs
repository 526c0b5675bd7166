/*
 * Plays a result effect for an item: it starts an asynchronous atlas load, plays a one-shot sound,
 * and builds the item's large image under RootImage. When the atlas bundle arrives, its main
 * asset's UIAtlas is assigned to six decorative sprites. If the load fails or the result is not an
 * asset bundle, the resource pointer is released. _resAtlas holds the loaded bundle for this
 * object's lifetime and is disposed in OnDestroy.
 */
using UnityEngine;

// LvUpとか消滅するのを見せたい
public class GradeUpAnimation : MonoBehaviour
{
	/// <summary>
	/// Holds the current bundle load. Reset with a new object replaces the previous one, and Reset
	/// with no argument drops it.
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject>	_resAtlas = new TResourceAutoPtr<AssetBundleResourceObject>();

	//!-----------------------------
	//! プロパティメソッド
	//!-----------------------------
	
	/*
	 * データを設定する
	 */
	public void SetData(UserItemData item)
	{
		// Texture読み込み
		setAtlas();
		
		// サウンド再生
		AudioClip sound = Resources.Load("SE/GatyaEnd") as AudioClip;
		// PlaySEOnlyOne is used so the end sound plays once rather than layering.
		Singleton<SoundManager>.Instance.PlaySEOnlyOne(sound);
		
			// 画像とかん
		Transform RootImage = transform.FindChild("RootImage");
		// The item image is built right away without waiting for the atlas, so it can appear
		// before the effect sprites are textured.
		ItemUtility.CreateImage(RootImage, item.GetItemBase());
	}

	// アトラスをまず取っておく
	private void setAtlas()
	{
		_resAtlas.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(FileDownloadUtility.GetAtlasPath(ContentData.EnumBundleAtlasCode.GatyaResult),
		                                          (ResourceObject o) => {
			// Textre取ってくる
			if(o.IsFailed())
			{
				_resAtlas.Reset();
			}
			else
			{
				AssetBundleResourceObject bundleObject = o as AssetBundleResourceObject;
				if(bundleObject != null)
				{
					AssetBundle	atlas = bundleObject.GetAssetBundle();
					// If the bundle is loaded but GetAssetBundle returns null, the sprites stay
					// untouched and the pointer is kept.
					if(atlas != null)
					{
						transform.FindChild("SprCircleSmall").GetComponent<UISprite>().atlas = (atlas.mainAsset as GameObject).GetComponent<UIAtlas>();
						transform.FindChild("SprCircleLarge").GetComponent<UISprite>().atlas = (atlas.mainAsset as GameObject).GetComponent<UIAtlas>();
						transform.FindChild("SprDotSmall").GetComponent<UISprite>().atlas = (atlas.mainAsset as GameObject).GetComponent<UIAtlas>();
						transform.FindChild("SprDotLarge").GetComponent<UISprite>().atlas = (atlas.mainAsset as GameObject).GetComponent<UIAtlas>();
						transform.FindChild("SprRadiateDeep").GetComponent<UISprite>().atlas = (atlas.mainAsset as GameObject).GetComponent<UIAtlas>();
						transform.FindChild("SprRadiateLight").GetComponent<UISprite>().atlas = (atlas.mainAsset as GameObject).GetComponent<UIAtlas>();
					}
				}
				else
				{
					_resAtlas.Reset();
				}
			}
		}));
	}
	
	void OnDestroy()
	{
		// Releases the held bundle when the object is destroyed.
		CommonLib.SafeDispose(ref _resAtlas);
	}
}
