/*
 * Base behaviour for modal popups built on a shared frame prefab. Awake loads the frame from
 * Resources, moves the subclass prefab's own children into it, registers the dialog in a static
 * list and takes a screen lock. Start lets the subclass fill its protected fields in
 * initialization, and SetAllControll then writes them to the labels and footer buttons.
 * ListAlignment stacks the listed dialogs by depth and greys out all but the newest one. Clicks go
 * through onButtonClick to m_actButtonClick, and closing ends in Delete, which leaves the list and
 * destroys the objects.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;

public class DialogBase : MonoBehaviour
{
    /// <summary>
    /// The button constants are sprite names: setEvent assigns them to the button sprite,
    /// SetAllControll uses some as defaults, and getSeType maps each one to a click sound type.
    /// </summary>
    public const String BUTTON_OK = "ButtonOK";
    public const String BUTTON_CLOSE = "ButtonClose";
    public const String BUTTON_CANCEL = "ButtonCancel";
    public const String BUTTON_DELETE = "ButtonDelete";
    public const String BUTTON_KEEP = "ButtonKeep";
    public const String BUTTON_NOTKEEP = "ButtonNotKeep";
    public const String BUTTON_VOICE = "ButtonVoice";
    public const String BUTTON_CHARA_CHANGE = "ButtonChange";
    public const String BUTTON_CHARA_SELECT = "ButtonSelectMember";
    public const String BUTTON_RECONTROL = "ButtonReControl";
    public const String BUTTON_SKIP = "ButtonSkip";
    public const String BUTTON_YES = "ButtonYes";
    public const String BUTTON_NO = "ButtonNo";
    public const String BUTTON_RETRY = "ButtonRetry";
    public const String BUTTON_TITLE = "ButtonTitle";
    public const String BUTTON_AGREE = "btn_agree";
    public const String BUTTON_DISAGREE = "btn_disagree";

    /// <summary>
    /// Called by onButtonClick with this dialog, the clicked slot object and its position; the base
    /// class never closes the dialog on a click, so a handler must call CloseDialog itself when
    /// needed.
    /// </summary>
    public Action<DialogBase, GameObject, DialogButtonPosition> m_actButtonClick;
    /// <summary>
    /// Called with m_object only after the reversed closing animation ends; when _blnClosingAnim is
    /// false, CloseDialog deletes directly and this callback is not invoked.
    /// </summary>
    public Action<DialogBase, object> m_actCloseDialog;
    public object m_object;

    /// <summary>
    /// Depth of the oldest open dialog; ListAlignment adds two for each later dialog.
    /// </summary>
    private const Int32 DEPTH_DEFAULT = 101;

    protected Boolean _blnOpeningAnim = true;
    protected Boolean _blnClosingAnim = true;
    protected String _strTitle = String.Empty;
    protected String _strMsg = String.Empty;
    /// <summary>
    /// Sprite names for the footer buttons; left empty, SetAllControll fills in OK, Cancel and
    /// Close according to the button type. Button1 goes to the right slot for Double and Triple and
    /// to the center slot for Single.
    /// </summary>
    protected String _strButton1 = String.Empty;
    protected String _strButton2 = String.Empty;
    protected String _strButton3 = String.Empty;
    /// <summary>
    /// Passed to CustomButton.SetEnable for a footer slot when SetAllControll wires the buttons.
    /// </summary>
    protected Boolean _blnButton1 = true;
    protected Boolean _blnButton2 = true;
    protected Boolean _blnButton3 = true;
    protected String _strNotes = String.Empty;
    protected Boolean _blnOpeningSE = true;
    
    GameObject _gobjBasePrefab;
    Animation _animation;
    /// <summary>
    /// _blnDelete and _blnClose make Delete and CloseDialog do their work at most once, since
    /// OnDestroy, onAnimEnd and callers can all reach Delete.
    /// </summary>
    Boolean _blnDelete = false;
    Boolean _blnClose = false;
    /// <summary>
    /// Lets ListAlignment call GrayOut and ResetColor on every pass without reapplying colors or
    /// collider states.
    /// </summary>
    Boolean _blnGrayOut = false;
    
    /// <summary>
    /// Zero keeps the frame sprite's height from the prefab.
    /// </summary>
    protected Int32 _intDialogHeight = 0;
    protected DialogButtonType _enumButtonType = DialogButtonType.None;
    /// <summary>
    /// Local Y position given to the notes label, applied only when _strNotes is non-empty.
    /// </summary>
    protected Single _fltNotesPosY = 0f;

    /// <summary>
    /// Open dialogs in creation order, shared by every subclass; the last entry is the front
    /// dialog.
    /// </summary>
    private static List<DialogBase> _lstDialogList = new List<DialogBase>();
    public static Int32 DialogCount
    {
        get { return _lstDialogList.Count; }
    }

    public void Awake()
    {
        // Attaches under the scene object named Camera2D, so that object must exist when any
        // dialog is created.
        this.gameObject.transform.parent = GameObject.Find( "Camera2D" ).transform;
        this.gameObject.transform.localScale = Vector3.one;
        this.gameObject.transform.localPosition = Vector3.zero;
        
        // The frame is renamed DialogBase so subclasses can reach their content by paths that
        // begin with DialogBase/DialogRoot.
        _gobjBasePrefab = Instantiate( Resources.Load( "Prefabs/Dialog/DialogBase" ) ) as GameObject;
        _gobjBasePrefab.transform.parent = this.transform;
		_gobjBasePrefab.transform.localScale = Vector3.one;
        _gobjBasePrefab.transform.localPosition = Vector3.zero;
        _gobjBasePrefab.name = "DialogBase";

        // Children are first collected into a list because reparenting them while enumerating the
        // transform would change the collection being iterated. The frame itself is skipped by
        // name.
        List<Transform> lstChild = new List<Transform>();
        foreach ( Transform child in this.transform )
        {
            if ( child.name != _gobjBasePrefab.name )
            {
                lstChild.Add( child );
            }
        }

        for ( Int32 i = 0; i < lstChild.Count; i++ )
        {
            lstChild[i].parent = _gobjBasePrefab.transform;
        }
        
        // ListAlignment runs after registering, so the new dialog gets the highest depth and all
        // older ones are greyed out. With two dialogs already open, the depths are 101, 103 and
        // 105, and only the third keeps its colors and colliders.
        if ( !_lstDialogList.Contains( this ) )
        {
            _lstDialogList.Add( this );
        }

        ListAlignment();
        _animation = _gobjBasePrefab.animation;

        // Kept hidden until Start has filled in the labels and buttons.
        _gobjBasePrefab.SetActive( false );
        
        // Paired with ScreenLock.End in OnDestroy.
        ScreenLock.Begin( this.gameObject );
        
        onAwake();
    }
    
    public void Start()
    {
        // initialization must run first because SetAllControll reads the title, message, notes,
        // height and button fields that subclasses set there. Values set on the instance after
        // Instantiate but before Start are also used, unless initialization overwrites them.
        initialization();

        SetAllControll();
        
        this._gobjBasePrefab.SetActive( !_blnOpeningAnim );
        
        if ( _blnOpeningAnim )
        {
            _gobjBasePrefab.SetActive( true );
            OpenAnim();
        }
        
        // The popup sound is skipped when no SoundManager instance exists.
        if ( _blnOpeningSE && Singleton<SoundManager>.Instance != null )
        {
            Singleton<SoundManager>.Instance.PlaySE( "popup" );
        }
        
        onStart();
    }
    
    public void SetAllControll()
    {
        // Only empty button names are replaced, so names set by a subclass are kept.
        if ( _enumButtonType == DialogButtonType.Single )
        {
            if ( String.Empty.Equals( _strButton1 ) )
            {
                _strButton1 = BUTTON_OK;
            }
        }
        else if ( _enumButtonType == DialogButtonType.Double )
        {
            if ( String.Empty.Equals( _strButton1 ) )
            {
                _strButton1 = BUTTON_OK;
            }
            if ( String.Empty.Equals( _strButton2 ) )
            {
                _strButton2 = BUTTON_CANCEL;
            }
        }
        else if ( _enumButtonType == DialogButtonType.Triple )
        {
            if ( String.Empty.Equals( _strButton1 ) )
            {
                _strButton1 = BUTTON_OK;
            }
            if ( String.Empty.Equals( _strButton2 ) )
            {
                _strButton2 = BUTTON_CANCEL;
            }
            if ( String.Empty.Equals( _strButton3 ) )
            {
                _strButton3 = BUTTON_CLOSE;
            }
        }
        
        UISprite sprSprite = getSprite( _gobjBasePrefab, "SprMain" );
        if ( sprSprite != null )
        {
            if ( _intDialogHeight != 0 )
            {
                sprSprite.height = _intDialogHeight;
            }
            
            // Labels are written only for non-empty strings, so an empty title, message or notes
            // leaves whatever text the prefab holds.
            if ( !String.IsNullOrEmpty( _strTitle ) )
            {
                LabelExtension lblTitle = getLabel( sprSprite.gameObject, "LblTitle" );
                if ( lblTitle != null )
                {
                    lblTitle.text = _strTitle;
                }
            }
            if ( !String.IsNullOrEmpty( _strMsg ) )
            {
                LabelExtension lblMsg = getLabel( sprSprite.gameObject, "LblMsg" );
                if ( lblMsg != null )
                {
                    lblMsg.text = _strMsg;
                }
            }
            if ( !String.IsNullOrEmpty( _strNotes ) )
            {
                LabelExtension lblNotes = getLabel( sprSprite.gameObject, "LblNotes" );
                if ( lblNotes != null )
                {
                    lblNotes.text = _strNotes;
                    lblNotes.transform.localPosition = new Vector3( 0f, _fltNotesPosY, 0f );
                }
            }
        }
        
        // Footer slots that the button type does not use are deactivated, and setEvent activates
        // and wires the used ones. Triple has its own left and right slots around the shared
        // center slot.
        Transform trnSprFooter = _gobjBasePrefab.transform.FindChild( "SprFooter" );
        if ( trnSprFooter != null )
        {
            switch ( _enumButtonType )
            {
                case DialogButtonType.None:
                    setActiveChild( trnSprFooter.gameObject, "EvtRight", false );
                    setActiveChild( trnSprFooter.gameObject, "EvtLeft", false );
                    setActiveChild( trnSprFooter.gameObject, "EvtCenter", false );
                    setActiveChild( trnSprFooter.gameObject, "EvtTriRight", false );
                    setActiveChild( trnSprFooter.gameObject, "EvtTriLeft", false );
                    break;
                
                case DialogButtonType.Single:
                    setActiveChild( trnSprFooter.gameObject, "EvtRight", false );
                    setActiveChild( trnSprFooter.gameObject, "EvtLeft", false );
                    setActiveChild( trnSprFooter.gameObject, "EvtTriRight", false );
                    setActiveChild( trnSprFooter.gameObject, "EvtTriLeft", false );
                    setEvent( trnSprFooter, "EvtCenter", _strButton1, DialogButtonPosition.Center, _blnButton2 );
                    break;
                
                case DialogButtonType.Double:
                    setActiveChild( trnSprFooter.gameObject, "EvtCenter", false );
                    setActiveChild( trnSprFooter.gameObject, "EvtTriRight", false );
                    setActiveChild( trnSprFooter.gameObject, "EvtTriLeft", false );
                    setEvent( trnSprFooter, "EvtRight", _strButton1, DialogButtonPosition.Right, _blnButton1 );
                    setEvent( trnSprFooter, "EvtLeft", _strButton2, DialogButtonPosition.Left, _blnButton3 );
                    break;
                
                case DialogButtonType.Triple:
                    setActiveChild( trnSprFooter.gameObject, "EvtRight", false );
                    setActiveChild( trnSprFooter.gameObject, "EvtLeft", false );
                    setEvent( trnSprFooter, "EvtTriRight", _strButton1, DialogButtonPosition.Right, _blnButton1 );
                    setEvent( trnSprFooter, "EvtCenter", _strButton2, DialogButtonPosition.Center, _blnButton2 );
                    setEvent( trnSprFooter, "EvtTriLeft", _strButton3, DialogButtonPosition.Left, _blnButton3 );
                    break;
            }
        }
    }
    
    public void Update()
    {
        onUpdate();
    }
    
    /// <summary>
    /// When destruction started from Delete, _blnDelete is already set and this call returns at
    /// once. When the object is destroyed some other way, it still leaves the list, and the
    /// remaining dialogs are realigned.
    /// </summary>
    public void OnDestroy()
    {
        onDestroy();
        Delete();

        ScreenLock.End( this.gameObject );
    }
    
    protected virtual void initialization()
    {
    }
    
    protected virtual void onAwake()
    {
    }
    
    protected virtual void onStart()
    {
    }
    
    protected virtual void onUpdate()
    {
    }
    
    protected virtual void onDestroy()
    {
    }

    /// <summary>
    /// Only the reversed, closing run does anything here; the end of the opening animation is
    /// ignored unless a subclass overrides this method.
    /// </summary>
    protected virtual void onAnimEnd( Boolean isReverse )
    {
        if ( isReverse )
        {
            if ( m_actCloseDialog != null )
            {
                m_actCloseDialog( this, m_object );
            }
            Delete();
        }
    }
    
    protected virtual void onButtonClick( GameObject obj, DialogButtonPosition pos )
    {
        if ( m_actButtonClick != null )
        {
            m_actButtonClick( this, obj, pos );
        }
    }
    
    /// <summary>
    /// A second call while the closing animation is still playing returns without restarting it.
    /// </summary>
    public void CloseDialog()
    {
        if ( _blnClose )
        {
            return;
        }
        _blnClose = true;

        if ( _blnClosingAnim )
        {
            CloseAnim();
        }
        else
        {
            Delete();
        }
    }
    
    /// <summary>
    /// The dialog is removed from the list before ListAlignment runs, so the dialog below becomes
    /// the last entry and regains its colors and colliders.
    /// </summary>
    public void Delete()
    {
        if ( _blnDelete )
        {
            return;
        }
        
        if ( _lstDialogList.Contains( this ) )
        {
            _lstDialogList.Remove( this );
        }
        ListAlignment();

		if ( _gobjBasePrefab != null ) 
		{

			//アニメーションを参照するオブジェクトを回避したいため、当クラスがデストロイされる前にBasePrefabをデストロイさせる
			Destroy ( _gobjBasePrefab );
		}

        // The flag is set after Destroy, which Unity defers to the end of the frame, so the later
        // call to Delete from OnDestroy already sees it.
        Destroy( this.gameObject );
        _blnDelete = true;
    }

    public void OpenAnim()
    {
        PlayAnim( "DialogOpen", false );
    }

    /// <summary>
    /// Closing reuses the DialogOpen clip played backwards; there is no separate closing clip.
    /// </summary>
    public void CloseAnim()
    {
        PlayAnim( "DialogOpen", true );
    }

    public void PlayAnim( String animName, Boolean isReverse )
    {
        if ( _animation == null )
        {
            DebugLog.Error( "ダイアログにAnimationが追加されていません。" );
            return;
        }
        
        // For reverse playback the state starts at the clip's end with speed -1, so a 0.3 s clip
        // runs from 0.3 back to 0.
        if ( isReverse )
        {
            _animation[ animName ].time = _animation[ animName ].clip.length;
            _animation[ animName ].speed = -1;
        }
        else
        {
            _animation[ animName ].time = 0;
            _animation[ animName ].speed = 1;
        }
        _animation.Play( animName );
        StartCoroutine( animationEndCallBack( animName, isReverse ) );
    }

    /// <summary>
    /// Checks once per frame. If the dialog is destroyed first, Unity stops the coroutine and
    /// onAnimEnd never runs.
    /// </summary>
    IEnumerator animationEndCallBack( String animName, Boolean isReverse )
    {
        if ( _animation != null )
        {
            while ( _animation.IsPlaying( animName ) )
            {
                yield return null;
            }
            onAnimEnd( isReverse );
        }
    }

    public void GrayOut()
    {
        if ( _blnGrayOut )
        {
            return;
        }

        // Besides the tint, every 2D collider under the dialog is disabled so a covered dialog
        // cannot take input.
        DialogUtil.SetColor( transform, Color.gray );
        
        Collider2D[] arrCol = this.gameObject.GetComponentsInChildren<Collider2D>();
        for ( Int32 i = 0; i < arrCol.Length; i++ )
        {
            arrCol[i].enabled = false;
        }
        
        _blnGrayOut = true;
    }
    
    public void ResetColor()
    {
        if ( !_blnGrayOut )
        {
            return;
        }
        
        // Re-enables the same colliders that GrayOut disabled.
        DialogUtil.SetColor( transform, Color.white * 2f );
        
        Collider2D[] arrCol = this.gameObject.GetComponentsInChildren<Collider2D>();
        for ( Int32 i = 0; i < arrCol.Length; i++ )
        {
            arrCol[i].enabled = true;
        }
        
        _blnGrayOut = false;
    }

    /// <summary>
    /// Does nothing if the frame has no UIPanel.
    /// </summary>
    public void SetDepth( Int32 depth )
    {
        if ( _gobjBasePrefab != null )
        {
            UIPanel panel = _gobjBasePrefab.GetComponent<UIPanel>();
            if ( panel != null )
            {
                panel.depth = depth;
            }
        }
    }
    
    /// <summary>
    /// Steps by two per dialog: with cnt dialogs, depths run from 101 up to 101 + 2 × (cnt − 1).
    /// Only the final entry is reset, and every other entry is greyed out. An empty list does
    /// nothing.
    /// </summary>
    public void ListAlignment()
    {
        Int32 i = 0;
        Int32 cnt = _lstDialogList.Count;
        for ( i = 0; i < cnt; i++ )
        {
            _lstDialogList[i].SetDepth( DEPTH_DEFAULT + ( i * 2 ) );
            
            if ( i == cnt - 1 )
            {
                _lstDialogList[i].ResetColor();
            }
            else
            {
                _lstDialogList[i].GrayOut();
            }
        }
    }
    
    /// <summary>
    /// Returns null when the named direct child or its component is missing, so callers skip that
    /// step instead of failing.
    /// </summary>
    private UISprite getSprite( GameObject parent, String objName )
    {
        Transform trn = parent.transform.FindChild( objName );
        if ( trn == null )
        {
            return null;
        }
        return trn.GetComponent<UISprite>();
    }
    
    private LabelExtension getLabel( GameObject parent, String objName )
    {
        Transform trn = parent.transform.FindChild( objName );
        if ( trn == null )
        {
            return null;
        }
        return trn.GetComponent<LabelExtension>();
    }
    
    private void setActiveChild( GameObject parent, String objName, Boolean active )
    {
        Transform trn = parent.transform.FindChild( objName );
        if ( trn == null )
        {
            return;
        }
        trn.gameObject.SetActive( active );
    }
    
    /// <summary>
    /// Each call appends another click handler to the button, and the closure keeps the slot object
    /// and position it was wired with. The sprite name sets both the shown image and, through
    /// getSeType, the click sound.
    /// </summary>
    private void setEvent( Transform parent, String objName, String sprName, DialogButtonPosition pos, Boolean isactive )
    {
        Transform obj = parent.FindChild( objName );
        if ( obj == null )
        {
            return;
        }
        
        obj.gameObject.SetActive( true );
        
        UISprite sprButtonSprite = obj.transform.GetComponent<UISprite>();
        if ( sprButtonSprite != null )
        {
            sprButtonSprite.spriteName = sprName;
        }
        
        CustomButton btnEvent = obj.GetComponent<CustomButton>();
        if ( btnEvent != null )
        {
            btnEvent.onClick.Add( new EventDelegate( delegate () { onButtonClick( obj.gameObject, pos ); } ) );
            btnEvent.SetSpriteName( String.Empty );
            btnEvent.SetSeType( getSeType( sprName ) );
            btnEvent.SetEnable( isactive );
        }
    }
    
    /// <summary>
    /// Names that are not listed, such as BUTTON_DELETE and BUTTON_VOICE, get SEType.None.
    /// </summary>
    private CustomButton.SEType getSeType( String sprName )
    {
        switch ( sprName )
        {
            case BUTTON_OK:
            case BUTTON_KEEP:
            case BUTTON_NOTKEEP:
            case BUTTON_CHARA_CHANGE:
            case BUTTON_CHARA_SELECT:
            case BUTTON_SKIP:
            case BUTTON_YES:
            case BUTTON_CLOSE:
            case BUTTON_RETRY:
            case BUTTON_TITLE:
            case BUTTON_AGREE:
                return CustomButton.SEType.Decided;
            
            case BUTTON_RECONTROL:
            case BUTTON_CANCEL:
            case BUTTON_NO:
            case BUTTON_DISAGREE:
                return CustomButton.SEType.Cancel;
            
            default:
                return CustomButton.SEType.None;
        }
    }
    
    /// <summary>
    /// Resolves the position with the same slot layout that SetAllControll uses, so Left and Right
    /// mean the Tri slots only for Triple dialogs. Returns null when the slot or its CustomButton
    /// is missing, without checking whether the slot is active.
    /// </summary>
    public CustomButton GetCustomButton( DialogButtonPosition pos )
    {
        String btnName = String.Empty;
        CustomButton btnCustom = null;
        switch ( pos )
        {
            case DialogButtonPosition.Left:
                if ( _enumButtonType == DialogButtonType.Triple )
                {
                    btnName = "EvtTriLeft";
                }
                else
                {
                    btnName = "EvtLeft";
                }
                break;
            
            case DialogButtonPosition.Center:
                btnName = "EvtCenter";
                break;
                
            case DialogButtonPosition.Right:
                if ( _enumButtonType == DialogButtonType.Triple )
                {
                    btnName = "EvtTriRight";
                }
                else
                {
                    btnName = "EvtRight";
                }
                break;
        }
        
        if ( !String.Empty.Equals( btnName ) )
        {
            Transform trnSprFooter = _gobjBasePrefab.transform.FindChild( "SprFooter" );
            if ( trnSprFooter != null )
            {
                Transform trnBtn = trnSprFooter.FindChild( btnName );
                if ( trnBtn != null )
                {
                    btnCustom = trnBtn.GetComponent<CustomButton>();
                }
            }
        }
        
        return btnCustom;
    }
    
    /// <summary>
    /// These values are only stored and are shown once SetAllControll runs in Start. Call this
    /// method before Start; a subclass that sets notes in initialization overrides them.
    /// </summary>
    public void SetNotes( String note, Single height )
    {
        _fltNotesPosY = height;
        _strNotes = note;
    }
}
