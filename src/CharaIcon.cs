/*
 * Scales, shifts and fades a character icon every frame by how close its vertical position, added
 * to its grandparent's, is to zero, and swaps its name sprite between two variants from
 * NameTextImage. SetData must run first, because setScale returns early until the back transform
 * and a nonzero height are set. While the icon is near the middle, the stored callback runs on
 * every frame.
 */
using System;
using UnityEngine;

public class CharaIcon : MonoBehaviour
{
	float _fltHeight;
	Transform _tranBack;
	UISprite _sprText;
	Action _actChange;
	int _intChara;

	public CharaIcon ()
	{
	}

	void Update()
	{
		setScale ();
	}

	public int IntChara {
		get {
			return _intChara;
		}
	}

	public void SetData(int chara, float gridsize, Action act, EventDelegate backclick = null) {
		_tranBack = transform.FindChild ("SprBack");
		_sprText = _tranBack.FindChild ("SprText").GetComponent<UISprite> ();
		CustomButton b = _tranBack.GetComponent<CustomButton> ();
		
		_sprText.spriteName = DataManager.GetUserCharacterData ().GetValue (chara).MasterCharactor.NameTextImage (true);
		b.onClick.Clear ();
		if (backclick != null) {
			b.onClick.Add (backclick);
		}
		
		// A gridsize of 5 makes the height zero, and then setScale does nothing.
		_fltHeight = gridsize - 5;
		_actChange = act;
		_intChara = chara;
		
		setScale ();
	}

	void setScale() {
		if (_tranBack == null) {
			return;
		}
		if (_fltHeight == 0) {
			return;
		}

		float parenty = transform.parent.parent.localPosition.y;
		float y = transform.localPosition.y;
		float toty = parenty + y;

		float changepoint = 0f;
		// This is 1 at the middle and falls linearly to 0 at three heights away, going negative
		// further out. For example, with height 100 and toty 150 it gives 0.5.
		changepoint = (_fltHeight * 3 - Mathf.Abs (toty)) / (_fltHeight * 3);

		// Above 0.9 the callback fires on each frame, not just once on entry.
		if (changepoint > 0.9f) {
			if (_actChange != null) {
				_actChange();
			}
			if (_sprText.spriteName.Equals(DataManager.GetUserCharacterData ().GetValue (_intChara).MasterCharactor.NameTextImage (false))) {
				_sprText.spriteName = DataManager.GetUserCharacterData ().GetValue (_intChara).MasterCharactor.NameTextImage (true);
			}
		} else if (_sprText.spriteName.Equals(DataManager.GetUserCharacterData ().GetValue (_intChara).MasterCharactor.NameTextImage (true))) {
			_sprText.spriteName = DataManager.GetUserCharacterData ().GetValue (_intChara).MasterCharactor.NameTextImage (false);
		}

		float ti = changepoint * -80;
		float si = 0.4f + changepoint * 0.61f;
		float ai = changepoint * 2 - 1f;
		// Below 0.8 the alpha is fixed at 0.6 and the scale flattens. With 0.5, ti is -40 + 12 =
		// -28 and si is 0.87.
		if (changepoint < 0.8f) {
			ti += (changepoint - 0.8f) * -40f;
			si = 0.84f + changepoint * 0.06f;
			ai = 0.6f;
		}

		transform.localScale = Vector3.one * si;
		transform.localPosition = new Vector3 (ti, transform.localPosition.y, 0f);
		_tranBack.GetComponent<UISprite> ().alpha = ai;
	}
}
