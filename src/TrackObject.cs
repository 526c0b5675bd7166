/*
 * Drives one judged note on screen, from arming to result. SetData loads the note's TrackData,
 * picks its sprites and leaves it hidden in the Wait state. Each frame OnMusicUpdate switches it
 * to Start once the music time reaches StartFrame and moves the head, plus the tail and line for
 * long taps and sliders. It also judges misses and auto-play hits. The press, release and flick
 * handlers, each guarded by its IsValid check, score the touch against PressFrame or FixFrame.
 * Every judgement goes through fixEffect, whose coroutine hides the sprites, raises
 * m_listenerResult, plays the flick exit or waits, then calls Clear and raises
 * m_listenerResultEnd.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///  Small evaluation units 小さい評価ユニット
/// </summary>
public class TrackObject : MonoBehaviour
{
	public UISprite m_sprTrack;
	public UISprite m_sprSubTrack;
	public UISprite m_sprLine;
	public UIPanel m_panelLine;

	/// <summary>
	/// Evaluation unit status
	/// </summary>
	private enum State
	{
		/// <summary>
		/// The declaration order matters: changeActive tests "&lt;= State.Wait", so None and Wait
		/// must stay first for the note to be hidden before it starts.
		/// </summary>
		None,
		/// <summary>
		/// Armed by SetData but hidden until the music reaches StartFrame.
		/// </summary>
		Wait,
		/// <summary>
		/// Moving toward its end position and open to a touch press.
		/// </summary>
		Start,
		/// <summary>
		/// Pressed in time; a long tap or slider waits for release, a flick waits for the flick
		/// gesture.
		/// </summary>
		Press,
		/// <summary>
		/// Judged; fixEffect ignores further judgements and the effect coroutine is running.
		/// </summary>
		Result
	}

	private State _enumState = State.None;					// Evaluated cell status 評価ユニットの状態 

	public Transform _tranGameObject;						// Evaluation unit Trasnform 評価ユニットのTrasnform
	public Transform _tranSubGameObject;					// Evaluation unit End point Transform 評価ユニット末端点Transform
	public Transform _tranLineGameObject;					// Evaluation unit connecting line Transform 評価ユニットの繋ぎ線のTrasnform
	public Transform _tranArrowGameObject;					// Evaluation unit direction Transform 評価ユニットの向きのTrasnform
	public LineManager m_lineManger;						// LineManager　Lineを管理するクラス

	[SerializeField]
	private TrackData _trackData = new TrackData();			// Track Data トラックデータ

	public TrackData TrackData {							// Get the object's track data. オブジェクトのトラックデータを取得.フリック入力用.
		get { return _trackData; }
	}

	/// <summary>
	/// -1 means no finger is holding the note. A press stores the touch id, and auto-play stores
	/// the track Id instead, so release and flick checks match on this value.
	/// </summary>
	private int _intFingerId = -1;							// A cell fingerId is held. 評価ユニットが保持しているfingerId

	/// <summary>
	/// Origin of every head and tail movement; the moves offset from here along the normalized
	/// directions.
	/// </summary>
	private Vector3 _vecStartPos = Vector3.zero;			// Start position 開始位置

	/// <summary>
	/// Flick input check processing forced release countermeasures
	/// フリック入力チェック処理の強制解除対策用
	/// </summary>
	private float _fltFlickPressTime = 0.0f;

	/// <summary>
	/// Results decision delegate 結果判定デリゲート
	/// </summary>
	public delegate void resultListener( TrackResultType type, int pos, bool effect, TrackObject obj, int option = 0 );
	/// <summary>
	/// Ingame MoveObject Result type action 結果種別のアクション
	/// </summary>
	public event resultListener m_listenerResult;

	/// <summary>
	/// End of the result display processing リザルト表示処理の終了時処理
	/// </summary>
	public event Action m_listenerResultEnd;

	/// <summary>
	/// Raised when a long tap or slider start is pressed within the good window and carries that
	/// start judgement. The final judgement still comes later through m_listenerResult.
	/// </summary>
	public event resultListener m_listenerFirstResult;

	/// <summary>
	/// Set the evaluation cell data　評価ユニットのセルデータを設定する
	/// </summary>
	/// <param name="data">Target track data 目標地点のトラックデータ</param>
	/// <param name="startPos">Initial position 初期位置</param>
	public void SetData( TrackData data, Vector3 startPos ) {
		// A null or None-type input leaves the note's previous data and state untouched.
		if ( data == null ) { return; }
		if ( data.Type == TrackType.None ) { return; }

		_vecStartPos = startPos;

		// Clears any finger left from the previous use so that an old touch id cannot match this
		// note.
		_intFingerId = -1;
		
		if ( m_sprTrack != null ) {
			// Full alpha is restored here because the flick exit animation fades the sprite down.
			m_sprTrack.alpha = 1.0f;
			m_sprTrack.gameObject.SetActive( true );
			switch ( data.Type ) {
			case TrackType.Default:
			case TrackType.SyncDefault:
				// Item ball takes priority over voice, and only a note that is neither gets the
				// plain default or sync sprite.
				if ( data.ItemBall ) {
					m_sprTrack.spriteName = "track20";
				}
				else if( data.Voice ) {
					m_sprTrack.spriteName = "track10";
				}
				else {
					m_sprTrack.spriteName = ( ( data.Type == TrackType.Default) ? "track01" : "track02" );
				}
				break;

			case TrackType.LongTap:
			case TrackType.SyncLongTap:
				m_sprTrack.spriteName = ( ( data.Type == TrackType.LongTap ) ? "track01_01" : "track02_01" );
				if ( m_sprSubTrack != null ) {
					m_sprSubTrack.gameObject.SetActive( true );
					m_sprSubTrack.spriteName = ( ( data.Type == TrackType.LongTap ) ? "track01_01" : "track02_01" );
				}
				break;

			case TrackType.Slider:
				// The sprite name ends with the integer value of the direction, so each
				// DirectionType value needs its own sprite.
				m_sprTrack.spriteName = "track04_" + ( ( int )data.Direction );
				if ( m_sprSubTrack != null ) {
					m_sprSubTrack.gameObject.SetActive( true );
					m_sprSubTrack.spriteName = "track04_" + ( ( int )data.Direction );
				}
				break;

			case TrackType.Flick:
				m_sprTrack.spriteName = "track03_" + ( ( int )data.Direction );
				break;
			}
		}

		if ( _tranGameObject == null ) { _tranGameObject = m_sprTrack.transform; }
		// Scale starts at zero so the note grows from nothing as the move code scales it by its
		// progress.
		_tranGameObject.localScale = Vector3.zero;

		if ( _tranSubGameObject == null ) { _tranSubGameObject = m_sprSubTrack.transform; }
		_tranSubGameObject.localScale = Vector3.zero;

		if ( _tranLineGameObject == null ) { _tranLineGameObject = m_panelLine.transform; }
		// The slider line stays hidden until moveSlider first draws it.
		_tranLineGameObject.gameObject.SetActive( false );

		// Only sliders show the direction arrow; moveSlider later rotates and scales it.
		_tranArrowGameObject.gameObject.SetActive( data.Type == TrackType.Slider );

		// LongTapの時のみ、線の設定をLineManagerでしているので一番最初の時に設定する。以降は参照して自分で移動する。				
		if ( data.Type == TrackType.LongTap || data.Type ==  TrackType.SyncLongTap ) {
			if ( m_lineManger != null ) {
				// The long-tap line is registered once here; moveLongTap registers it again if it
				// is still missing later.
				m_lineManger.Set( data.Position, data.Id, ( data.Type == TrackType.SyncLongTap ) );
			}
		}

		_trackData.Copy( data );

		// Wait keeps the note hidden and idle until changeActive sees StartFrame reached.
		_enumState = State.Wait;

		// 同時に押すトラック用
		m_sprTrack.depth = 4 - data.Id;						// 4,3,2
		m_sprSubTrack.depth = 2 - data.Id;					// 2,1,0

		//!デバック用
		Transform lab = _tranGameObject.FindChild( "LblDebugId" );
		// Shows the Id on the label; startEffect blanks it when the note is judged.
		lab.GetComponent<LabelExtension>().text = _trackData.Id.ToString();
	}

	/// <summary>
	/// Reset the evaluation unit. 評価ユニットをリセットする
	/// </summary>
	public void Clear() {
		// Releases this note's long-tap line in LineManager before the sprites are turned off.
		if ( _trackData.Type == TrackType.LongTap || _trackData.Type ==  TrackType.SyncLongTap ) {
			if ( m_lineManger != null ) {
				m_lineManger.Reset( _trackData.Position, _trackData.Id );
			}
		}

		if ( m_sprTrack != null ) {
			m_sprTrack.gameObject.SetActive( false );
		}

		if ( m_sprSubTrack != null ) {
			m_sprSubTrack.gameObject.SetActive( false );
		}

		if ( m_panelLine != null ) {
			m_panelLine.gameObject.SetActive( false );
		}

		// With None, isUpdate fails, so OnMusicUpdate and every IsValid check ignore the note
		// until the next SetData.
		_enumState = State.None;
		_intFingerId = -1;

		_trackData.Clear();
	}

	/// <summary>
	/// Determine whether the evaluation unit status is valid if the touch input.
	/// Expanded to determine return within plus or minus 0.1 second valid.
	/// </summary>
	/// タッチ入力だった場合、評価ユニットの状態が有効かを判定する
	/// プラマイ0.1秒以内で有効と判定するように戻し拡張。
	/// <returns></returns>
	public bool IsValidTrackPress( float musicTime, int fingerId, int pos ) {
		if ( !isUpdate() ) { return ( false ); }

		// Only a moving, unpressed note can be pressed; Press and Result states reject new
		// presses.
		if ( _enumState != State.Start ) { return ( false ); }

		if ( !this.gameObject.activeSelf ) { return ( false ); }

		// The touch must land on the note's own lane.
		if ( _trackData.Position != pos ) { return ( false ); }

		// Rejects a touch id equal to the one already stored for this note.
		if ( _intFingerId == fingerId ) { return ( false ); }

		// This is only an early limit: with PressFrame 10.0 and FltGoodTime 0.2, presses are
		// accepted from 9.7 on. Lateness is handled by the move methods, which judge Bad and leave
		// Start once time reaches PressFrame plus the good window.
		if ( ( _trackData.PressFrame - GameManager.Instance.FltGoodTime - 0.1f ) > musicTime ) { return ( false ); }

		return ( true );
	}

	/// <summary>
	/// Evaluation unit touch input processing タッチ入力があった時の評価ユニット処理
	/// </summary>
	/// <param name="fingerId">Serial number touch 発生したタッチの通し番号</param>
	public void OnTrackPress( float musicTime, int fingerId, int pos ) {
		// Any earlier flick timing is discarded so that only this press's offset is used.
		_fltFlickPressTime = 0.0f;

		if ( _trackData.Type == TrackType.Default || _trackData.Type ==  TrackType.SyncDefault ) {
			// Default taps are judged on the spot. The extra 0.1 s early allowance lands in Bad:
			// with PressFrame 10.0 and a good window of 0.2, a press at 9.75 gives an offset of
			// 0.25, which is not below 0.2.
			float fltTime = Mathf.Abs( _trackData.PressFrame - musicTime );
			_tranGameObject.localPosition = _trackData.VecEndPos;

			_intFingerId = fingerId;

			fixEffect( getResultType( fltTime ), pos, true );
		} else if ( _trackData.Type == TrackType.LongTap || _trackData.Type ==  TrackType.SyncLongTap ) {
			float fltTime = Mathf.Abs( _trackData.PressFrame - musicTime );
			// Outside the good window the press is ignored. The note stays in Start, can be
			// pressed again, or times out as Bad.
			if ( fltTime <= GameManager.Instance.FltGoodTime ) {
				_enumState = State.Press;
				_intFingerId = fingerId;
				//　SE再生
				if ( SoundManager.Instance != null ) {
					TrackResultType type = getResultType( fltTime );
					// The sound depends only on the sync flag, not on the computed judgement.
					if( _trackData.Type == TrackType.SyncLongTap ) SoundManager.Instance.PlaySE_Ingame("default" ); else SoundManager.Instance.PlaySE_Ingame("excellent" );

					// The start judgement is only reported and the note stays in Press for its
					// release. Sound and this event both sit inside the SoundManager check, so
					// without that instance neither happens.
					m_listenerFirstResult( type, pos, true, this);
				}
			}
		} else if ( _trackData.Type == TrackType.Slider ) {
			float fltTime = Mathf.Abs( _trackData.PressFrame - musicTime );
			if ( fltTime <= GameManager.Instance.FltGoodTime ) {
				_enumState = State.Press;
				_intFingerId = fingerId;
				if ( SoundManager.Instance != null ) {
					TrackResultType type = getResultType( fltTime );
					SoundManager.Instance.PlaySE_Ingame( "excellent" );
					m_listenerFirstResult( type, pos, true, this);
				}
			}
		} else if ( _trackData.Type == TrackType.Flick ) {
			float fltTime = Mathf.Abs( _trackData.PressFrame - musicTime );
			if ( fltTime <= GameManager.Instance.FltGoodTime ) {
				_enumState = State.Press;
				_intFingerId = fingerId;
				// The press offset is kept because OnTrackFlick scores the flick by its press
				// timing, not by the time of the gesture.
				_fltFlickPressTime = fltTime;
			}
		}
	}

	/// <summary>
	/// Is the state of the valid evaluation unit, if the release of the touch input. 
	/// タッチ入力のリリースだった場合、評価ユニットの状態が有効かを判定する
	/// </summary>
	/// <returns></returns>
	public bool IsValidTrackRelease( int fingerId, int pos ) {
		if ( !isUpdate() ) { return ( false ); }

		if ( _enumState != State.Press ) { return ( false ); }

		if ( !this.gameObject.activeSelf ) { return ( false ); }

		if ( _intFingerId != fingerId ) { return ( false ); }

		return ( true );
	}

	/// <summary>
	/// 評価ユニットのタッチリリース入力処理
	/// </summary>
	/// <param name="fingerId"></param>
	public void OnTrackRelease( float musicTime, int fingerId, int pos ) {
		// Public entry, so the release guards are checked again here.
		if ( !IsValidTrackRelease( fingerId, pos ) ) { return; }

		_fltFlickPressTime = 0.0f;

		if ( _trackData.Type == TrackType.Default || _trackData.Type ==  TrackType.SyncDefault ) {
			// Default Tapではここに来ない想定
		} else if ( _trackData.Type == TrackType.LongTap || _trackData.Type ==  TrackType.SyncLongTap ) {
			// A release with pos -1, off every lane, snaps both ends into place and judges Bad at
			// the note's own lane with no effect.
			if ( pos == -1 ) {
				// ロングタップの場合、リリースで入力方向に関係なく失敗
				_tranGameObject.localPosition = _trackData.VecEndPos;			
				_tranSubGameObject.localPosition = _trackData.VecSubEndPos;
				fixEffect( TrackResultType.Bad, _trackData.Position  );
			} else {
				// Otherwise the judgement is the offset from FixFrame, so letting go well before
				// the end falls into Bad through getResultType.
				float fltTime = Mathf.Abs( _trackData.FixFrame - musicTime );
				fixEffect( getResultType( fltTime ), pos, true );
			}
		} else if ( _trackData.Type == TrackType.Slider ) {
			// リリースした位置を判定
			_tranGameObject.localPosition = _trackData.VecEndPos;
			_tranSubGameObject.localPosition = _trackData.VecSubEndPos;

			// The target lane is the neighbour in the slide direction: Left targets Position - 1
			// and any other direction Position + 1. For example, Position 2 sliding Right must be
			// released on lane 3. A release on lane 1 or off-lane is reported as Bad at lane 3.
			int check = _trackData.Position + 1;
			if ( _trackData.Direction == DirectionType.Left ) { check = _trackData.Position - 1; }
			if ( pos == -1 || pos != check ) {
				fixEffect( TrackResultType.Bad, check  );
			} else {
				float fltTime = Mathf.Abs( _trackData.FixFrame - musicTime );
				fixEffect( getResultType( fltTime ), pos, true );
			}
		} else if ( _trackData.Type == TrackType.Flick ) {
			// Touch後のリリースでは何もしない
		}
	}

	/// <summary>
	/// Is the state of the valid evaluation unit, if the flick input. 
	/// フリック入力だった場合、評価ユニットの状態が有効かを判定する
	/// </summary>
	/// <returns></returns>
	public bool IsValidTrackFlick( int fingerId, int pos ) {
		if ( !isUpdate() ) { return ( false ); }

		if ( _enumState != State.Press ) { return ( false ); }

		if ( !this.gameObject.activeSelf ) { return ( false ); }

		if ( _intFingerId != fingerId ) { return ( false ); }

		return ( true );
	}

	/// <summary>
	/// 評価ユニットのフリック入力処理
	/// </summary>
	/// <param name="fingerId"></param>
	/// <param name="type"></param>
	public void OnTrackFlick( float musicTime, int fingerId, int pos, DirectionType type ) {
		// Re-checks the Press state and finger, so a flick without a valid earlier press does
		// nothing.
		if ( !IsValidTrackFlick( fingerId, pos ) ) { return; }

		if ( _trackData.Type == TrackType.Flick ) {
			// 方向が同じならOK
			if ( type == _trackData.Direction ) {
				// The right direction scores the offset stored at press time; any other direction
				// is Bad.
				fixEffect( getResultType( _fltFlickPressTime ) , _trackData.Position, true );
			} else {
				fixEffect( TrackResultType.Bad, _trackData.Position  );
			}
			_fltFlickPressTime = 0.0f;
		}
	}

	/// <summary>
	/// 曲の再生時間に合わせた更新処理
	/// </summary>
	/// <param name="musicTime"></param>
	public void OnMusicUpdate( float musicTime ) {
		if ( !isUpdate() ) { return; }

		// Runs before moving so that a note reaching StartFrame on this frame is shown and moved
		// at once.
		changeActive( musicTime );

		switch ( _trackData.Type ) {
		case TrackType.Default:
		case TrackType.SyncDefault:
			moveDefault( musicTime );
			break;

		case TrackType.LongTap:
		case TrackType.SyncLongTap:
			moveLongTap( musicTime );
			break;

		case TrackType.Slider:
			moveSlider( musicTime );
			break;

		case TrackType.Flick:
			moveFlick( musicTime );
			break;
		}
	}

	/// <summary>
	/// Determine whether the update was.
	/// アップデートをしてよいか判断する
	/// </summary>
	/// <returns></returns>
	private bool isUpdate() {
		if ( _trackData == null ) { return ( false ); }

		if ( _trackData.Type == TrackType.None ) { return ( false ); }

		if ( _enumState == State.None ) { return ( false ); }

		return ( true );
	}

	/// <summary>
	/// アクティブ状態の変更
	/// </summary>
	/// <param name="time"></param>
	private void changeActive( float musicTime ) {
		// 時間が開始時間に達したら、開始状態にする
		if ( _enumState == State.Wait && 
			 _trackData.StartFrame <= musicTime ) {
			_enumState = State.Start;
		}

		// Result keeps the object active while the effect plays. After Clear the state is None and
		// isUpdate stops this from running, so the object stays active with its sprites hidden
		// until SetData arms it again.
		if ( _enumState <= State.Wait ) {
			if ( gameObject.activeSelf ) { gameObject.SetActive( false ); }
		} else {
			if ( !gameObject.activeSelf ) { gameObject.SetActive( true ); }
		}
	}

	/// <summary>
	/// 移動共通処理（デフォルトタップ用）
	/// </summary>
	/// <param name="time"></param>
	private void moveDefault( float time ) {
		if ( _enumState != State.Start ) { return; }

		float time2 = 1.0f;
		// 開始位置から終了位置に移動するまで考えれば、時間比×移動距離
		if ( _trackData.PressFrame >=  time ) {
			// time2 is the time since StartFrame scaled by MoveRate. The head moves time2 ×
			// MoveLength along VecNormalized and scales by time2, so at time2 = 0.5 it sits half
			// way along at half size.
			time2 = ( time - _trackData.StartFrame ) * _trackData.MoveRate;
			_tranGameObject.localPosition = _vecStartPos + ( _trackData.VecNormalized * ( time2 * _trackData.MoveLength ) );
			// Lanes at or beyond INPUT_POSITION_MAX use EYE_CONTACT_MODE_SCALE instead of unit
			// scale.
			_tranGameObject.localScale = ( _trackData.Position < GameParam.INPUT_POSITION_MAX ) ? Vector3.one * time2 : GameParam.EYE_CONTACT_MODE_SCALE * time2;
		} else {
			// After PressFrame the head snaps to its end once; the comparison stops the position
			// and scale being rewritten every frame.
			if ( _tranGameObject.localPosition != _trackData.VecEndPos ) {
				_tranGameObject.localPosition = _trackData.VecEndPos;
				_tranGameObject.localScale = ( _trackData.Position < GameParam.INPUT_POSITION_MAX ) ? Vector3.one : GameParam.EYE_CONTACT_MODE_SCALE;
			}
		}

		// Auto-play scores Excellent as soon as PressFrame is reached, so the miss check below is
		// skipped.
		if ( GameManager.Instance.BlnDebugAutoPlay && time >= _trackData.PressFrame ) {
			fixEffect( TrackResultType.Excellent, _trackData.Position, true );
			return;
		}
		// No press by PressFrame plus the good window is a miss. Option 1 makes fixEffect suppress
		// the effect and is passed on to the listeners.
		if ( time >= _trackData.PressFrame + GameManager.Instance.FltGoodTime ) {
			fixEffect( TrackResultType.Bad, _trackData.Position, false, 1 );
		}
	}

	/// <summary>
	/// 移動共通処理（ロングタップ用）
	/// </summary>
	/// <param name="time"></param>
	private void moveLongTap( float time ) {
		if ( _enumState != State.Start &&
			 _enumState != State.Press ) { return; }

		// タイミングが遅れて線が設定されていない場合の対策
		if ( m_lineManger != null ) {
			// Covers a long tap whose line was not registered yet when this update runs.
			if( m_lineManger.IsSet( _trackData.Position, _trackData.Id ) == false ){
				m_lineManger.Set( _trackData.Position, _trackData.Id, ( _trackData.Type == TrackType.SyncLongTap ) );
			}
		}

		float time2 = 1.0f, time3 = 1.0f;

		// 開始地点の移動
		if ( _trackData.PressFrame >=  time ) {
			time2 = ( time - _trackData.StartFrame ) * _trackData.MoveRate;
			_tranGameObject.localPosition = _vecStartPos + ( _trackData.VecNormalized * ( time2 * _trackData.MoveLength ) );
			_tranGameObject.localScale = Vector3.one * time2;
		} else {
			if ( _tranGameObject.localPosition != _trackData.VecEndPos ) {
				_tranGameObject.localPosition = _trackData.VecEndPos;
				_tranGameObject.localScale = Vector3.one;
			}
		}

		// 終了地点の移動
		if ( _trackData.FixFrame >=  time ) {
			// The tail follows its own rate, length and direction but is still timed from
			// StartFrame and starts at the same origin, so it reaches its end at FixFrame.
			time3 = ( time - _trackData.StartFrame ) * _trackData.SubMoveRate;
			_tranSubGameObject.localPosition = _vecStartPos + ( _trackData.VecSubNormalized * ( time3 * _trackData.SubMoveLength ) );
			_tranSubGameObject.localScale = Vector3.one * time3;
		} else {
			if ( _tranSubGameObject.localPosition != _trackData.VecSubEndPos ) {
				_tranSubGameObject.localPosition = _trackData.VecSubEndPos;
				_tranSubGameObject.localScale = Vector3.one;
			}
		}

		// 線の移動
		// 線を切る描写のためのトリック。みかけ上は切れて見えるが、座標的な線は切れない。
		if ( m_lineManger != null ) {
			// Head progress time2 and tail progress time3 let LineManager place the line between
			// the two moving ends.
			m_lineManger.UpdatePos( _trackData.Position, _trackData.Id, time2, time3 );
		}

		if ( _enumState == State.Start ) {
			if ( GameManager.Instance.BlnDebugAutoPlay && time >= _trackData.PressFrame ) {
				// Auto-play enters Press with the track Id as its finger; the release is then
				// judged at FixFrame below.
				_enumState = State.Press;
				_intFingerId = _trackData.Id;
				if( SoundManager.Instance != null )SoundManager.Instance.PlaySE_Ingame( "excellent" );
				return;
			}
			if ( time >= _trackData.PressFrame + GameManager.Instance.FltGoodTime ) {
				fixEffect( TrackResultType.Bad, _trackData.Position, false, 1 );
			}
		} else if ( _enumState == State.Press ) {
			if ( GameManager.Instance.BlnDebugAutoPlay && time >= _trackData.FixFrame ) {
				fixEffect( TrackResultType.Excellent, _trackData.Position, true );
				return;
			}
			// The hold end uses a strict ">" while the start miss uses ">=", so a note still held
			// at exactly FixFrame plus the good window is not yet failed.
			if ( time > _trackData.FixFrame + GameManager.Instance.FltGoodTime ) {
				// ロングノーツが時間切れの場合、失敗
				fixEffect( TrackResultType.Bad, _trackData.Position, false, 1 );
			}
		}
	}

	/// <summary>
	/// 移動共通処理（スライダー用）
	/// </summary>
	/// <param name="time"></param>
	private void moveSlider( float time ) {
		if ( _enumState != State.Start &&
			 _enumState != State.Press ) { return; }

		float time2 = 1.0f, time3 = 1.0f;

		// 開始地点の移動
		if ( _trackData.PressFrame >=  time ) {
			time2 = ( time - _trackData.StartFrame ) * _trackData.MoveRate;
			_tranGameObject.localPosition = _vecStartPos + ( _trackData.VecNormalized * ( time2 * _trackData.MoveLength ) );
			_tranGameObject.localScale = Vector3.one * time2;
		} else {
			if ( _tranGameObject.localPosition != _trackData.VecEndPos ) {
				_tranGameObject.localPosition = _trackData.VecEndPos;
				_tranGameObject.localScale = Vector3.one;
			}
		}

		// 終了地点の移動
		if ( _trackData.FixFrame >=  time ) {
			time3 = ( time - _trackData.StartFrame ) * _trackData.SubMoveRate;
			_tranSubGameObject.localPosition = _vecStartPos + ( _trackData.VecSubNormalized * ( time3 * _trackData.SubMoveLength ) );
			_tranSubGameObject.localScale = Vector3.one * time3;
		} else {
			if ( _tranSubGameObject.localPosition != _trackData.VecSubEndPos ) {
				_tranSubGameObject.localPosition = _trackData.VecSubEndPos;
				_tranSubGameObject.localScale = Vector3.one;
			}
		}

		// 線の距離は現在走査位置で求める
		Vector3 vecLineLen = _tranSubGameObject.localPosition - _tranGameObject.localPosition;
		if ( !_tranLineGameObject.gameObject.activeSelf ) { _tranLineGameObject.gameObject.SetActive( true ); }

		// 線の表示
		// 制御メモ：約90度の角度を最初からさわるとぱつんぱつんとなる。
		//           それが起こらないようにm_panelLine.clipSoftnessでなめらかにしている。
		//           みかけ上の操作
		// 線の角度はスライダーの始点終点から出す。m_panelLine.clipSoftnessとbaseClipRegionの調整はstartendの距離から計算する
		double d = Mathf.Atan2(
							_tranSubGameObject.localPosition.y - _tranGameObject.localPosition.y,
							_tranSubGameObject.localPosition.x - _tranGameObject.localPosition.x
						);
		// The angle is the direction from head to tail: a tail directly right of the head gives 0
		// degrees, and one directly above gives 90.
		d *= Mathf.Rad2Deg;
		_tranLineGameObject.eulerAngles = new Vector3( 0f, 0f, ( float )( d ) );
		// Width is the head-to-tail distance truncated to whole units. Height is 150 × time3, so
		// the line thickens as the tail advances.
		m_sprLine.width = ( int )vecLineLen.magnitude;	
		m_sprLine.height = ( int )( 150f * time3 );
		
		// 向きも調整
		_tranArrowGameObject.eulerAngles = new Vector3( 0f, 0f, ( float )( d ) );
		_tranArrowGameObject.localScale = Vector3.one * time3;
		
		// 表示をマージしてやっと線に見える！
		Vector3 m_vecLinePoint = _tranGameObject.localPosition + ( vecLineLen / 2.0f );
		// Placed at the head-tail midpoint and rotated by the same angle, the line at that width
		// spans both ends.
		_tranLineGameObject.localPosition = m_vecLinePoint;

		// 中で線の大きさを切り替える（マージした線でカクカクしないように、辻褄合わせでスムーズに見せる
		m_panelLine.clipSoftness = new Vector2( 50f * time3, 0f );
		m_panelLine.baseClipRegion = new Vector4( 0f, 0f, ( float )m_sprLine.width, ( float )m_sprLine.height );

		if ( _enumState == State.Start) {
			if ( GameManager.Instance.BlnDebugAutoPlay && time >= _trackData.PressFrame ) {
				_enumState = State.Press;
				_intFingerId = _trackData.Id;
				if ( SoundManager.Instance != null ) SoundManager.Instance.PlaySE_Ingame( "excellent" );
				return;
			}
			if ( time >= _trackData.PressFrame + GameManager.Instance.FltGoodTime ) {
				fixEffect( TrackResultType.Bad, _trackData.Position, false, 1 );	// 開始時間
			}
		} else if ( _enumState == State.Press ) {
			if ( GameManager.Instance.BlnDebugAutoPlay && time >= _trackData.FixFrame ) {
				// The auto-play end result is reported at the target lane, as a real release would
				// be.
				int check = _trackData.Position + 1;
				if ( _trackData.Direction == DirectionType.Left ) { check = _trackData.Position - 1; }
				fixEffect( TrackResultType.Excellent, check, true );
				return;
			}
			if ( time > _trackData.FixFrame + GameManager.Instance.FltGoodTime ) {
				int check = _trackData.Position + 1;
				if ( _trackData.Direction == DirectionType.Left ) { check = _trackData.Position - 1; }
				// A slider held past the end window fails at its target lane, not its start lane.
				fixEffect( TrackResultType.Bad, check, false, 1 );	// 終了時間
			}
		}
	}

	/// <summary>
	/// 移動共通処理（フリック用）
	/// </summary>
	/// <param name="time"></param>
	private void moveFlick( float time ) {
		if ( _enumState != State.Start &&
			 _enumState != State.Press ) { return; }

		float time2 = 1.0f;
		
		// 開始地点の移動
		if ( _trackData.PressFrame >=  time ) {
			time2 = ( time - _trackData.StartFrame ) * _trackData.MoveRate;
			_tranGameObject.localPosition = _vecStartPos + ( _trackData.VecNormalized * ( time2 * _trackData.MoveLength ) );
			_tranGameObject.localScale = ( _trackData.Position < GameParam.INPUT_POSITION_MAX ) ? Vector3.one * time2 : GameParam.EYE_CONTACT_MODE_SCALE * time2;
		} else {
			if ( _tranGameObject.localPosition != _trackData.VecEndPos ) {
				_tranGameObject.localPosition = _trackData.VecEndPos;
				_tranGameObject.localScale = ( _trackData.Position < GameParam.INPUT_POSITION_MAX ) ? Vector3.one : GameParam.EYE_CONTACT_MODE_SCALE;
			}
		}

		if ( _enumState == State.Start ) {
			// Auto-play only marks the flick pressed here; the Press branch scores it at FixFrame.
			if ( GameManager.Instance.BlnDebugAutoPlay && time >= _trackData.PressFrame ) {
				_enumState = State.Press;
				_intFingerId = _trackData.Id;
				return;
			}
			if ( time >= _trackData.PressFrame + GameManager.Instance.FltGoodTime ) {
				fixEffect( TrackResultType.Bad, _trackData.Position, false, 1 );
			}
		} else if ( _enumState == State.Press ) {
			if ( GameManager.Instance.BlnDebugAutoPlay && time >= _trackData.FixFrame ) {
				fixEffect( TrackResultType.Excellent, _trackData.Position, true );
				return;
			}
			// A flick pressed but not flicked fails once FixFrame plus the good window has passed.
			if ( time > _trackData.FixFrame + GameManager.Instance.FltGoodTime ) {
				fixEffect( TrackResultType.Bad, _trackData.Position, false, 1 );
			}
		}
	}

	/// <summary>
	/// 時間から判定を取得する
	/// </summary>
	/// <returns></returns>
	private TrackResultType getResultType( float time ) {
		// Every threshold is strict. If the windows were 0.05, 0.1 and 0.2, an offset of 0.07
		// would be Great, and exactly 0.2 would be Bad.
		if ( time < GameManager.Instance.FltExcellentTime ) {
			return ( TrackResultType.Excellent );
		} else if ( time < GameManager.Instance.FltGreatTime ) {
			return ( TrackResultType.Great );
		} else if ( time < GameManager.Instance.FltGoodTime ) {
			return ( TrackResultType.Good );
		}

		return ( TrackResultType.Bad );
	}

	/// <summary>
	/// 判定時の確定アクション
	/// </summary>
	private void fixEffect( TrackResultType type, int pos, bool effect = false, int option = 0 ) {
		// The first judgement wins; a later release or timeout for the same note is ignored.
		if ( _enumState == State.Result ) { return; }

		// Misses from the move methods pass option 1, so they never show the hit effect, whatever
		// effect they request.
		if ( option == 1 ) { effect = false; }	//option指定時はエフェクトを出さない
		_enumState = State.Result;			// 結果確定にする

		// Restores full scale in case the note is judged while still growing.
		_tranGameObject.localScale = ( _trackData.Position < GameParam.INPUT_POSITION_MAX ) ? Vector3.one : GameParam.EYE_CONTACT_MODE_SCALE;

		StartCoroutine( startEffect( type, pos, effect, option ) );
	}

	/// <summary>
	/// 判定時エフェクト処理
	/// </summary>
	private IEnumerator startEffect( TrackResultType type, int pos, bool effect, int option = 0 ) {
		//タイミング用のデバック表記を消す
		Transform lab = _tranGameObject.FindChild( "LblDebugId" );
		// Clears the Id text written by SetData.
		lab.GetComponent<LabelExtension>().text = string.Empty;

		if ( m_sprTrack != null ) {
			m_sprTrack.gameObject.SetActive( false );
		}

		if ( m_sprSubTrack != null ) {
			m_sprSubTrack.gameObject.SetActive( false );
		}

		if ( m_panelLine != null ) {
			m_panelLine.gameObject.SetActive( false );
		}

		if ( _trackData.Type == TrackType.LongTap || _trackData.Type ==  TrackType.SyncLongTap ) {
			if ( m_lineManger != null ) {
				// 線をリセット
				m_lineManger.Reset( _trackData.Position, _trackData.Id );
			}
		}

		// 結果通知
		if ( m_listenerResult != null ) {
			// Listeners receive the lane where the result is shown, which can differ from the
			// note's own lane for sliders.
			m_listenerResult( type, pos, effect, this, option );
		}

		// 結果表示後の移動処理(Flickの判定用)
		bool resultMove = false;

		// Flickは移動しながらフェードアウト
		if ( _trackData.Type == TrackType.Flick ) {
			// Only a successful flick plays the exit slide; a Bad flick falls through to the plain
			// wait.
			if ( type != TrackResultType.Bad ) {
				resultMove = true;
			}

			if ( resultMove ) {
				_tranGameObject.localPosition = _trackData.VecEndPos;

				// The frame count is TARGET_FRAME_RATE × 0.3 truncated; a rate of 60 would give 18
				// frames.
				int max = ( int )( GameParam.TARGET_FRAME_RATE * 0.3f );	// 0.3秒で消す
				int count = 0;

				Vector3 moveVec = Vector3.zero;
				switch ( _trackData.Direction ) {
				// Each frame moves 20 units in the flick direction; a direction not listed leaves
				// the vector at zero.
				case DirectionType.Right:	moveVec.x = 20f;		break;
				case DirectionType.Left:	moveVec.x = -20f;		break;
				case DirectionType.Up:		moveVec.y = 20f;		break;
				case DirectionType.Down:	moveVec.y = -20f;		break;
				}

				if ( m_sprTrack != null ) {
					m_sprTrack.gameObject.SetActive( true );
				}
				// The alpha step is 1/max, so after max frames the sprite has faded to roughly
				// zero.
				float flt = 1.0f / ( float )max;

				while ( max > count ) {
					count++;
					_tranGameObject.localPosition += moveVec;
					m_sprTrack.alpha -= flt;
					// One step per rendered frame, so the real duration depends on the actual
					// frame rate.
					yield return null;
				}

				// Position and alpha are restored so the object can be reused.
				_tranGameObject.localPosition = _trackData.VecEndPos;
				if ( m_sprTrack != null ) {
					m_sprTrack.alpha = 1.0f;
					m_sprTrack.gameObject.SetActive( false );
				}
			}
		}

		if ( !resultMove ) {
			// Results without the flick exit stay on screen for half a second before the note is
			// cleared.
			yield return new WaitForSeconds( 0.5f );
		}

		// Clear runs before the end event, so listeners see the note already reset to None.
		Clear();

		if ( m_listenerResultEnd != null ) {
			m_listenerResultEnd();
		}
	}
}
