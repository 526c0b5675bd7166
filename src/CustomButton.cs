/*
 * Turns an NGUI sprite into a button that handles press, click and long press, swaps its sprite
 * for each state and plays a sound effect. The static current field lets only one button hold a
 * press at a time. OnPress claims it, and OnClick, the long-press coroutine, OnDragOut, SetEnable
 * and SetSelect release it. When long-tap handlers exist, a press starts a 0.8-second coroutine.
 * Whichever of the release or the timer first finds current still pointing at this button runs its
 * handlers and the sound, then clears current, so the other does nothing. Sprite swaps add
 * suffixes to a base name captured by SetSpriteName.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// カスタムボタン
/// </summary>
[RequireComponent(typeof(UISprite))]
public class CustomButton : MonoBehaviour
{
    //ボタン押下時の状態
    private enum ButtonType
    {
        Default = 0,
        Active,
        Inactive,
        Select
    }

    public enum SEType
    {
        None,
        Decided,
        Cancel
    }

    //現在ボタン押下中かどうか
    public static CustomButton current;

    //クリック時処理
    public List<EventDelegate> onClick = new List<EventDelegate>();

	//クリック長押し時処理
	public List<EventDelegate> onLongTap = new List<EventDelegate>();

    //Sprite変更可能フラグ
    public bool m_blnSpriteChangeValid = false;

    //発生するSE
    public SEType m_enumSeType = SEType.Decided;

    //スプライトネーム
    private UISprite _sprButton = null;
    /// <summary>
    /// Base sprite name; changeSprite builds state sprites from it, e.g. base "btn" gives
    /// "btn_active" and "btn_inactive".
    /// </summary>
    private string _strSpriteName = string.Empty;

    //ボタン操作可能フラグ
    private bool _blnEnable = true;


    /// <summary>
    /// 初期化処理
    /// </summary>
    void Awake()
    {
        // Captures the sprite name set on the UISprite so the Default state can restore it later.
        this.SetSpriteName();
    }

    /// <summary>
    /// スプライトネームをセットしている
    /// </summary>
    public void SetSpriteName(string spritename = "")
    {
        this._sprButton = base.GetComponent<UISprite>();
        if (this._sprButton != null)
        {
            // An empty argument leaves the sprite alone and only re-reads its current name as the
            // new base.
            if (!string.Empty.Equals(spritename))
            {
                this._sprButton.spriteName = spritename;
            }
            this._strSpriteName = this._sprButton.spriteName;
        }
    }

    public void SetSeType(SEType type)
    {
        this.m_enumSeType = type;
    }

    //マウス・指がボタンに触れた時
    void OnPress(bool pressed)
    {
        if (!this._blnEnable)
        {
            return;
        }

        if (pressed == true)
        {
            // Another button already holds the press, so this one ignores it and two touches
            // cannot both fire.
            if (current != null)
            {
                return;
            }
            current = this;

            if(this.onLongTap.Count > 0)
            {
                // Started by name so that StopCoroutine("startLongTapCall") in OnClick, OnDragOut,
                // SetEnable and SetSelect can cancel it.
                StartCoroutine("startLongTapCall", 0.8f);
            }

            this.changeSprite(ButtonType.Active);
        }
    }

    private IEnumerator startLongTapCall(float t)
    {
        float time = 0;
        while(t > time)
        {
            time += Time.deltaTime;
            yield return null;
        }
        // Fires only if this button still holds the press; clearing current here makes the OnClick
        // that follows on release return early, so a long press never also clicks.
        if (current == this)
        {
            current   = null;

            this.changeSprite(ButtonType.Default);

            if (this.onLongTap.Count > 0)
            {
                // A handler may call SetSeType to pick the sound for this one tap; the saved value
                // is restored afterwards, so the change does not persist.
                SEType oldType = this.m_enumSeType;
                EventDelegate.Execute(this.onLongTap);
				
                switch (this.m_enumSeType)
                {
                case SEType.Decided:
                    SoundManager.PlayDecidedStatic();
                    break;
                case SEType.Cancel:
                    SoundManager.PlayCancelStatic();
                    break;
                }
                this.m_enumSeType = oldType;
            }
        }
    }
	
	//マウス・指がボタンに触れたまま離した時
	void OnClick()
	{
	    if (!this._blnEnable)
	    {
	        return;
	    }

	    // Only the button that received OnPress handles the release; a click with no matching
	    // press, or after the long press already cleared current, is ignored.
	    if (current == null || current != this)
	    {
	        return;
	    }

		current = null;

        // Cancels the pending long press so a short tap runs only onClick.
        StopCoroutine("startLongTapCall");

	    this.changeSprite(ButtonType.Default);

	    if (this.onClick.Count > 0)
	    {
	        SEType temp = this.m_enumSeType;

            EventDelegate.Execute(this.onClick);
            switch (this.m_enumSeType)
            {
                case SEType.Decided:
                    SoundManager.PlayDecidedStatic();
                    break;
                case SEType.Cancel:
                    SoundManager.PlayCancelStatic();
                    break;
            }
	        this.m_enumSeType = temp;
	    }
	}

    //マウスを外に出す、指を動かす等して何らかの原因でボタン操作を中断
    void OnDragOut(GameObject go)
    {
        if (!this._blnEnable)
        {
            return;
        }
        // Clears current even when another button holds it.
        current = null;

        StopCoroutine("startLongTapCall");

        this.changeSprite(ButtonType.Default);
    }

    /// <summary>
    /// 操作の使用を設定
    /// </summary>
    /// <param name="enable">Enable.</param>
    public void SetEnable(bool enable)
    {
        this._blnEnable       = enable;

        // Disabling the 2D collider keeps touch events from reaching the button while it is
        // disabled.
        if (collider2D != null)
        {
            this.collider2D.enabled = this._blnEnable;
        }

        if (this._blnEnable)
        {
            this.changeSprite(ButtonType.Default);
        }
        else
        {
            this.changeSprite(ButtonType.Inactive);
            // Cancels any pending long press and releases current so other buttons can be pressed
            // again.
            StopCoroutine("startLongTapCall");
            if (current == this)
            {
                current = null;
            }
        }
    }

    /// <summary>
    /// 選択が見える様に、そして操作を不可に
    /// </summary>
    /// <param name="select">If set to <c>true</c> select.</param>
    public void SetSelect(bool select)
    {
        // Selection and interactivity are inverse: a selected button cannot be operated, and
        // deselecting re-enables it.
        this._blnEnable = !select;

        if (collider2D != null)
        {
            this.collider2D.enabled = this._blnEnable;
        }

        if (this._blnEnable)
        {
            this.changeSprite(ButtonType.Default);
        }
        else
        {
            this.changeSprite(ButtonType.Select);
            StopCoroutine("startLongTapCall");
            if (current == this)
            {
                current = null;
            }
        }
    }

    //スプライトの画像を変更
    private void changeSprite(ButtonType type)
    {
        // Sprite swapping is opt-in per button; without the flag, states change no visuals at all,
        // including label colours.
        if (!this.m_blnSpriteChangeValid)
        {
            return;
        }
        if (this._sprButton == null)
        {
            return;
        }

        switch (type)
        {
            case ButtonType.Default:
                this._sprButton.spriteName = this._strSpriteName;
                // Only the Default and Inactive cases recolour labels under this transform; Active
                // and Select only swap the sprite, and Select reuses the "_active" sprite.
                DialogUtil.SetColorLabel(this.transform, Color.white * 2.0f);
                break;
            case ButtonType.Active:
                this._sprButton.spriteName = this._strSpriteName + "_active";
                break;
            case ButtonType.Inactive:
                this._sprButton.spriteName = this._strSpriteName + "_inactive";
                DialogUtil.SetColorLabel(this.transform, Color.gray);
                break;
            case ButtonType.Select:
                this._sprButton.spriteName = this._strSpriteName + "_active";
                break;
        }
    }
}
