/*
 * A two-button confirmation dialog for spending crystals or stamina. SetData stores the title,
 * message, callbacks, kind and cost, reads the player's current amount into the matching labels,
 * and shows only that kind's panel. The left button runs the cancel action and closes. The right
 * button runs the OK action and closes when the amount covers the cost. Otherwise it opens the
 * crystal purchase or stamina recovery dialog and leaves this one open. That dialog is handed
 * setValue, so the amount is re-read after a top-up.
 */
using UnityEngine;

//!　クリスタル・スタミナ消費の確認ダイアログ
//!　実行するか取り消すか決めるクラス
public class UseStatusDialog : DialogBase
{
	public enum VALUE_TYPE
	{
		CRYSTAL,			//!< クリスタル表示
		STAMINA,			//!< スタミナ表示
	}
	
	private System.Action 	_actOK;						//!< 実行時アクション
	private System.Action 	_actCancel;					//!< 取り消し時アクション
	private int				_intValue;					//!< 消費する値
	/// <summary>
	/// Holds the player's current amount, not a maximum; the right button compares it with
	/// _intValue.
	/// </summary>
	private int 			_intMaxValue;				//!< 表示する値(クリスタル　or　スタミナ)
	private VALUE_TYPE    	_customType;				//!< 表示する値の種類


	protected override void initialization()
	{
		// Read by DialogBase to size and lay out the dialog, so it is set during initialization.
		_intDialogHeight 	= 500;
		
		// ボタンのタイプ
		_enumButtonType 	= DialogButtonType.Double;
	}

	protected override void onButtonClick(GameObject obj, DialogButtonPosition pos)
	{
		switch(pos)
		{
			case DialogButtonPosition.Left:
				if(_actCancel != null)
				{
					_actCancel();
				}
				CloseDialog();
				break;
			case DialogButtonPosition.Right:
			{
				// 値不足
				if(_intMaxValue < _intValue)
				{
					switch(_customType)
					{
					case VALUE_TYPE.CRYSTAL: 
						// クリスタル購入ページへ
						GetCustomButton(pos).SetSeType(CustomButton.SEType.None);
						DialogUtil.OpenDialogCrystalBuy(this.setValue);
						break;
					case VALUE_TYPE.STAMINA:
						// スタミナ回復ページへ
						GetCustomButton(pos).SetSeType(CustomButton.SEType.None);
						DialogUtil.OpenStaminaRecoveryDialog(this.setValue);
						break;
					}
				}
				else
				{
					// 閉じるぞ
					if(_actOK != null)
					{
						_actOK();
					}
					CloseDialog();
				}
				break;
			}
		}		
	}

	protected override void onDestroy()
	{
	}

	//!　ダイアログを呼び出す際に渡す情報
	//!　返答はdelegateにて行う
	public void SetData(string title, string msg, VALUE_TYPE type, int value, System.Action okAct, System.Action canAct)
	{
		_strTitle = title;
		_strMsg = msg;
		_actOK = okAct;
		_actCancel = canAct;
		_customType = type;
		// The fields must be set before setValue and changePage, which both switch on _customType.
		_intValue = value;
		
		// 値設定
		setValue();
		
		// モード変更
		changePage();
	}
	
	// 値設定
	private void setValue()
	{	
		switch(_customType)
		{
			case VALUE_TYPE.CRYSTAL: 
			{
				UILabel lblCrystalTotal = transform.FindChild("DialogBase/RootCrystal/LblCrystal").GetComponent<UILabel>();
			
				_intMaxValue = DataManager.GetUserStatusData().PossessionCrystalSum;
				lblCrystalTotal.text = _intMaxValue.ToString();
				break;
			}
			case VALUE_TYPE.STAMINA:
			{
				UILabel lblStaminaTotal = transform.FindChild("DialogBase/RootStamina/LblStaminaMax").GetComponent<UILabel>();
				UILabel lblStaminaNow 	= transform.FindChild("DialogBase/RootStamina/LblStamina").GetComponent<UILabel>();
			
				// Stamina is refreshed before it is read so the check uses the current amount.
				// NowStamina is truncated to int.
				DataManager.GetUserParameterData().UpdateStamina();
				_intMaxValue = (int)DataManager.GetUserParameterData().NowStamina;
				lblStaminaTotal.text = DataManager.GetUserParameterData().MaxStamina.ToString();
				lblStaminaNow.text = _intMaxValue.ToString();
				break;
			}
		}
	}
	
	// ページ変更
	private void changePage()
	{
		// Exactly one of the two panels is active, matching the dialog's kind.
		transform.FindChild("DialogBase/RootStamina").gameObject.SetActive(_customType == VALUE_TYPE.STAMINA);
		transform.FindChild("DialogBase/RootCrystal").gameObject.SetActive(_customType == VALUE_TYPE.CRYSTAL);
	}
}
