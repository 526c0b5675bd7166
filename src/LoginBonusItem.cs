/*
 * Displays one day cell of the login bonus grid, with an icon, a day sprite and a count. Its
 * SprGet stamp object is shown when that day is already claimed. DoLogin shows the stamp and plays
 * its animation, and BlnIsAnimPlay lets LoginBonus wait until the animation has finished.
 */
using UnityEngine;

/// <summary>
/// ログインアイテム
/// </summary>
public class LoginBonusItem : MonoBehaviour 
{
	private GameObject		_gobjGet = null;
	
	public bool BlnIsAnimPlay {
		get {
			// False before SetData runs, while the stamp is inactive, and once its animation has
			// stopped.
			return	_gobjGet != null
				&&	_gobjGet.activeSelf
				&&	_gobjGet.animation.isPlaying;
		}
	}
	
	/// <summary>
	/// ログインボーナスのセット
	/// </summary>
	/// <param name='logindata'>
	/// ログインボーナスデータ
	/// </param>
	public void SetData(UserLoginBonusData logindata)
	{
		UISprite 	sprIcon = transform.FindChild("SprIcon").GetComponent<UISprite>();
		UISprite 	sprDay = transform.FindChild("SprDay").GetComponent<UISprite>();
		UILabel 	lblCount = transform.FindChild("LblCount").GetComponent<UILabel>();
		_gobjGet = transform.FindChild("SprGet").gameObject;
		
		sprIcon.spriteName = logindata.IconImage;
		// For example, bonus id 3 selects the sprite named "Day3".
		sprDay.spriteName = "Day" + logindata.IdNumLoginBonus;
		lblCount.text = "×" + logindata.Num;

		_gobjGet.SetActive(logindata.IsAlreadLogin);		
	}

	public void DoLogin()
	{
		_gobjGet.SetActive(true);
		_gobjGet.animation.Play("LoginBonusStamp");		
	}
}
