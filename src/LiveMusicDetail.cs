/*
 * Fills a song detail panel with the attribute name and icon, the difficulty sprite and stamina, a
 * title sprite and a jacket sprite. The title and jacket atlases load asynchronously from the
 * song's ImageAssetBundle through ResourceManager, and each request is held in its own
 * TResourceAutoPtr. The song most recently set is kept in _customMusic. Each load callback
 * compares the sprite name it captured with that song, so results that arrive for an earlier song
 * are dropped. OnDestroy disposes both holders.
 */
using UnityEngine;

/// <summary>
/// ライブ楽曲詳細
/// </summary>
public class LiveMusicDetail : MonoBehaviour
{	
	/// <summary>
	/// The song currently shown. Each setter replaces it, and load callbacks read it to detect
	/// stale results.
	/// </summary>
	private MasterMusicData			_customMusic;
	private TResourceAutoPtr<AssetBundleResourceObject>
									_resTexTitle = new TResourceAutoPtr<AssetBundleResourceObject>();
	private TResourceAutoPtr<AssetBundleResourceObject>
									_resTexJacket = new TResourceAutoPtr<AssetBundleResourceObject>();

	#region set data
	
	/// <summary>
	/// 楽曲情報のセット
	/// </summary>
	/// <param name='music'>
	/// 楽曲情報
	/// </param>
	public void SetDataMusic(MasterMusicData music)
	{
		UILabel lblStamina = transform.FindChild("RootText/LblStamina").GetComponent<UILabel>();
		UISprite sprStatus = transform.FindChild("RootText/SprStatus").GetComponent<UISprite>();
		UILabel lblStatus = transform.FindChild("RootText/LblStatus").GetComponent<UILabel>();
		UISprite sprLevel = transform.FindChild("RootText/SprLevel").GetComponent<UISprite>();
		lblStatus.text = music.MasterMusicAttributeData.NameMusicAttribute;
		sprStatus.spriteName = music.MasterMusicAttributeData.SmallIconMusicAttribute;
		// SetDataMusic clears difficulty and stamina; SetDataLevel fills them in afterward.
		sprLevel.spriteName = string.Empty;
		lblStamina.text = string.Empty;
		
		_customMusic = music;
		
		setTitle();
		setJacket();
	}
	
	/// <summary>
	/// 楽曲難易度のセット
	/// </summary>
	/// <param name='music'>
	/// 楽曲情報
	/// </param>
	public void SetDataLevel(MasterMusicData music)
	{
		// A null song leaves the current display and _customMusic unchanged.
		if (music == null)
			return;
		
		UILabel lblStamina = transform.FindChild("RootText/LblStamina").GetComponent<UILabel>();
		UISprite sprLevel = transform.FindChild("RootText/SprLevel").GetComponent<UISprite>();
		
		lblStamina.text = music.UseStamina.ToString();
		sprLevel.spriteName = music.LevelTextIcon;
		_customMusic = music;
	}
	
	private void setTitle()
	{
		UISprite sprTitle = transform.FindChild("RootText/SprTitle").GetComponent<UISprite>();
		// Skips reloading when the sprite already shows this title, for example when the same song
		// is set again.
		if (sprTitle.spriteName.Equals(_customMusic.MusicDetailTitle))
			return;
		// Captured so the callback can tell whether the song changed while the bundle was loading.
		string title = _customMusic.MusicDetailTitle;
		sprTitle.spriteName = string.Empty;

		_resTexTitle.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(
			_customMusic.ImageAssetBundle,
			(o) => {
				// For example, if song A's load is still pending when song B is set, A's callback
				// sees that its title differs from B's and returns without touching the sprite.
				if (!title.Equals(_customMusic.MusicDetailTitle))
					return;
				// The sprite stays hidden unless a bundle is obtained and its atlas assigned; a
				// failed load or a null bundle leaves it hidden.
				sprTitle.gameObject.SetActive(false);
				if (o.IsFailed()) {
					// On failure the holder is reset with no resource.
					_resTexTitle.Reset();
				}
				else {
					AssetBundleResourceObject texObj = o as AssetBundleResourceObject;
					if (texObj != null) {
						AssetBundle ab = texObj.GetAssetBundle();
						
						if (ab != null) {
							sprTitle.gameObject.SetActive(true);
							// The bundle's mainAsset must be a GameObject that carries a UIAtlas,
							// which becomes the sprite's atlas.
							sprTitle.atlas = ((GameObject) ab.mainAsset).GetComponent<UIAtlas>();
							sprTitle.spriteName = title;
						}
					} else {
						_resTexTitle.Reset();
					}
				}
			}));
	}
	
	/// <summary>
	/// Works the same way as setTitle, but uses PicIcon, the jacket sprite and _resTexJacket.
	/// </summary>
	private void setJacket()
	{
		UISprite sprIcon = transform.FindChild("RootJacket/SprIcon").GetComponent<UISprite>();
		if (sprIcon.spriteName.Equals(_customMusic.PicIcon))
			return;
		string icon = _customMusic.PicIcon;
		sprIcon.spriteName = string.Empty;

		_resTexJacket.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(
			_customMusic.ImageAssetBundle,
			(o) => {
				if (!icon.Equals(_customMusic.PicIcon))
					return;
				sprIcon.gameObject.SetActive(false);
				if (o.IsFailed()) {
					_resTexJacket.Reset();
				}
				else {
					AssetBundleResourceObject texObj = o as AssetBundleResourceObject;
					if (texObj != null) {
						AssetBundle ab = texObj.GetAssetBundle();
						
						if (ab != null) {
							sprIcon.gameObject.SetActive(true);
							sprIcon.atlas = ((GameObject) ab.mainAsset).GetComponent<UIAtlas>();
							sprIcon.spriteName = icon;
						}
					} else {
						_resTexJacket.Reset();
					}
				}
			}));
	}
	
	/// <summary>
	/// ジャケット画像のみセットする
	/// </summary>
	public void SetJacketOnly(UserMusicStatusData music)
	{
		// Shows only the jacket, hides all text, and moves the jacket root to the local origin.
		GameObject rootJacket = transform.FindChild("RootJacket").gameObject;
		GameObject rootText = transform.FindChild("RootText").gameObject;
		rootJacket.SetActive(true);
		rootText.SetActive(false);
		
		_customMusic = music.MasterMusic;
		setJacket();
		
		rootJacket.transform.localPosition = Vector3.zero;
	}
	#endregion
	
	private void OnDestroy()
	{
		// Releases both asset holders when the object is destroyed.
		CommonLib.SafeDispose(ref _resTexTitle);
		CommonLib.SafeDispose(ref _resTexJacket);
	}
}
