/*
 * Fills one friend or support icon prefab from a data record and wires its button. Each call finds
 * its child objects by fixed names, so the prefab's hierarchy must keep those names. setData
 * starts a no-cache download of the icon image and shows a default thumbnail sprite until the
 * texture arrives. Click, long-tap and sound settings all go to the CustomButton on the SprFrame
 * child, and the download handle in _resTex lives until OnDestroy disposes it.
 */
using UnityEngine;

public class FriendIcon : MonoBehaviour
{
	/// <summary>
	/// Each of these two is set only by its own setter, so an icon filled through SetLiveData keeps
	/// whatever CustomFriend held before.
	/// </summary>
	private UserFriendData _customFriend = null;
	private UserSupportData _customSupport = null;

	/// <summary>
	/// Holds the current icon download. Each setData call passes a new download to Reset, and
	/// OnDestroy disposes it.
	/// </summary>
	private TResourceAutoPtr<DownloadResourceObject> _resTex = new TResourceAutoPtr<DownloadResourceObject>();
	private bool _blnDepthShifted = false;

	public UserFriendData CustomFriend
	{
		get	{ return _customFriend; }
	}
	public UserSupportData CustomSupport
	{
		get	{ return _customSupport; }
	}

	public bool BlnIsSelect
	{
		// Selection has no field of its own: it is the active flag of the SprSelect child, which
		// only SelectChange sets here.
		get{ return transform.FindChild("SprSelect").gameObject.activeSelf; }
	}

	public void SetLiveData(UserSupportData support, EventDelegate iconclick = null)
	{
		UISprite supportStatus = transform.FindChild("SprInfo").GetComponent<UISprite>();
		// setData runs before the field below is assigned, so CustomSupport still returns the
		// earlier record until this method ends.
		setData(support, iconclick);
		supportStatus.spriteName = support.StatusImage();
		_customSupport = support;
	}
	public void SetFriendData(UserFriendData friend, EventDelegate iconclick = null)
	{
		UISprite friendStatus = transform.FindChild("SprInfo").GetComponent<UISprite>();
		setData(friend, iconclick);
		friendStatus.spriteName = friend.StatusImage();
		_customFriend = friend;
	}
	private void setData(BaseFriendData friend, EventDelegate iconclick = null)
	{
		UITexture texIcon = transform.FindChild("TexIcon").GetComponent<UITexture>();
		UISprite sprFrame = transform.FindChild("SprFrame").GetComponent<UISprite>();
		UILabel lblName = transform.FindChild("LblName").GetComponent<UILabel>();
		GameObject gobjDefaultIcon = transform.FindChild("SprDefaultIcon").gameObject;

		// Stays on the default thumbnail first and switches to the texture only when the result is
		// a DownloadResourceObject; failures and other result types drop the handle through Reset.
		_resTex.Reset(Singleton<ResourceManager>.Instance.CreateResourceObjectNoCache<DownloadResourceObject>(
			friend.GetIconImage(),
		(o) => {

			// Unity's overloaded == treats a destroyed component as null, so a download that
			// finishes after the icon is gone stops here.
			if (texIcon == null) {
				return;
			}

			texIcon.gameObject.SetActive(false);
			gobjDefaultIcon.SetActive(true);
			gobjDefaultIcon.transform.GetComponent<UISprite>().spriteName = friend.MasterCharactor.DefaultThumbnail;
			if (o.IsFailed()) {
				_resTex.Reset();
				return;
			}

			DownloadResourceObject downloadRes = o as DownloadResourceObject;
			if (downloadRes != null) {
				texIcon.gameObject.SetActive(true);
				gobjDefaultIcon.SetActive(false);
				texIcon.mainTexture = downloadRes.GetTexture2D();
				// Moves the texture one unit along z on the first successful download only, so
				// repeated loads on one icon do not add up.
				if (!_blnDepthShifted) {
					texIcon.transform.localPosition += new Vector3(0, 0, 1);
					_blnDepthShifted = true;
				}
				return;
			}

			_resTex.Reset();
			return;
		}));
		lblName.text = friend.Uname;

		// A null delegate leaves the existing click handlers in place, whereas SetIconClick(null)
		// would clear them.
		if (iconclick != null) {
			SetIconClick(iconclick);
		}

		sprFrame.color = friend.MasterCharactor.GetColor();
	}

	public void SelectOn()
	{
		SelectChange(true);
	}
	public void SelectOff()
	{
		SelectChange(false);
	}
	private void SelectChange(bool onoff)
	{
		GameObject gobjSelect = this.transform.FindChild("SprSelect").gameObject;
		gobjSelect.SetActive(onoff);
	}

	public void SetIconClick(EventDelegate eve)
	{
		CustomButton customButton = transform.FindChild("SprFrame").GetComponent<CustomButton>();
		// Clearing first means each call leaves at most the one handler passed in.
		customButton.onClick.Clear();
		if (eve != null) {
			customButton.onClick.Add(eve);
		}
	}
	public void SetIconLongTap(EventDelegate lng)
	{
		CustomButton customButton = transform.FindChild("SprFrame").GetComponent<CustomButton>();
		customButton.onLongTap.Clear();
		if (lng != null) {
			customButton.onLongTap.Add(lng);
		}
	}
	
	public void setSe(CustomButton.SEType type)
	{
		CustomButton customButton = transform.FindChild("SprFrame").GetComponent<CustomButton>();
		customButton.SetSeType(type);
	}
	private void OnDestroy()
	{
		CommonLib.SafeDispose (ref _resTex);
	}
}
