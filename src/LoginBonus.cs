/*
 * Shows the consecutive-login bonus dialog. A coroutine adds one LoginBonusItem per entry in the
 * user's login bonus list and remembers the entry whose IdNumLoginBonus equals LoginBonusNum.
 * After the DialogBase open animation finishes, it plays the login voice, waits one second, stamps
 * that item and waits for the stamp animation. It then plays the get sound and sets _blnOpenEnd.
 * Until then, button clicks are swallowed silently. A callback set through SetCallBack runs on
 * destroy.
 */
using UnityEngine;
using System.Collections;

public class LoginBonus : DialogBase
{
	private const string PREFAB_BONUSITEM	= "Prefabs/Login/LoginBonusItem";
	private const string ANIM_NAME = "DialogOpen";

	private LoginBonusItem			_customLogin;
	/// <summary>
	/// Set at the start of addItem, before any items are added, because addItemObject compares
	/// against it.
	/// </summary>
	private int 					intLoginNum;
	private System.Action			_actCallBack;
	private bool					_blnOpenEnd = false;
	
	protected override void initialization()
	{
		_intDialogHeight = 630;
		_strTitle 	= "連続ログインボーナス";
		_strMsg		= string.Empty;
		_enumButtonType = DialogButtonType.Single;
		setItem();
	}
	
	public void SetCallBack(System.Action act)
	{
		_actCallBack = act;
	}
	
	protected override void onButtonClick(GameObject obj, DialogButtonPosition pos)
	{
		if (!_blnOpenEnd) {
			// Before the sequence ends, the pressed button's sound is set to none and the click is
			// ignored, so the dialog cannot be closed early.
			GetCustomButton(pos).SetSeType(CustomButton.SEType.None);
			return;
		}

		switch(pos){
		case DialogButtonPosition.Center:
			CloseDialog();
			break;
		}
	}
	
	protected override void onDestroy()
	{
		if (_actCallBack != null)
			_actCallBack();
	}
	
	/// <summary>
	/// Plays DialogOpen forward from time 0, or backward from the clip's end at speed -1.
	/// </summary>
	private void animPlay(bool isReverse)
	{
		if (isReverse) {
			gameObject.animation[ANIM_NAME].time = gameObject.animation[ANIM_NAME].clip.length;
			gameObject.animation[ANIM_NAME].speed = -1f;
		} else {
			gameObject.animation[ANIM_NAME].time = 0f;
			gameObject.animation[ANIM_NAME].speed = 1f;
		}
		
		gameObject.animation.Play(ANIM_NAME);
	}
	
	/// <summary>
	/// アイテムを追加し、ログインボーナスを演出
	/// </summary>
	private void setItem()
	{
		Transform grid = transform.FindChild("DialogBase/PnlBonus/GrdBonus");
		StartCoroutine(addItem(grid));
	}
	
	/// <summary>
	/// ボーナスアイテムの追加
	/// </summary>
	/// <param name='grid'>
	/// ログインボーナスグリッド
	/// </param>
	private IEnumerator addItem(Transform grid)
	{
		intLoginNum = DataManager.GetUserLoginBonusData().LoginBonusNum();
		
		for (int idx = 0; idx < DataManager.GetUserLoginBonusData().GetList().Count; ++idx) {
			addItemObject(grid, idx);
		}

		grid.GetComponent<UIGrid>().Reposition();
		
		while(!transform.FindChild("DialogBase").gameObject.animation.isPlaying) yield return null;
		while(transform.FindChild("DialogBase").gameObject.animation.isPlaying) yield return null;
		
		SoundUtility.ExecVoice(this.transform, (ContentData.EnumVoiceGroup)ContentData.VoiceCommon.LOGIN, 0);
		yield return new WaitForSeconds(1.0f);
		
		// Requires that one list entry's IdNumLoginBonus matched LoginBonusNum, because only then
		// is _customLogin assigned.
		_customLogin.DoLogin();
		
		while(_customLogin.BlnIsAnimPlay) yield return null;
		
		AudioClip audEnd = Resources.Load("SE/LoginBonusGet") as AudioClip;
		Singleton<SoundManager>.Instance.PlaySEOnlyOne(audEnd);		
		_blnOpenEnd = true;
	}
	
	/// <summary>
	/// グリッドに追加
	/// </summary>
	/// <param name='grid'>
	/// ログインボーナスグリッド
	/// </param>
	/// <param name='idx'>
	/// アイテムのインデックス
	/// </param>
	private void addItemObject(Transform grid, int idx)
	{
		GameObject obj = Instantiate(Resources.Load(PREFAB_BONUSITEM)) as GameObject;
		
		obj.transform.parent = grid;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		LoginBonusItem item = obj.transform.GetComponent<LoginBonusItem>();
		
		item.SetData(DataManager.GetUserLoginBonusData().GetList()[idx]);
		// If several entries match, the last one added is stamped.
		if (DataManager.GetUserLoginBonusData().GetList()[idx].IdNumLoginBonus == intLoginNum)
			_customLogin = item;
	}
}
