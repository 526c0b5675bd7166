/*
 * Options dialog with a timing-menu button and four on/off switches, for model display, BGM, SE
 * and voice. initialization wires each button to onClick with an index from 0 to 4 and wraps each
 * switch's sprites in a PauseDialog.SwichObject. onStart loads the saved values, onClick flips a
 * switch, saves it and tells SoundManager, and onUpdate advances every switch each frame. A switch
 * whose SprOn child is missing stays null, and its button does nothing.
 */
using System;
using UnityEngine;

/// <summary>
/// オプションダイアログ
/// </summary>
public class SettingDialog : DialogBase
{
	// プレハブ
	private const string			PREFAB_TIMING_MENU	= "Prefabs/Option/RootTiming";

	// フィールド
	private PauseDialog.SwichObject _modelObject;
	private PauseDialog.SwichObject	_bgmObject;
	private PauseDialog.SwichObject _seObject;
	private PauseDialog.SwichObject	_voiceObject;
	/// <summary>
	/// Set when the timing button is pressed and never cleared here, so every button stays inert
	/// until the dialog closes.
	/// </summary>
	private bool					_blnLock;			// ボタンロック

	public SettingDialog ()
	{
	}

	//--------------------------------------------------------------------
	// 初期化
	//--------------------------------------------------------------------
	protected override void initialization ()
	{
		_intDialogHeight	= 620;
		_enumButtonType		= DialogButtonType.Single;
		_strButton1			= BUTTON_CLOSE;
		
		// The close button closes the dialog no matter which position reported the click.
		m_actButtonClick	= delegate(DialogBase d,GameObject o,DialogButtonPosition p) 
		{
			CloseDialog();
		};
		
		
		// The index passed to onClick by each button below selects its branch in the switch
		// statement.
		Transform root = transform.FindChild("DialogBase/DialogRoot");

		// 表示設定ボタン	.
		DialogUtil.SetButtonClickEvent(
			root, 
			"EvtTiming", 
			new EventDelegate(() => 
				{
					onClick(0);
				})
		);

		// モデル表示切り替えボタン
		DialogUtil.SetButtonClickEvent(
			root, 
			"EvtModel", 
			new EventDelegate(() => 
				{
					onClick(1);
				})
		);
			
		
		// BGMボタン
		DialogUtil.SetButtonClickEvent(
			root, 
			"EvtBGM", 
			new EventDelegate(() => 
				{
					onClick(2);
				})
		);

		// SEボタン
		DialogUtil.SetButtonClickEvent(
			root, 
			"EvtSE", 
			new EventDelegate(() => 
				{
					onClick(3);
				})
		);

		// ボイスボタン
		DialogUtil.SetButtonClickEvent(
			root, 
			"EvtVoice", 
			new EventDelegate(() => 
				{
					onClick(4);
				})
		);

		// default
		if(root != null)
		{
			Transform	t = root.FindChild("EvtModel/SprOn");
			if(t != null)
			{
				// Each switch pairs the SprOn sprite with the SprOnOff transform, and it is built
				// only when SprOn exists.
				_modelObject = new PauseDialog.SwichObject(t.GetComponent<UISprite>(), root.FindChild("EvtModel/SprOnOff"));
			}

			t = root.FindChild("EvtBGM/SprOn");
			if(t != null)
			{
				_bgmObject = new PauseDialog.SwichObject(t.GetComponent<UISprite>(), root.FindChild("EvtBGM/SprOnOff"));
			}

			t = root.FindChild("EvtSE/SprOn");
			if(t != null)
			{
				_seObject = new PauseDialog.SwichObject(t.GetComponent<UISprite>(), root.FindChild("EvtSE/SprOnOff"));
			}
			
			t = root.FindChild("EvtVoice/SprOn");
			if(t != null)
			{
				_voiceObject = new PauseDialog.SwichObject(t.GetComponent<UISprite>(), root.FindChild("EvtVoice/SprOnOff"));
			}
		}

		m_object = PauseDialog.CloseType.Default;
	}

	//--------------------------------------------------------------------
	// クリック
	//--------------------------------------------------------------------
	public void onClick(int pos)
	{
		// ロック中なら何処の処理もしないで戻る
		if(_blnLock)
		{
			return;
		}

		switch(pos)
		{
		case 0:	// 表示設定ボタン
			{
				// Locking first stops a second tap, or any switch, from acting during the
				// 0.5-second fade.
				_blnLock	= true;

				// BGMをフェードアウトしとく
				Singleton<SoundManager>.Instance.FadeOut(0.5f, 
					() => 
					{
						// After the fade, the timing menu prefab is placed under this dialog's
						// grandparent at the origin with unit scale, and this dialog then closes
						// even if the prefab failed to load.
						GameObject objDialog = Instantiate(
							Resources.Load(PREFAB_TIMING_MENU)
						) as GameObject;

						if(objDialog != null)
						{
							objDialog.transform.parent          = transform.parent.parent;
							objDialog.transform.localPosition   = Vector3.zero;
							objDialog.transform.localScale      = Vector3.one;
						}
						CloseDialog();
					},
					false
				);
			}
			break;

		case 1: // モデル切り替え
			{
				if(_modelObject != null)
				{
					_modelObject.Switch();
					
					// Stores 1 when GetOnOff is true after the switch, and 0 otherwise.
					PlayerPrefsWrapper.WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumSetting.MODELING, (_modelObject.GetOnOff()==true)?1:0);
				}
			}
			break;
		case 2: // BGM
			{
				if(_bgmObject != null)
				{
					_bgmObject.Switch();
					
					PlayerPrefsWrapper.WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumSetting.BGM, (_bgmObject.GetOnOff()==true)?1:0);
					if(Singleton<SoundManager>.Instance != null){
						// SoundManager receives the inverse of GetOnOff, so a switch reading true
						// disables BGM; SE and voice below follow the same pattern.
						Singleton<SoundManager>.Instance.SetEnableBGM(!_bgmObject.GetOnOff());	
					}
				}
			}
			break;
			
		case 3: // SE
			{
				if(_seObject != null)
				{
					_seObject.Switch();
					
					PlayerPrefsWrapper.WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumSetting.SE, (_seObject.GetOnOff()==true)?1:0);
					if(Singleton<SoundManager>.Instance != null){
						Singleton<SoundManager>.Instance.SetEnableSE(!_seObject.GetOnOff());	
					}
				}
			}
			break;
		
		case 4: // Voice
			{
				if(_voiceObject != null)
				{
					_voiceObject.Switch();
					
					PlayerPrefsWrapper.WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumSetting.VOICE, (_voiceObject.GetOnOff()==true)?1:0);
					if(Singleton<SoundManager>.Instance != null){
						Singleton<SoundManager>.Instance.SetEnableVoice(!_voiceObject.GetOnOff());	
					}
				}
			}
			break;
		default:
			break;
		}
	}

	//--------------------------------------------------------------------
	// 開始
	//--------------------------------------------------------------------
	protected override void onStart ()
	{
		// For each switch, a missing key (blnRet false) or a stored 0 sets it to true, and any
		// other stored value sets it to false; e.g. BGM saved as 1 gives SetOnOff(false).
		bool	blnRet = false;
		int		intWkValue = 0;
		
		// モデル表示
		if(_modelObject != null)
		{
			intWkValue = PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumSetting.MODELING, out blnRet);
			_modelObject.SetOnOff(
				(blnRet == false) || ((blnRet == true) && (intWkValue == 0))
			);
		}

		// バックグラウンド演奏
		if(_bgmObject != null)
		{
			intWkValue = PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumSetting.BGM, out blnRet);
			_bgmObject.SetOnOff(
				(blnRet == false) || ((blnRet == true) && (intWkValue == 0))
			);
		}

		// SE
		if(_seObject != null)
		{
			intWkValue = PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumSetting.SE, out blnRet);
			_seObject.SetOnOff(
				(blnRet == false) || ((blnRet == true) && (intWkValue == 0))
			);
		}

		// Voice
		if(_voiceObject != null)
		{
			intWkValue = PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumSetting.VOICE, out blnRet);
			_voiceObject.SetOnOff(
				(blnRet == false) || ((blnRet == true) && (intWkValue == 0))
			);
		}

	}

	//--------------------------------------------------------------------
	// update
	//--------------------------------------------------------------------
	protected override void onUpdate(){
		// Each switch's Update runs every frame after the base update.
		base.onUpdate();

		// モデル表示
		if(_modelObject != null)
		{
			_modelObject.Update();
		}
		
		// バックグラウンド演奏
		if(_bgmObject != null)
		{
			_bgmObject.Update();
		}
		
		// SE
		if(_seObject != null)
		{
			_seObject.Update();
		}

		// voice
		if(_voiceObject != null)
		{
			_voiceObject.Update();
		}
	}
}
