/*
 * A general-purpose dialog whose title, message, button labels, button type, height, notes and
 * animation or sound flags come from public fields. initialization copies each field into the
 * matching DialogBase field, so the fields must be set before it runs. Changes made afterward are
 * not copied.
 */
using System;

public class DefaultDialog : DialogBase
{
	//現在、以下に対応しています。
	//ダイアログの高さ
	public int					m_intDialogHeight		= 0;
	//メモの表示位置Y軸
	public float				m_fltNotesPosY			= 0;
    public bool                 m_blnOpeningAnim        = true;
    public bool                 m_blnClosingAnim        = true;
	
	//タイトル表示
	public string				m_strTitle = string.Empty;
	//メッセージ表示
	public string				m_strMsg = string.Empty;
	//ボタン1表示
	public string				m_strButton1 = "閉じる";
	//ボタン2表示
	public string				m_strButton2 = string.Empty;
	//ボタン3表示
	public string				m_strButton3 = string.Empty;
	//ボタン表示のタイプ
	public DialogButtonType		m_enumButtonType = DialogButtonType.Single;
	//メモ表示
	public string				m_strNotes = string.Empty;
	//開くときのSE鳴させるかフラグ
	public bool					m_blnOpeningSE = true;
	
	#region DialogBase抽象関数
	protected override void initialization()
	{
        _blnOpeningAnim  = m_blnOpeningAnim;
        _blnClosingAnim  = m_blnClosingAnim;
		_strTitle = m_strTitle;
		_strMsg = m_strMsg;
		_strButton1 = m_strButton1;
		_strButton2 = m_strButton2;
		_strButton3 = m_strButton3;
		_intDialogHeight = m_intDialogHeight;
		_enumButtonType = m_enumButtonType;
		_fltNotesPosY = m_fltNotesPosY;
		_strNotes = m_strNotes;
		_blnOpeningSE = m_blnOpeningSE;
	}
	#endregion

    /// <summary>
    /// Reads and writes the DialogBase field directly. Unlike m_blnClosingAnim, which is copied
    /// only during initialization, it can change the closing animation at any later time.
    /// </summary>
    public bool BlnClosingAnim
    {
        set { _blnClosingAnim = value; }
        get { return _blnClosingAnim; }
    }
}
