/*
 * Once, in Awake, multiplies startSize by m_fltScale for every active particle system on this
 * object and its children.
 */
using UnityEngine;

public class ShurikenEffectScale : MonoBehaviour {

	public float m_fltScale = 1.5f;
	
	void Awake()
	{
		ParticleSystem[] objList = this.gameObject.GetComponentsInChildren<ParticleSystem>();
		if(objList != null)
		{
			for( int i = 0 ; i < objList.Length ; ++i )
			{
				objList[i].startSize = objList[i].startSize * m_fltScale;
			}
		}
	}
}
