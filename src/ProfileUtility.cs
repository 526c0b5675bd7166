/*
 * Instantiates a new profile prefab from Resources under the given transform, with unit scale and
 * zero local position, and returns it; no existing child is reused.
 */
using UnityEngine;

/// <summary>
/// プロフィール系ユーティリティ。
/// </summary>
public class ProfileUtility{

	private const string PREFAB_PROFILE = "Prefabs/Option/Profile";

	/// <summary>
	/// Profileを設定する
	/// </summary>
	/// <returns>The profile.</returns>
	public static GameObject SetProfile( Transform tran ){
		GameObject obj = Object.Instantiate( Resources.Load( PREFAB_PROFILE ) ) as GameObject;
		
		obj.transform.parent = tran;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		return obj;
	}
}
