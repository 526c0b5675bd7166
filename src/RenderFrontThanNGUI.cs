/*
 * Sets the material render queue (default 4000) on this object and on its direct children only, so
 * they draw after NGUI widgets.
 */
using UnityEngine;

public class RenderFrontThanNGUI : MonoBehaviour {

	[SerializeField]
	private int rQueue = 4000;
	private void Start () {
		renderer.material.renderQueue = rQueue;
		Transform tranThis = transform;
		for( int i = 0 ; i < tranThis.childCount ; ++i )
		{
			tranThis.GetChild(i).gameObject.renderer.material.renderQueue = rQueue;
		}
	}
}
