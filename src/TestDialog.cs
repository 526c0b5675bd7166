/*
 * Test dialog with fixed sample text. It logs which button position was clicked before the base
 * handling, and draws an immediate-mode Close button that shows the open dialog count.
 */
using UnityEngine;

public class TestDialog : DialogBase {

	//初期設定
	protected override void initialization()
	{
		_strTitle = "TitleTest"; 
		_strMsg = "T\nE\nS\nT\nM\nS\nG"; 
		_strButton1 = "Btn1"; 
		_strButton2 = "Btn2";
		_intDialogHeight=500;
		_enumButtonType=DialogButtonType.Single;
	}
	
	//ボタンクリック
	protected override void onButtonClick(GameObject obj, DialogButtonPosition pos){
		switch(pos)
		{
		case DialogButtonPosition.Center:
			DebugLog.Default("Click Center  objectName:"+obj.name);
			break;
		case DialogButtonPosition.Right:
			DebugLog.Default("Click Right  objectName:"+obj.name);
			break;
		case DialogButtonPosition.Left:
			DebugLog.Default("Click Left  objectName:"+obj.name);
			break;
		}
		base.onButtonClick(obj, pos);
	}
		
		
	protected override void onAnimEnd (bool isReverse)
	{
		base.onAnimEnd (isReverse);
	}

	void OnGUI()
	{
		// A 100x100 button centred on the screen whose label ends with DialogBase.DialogCount.
		if(GUI.Button(new Rect(Screen.width/2-50.0f, Screen.height/2-50.0f, 100, 100), "Close"+DialogBase.DialogCount))
		{
			CloseDialog();
		}
	}
}
