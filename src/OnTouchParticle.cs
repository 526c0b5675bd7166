/*
 * Spawns a touch effect prefab on each left click or tap while the debug effect type is not None.
 * The effect is placed under the RootObject child and destroyed once all of its particle systems
 * have stopped. Screen coordinates are converted to UI units by dividing by the ratio of screen
 * height to the UIRoot's manual height.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// タッチ時のエフェクトを設置するスクリプト
/// </summary>
public class OnTouchParticle : MonoBehaviour
{
	// タッチ時のエフェクトエフェクトパス
	private const string PREFAB_TOUCH_PARTICLE = "Prefabs/Particle/MenuTapTouchEffect";
	
	// UIRoot
	private	UIRoot	uiRoot;
	
	// Display Ratio
	private	float	ratio	= ContentData.DISPLAY_RATIO;
	
	private void Start()
	{
		GameObject gobj = GameObject.Find("UI Root");
		if(gobj != null)
		{
			uiRoot = gobj.GetComponent<UIRoot>();
		}
	}
	
	private void Update()
	{
		if(Input.GetMouseButtonDown(0) && DebugManager.eType != DebugManager.effectType.None)
		{
			if(uiRoot != null && uiRoot.manualHeight != 0)
			{
				// E.g. a 1280-pixel-high screen with manualHeight 640 gives a ratio of 2, so a tap
				// at (400, 300) lands at local (200, 150); without a root or with a zero height,
				// the previous ratio is kept.
				ratio = Screen.height / (float)uiRoot.manualHeight;
			}
			
			StartCoroutine(createTouchParticle());
		}
	}
	
	private IEnumerator createTouchParticle()
	{
		GameObject gobjParticle = Instantiate(
			Resources.Load(PREFAB_TOUCH_PARTICLE)
		) as GameObject;
		gobjParticle.transform.parent	= transform.FindChild("RootObject");
		gobjParticle.transform.localPosition = Input.mousePosition / ratio;
		gobjParticle.transform.localScale = Vector3.one;
		
		ParticleSystem[] particles = gobjParticle.GetComponentsInChildren<ParticleSystem>();
		bool	isPlaying = true;
		// Waits at least one frame before checking, then keeps waiting while any child particle
		// system is still playing.
		while(isPlaying){
			yield return null;
			
			isPlaying = false;
			foreach(ParticleSystem tmp in particles){
				 if(tmp.isPlaying){
					isPlaying = true; 
				}
			}
		}
		
		Destroy(gobjParticle);
		
		yield break;
	}
}
