/*
 * Drives the menu footer and the player status header (rank, smile and crystal counts, experience
 * and stamina bars, face icon) from DataManager data. Awake caches the root, footer and status
 * objects and the full widths of the two bar sprites in static fields. Every static member
 * therefore works only after an instance has woken, and a later instance replaces the cached
 * objects. Update refreshes stamina each frame, while SetStatusValue and SetVisible let other code
 * redraw the whole header.
 */
using System;
using UnityEngine;

/// <summary>
/// メニュー専用処理です.
/// </summary>
public class MenuStatusSetting : MonoBehaviour
{

	private static Transform _tranRoot;
	private static GameObject _gobjFooter = null;
	private static GameObject _gobjStatus;
	/// <summary>
	/// Full bar widths read once in Awake; bars are always sized from these values, so repeated
	/// updates never shrink an already shrunk bar.
	/// </summary>
	private static int _intExpWidth = 0;
	private static int _intStaminaWidth = 0;


	public static string StrTitleName
	{
		get
		{
			return _gobjFooter.transform.FindChild("Menu/SprTitle").GetComponent<UISprite>().spriteName;
		}
	}

	public static Transform TranGetRoot
	{
		get
		{
			return _tranRoot;
		}
	}

	public static SceneChanger CustomGetSceneChanger
	{
		get
		{
			return _gobjFooter.transform.FindChild("Menu").GetComponent<SceneChanger>();
		}
	}

	public static GameObject GobjGetStatusObject
	{
		get
		{
			return _gobjStatus.transform.FindChild("SprStatusBase").gameObject;
		}
	}


	// ------------------------------------------
	// Unity側イベント

	private void Awake()
	{
		// 諸々のパラメーター取得
		_tranRoot = base.transform;
		_gobjFooter = base.transform.FindChild("RootFooter").gameObject;
		_gobjStatus = base.transform.FindChild("RootStatus").gameObject;

		_intExpWidth = _gobjStatus.transform.FindChild("SprStatusBase/SprExp").GetComponent<UISprite>().width;

		_intStaminaWidth = _gobjStatus.transform.FindChild("SprStatusBase/SprStamina").GetComponent<UISprite>().width;
	}

	private void Update()
	{
		DataManager.GetUserParameterData().UpdateStamina();
		setStamina();
	}

	public static void SetVisible(bool isMenu = true, bool isStatus = true)
	{
		_gobjFooter.SetActive(isMenu);
		_gobjStatus.SetActive(isStatus);
		// Showing the status header also refreshes its values, so it is redrawn whenever it is
		// shown.
		if (isStatus) SetStatusValue();
	}

	public static void SetStatusValue()
	{
		// Returns quietly before Awake has run; otherwise it makes the status header visible
		// again, even if SetVisible hid it.
		if (_gobjStatus == null) return;
		_gobjStatus.SetActive(true);

		Transform tranStatusBase = _gobjStatus.transform.FindChild("SprStatusBase");

		UILabel lbl_status_rank = tranStatusBase.FindChild("LblStatusRank").GetComponent<UILabel>();
		UILabel lbl_status_smile = tranStatusBase.FindChild("LblStatusSmile").GetComponent<UILabel>();
		UILabel lbl_status_crystal = tranStatusBase.FindChild("LblStatusCrystal").GetComponent<UILabel>();
		UISprite spr_face_icon = tranStatusBase.FindChild("SprHeaderCharItem").GetComponent<UISprite>();
		UISprite spr_exp = tranStatusBase.FindChild("SprExp").GetComponent<UISprite>();
		
		lbl_status_rank.text = DataManager.GetUserStatusData().Rank.ToString();
		// The #,0 format adds group separators, so 1234567 becomes 1,234,567 under a culture that
		// groups with commas.
		lbl_status_smile.text = DataManager.GetUserStatusData().Possession_smile.ToString("#,0");
		lbl_status_crystal.text = DataManager.GetUserStatusData().PossessionCrystalSum.ToString("#,0");


		// Scales the full width by the experience ratio and rounds down, so 200 * 0.375 gives 75.
		spr_exp.width = Mathf.FloorToInt(_intExpWidth * DataManager.GetUserStatusData().GetExpRatio());
		spr_face_icon.spriteName = DataManager.GetUserStatusData().MasterCharactor.FaceIconImage;

		setStamina();

		// フレーム変更
		SetStatusFrame();
	}

	public void ClickCrystalBuy()
	{
		// After a purchase, the header and any Profile under this object are redrawn with the new
		// crystal total.
		DialogUtil.OpenDialogCrystalBuy(() =>
		{
			SetStatusValue();
			Profile profile = this.GetComponentInChildren<Profile>();
			if (profile != null) profile.UpdateCrystal();
		});
	}

	// ------------------------------------------
	// プライベート
	/*
	 * スタミナ情報をセットします
	 */
	private static void setStamina()
	{
		// Skips the work while the header is hidden; Update calls this every frame.
		if (!_gobjStatus.activeSelf) return;
		Transform tranStatusBase = _gobjStatus.transform.FindChild("SprStatusBase");
		
		GameObject gobjNextStamina = tranStatusBase.FindChild("SprHeaderNextStamina").gameObject;
		UILabel lblNextStaminaTime = gobjNextStamina.transform.FindChild("LblStatusStaminaTime").GetComponent<UILabel>();
		UILabel lbl_status_stamina = tranStatusBase.FindChild("LblStatusStamina").GetComponent<UILabel>();
		UILabel lbl_status_max_stamina = tranStatusBase.FindChild("LblStatusMaxStamina").GetComponent<UILabel>();
		UISprite spr_stamina = tranStatusBase.FindChild("SprStamina").GetComponent<UISprite>();

		// ステータス変更
		int max_val = DataManager.GetUserParameterData().MaxStamina;
		long cur_val = DataManager.GetUserParameterData().NowStamina;

		lbl_status_stamina.text = cur_val.ToString();
		lbl_status_max_stamina.text = max_val.ToString();

		// 残り時間
		// 次のスタミナ回復までの時間（空文字なら最大値）
		if (string.Empty.Equals(DataManager.GetUserParameterData().NextStaminaTime)) {
			gobjNextStamina.SetActive(false);
		} else {
			if (gobjNextStamina.activeSelf == false) gobjNextStamina.SetActive(true);
			lblNextStaminaTime.text = DataManager.GetUserParameterData().NextStaminaTime;
		}
		

		// The float casts avoid integer division, so width 300 with 45 of 120 stamina gives
		// floor(112.5) = 112.
		spr_stamina.width = Mathf.FloorToInt((float)_intStaminaWidth * ((float)cur_val / max_val));
	}

	public static void SetStatusFrame()
	{
		if (!_gobjStatus.activeSelf) return;

		UISprite sprStatusBase = _gobjStatus.transform.FindChild("SprStatusBase").GetComponent<UISprite>();
		// Swaps the status base sprite to the frame name chosen by the user status data.
		sprStatusBase.spriteName = DataManager.GetUserStatusData().GetStatusFrame();
	}

	
}
