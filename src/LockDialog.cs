/*
 * Spinning lock indicator kept as one static instance: Lock creates it from a Resources prefab or
 * returns the existing one, UnLock closes it, and IsLock reports whether it exists.
 */
using System;
using UnityEngine;

public class LockDialog : DialogBase
{
    /// <summary>
    /// Unity's null comparison treats a destroyed component as null, so after destruction Lock
    /// creates a new dialog and IsLock returns false. While the closing animation runs, the dialog
    /// still counts as locked.
    /// </summary>
    private static LockDialog _instance = null;

    public UISprite _sprLock;
    public Single _fltSpeed = 10f;
    private Vector3 _vecForward = new Vector3( 0f, 0f, 1f );
    
    public LockDialog()
    {
    }
    
    protected override void onUpdate()
    {
        if ( _sprLock != null )
        {
            // Rotates by _fltSpeed degrees per frame about the z axis, not scaled by time: a speed
            // of 10 at 60 frames per second gives 600 degrees per second.
            _sprLock.transform.Rotate( _vecForward * _fltSpeed );
        }
    }

    public static LockDialog Lock()
    {
        if ( _instance != null )
        {
            return _instance;
        }
        
        GameObject obj = Instantiate( Resources.Load( "Prefabs/Dialog/LockDialog" ) ) as GameObject;
        if ( obj != null )
        {
            _instance = obj.GetComponent<LockDialog>();
            return _instance;
        }
        return null;
    }
    public static void UnLock()
    {
        if ( _instance == null )
        {
            return;
        }
        _instance.CloseDialog();
    }
    public static Boolean IsLock()
    {
        if ( _instance == null )
        {
            return false;
        }
        return true;
    }
}
