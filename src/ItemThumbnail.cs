/*
 * Shows an item's small icon as a sprite from an atlas bundle. Several shortcuts avoid reloading:
 * a sprite already named SmallIconImage is just shown, and an atlas already named
 * SmallIconAssetName only gets the sprite name set. No-equip items and items with Pid 0 are
 * hidden. Any other request loads SmallIconAsset asynchronously. The callback assigns the atlas
 * and sprite name, moves the sprite forward once for depth, and releases the resource on failure
 * or if the sprite has been destroyed.
 */
using UnityEngine;

//! サムネイルとな 一辺が100で最大20付けられる
//! 肉球投げられない版
public class ItemThumbnail : MonoBehaviour
{
	//!-----------------------------
	//! 内部使用
	//!-----------------------------
	private TResourceAutoPtr<AssetBundleResourceObject>	_resTex = new TResourceAutoPtr<AssetBundleResourceObject>();
	/// <summary>
	/// Keeps the one-unit forward shift from accumulating across several loads.
	/// </summary>
	private bool _blnDepthShifted = false;
		
	//!-----------------------------
	//! プロパティメソッド
	//!-----------------------------
	
	/*
	 * Spriteをくっつける
	 */
	public void SetData(BaseMasterItemData item)
	{
		UISprite sprite = transform.FindChild("SprImage").GetComponent<UISprite>();
		
		// 見た目が一緒ならそのままでOK
		if(sprite.spriteName.Equals(item.SmallIconImage))
		{
			sprite.gameObject.SetActive(true);
			return;
		}
		
		// 装備なしかサムネイル無しの場合は消しておく
		if(item.IsNoEquip() || item.Pid == 0)
		{
			sprite.gameObject.SetActive(false);
			return;
		}
		
		// Textureはすでに設定してある
		sprite.gameObject.SetActive(true);
		// Example: after an item from atlas A has loaded, a second item whose SmallIconAssetName
		// is A only changes spriteName and starts no load.
		if(sprite.atlas != null && sprite.atlas.name.Equals(item.SmallIconAssetName))
		{
			sprite.spriteName = item.SmallIconImage;
			return;
		}
		
		// Textureをロード
		_resTex.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(item.SmallIconAsset,
		                                          (ResourceObject o) => {
			// The load can finish after this object is destroyed. The Unity null check catches a
			// destroyed sprite, and the resource is released without touching it.
			if(sprite == null)
			{
				if(_resTex != null)
				{
					_resTex.Reset();
				}
				return;
			}
			
			// Hidden while the result is handled; shown again only when a valid atlas is applied.
			sprite.gameObject.SetActive(false);
			if(o.IsFailed())
			{
				_resTex.Reset();
			}
			else
			{
				AssetBundleResourceObject bundleObject = o as AssetBundleResourceObject;
				if(bundleObject != null)
				{
					AssetBundle	atlas = bundleObject.GetAssetBundle();
					if(atlas != null)
					{
						sprite.gameObject.SetActive(true);
						sprite.atlas = (atlas.mainAsset as GameObject).GetComponent<UIAtlas>();
						sprite.spriteName = item.SmallIconImage;
						// UISpriteが指定のDepthに来るように手前に1だけ移動しておく
						if(!_blnDepthShifted)
						{
							sprite.transform.localPosition += new Vector3(0, 0, 1);
							_blnDepthShifted = true;
						}
					}
				}
				else
				{
					_resTex.Reset();
				}
			}
		}));
	}
	
	void OnDestroy()
	{
		// Releases the held atlas bundle when the object is destroyed.
		CommonLib.SafeDispose(ref _resTex);
	}

}
