/*
 * Dialog with a slider for a timing offset from -50 to 50. getValue maps the slider's 0..1 value
 * linearly onto that range and rounds it. The right button saves that value under the TIMING
 * setting, and any button then closes the dialog. SetTimingValue maps an offset back to a slider
 * position and runs the slider's first change callback. The slider stays hidden until the dialog's
 * open animation starts playing.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Note位置調整ダイアログ
/// </summary>
public class TimingSettindDialog : DialogBase
{
	#region フィールド
	private const int	_intMinVal		= -50;	// 最小
	private const int	_intMaxVal		= 50;	// 最大
	/// <summary>
	/// Set to 100 in initialization, which equals _intMaxVal minus _intMinVal.
	/// </summary>
	private float		_fltWidth;				// 最大値 - 最小値
	private UISlider	_sldSlider;				// Slider
	#endregion
	
	public TimingSettindDialog ()
	{
	}
	
	//--------------------------------------------------------------------
	// 初期化
	//--------------------------------------------------------------------
	protected override void initialization () 
	{
		_intDialogHeight	= 550;
		_strTitle			= "タイミング調整";
		_strMsg				= "\n今のタップのタイミングだと\n下の設定がおすすめです。\n手動でも設定を調整できるので試してみよう。\nタイミングを元に戻す時は0に設定してね。";
		_enumButtonType		= DialogButtonType.Double;
		
		_strButton1			= BUTTON_KEEP;
		_strButton2			= BUTTON_RECONTROL;

		_fltWidth = 100;
			
		// スライダーControl
		StartCoroutine(sliderReposition());
	}
	
	//--------------------------------------------------------------------
	// ボタンクリック処理
	//--------------------------------------------------------------------
	protected override void onButtonClick (GameObject obj, DialogButtonPosition pos)
	{
		switch(pos){
		case DialogButtonPosition.Right:	// 続ける
			// Only the right button saves; the left one closes the dialog and leaves the stored
			// timing unchanged.
			PlayerPrefsWrapper.WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumSetting.TIMING,getValue());
			break;
			
		case DialogButtonPosition.Left:		// リセット
			break;
		
		default:break;
		}
		
		base.onButtonClick(obj, pos);

		CloseDialog();
	}
	

	//--------------------------------------------------------------------
	// 親のDialogから値を設定して
	// UIを連動させる
	//--------------------------------------------------------------------
	public void SetTimingValue(int val)
	{
		// Inverse of getValue, e.g. val 10 gives (10 + 50) / 100 = 0.6; it divides by a literal
		// 100 rather than by _fltWidth, so both must change together, and onChange needs at least
		// one entry.
		getSlider().value	= ((float)val - _intMinVal) / 100f;
		getSlider().onChange[0].Execute();
	}

	//--------------------------------------------------------------------
	// 今のタイミング調整値を更新
	//--------------------------------------------------------------------
	public void UpdateValue()
	{
		transform.FindChild("DialogBase/RootTiming/LblValue").GetComponent<UILabel>().text = getValue().ToString();
	}
	
	//--------------------------------------------------------------------
	// 値を取得
	//--------------------------------------------------------------------
	private int getValue()
	{
		// E.g. slider 0.25 gives 25 - 50 = -25, slider 0 gives -50 and slider 1 gives 50.
		return Mathf.RoundToInt(getSlider().value*_fltWidth+_intMinVal);
	}
	
	//--------------------------------------------------------------------
	// スライダーを取得
	//--------------------------------------------------------------------
	private UISlider getSlider()
	{
		// The lookup runs once, and the result is cached for later calls.
		if(_sldSlider == null)
		{
			_sldSlider = transform.FindChild("DialogBase/RootTiming/SldSlider").GetComponent<UISlider>();
		}
		return _sldSlider;
	}
	
	//--------------------------------------------------------------------
	// スライダー再配置
	//--------------------------------------------------------------------
	private IEnumerator sliderReposition()
	{
		// The slider is hidden until the open animation is playing (not finished) and is then
		// reactivated.
		getSlider().transform.gameObject.SetActive(false);
		
		// 開くアニメーションが
		// 再生されるまで待ち
		while(!transform.FindChild("DialogBase").gameObject.animation.isPlaying)
		{
			yield return null;
		}
		
		// スライダーを再配置するのみで良い
		getSlider().transform.gameObject.SetActive(true);
	}
	
	//--------------------------------------------------------------------
	// 破棄時処理
	//--------------------------------------------------------------------
	protected override void onDestroy () {}

}
