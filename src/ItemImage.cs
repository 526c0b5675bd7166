/*
 * Shows an item's large texture on the TexImage child and loads the asset bundle named by
 * LargeIconAsset when needed. _strName caches the name of the texture already shown, so asking for
 * the same asset again just re-activates the child. Items with no equipment hide the child.
 * Otherwise the old texture is cleared and a new load starts. The callback shows the texture,
 * records its name, and shifts the texture forward once so it lands at the intended depth.
 */
using UnityEngine;

// こいつは大きいサイズの画像を使いたい
// ダウンロードと画像設定を担当するクラス
public class ItemImage : MonoBehaviour
{
	private TResourceAutoPtr<AssetBundleResourceObject>	_resTex = new TResourceAutoPtr<AssetBundleResourceObject>();
	/// <summary>
	/// Stays empty while a load is in flight, so a repeated SetData before completion does not hit
	/// the cache and starts another load.
	/// </summary>
	private string _strName = string.Empty;											//!< 設定したTextreの名前
	/// <summary>
	/// Ensures the depth shift of 1 is applied only once even when several textures load over this
	/// object's lifetime.
	/// </summary>
	private bool _blnDepthShifted = false;
	
// パブリックメソッド
	/*
	 * データを設定する
	 */
	public void SetData(BaseMasterItemData item)
	{
		// 名前を取る
		UITexture tex = transform.FindChild("TexImage").GetComponent<UITexture>();
		
		// Textureはすでに設定してある
		if(_strName.Equals(item.LargeIconAsset))
		{
			tex.gameObject.SetActive(true);
			// The cache check comes before the no-equip check, so a matching name is shown even
			// for a no-equip item.
			return;
		}
		
		// 装備なしに設定
		if(item.IsNoEquip())
		{
			tex.gameObject.SetActive(false);
			return;
		}
		
		// Texture取ってくる
		tex.gameObject.SetActive(true);
		// Clearing the texture and name before loading keeps the previous image from showing and
		// stops the cache from matching while the load is pending.
		tex.mainTexture = null;		// 一旦ヌることで見えないようにする
		_strName = string.Empty;
		_resTex.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(item.LargeIconAsset,
		                                          (ResourceObject o) => {
			// The texture is hidden during handling and shown again only when the bundle is valid,
			// so a failed load leaves it hidden.
			tex.gameObject.SetActive(false);
			if(o.IsFailed())
			{
				_resTex.Reset();
			}
			else
			{
				AssetBundleResourceObject bundleObject = o as AssetBundleResourceObject;
				if(bundleObject != null)
				{
					tex.gameObject.SetActive(true);
					tex.mainTexture = bundleObject.GetAssetBundle().mainAsset as Texture;
					_strName = item.LargeIconAsset;
					// UITextureが指定のDepthに来るように手前に1だけ移動しておく
					if(!_blnDepthShifted)
					{
						// The shift is in local z only, by 1 unit.
						tex.transform.localPosition += new Vector3(0, 0, 1);
						_blnDepthShifted = true;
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
		// Releases the held texture bundle when the object is destroyed.
		CommonLib.SafeDispose(ref _resTex);
	}
}
