/*
 * Moves a camera along z toward a target in step with music time, then fades a full-screen sprite
 * in and back out. SetTarget sets the destination, StartFade arms the move and both callbacks, and
 * an outside caller must pass the current music time to OnMusicUpdate each frame. When that time
 * reaches the end point the camera snaps to the target and fadeStart runs. The first callback
 * fires at full opacity, the second after the fade-out.
 */
using UnityEngine;
using System.Collections;

public class ModeChanger : MonoBehaviour
{
	public Transform _camera;
	public UISprite _sprFade;

	public float _fltFadeInTime  = 0.2f;
	public float _fltFadeOutTime = 0.1f;
	public int _intFadeFrame = 10;
	public float _fltEndTime = 0f;
	private float _fltMoveTime = 1.3f;

	private System.Action _callback = null;
	private System.Action _endCallback = null;
	private bool _blnStart = false;

	private Vector3 _vecTarget = Vector3.zero;

	void Start()
	{

	}

	public void OnMusicUpdate(float musicTime)
	{
		if(!_blnStart)
		{
			return;
		}

		float tmpTime = _fltEndTime-musicTime;
		Vector3 tmpVec = _camera.localPosition;
		// t = 1 - remaining/moveTime; Mathf.Lerp clamps t to 0..1, so the camera holds still until
		// the remaining time falls inside the move window, and since each frame starts from the
		// current z the approach eases in.
		tmpVec.z = Mathf.Lerp(tmpVec.z,_vecTarget.z,1f-(tmpTime/_fltMoveTime));
		_camera.localPosition = tmpVec;

		if(musicTime >= _fltEndTime)
		{
			_camera.localPosition = _vecTarget;
			_blnStart = false;
			StartCoroutine(fadeStart(_endCallback));
		}
	}

	public void SetTarget(Vector3 vec)
	{
		_vecTarget = vec;
	}

	public void StartFade(float end,float time,System.Action callback,System.Action endCallback=null)
	{
		_callback = callback;
		_endCallback = endCallback;

		// Both the move length and the end point are shortened by the two fade times, e.g. end 2
		// and time 1.5 with the defaults 0.2 and 0.1 give end 1.7 and move 1.2.
		_fltMoveTime = time-_fltFadeInTime-_fltFadeOutTime;
		_fltEndTime = end-_fltFadeInTime-_fltFadeOutTime;

		if(_fltEndTime > 0)
		{
			// Reads _vecTarget, so SetTarget must be called first; the camera starts 4 units past
			// the target on z, turned -90 degrees about y.
			_camera.localPosition = new Vector3(_vecTarget.x,_vecTarget.y,_vecTarget.z+4f);
			_camera.localEulerAngles = new Vector3(0,-90,0);
			_blnStart = true;
		}
		else
		{
			// An end point at or before zero skips the move and fades at once.
			StartCoroutine(fadeStart(endCallback));
		}
	}

	private IEnumerator fadeStart(System.Action endCallback=null)
	{
		if(_sprFade == null)
		{
			yield break;
		}

		float current = 0;
		// At 60 fps and 0.2 s this is 1/12 per frame.
		float rate = GameParam.GetRate(1f,_fltFadeInTime);
		while(current <= 1f)
		{
			_sprFade.alpha = Mathf.Lerp(0,1f,current);
			current+=rate;
			yield return null;
		}
		_sprFade.alpha = 1f;

		// Runs the _callback field stored by StartFade, while the end callback comes in as the
		// parameter.
		if(_callback != null)
		{
			_callback();
		}

		rate = GameParam.GetRate(1f,_fltFadeOutTime);
		current = 0;
		while(current <= 1f)
		{
			_sprFade.alpha = Mathf.Lerp(1f,0,current);
			current+=rate;
			yield return null;
		}
		_sprFade.alpha = 0f;

		if(endCallback != null)
		{
			endCallback();
		}
	}
}
