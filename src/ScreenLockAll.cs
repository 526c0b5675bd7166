using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// スクリーンロック
/// </summary>
public sealed class ScreenLockAll : MonoBehaviour
{
    public static ScreenLockAll Current { get; private set; }

	/// <summary>
	/// Kept apart from ScreenLock's list, so the two overlays lock and unlock independently.
	/// </summary>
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
            Object.Instantiate(Resources.Load("Prefabs/Dialog/ScreenLockAll"));
        }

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
		_lstLock.RemoveAll(
			obj => (obj == null)
		);

        // The overlay goes only when every live owner has ended.
        if ((_lstLock.Count <= 0) && (Current != null))
        {
            Object.Destroy(Current.gameObject);
            Current = null;
        }
    }

	/// <summary>
	/// 終了（全消去）
	/// </summary>
	public static void AllEnd()
	{
		// Drops every owner, whoever called Begin, even when the overlay is already gone.
		_lstLock.Clear();

		if (Current == null)
		{
			return;
		}

        Object.Destroy(Current.gameObject);
        Current = null;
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
