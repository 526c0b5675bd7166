/*
 * Plays touch particle effects. Each public method sends one ParticleSystem through the
 * null-checked play or stop helper. play_flic first rotates the flick effect to match the
 * direction.
 */
using UnityEngine;

public class TrackEffect : MonoBehaviour
{
	public	ParticleSystem	defaultTouch;			//デフォルトタッチ.
	public	ParticleSystem	longTouch;				//ロングタッチ.
	public	ParticleSystem	flic;					//フリック.
	public	ParticleSystem	flicSub;				//フリック時に表示されるパーティクル.
	public	ParticleSystem	oldTouch;				//おばタッチ.
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	//デフォルトの再生.
	public		void	play_Default()
	{
		play( defaultTouch );
	}

	//ロングノーツ.
	public		void	play_long()
	{
		play( longTouch );
	}
	public		void	stop_long()
	{
		stop( longTouch );
	}

	//フリック.
	public		void	play_flic( DirectionType argType )
	{
		// Both systems must be set; if either one is missing, no flick effect plays at all.
		if(flic != null && flicSub != null) {
			int rotate = 0;
			// A direction not listed keeps a rotation of 0, the same as Right.
			switch(argType) {
			//デフォルト
			case DirectionType.Right:
				rotate = 0;
				break;
			case DirectionType.Left:
				rotate = 180;
				break;
			case DirectionType.Up:
				rotate = 90;
				break;
			case DirectionType.Down:
				rotate = -90;
				break;
			}
			
			//角度の補正.
			flic.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, (float)rotate));
			// The sub particles get the negated value of the transform angle, e.g. Up turns the
			// transform by 90 and sets the start rotation to -90.
			flicSub.startRotation = (float)-rotate;
			play( flic );
		}
	}
	
	//おばタッチ.
	public	void	play_old()
	{
		play( oldTouch );
	}

	//パーティクル再生.
	private		void	play( ParticleSystem argPar)
	{
		if( argPar != null ) {
			// Passing true also plays the system's child particle systems.
			argPar.Play( true );
		}
	}
	
	//パーティクル停止.
	private		void	stop( ParticleSystem argPar)
	{
		if( argPar != null ) {
			// Passing true also stops the child systems, which ends the long-touch effect together
			// with its children.
			argPar.Stop( true );
		}
	}
}
