/*
 * Holds one chart note: the parsed fields (id, type, press and release time, direction, lane) plus
 * movement values that Initialization derives once. Initialization applies the saved timing
 * setting and computes when the note appears. It also computes the direction and distance from a
 * start point to the lane marker, and the reciprocal of the travel time. Long taps and sliders get
 * a second path timed to the release. _blnAnalyzeData makes later calls return true with no
 * change. Clear and Copy leave that flag as it is.
 */
using System;
using UnityEngine;

// =============================================================
//			暗記クラス
//			.json形式のデータをパースするためのクラス
// =============================================================
[Serializable]
public class TrackData
{
	//-------------------------------------
    //		パブリック変数 (public variables)
    //-------------------------------------
	public	int 	id;			// 楽曲ID
	public	int		type;			// トラックタイプ
	public	double	pressFrame;		// 押し始める時間
	public	double	fixFrame;		// 離す時間
	public	int 	direction;		// フリック・スフィーダーで使用
	public	int 	position;		// 位置

	//-------------------------------------
    //		プライベート変数 (private variables)
    //-------------------------------------
	private bool 	_blnItemBall;					// アイテム珠か.
	private	bool	_blnVoice;						// ボイスが再生されているか.
	private float	_fltStartFrame;					// オフセット時間から始める時間
	private float	_fltMoveRate;					// 移動割合.
	private float	_fltSubMoveRate;				// サブ移動割合.
	private	float	_fltMoveLength;					// 移動量.
	private float	_fltSubMoveLength;				// サブ移動量.
	private	bool	_blnAnalyzeData;				// データ解析済み.
	private Vector3	_vecEndPos = Vector3.zero;		// 終了位置.
	private Vector3	_vecSubEndPos = Vector3.zero;	// サブ終了位置.
	private Vector3	_vecNormalized = Vector3.zero;	// 正規化したベクトル.
	private Vector3 _vecSubNormalized = Vector3.zero;// サブ正規化したベクトル.

	//-------------------------------------
    //		プロパティ (properties)
    //-------------------------------------
	//IDの取得.
	public	int Id { get { return id; } }
	//トラックタイプの取得.
	public	TrackType Type { get { return (TrackType)type; } }
	//押し始める時間の取得.
	public	float PressFrame { get { return (float)pressFrame; } }
	//離す時間の取得.
	public	float FixFrame { get { return (float)fixFrame; } }
	//フリック・スフィーダーで使用.
	public	DirectionType Direction { get { return (DirectionType)direction; } }
	//位置取得.
	public	int Position { get { return position; } }
	//アイテム取得.
	public	bool ItemBall { get { return _blnItemBall; } set { _blnItemBall = value; } }
	//ボイスが再生されているか.
	public	bool Voice { get { return _blnVoice; } set { _blnVoice = value; } }

	//初期開始位置.
	public	float StartFrame { get { return _fltStartFrame; } set { _fltStartFrame = value; } }
	//移動割合.
	public	float MoveRate { get { return _fltMoveRate; } set { _fltMoveRate = value; } }
	//サブ移動割合.
	public	float SubMoveRate { get { return _fltSubMoveRate; } set { _fltSubMoveRate = value; } }
	//移動量.
	public	float MoveLength { get { return _fltMoveLength; } set { _fltMoveLength = value; } }
	//サブ移動量.
	public float SubMoveLength { get { return _fltSubMoveLength; }set { _fltSubMoveLength = value; } }
	//終了位置.
	public	Vector3 VecEndPos { get { return _vecEndPos; } set { _vecEndPos = value; } }
	//サブ終了位置.
	public	Vector3 VecSubEndPos { get { return _vecSubEndPos; } set { _vecSubEndPos = value; } }
	//正規化したベクトル.
	public	Vector3 VecNormalized { get { return _vecNormalized; } set { _vecNormalized = value; } }
	//サブ正規化したベクトル.
	public Vector3 VecSubNormalized { get { return _vecSubNormalized; } set { _vecSubNormalized = value; } }

	//-------------------------------------
    //		メソッド (methods)
    //-------------------------------------
	// クリア処理.
	public void Clear(){
		id = 0;
		type = 0;
		pressFrame = 0;
		fixFrame = 0;
		direction = 0;
		position = 0;

		_blnItemBall = false;
		_blnVoice = false;
		_fltStartFrame = 0f;
		_fltMoveRate = 0f;
		_fltSubMoveRate = 0f;
		_fltMoveLength = 0f;
		_fltSubMoveLength = 0f;
		_vecEndPos = Vector3.zero;
		_vecSubEndPos = Vector3.zero;
		_vecNormalized = Vector3.zero;
		_vecSubNormalized = Vector3.zero;
	}

	//データ初期化.
	public bool Initialization(float offset, Vector3 startPos, ref Vector3[] makerPos)
	{
		// Because of this early return, the timing adjustment below is subtracted from the times
		// at most once per successful analysis.
		if(_blnAnalyzeData == true) return true;
		
		//位置の確認.
		if(makerPos.Length <= position ||
		   position < 0) {
			// On failure nothing is written and the flag stays false, so a later call runs the
			// whole method again.
			DebugLog.Error("positionの値が違う" + position + "/" + makerPos.Length);
			return false;
		}
		
		{
			bool bResult;
			// The adjustment is applied only when the timing setting was found. Example: adjust
			// 0.05 moves a press time of 10.0 to 9.95 and shifts the release time by the same
			// amount.
			int sense = PlayerPrefsWrapper.WrapPPrefs.GetInt<PlayerPrefsWrapper.EnumSetting>( PlayerPrefsWrapper.EnumSetting.TIMING, out bResult );
			if(bResult) {
				float adjust = DeviceTimingParam.GetTiming( sense );

				pressFrame		-= adjust;
				fixFrame		-= adjust;
			}
		}
		
		//開始位置の計算.
		_fltStartFrame = (float)pressFrame - offset;
		// The note appears offset before its press time, e.g. press 3.0 with offset 2.0 gives 1.0.
		// A press time of 1.5 would give -0.5, which is raised to 0.
		if(_fltStartFrame < 0f) {
			_fltStartFrame = 0f;
		}
		
		//初期表示位置.
		_vecEndPos = makerPos[position];
		
		//正規化したベクトルを求める.
		_vecNormalized = _vecEndPos - startPos;
		//移動量を求める.
		_fltMoveLength = _vecNormalized.magnitude;
		// The magnitude is taken before Normalize, so the length is the full distance to the
		// marker.
		_vecNormalized.Normalize();
		
		//1秒間に移動する移動量.
		_fltMoveRate = ((float)pressFrame - _fltStartFrame);
		// This is the reciprocal of the travel time: press 3.0 and start 1.0 give 0.5. When the
		// press time equals the start time, the float division yields infinity.
		_fltMoveRate = 1f / _fltMoveRate;
		
		//ロングタップ.
		if(Type == TrackType.LongTap ||
		   Type == TrackType.SyncLongTap) {
			// A long tap's second path ends at the same marker, but its rate uses the release
			// time, e.g. fix 5.0 and start 1.0 give 0.25.
			_vecSubEndPos = makerPos[position];
			//正規化したベクトルの取得.
			_vecSubNormalized = makerPos[position] - startPos;
			//移動量を求める.
			_fltSubMoveLength = _vecSubNormalized.magnitude;
			_vecSubNormalized.Normalize();
			
			//1秒間に移動する移動量.
			_fltSubMoveRate = ((float)fixFrame - _fltStartFrame);
			_fltSubMoveRate = 1f / _fltSubMoveRate;
		}
		//スライダー.
		else if(Type == TrackType.Slider) {
			// A slider targets the neighbouring lane: position 2 goes to 3, or to 1 when the
			// direction is Left.
			int intTarget = position + 1;
			if(Direction == DirectionType.Left) {
				intTarget = position - 1;
			}
			//位置の確認.
			if(makerPos.Length <= intTarget ||
			   intTarget < 0) {
				DebugLog.Error("targetの値が違う" + intTarget + "/" + makerPos.Length);
				// The main path fields are already written by now, but the flag stays false, so
				// the next call repeats everything.
				return false;
			}
			
			_vecSubEndPos = makerPos[intTarget];
			//正規化したベクトルの取得.
			_vecSubNormalized = makerPos[intTarget] - startPos;
			//移動量を求める.
			_fltSubMoveLength = _vecSubNormalized.magnitude;
			_vecSubNormalized.Normalize();
			
			//1秒間に移動する移動量.
			_fltSubMoveRate = ((float)fixFrame - _fltStartFrame);
			_fltSubMoveRate = 1f / _fltSubMoveRate;
		}
		
		_blnAnalyzeData = true;

		return true;
	}

	//コピー.
	public	void Copy(TrackData track)
	{
		// Values are read through the properties, so press and release times pass through float
		// and lose double precision.
		id = track.Id;
		type = (int)track.Type;
		pressFrame = track.PressFrame;
		fixFrame = track.FixFrame;
		direction = (int)track.Direction;
		position = track.Position;
		
		_blnItemBall = track.ItemBall;
		_blnVoice = track.Voice;
		_fltStartFrame = track.StartFrame;
		_fltMoveRate = track.MoveRate;
		_fltSubMoveRate = track.SubMoveRate;
		_fltMoveLength = track.MoveLength;
		_fltSubMoveLength = track.SubMoveLength;
		_vecEndPos = track.VecEndPos;
		_vecSubEndPos = track.VecSubEndPos;
		_vecNormalized = track.VecNormalized;
		_vecSubNormalized = track.VecSubNormalized;
	}
}
