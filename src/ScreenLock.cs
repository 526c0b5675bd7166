/*
 * Keeps one shared lock overlay alive while any owner object holds a lock. Begin instantiates the
 * prefab if none exists and records the owner; End removes the owner and destroys the overlay once
 * no owners remain. The owner list is static, so every caller shares it.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スクリーンロック
/// </summary>
public sealed class ScreenLock : MonoBehaviour
{
    public static ScreenLock Current { get; private set; }

	static List<GameObject> _lstLock = new List<GameObject>();


    /// <summary>
    /// アクセッサ
    /// </summary>
    public static bool IsActive { get { return (_lstLock.Count > 0); } }


    /// <summary>
    /// アウェイク
    /// </summary>
    void Awake()
    {
        Current = this;
        // Without a Camera2D object, the overlay is placed at the scene root.
        this.transform.parent = this.DefaultParent;
        this.transform.localScale = Vector3.one;
        this.transform.localPosition = Vector3.zero;
    }


    /// <summary>
    /// デストロイ
    /// </summary>
    void OnDestroy()
    {
    }


    /// <summary>
    /// 開始（生成）
    /// </summary>
    public static void Begin(GameObject parent)
    {
        if(Current == null)
        {
            Object.Instantiate(Resources.Load("Prefabs/Dialog/ScreenLock"));
        }

		// An owner is recorded once, so a single End releases it however many Begin calls it made.
		if (_lstLock.Contains(parent) == false)
		{
			_lstLock.Add(parent);
		}
    }

    /// <summary>
    /// 終了（消去）
    /// </summary>
    public static void End(GameObject parent)
    {
		if (_lstLock.Contains(parent) != false)
		{
			_lstLock.Remove(parent);
		}
		// Destroyed owners compare equal to null in Unity and are dropped here, so a lock whose
		// owner was destroyed without calling End still ends.
		_lstLock.RemoveAll(
			obj => (obj == null)
		);

        if ((_lstLock.Count <= 0) && (Current != null))
        {
            Object.Destroy(Current.gameObject);
            Current = null;
        }
    }


    /// <summary>
    /// デフォルト親ゲームオブジェクトを取得
    /// </summary>
    Transform DefaultParent
    {
        get
        {
            GameObject obj = GameObject.Find("Camera2D");
            return (obj != null) ? (obj.transform) : null;
        }
    }
}
