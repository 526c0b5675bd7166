/*
 * Displays one unit entry in a vertically scrolling list. Every frame, the entry scales, shifts
 * and fades itself according to how far its y lies from the scroll origin. That y is its own local
 * y plus its grandparent's local y. Near the center it switches to the highlighted name image and
 * calls the change callback.
 */
using UnityEngine;

/// <summary>
/// ライブユニット
/// </summary>
public class LiveUnit : MonoBehaviour 
{
	/// <summary>
	/// Stays 0 until SetData runs, and setScale does nothing while it is 0 or less.
	/// </summary>
	private float 					_fltHeight = 0;
	private Transform 				_tranBack;
	private System.Action			_actChange;
	private UISprite 				_sprName = null;
	private int						_intUnit;
	
	// Update is called once per frame
	private void Update () 
	{
		setScale();
	}
	
	/// <summary>
	/// ユニット情報のセット
	/// </summary>
	/// <param name='unit'>
	/// ユニット
	/// </param>
	/// <param name='gridsize'>
	/// グリッドサイズ
	/// </param>
	public void SetData(int unit, float gridsize, System.Action act = null, EventDelegate backclick = null)
	{
		_tranBack = transform.FindChild("SprBack");
		_sprName = _tranBack.FindChild("SprName").GetComponent<UISprite>();
		UISprite 	sprIcon = _tranBack.FindChild("SprIcon").GetComponent<UISprite>();
		UILabel 	lblPoint = _tranBack.FindChild("LblPoint").GetComponent<UILabel>();
		CustomButton btnClick = _tranBack.GetComponent<CustomButton>();
		
		sprIcon.spriteName = DataManager.GetCharacterEquipmentData().GetUnitItemType(unit).IconMusicAttribute;
		_sprName.spriteName = DataManager.GetCharacterEquipmentData().GetNameImage(unit, true);
		lblPoint.text = DataManager.GetCharacterEquipmentData().GetUnitItemValue(unit).ToString();
		
		btnClick.onClick.Clear();
		if (backclick != null)
			btnClick.onClick.Add(backclick);
		
		_intUnit = unit;
		// The effective height is the grid cell size minus 5; for example, a grid size of 105
		// gives 100.
		_fltHeight = gridsize - 5;
		_actChange = act;
		setScale();
	}
	
	private void setScale()
	{
		if (_fltHeight <= 0) 
			return;
		
		// Requires the entry to sit two levels below the object that scrolls.
		var parent = transform.parent.parent.localPosition.y;
		var position = transform.localPosition.y;
		var y = parent + position;
		
		float mod = 0f;
		// mod is 1 at the center and falls linearly to 0 at a distance of 3 × _fltHeight, going
		// negative beyond that. For example, with _fltHeight 100 and y = -20, mod = (300 - 20) /
		// 300 ≈ 0.93.
		mod = (_fltHeight * 3  - Mathf.Abs(y)) / (_fltHeight * 3);
		
		// mod above 0.9 means |y| is less than 0.3 × _fltHeight, for example 30 when _fltHeight is
		// 100. The callback then fires on every frame that the entry stays in this zone.
		if (mod > 0.9f) {
			if (_actChange != null)
				_actChange();
			if (_sprName.spriteName.Equals(DataManager.GetCharacterEquipmentData().GetNameImage(_intUnit, false))) {
				_sprName.spriteName = DataManager.GetCharacterEquipmentData().GetNameImage(_intUnit, true);
			}
		} else {
			if (_sprName.spriteName.Equals(DataManager.GetCharacterEquipmentData().GetNameImage(_intUnit, true))) {
			_sprName.spriteName = DataManager.GetCharacterEquipmentData().GetNameImage(_intUnit, false);
			}
		}
		
		// For mod of 0.8 or more: at mod 1, x is -80, scale is 1.01 and alpha is 1; at mod 0.8, x
		// is -64, scale is 0.888 and alpha is 0.6.
		var x = mod * -80;
		var scale = 0.4f + mod * 0.61f;
		var alpha = mod * 2 - 1;
		
		// Below 0.8, scale uses 0.84 + 0.06 × mod, which also gives 0.888 at 0.8, so the size does
		// not jump at the boundary. For example, at mod 0.5, x = -40 + 27 = -13.
		if (mod < 0.8f) {
			x += (mod - 0.8f) * -90;
			scale = 0.84f + mod * 0.06f;
			alpha = 0.6f;
		}
		
		transform.localScale = Vector3.one * scale;
		transform.localPosition = new Vector3(x, transform.localPosition.y, 0);
		_tranBack.GetComponent<UISprite>().alpha = alpha;
	}
}
