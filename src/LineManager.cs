/*
 * Shows hold lines by resizing the clip region of a UIPanel. LineManager owns an array of lanes
 * (five by default), and each lane has slots for lines (two by default). Public calls map a
 * position through GameParam.ConvertInputPosition and forward to that lane. A slot is claimed by
 * Set with an id, reshaped by UpdatePos with start and end fractions, and freed by Reset; an id of
 * -1 marks a free slot. Start must run Init on every lane first, because UpdatePos scales the clip
 * region cached there.
 */
using UnityEngine;

public class LineManager : MonoBehaviour {
	//ラインクラス.
	[System.Serializable]
	private class LineData {
		public UISprite m_sprite = null;
		public UIPanel m_panel = null;

		private int	_intId = -1;	//ID.
		private Vector2 _vecBaseLength = Vector2.zero;	//基準座標.
		private Vector2 _vecBaseSize = Vector2.zero;	//基準サイズ.
		
		public	int IntID { get {return _intId;} }		//ID取得.

		//初期化.
		public void Init()
		{
			// The panel's original clip centre and size are cached here; every later region is
			// computed from these, not from the current region.
			_vecBaseLength = new Vector2(m_panel.baseClipRegion.x,
									 m_panel.baseClipRegion.y);
			_vecBaseSize = new Vector2(m_panel.baseClipRegion.z,
								   m_panel.baseClipRegion.w);
			if(m_panel != null) {
				m_panel.gameObject.SetActive(false);
			}
		}

		//設定.
		public void Set(int id, Color color)
		{
			if(m_panel == null) return;
			
			//すでに登録されている場合.
			if(_intId >= 0) return;

			//初期化.
			_intId = id;
			m_panel.gameObject.SetActive(true);
			UpdatePos(id, 0.001f, 0f);			//0にすると表示しないのでほんの少し表示.
			if(m_sprite != null) {
				m_sprite.color = color;
			}
		}

		//座標更新.
		public void UpdatePos(int id, float start, float end)
		{
			if(m_panel == null) return;

			//登録されていない場合.
			if(_intId < 0) return;

			//IDが違う場合は無視.
			if(id != _intId) return;

			//長さ更新.
			float fltLength = (start - end) * _vecBaseSize.y;
			//位置更新.
			float fltTranceLength = (start * _vecBaseSize.y) * 0.5f;
			float fltScaleEndLength = ((1f - end) * _vecBaseSize.y) * 0.5f;
			float fltPos = _vecBaseLength.y - fltTranceLength + fltScaleEndLength;
			//座標とサイズの更新.
			m_panel.baseClipRegion = new Vector4(_vecBaseLength.x, fltPos,
											 _vecBaseSize.x, fltLength < 30f ? 30f : fltLength);
		}

		//ラインリセット.
		public void Reset()
		{
			if(m_panel == null) return;

			//初期化.
			_intId = -1;
			m_panel.gameObject.SetActive(false);
		}
	//クラス終了.
	}

	//線情報クラス.
	[System.Serializable]
	private class LineInfo {
		public LineData[] m_data = new LineData[2];	//ライン情報.

		//初期化.
		public void Init()
		{
			for(int i = 0; i < m_data.Length; i++) {
				m_data[i].Init();
			}
		}

		//登録されているか.
		public	bool	IsSet(int id)
		{
			for(int i = 0; i < m_data.Length; i++) {
				//IDが登録されていた場合返す.
				if(m_data[i].IntID == id) {
					return true;
				}
			}
			return false;
		}

		//設定.
		public void Set(int id, Color color)
		{
			// The first free slot takes the id; if every slot is in use the call does nothing.
			for(int i = 0; i < m_data.Length; i++) {
				//未使用の場合.
				if(m_data[i].IntID < 0) {
					m_data[i].Set(id, color);
					break;
				}
			}
		}

		//座標更新.
		public void UpdatePos(int id, float start, float end)
		{
			for(int i = 0; i < m_data.Length; i++) {
				//IDが登録されていた場合.
				if(m_data[i].IntID == id) {
					m_data[i].UpdatePos(id, start, end);
					break;
				}
			}
		}

		//ラインリセット.
		public void Reset(int id)
		{
			for(int i = 0; i < m_data.Length; i++) {
				//IDが登録されていた場合.
				if(m_data[i].IntID == id) {
					m_data[i].Reset();
					break;
				}
			}
		}
	//クラス終了.
	}

	/// <summary>
	/// Pink is used for normal lines and purple for sync lines, both at 70% alpha.
	/// </summary>
	private Color _clrDefault = new Color(255f / 255f, 105f / 255f, 206f / 255f, 0.7f);
	private Color _clrSync = new Color(166f / 255f, 105f / 255f, 255f / 255f, 0.7f);
	[SerializeField]
	private LineInfo[] m_lineInfo = new LineInfo[5];
	
	// Use this for initialization.
	void Start()
	{
		for(int i = 0; i < m_lineInfo.Length; i++) {
			m_lineInfo[i].Init();
		}
	}

	//位置取得.
	public bool IsSet(int pos, int id)
	{
		int cpos = GameParam.ConvertInputPosition(pos);
		return m_lineInfo[cpos].IsSet(id);
	}

	//設置.
	public void Set(int pos, int id, bool sync)
	{
		//1P、2Pともに左から配置されているため1Pの場合はそのまま、2Pの場合は真ん中が隠れるように変換.
		int cpos = GameParam.ConvertInputPosition(pos);
		m_lineInfo[cpos].Set(id, (sync == true) ? _clrSync : _clrDefault);
	}

	//座標更新.
	public void UpdatePos(int pos, int id, float start, float end)
	{
		int cpos = GameParam.ConvertInputPosition(pos);
		m_lineInfo[cpos].UpdatePos(id, start, end);
	}

	//ライン非表示.
	public void Reset(int pos, int id)
	{
		int cpos = GameParam.ConvertInputPosition(pos);
		m_lineInfo[cpos].Reset(id);
	}
}
