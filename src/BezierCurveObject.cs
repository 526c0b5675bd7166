/*
 * Moves a sprite along a Bézier curve from one of several start points to the treasure box, timed
 * by the music clock. Start works out the end point from child transforms and caches the start
 * positions. Init picks a start index and places the sprite there. OnMusicUpdate then advances the
 * curve parameter by elapsed music time, and once it passes 1 it hides the sprite and particles
 * and switches the box sprite. While a flight is active, Update only plays or pauses the particles
 * to follow whether in-game music is playing; _intIndex of -1 means idle.
 */
using UnityEngine;

public class BezierCurveObject : MonoBehaviour
{
	public UISprite		m_sprTreasureBox;		//宝箱の枠.
	public UISprite		m_sprMoveTreasureBox;	//移動する宝箱.
	public ParticleSystem	m_parSystem;		//移動する宝箱のパーティクル.
	public Transform[]	m_vecStart;				//移動開始点.
	private float		_fltCount = 0f;			//カウント.
	private float		_fltOldTime;			//更新時間.
	/// <summary>
	/// The curve parameter grows by 1.2 per unit of music time, so a full flight from 0 to 1 takes
	/// about 1 / 1.2 ≈ 0.83 units.
	/// </summary>
	private float		_fltSpeed = 1.2f;		//速度(調整値).
	/// <summary>
	/// A value of -1 means no flight is running; otherwise it indexes _vecStartPos and both control
	/// point arrays, which each hold five entries.
	/// </summary>
	private int			_intIndex = -1;			//表示位置.
	//制御点1.
	private Vector2[]	_vecCtrlPos1 = new Vector2[] {
		new Vector2(-295f, 150f),	//左端.
		new Vector2(-205f, 150f),	//左真ん中下.
		new Vector2(100f, 150f),	//右真ん中下.
		new Vector2(200f, 50f),		//右端.
		new Vector2(300f, 0f),		//右仮端.
	};
	//制御点2.
	private Vector2[]	_vecCtrlPos2 = new Vector2[] {
		new Vector2(108f, 238f),	//左端.
		new Vector2(108f, 238f),	//左真ん中下.
		new Vector2(200f, 238f),	//右真ん中下.
		new Vector2(300f, 238f),	//右端.
		new Vector2(300f, 238f),	//右仮端.
	};
	private Vector2		_vecEndPos = new Vector2(409f, 305f);				//終了位置.
	//開始位置.
	private Vector2[]	_vecStartPos = new Vector2[5];

	// Use this for initialization.
	void Start()
	{
		float fltX = 0f, fltY = 0f;

		//終了位置を箱の中心に設定.
		Transform tbg = this.transform.FindChild("SprTreasureBoxBG");
		if(tbg != null) {
			fltX = tbg.localPosition.x;
			fltY = tbg.localPosition.y;
			Transform t = tbg.FindChild("SprTreasureBox");
			if(t != null) {
				fltX += t.localPosition.x;
				fltY += t.localPosition.y;
			}
			// The end point is the parent's local position plus the child's, e.g. (100, 50) + (10,
			// -5) = (110, 45); without the parent the default (409, 305) is kept.
			_vecEndPos = new Vector2(fltX, fltY);
		}

		//開始位置をメンバーに登録.
		for(int i=0; i<m_vecStart.Length; i++) {
			// At most five start transforms are cached; any beyond the array size are ignored.
			if(i >= _vecStartPos.Length) break;
			_vecStartPos[i] = (Vector2)m_vecStart[i].localPosition;
		}
	}
	
	// Update is called once per frame.
	void Update()
	{
		if(_intIndex < 0) return;
		if(m_parSystem == null) return;
		if(Singleton<SoundManager>.Instance == null) return;
		
		//演奏中.
		if(Singleton<SoundManager>.Instance.BlnMusicPlaying_Ingame) {
			if(!m_parSystem.isPlaying) {
				m_parSystem.Play();
			}
		}
		//演奏してない.
		else {
			if(!m_parSystem.isPaused) {
				m_parSystem.Pause();
			}
		}
	}

	//曲開始処理.
	public void Init(int index, float frame)
	{
		if(_vecStartPos.Length <= index) return;

		_intIndex = index;
		// The given time becomes the baseline, so the first OnMusicUpdate measures its delta from
		// the moment Init was called.
		_fltOldTime = frame;

		//初期位置に設定.
		if(m_sprMoveTreasureBox != null) {
			m_sprMoveTreasureBox.transform.localPosition = (Vector3)_vecStartPos[_intIndex];
			m_sprMoveTreasureBox.gameObject.SetActive(true);
		}
		
		//パーティクル.
		if(m_parSystem != null) {
			m_parSystem.gameObject.SetActive(true);
			m_parSystem.Clear();
			m_parSystem.Play();
		}
	}

	//曲時間に合わせた更新処理.
	public void OnMusicUpdate(float musicTime)
	{
		//曲開始をしていない場合は処理しない.
		if(_intIndex < 0) return;

		//非表示処理.
		if(_vecStartPos.Length <= _intIndex) {
			if(m_sprMoveTreasureBox != null) {
				m_sprMoveTreasureBox.gameObject.SetActive(false);
			}
			return;
		}
		
		//移動処理.
		if(m_sprMoveTreasureBox != null) {
			// The position uses the parameter before this call's increment, so the first update
			// after Init draws the sprite at the start point.
			Vector2 vPos = CommonLib.BezierCurve(_vecStartPos[_intIndex],
												_vecCtrlPos1[_intIndex],
												_vecCtrlPos2[_intIndex],
												_vecEndPos, _fltCount);
			m_sprMoveTreasureBox.transform.localPosition = (Vector3)vPos;
		}
		// Example: music time moves from 2.0 to 2.1, so the parameter grows by 0.1 × 1.2 = 0.12.
		_fltCount += ((musicTime - _fltOldTime) * _fltSpeed);
		_fltOldTime = musicTime;

		//終了処理.
		if(_fltCount > 1f) {
			// Clearing the parameter and setting the index to -1 makes Update and OnMusicUpdate do
			// nothing until the next Init.
			_fltCount = 0f;
			_intIndex = -1;
			if(m_parSystem != null) {
				m_parSystem.Stop();
				m_parSystem.gameObject.SetActive(false);
			}
			if(m_sprMoveTreasureBox != null) {
				m_sprMoveTreasureBox.gameObject.SetActive(false);
			}
			if(m_sprTreasureBox != null) {
				m_sprTreasureBox.spriteName = "item_on";
			}
		}
	}

	//リセット処理.
	public void Reset()
	{
		if(m_sprTreasureBox != null) {
			m_sprTreasureBox.spriteName = "item_off";
		}
	}
}
