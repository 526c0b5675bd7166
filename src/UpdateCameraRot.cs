/*
 * Reapplies, after every frame's updates, the local rotation captured when the object was enabled.
 */
using UnityEngine;

public class UpdateCameraRot : MonoBehaviour {
	
	Quaternion latchRotation ;
	
	void OnEnable()
	{
		this.latchRotation = this.transform.localRotation ;
	}
	
	void LateUpdate()
	{
		this.transform.localRotation = this.latchRotation ;
	}
}
