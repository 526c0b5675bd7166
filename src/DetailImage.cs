/*
 * Loads a detail image and shows it on the child UITexture "TexImage" when the load callback
 * fires. The image comes either from a loose PNG asset or from an asset bundle. Each source has
 * its own auto-pointer holder, which keeps the loaded resource referenced while it is shown. Both
 * holders are disposed when the component is destroyed.
 */
using UnityEngine;

/// <summary>
/// おすすめ詳細画像.
/// </summary>
public class DetailImage : MonoBehaviour
{
	
	/// <summary>
	/// 画像リソース.
	/// </summary>
	private TResourceAutoPtr<AssetBundleResourceObject> _resTex = new TResourceAutoPtr<AssetBundleResourceObject>();
    /// <summary>
    /// Holder for the PNG path; _resTex above holds the asset-bundle path, and each SetData call
    /// fills only one of them.
    /// </summary>
    private TResourceAutoPtr<AssetResourceObject> _resTexPng = new TResourceAutoPtr<AssetResourceObject>();
	
	/// <summary>
	/// 表示画像データのセット.
	/// </summary>
	/// <param name="texture">Texture.</param>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	public void SetData(string texture, int width, int height, bool isPng)
	{
		// The size is applied right away so layout is correct before the asynchronous load
		// finishes, and it is applied again in the callback.
		UITexture tex = this.transform.FindChild("TexImage").GetComponent<UITexture>();
		tex.width = width;
		tex.height = height;

        if(isPng)
        {
            _resTexPng.Reset(Singleton<ResourceManager>.Instance.CreateResourceObjectNoCache<AssetResourceObject>(
                texture + ".png",
                delegate(ResourceObject obj) {
                    // The texture object is hidden first and shown again only once a usable
                    // texture has arrived, so a failed or mistyped load leaves it hidden and its
                    // holder released.
                    tex.gameObject.SetActive(false);
                    if(obj.IsFailed()) {
                        _resTexPng.Reset();
                    }
                    else {
                        AssetResourceObject texRes = obj as AssetResourceObject;
                        if(texRes != null) {
                            tex.gameObject.SetActive(true);
                            tex.width = width;
                            tex.height = height;
                            tex.mainTexture = texRes.GetTexture2D() as Texture;
                        }
                        else {
                            _resTexPng.Reset();
                        }
                    }
                }));
        }
        else
        {
            // The name is used as given here; ".png" is appended only on the PNG path.
            _resTex.Reset(Singleton<ResourceManager>.Instance.CreateResourceObjectNoCache<AssetBundleResourceObject>(
                texture,
                delegate(ResourceObject obj) {
                    tex.gameObject.SetActive(false);
                    if(obj.IsFailed()) {
                        _resTex.Reset();
                    }
                    else {
                        AssetBundleResourceObject texRes = obj as AssetBundleResourceObject;
                        if(texRes != null) {
                            tex.gameObject.SetActive(true);
                            tex.width = width;
                            tex.height = height;
                            // The bundle's main asset is taken as the texture.
                            tex.mainTexture = texRes.GetAssetBundle().mainAsset as Texture;
                        }
                        else {
                            _resTex.Reset();
                        }
                    }
                }));
        }
	}
	
	/// <summary>
	/// デストラクタ.
	/// </summary>
	void OnDestroy()
	{
		CommonLib.SafeDispose(ref _resTex);
        CommonLib.SafeDispose(ref _resTexPng);
	}
}
