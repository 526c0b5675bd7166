/*
 * Shows one character image with a frame, changing it at once or with a shrink-and-grow animation
 * while screen input is locked. SetData and ImageChangeCurtain both record the id in _intIndex,
 * and IntIndex exposes it. setCharaImage reuses the sprite's atlas when it is already the
 * character atlas; otherwise it loads the atlas from an asset bundle and sets the sprite when that
 * load ends. The loaded bundle is held in _resCharaAtlas until OnDestroy disposes it.
 */
using UnityEngine;

public class MiniGameChara : MonoBehaviour
{
    private int _intIndex;
    private TResourceAutoPtr<AssetBundleResourceObject>	_resCharaAtlas = new TResourceAutoPtr<AssetBundleResourceObject>();

    public int IntIndex
    {
        get { return _intIndex; }
    }

    public void SetData(int id, EventDelegate iconclick = null)
    {
        CustomButton btn = transform.FindChild("SprImage").GetComponent<CustomButton> ();

        setCharaImage (id);

        // Clearing first means repeated SetData calls never stack click handlers; with a null
        // iconclick the button is left with no handler.
        btn.onClick.Clear ();
        if(iconclick != null)
        {
            btn.onClick.Add (iconclick);
        }

        _intIndex = id;
    }

    public void ImageChangeCurtain(int id, bool isAnim, int frame)
    {
        if (isAnim == true)
        {
            StartCoroutine(ImageChangeCurtainMain(id, frame));
        }
        else
        {
            setCharaImage(id);
            transform.FindChild("SprFrame").GetComponent<UISprite>().spriteName = "RibbonFrame" + frame;
        }

        // The index is set at once, even while the animation has not yet swapped the image.
        _intIndex = id;
    }

    private System.Collections.IEnumerator ImageChangeCurtainMain(int id, int frame)
    {
        // With a ratio of 1, FRAME is 5, so each step changes the scale by 0.2.
        int		FRAME		= (int)(5.0f * ContentData.FRAMERATE_RATIO);

        ScreenLockAll.Begin(gameObject);

        Transform tranIcon = transform.FindChild("SprImage");

        float fltInterval = 1.0f / FRAME;
        // The loop runs FRAME + 1 times, so a scale of 1 falls to about -0.2 before the image
        // swaps, and the second loop brings it back to 1.
        for (int fIdx = 0; fIdx < FRAME + 1; fIdx++)
        {
            tranIcon.localScale -= new Vector3(fltInterval, fltInterval, fltInterval);
            yield return null;
        }

        setCharaImage(id);
        transform.FindChild("SprFrame").GetComponent<UISprite>().spriteName = "RibbonFrame" + frame;
        for (int fIdx = 0; fIdx < FRAME + 1; fIdx++)
        {
            tranIcon.localScale += new Vector3(fltInterval, fltInterval, fltInterval);
            yield return null;
        }

        ScreenLockAll.End(gameObject);
    }

    private void setCharaImage(int id)
    {
        UISprite sprite = transform.FindChild("SprImage").GetComponent<UISprite>();
        // If the sprite already uses the character atlas, only the sprite name changes; no load
        // happens.
        if ( sprite.atlas != null && sprite.atlas.name.Equals(FileDownloadUtility.GetAtlasName(ContentData.EnumBundleAtlasCode.GatyaChara))) 
        {
            sprite.gameObject.SetActive(true);
            // The id becomes a two-digit sprite name, for example 7 gives "07".
            sprite.spriteName = id.ToString("00");
            return;
        }

        _resCharaAtlas.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(
            FileDownloadUtility.GetAtlasPath(ContentData.EnumBundleAtlasCode.GatyaChara),
            delegate(ResourceObject o)
            {
                // The sprite stays hidden unless the atlas is set successfully below.
                sprite.gameObject.SetActive(false);
                if(o.IsFailed())
                {
                    _resCharaAtlas.Reset();
                    return;
                }

                AssetBundleResourceObject ao = o as AssetBundleResourceObject;
                if(ao != null)
                {
                    AssetBundle assetBundle = ao.GetAssetBundle();
                    if(assetBundle != null)
                    {
                        sprite.gameObject.SetActive(true);
                        sprite.atlas = (UIAtlas)((GameObject)assetBundle.mainAsset).GetComponent<UIAtlas>();
                        sprite.spriteName = id.ToString("00");
                    }
                }
                else
                {
                    _resCharaAtlas.Reset();
                }
            }));
    }

    void OnDestroy()
    {
        CommonLib.SafeDispose(ref _resCharaAtlas);
    }
}
