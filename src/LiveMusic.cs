/*
 * Represents one cell of the music wheel. Every frame it measures how close it sits to the scroll
 * view's centre and uses that to scale, shift and fade itself. When nearly centred, it fires its
 * change callback and shows the selected title icon. The title atlas is loaded from an asset
 * bundle and released on destroy.
 */
using UnityEngine;

public class LiveMusic : MonoBehaviour {
    private float _fltHeight;
    private MasterMusicData _customMusic;
    private Transform _tranBack;
    private System.Action _actChange;

    private TResourceAutoPtr<AssetBundleResourceObject> _resTex = new TResourceAutoPtr<AssetBundleResourceObject>();

    public bool IsSelect() {
        return getRatio() > 0.9f;
    }

    /// <summary>
    /// The grid's parent is the scroll view, so the sum of the two positions is the cell's offset
    /// from its centre. Example: height 100, offset 0 gives ratio 1 and offset 30 gives 0.9. The
    /// ratio is 0 at 300 and negative beyond that. With height 0 the ratio is always 0.
    /// </summary>
    private float getRatio() {
        if (_fltHeight > 0) {
            float pnlPos = transform.parent.parent.localPosition.y;
            float cellPos = transform.localPosition.y;

            float pos = pnlPos + cellPos;
            return (_fltHeight * 3 - System.Math.Abs(pos)) / (_fltHeight * 3);
        }
        return 0;
    }

    private void Update() {
        setScale();
    }

    public MasterMusicData _CustomMusic { get { return _customMusic; } }

    public void SetData(UserMusicStatusData music, float gridsize, System.Action act, EventDelegate backclick = null) {
        _tranBack = transform.FindChild("SprBack");
        UISprite sprIcon = _tranBack.FindChild("SprIcon").GetComponent<UISprite>();
        GameObject sprNew = _tranBack.FindChild("SprNew").gameObject;
        CustomButton custButton = _tranBack.GetComponent<CustomButton>();

        sprIcon.spriteName = music.MasterMusic.MasterMusicAttributeData.IconMusicAttribute;
        sprNew.SetActive(music.IsNew);
        custButton.onClick.Clear();
        if (backclick != null) {
            custButton.onClick.Add(backclick);
        }
        _fltHeight = gridsize;
        _actChange = act;
        _customMusic = music.MasterMusic;

        setAtlas();
        setTitle(true);
        setScale();
    }

    public void SetReleaseData(UserMusicStatusData music) {
        SetData(music, 0.0f, null, null);
        _tranBack.FindChild("SprNew").gameObject.SetActive(false);
    }

    private void setScale() {
        if (_tranBack == null) {
            return;
        }
        // A height of 0, as passed by SetReleaseData, leaves the cell at a fixed layout.
        if (_fltHeight == 0) {
            return;
        }
        float ratio = getRatio();

        // Above 0.9 the change callback runs every frame, so the receiver has to ignore repeats.
        if (ratio > 0.9f) {
            if (_actChange != null) {
                _actChange();
            }
            setTitle(true);
        } else {
            setTitle(false);
        }

        // Example: ratio 1 gives x -80, scale 1.01 and alpha 1. At ratio 0.5, x is -40 + 27 = -13,
        // scale is 0.87 and alpha is 0.6. Both formulas give scale 0.888 and alpha 0.6 at 0.8, so
        // the change between them is continuous.
        float fltPosX = ratio * -80;
        float fltSize = 0.4f + ratio * 0.61f;
        float fltAlpha = ratio * 2.0f - 1;
        if (ratio < 0.8f) {
            fltPosX += (ratio - 0.8f) * -90;

            fltSize = 0.84f + ratio * 0.06f;
            fltAlpha = 0.6f;
        }
        transform.localScale = Vector3.one * fltSize;
        transform.localPosition = new Vector3(fltPosX, transform.localPosition.y, 0);
        _tranBack.GetComponent<UISprite>().alpha = fltAlpha;
    }

    private void setAtlas() {
        UISprite sprTitle = _tranBack.FindChild("SprTitle").GetComponent<UISprite>();

        // The title stays hidden until the bundle loads. A failed load or a result that is not an
        // asset bundle releases the pointer, and a loaded bundle supplies the UIAtlas from its
        // main asset.
        _resTex.Reset(
            Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(_customMusic.ImageAssetBundle,
            delegate (ResourceObject o) {
                sprTitle.gameObject.SetActive(false);

                if (o.IsFailed()) { _resTex.Reset(); return; }

                AssetBundleResourceObject resourceObject = o as AssetBundleResourceObject;

                if (resourceObject != null) {
                    AssetBundle bundle = resourceObject.GetAssetBundle();

                    if (bundle != null) {
                        sprTitle.gameObject.SetActive(true);
                        sprTitle.atlas = (bundle.mainAsset as GameObject).GetComponent<UIAtlas>();
                    }
                }
                else { _resTex.Reset(); }
            })
        );
    }

    private void setTitle(bool onoff) {
        UISprite sprTitle = _tranBack.FindChild("SprTitle").GetComponent<UISprite>();
        string sprName = string.Empty;
        if (onoff) {
            sprName = _customMusic.TitleIconSelect;
        } else {
            sprName = _customMusic.TitleIcon;
        }

        // The sprite is only reassigned when the name changes, because setScale calls this every
        // frame.
        if (sprTitle.spriteName.Equals(sprName)) { return; }

        sprTitle.spriteName = sprName;
    }

    private void OnDestroy() {
        CommonLib.SafeDispose(ref _resTex);
    }
}
