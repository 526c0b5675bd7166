/*
 * Places its object at a viewport point of the given or found camera on Start and on each later
 * DoUpdate call, then shifts it by pixelOffset in local space.
 */
using UnityEngine;

/// <summary>
/// 画面上の相対位置に合わせて配置するアンカー（DoUpdateで配置し直す）
/// </summary>
public class CustomAnchor : MonoBehaviour
{
	public Camera uiCamera = null;									// 基準のカメラ（nullならこのレイヤーのカメラ）
	public Vector2 relativePosition = new Vector2(0.5f, 0.5f);		// 画面上の位置（0～1、左下が0）
	public Vector2 pixelOffset = Vector2.zero;						// 位置からのずれ（ローカル座標）

	void Start()
	{
		DoUpdate();
	}

	/// <summary>
	/// アンカー位置を適用する
	/// </summary>
	public void DoUpdate()
	{
		Camera cam = (uiCamera != null) ? uiCamera : NGUITools.FindCameraForLayer(gameObject.layer);
		if (cam == null)
		{
			return;
		}

		// The local depth is kept because the viewport point is taken at distance 0 from the
		// camera.
		float fltZ = transform.localPosition.z;
		transform.position = cam.ViewportToWorldPoint(new Vector3(relativePosition.x, relativePosition.y, 0f));
		Vector3 vecLocal = transform.localPosition;
		transform.localPosition = new Vector3(vecLocal.x + pixelOffset.x, vecLocal.y + pixelOffset.y, fltZ);
	}
}
