using UnityEngine;
using System.Collections;

/// <summary>
/// Evaluation result囲う矩形 タイミング結果を表示する四角
/// </summary>
public class TrackResultEffect : MonoBehaviour
{
	public UISprite m_sprResult;					// result type 結果種別

	public bool BlnUse {							// Whether it is being displayed target 表示対象か
		get { return this._blnUse; }
	}
	public bool _blnUse = false;

	/// <summary>
	/// 結果の種別とか座標とかを設定する
	/// </summary>
	/// <param name="type"></param>
	/// <param name="pos"></param>
	public void SetResult( TrackResultType type, Vector3 pos ) {
		// While the popup is in use, a new result is dropped rather than replacing it; the caller
		// should pick a free effect through BlnUse.
		if ( _blnUse ) { return; }
		if ( m_sprResult == null ) { return; }
		_blnUse = true;

		switch ( type ) {
		case TrackResultType.Bad:		m_sprResult.spriteName = "Bad";			break;
		case TrackResultType.Good:		m_sprResult.spriteName = "Good";		break;
		case TrackResultType.Great:		m_sprResult.spriteName = "Great";		break;
		case TrackResultType.Excellent:	m_sprResult.spriteName = "Excellent";	break;
		}

		gameObject.SetActive( true );
		gameObject.transform.localPosition = pos;

		StartCoroutine( playingAnim() );
	}

	/// <summary>
	/// Animation processing of the display unit.
	/// 表示ユニットのアニメーション処理
	/// </summary>
	private IEnumerator playingAnim() {
		// Relies on the legacy Animation component attached to this object; the popup frees itself
		// when the clip ends.
		animation.Play();
		while ( animation.isPlaying ) {
			yield return null;
		}
		_blnUse = false;
		gameObject.SetActive( false );
	}

	/// <summary>
	/// Stop processing of the display unit. 表示ユニットの停止処理
	/// </summary>
	public void Stop() {
		_blnUse = false;
		animation.Stop();
		// Stopping the coroutine keeps it from hiding the object later on a reuse.
		StopAllCoroutines();
		gameObject.SetActive( false );
	}
}
