/*
 * Builds one small model for each character entry, placed at fixed stage positions under a shared
 * root object, plus one large model for a single character, and switches between the two sets.
 * Create sorts the character list by position and moves the requested cid into the centre slot. It
 * then spawns the models and picks the large model's character by a weighted random draw. Later
 * calls route to the small models when BlnSDMode is true and to the large model otherwise.
 * BlnFailed, set by Create or by load callbacks, makes the rollover and IsPlayingAnim calls do
 * nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 楽曲のモデルを制御
/// </summary>
public class ModelLoader : IDisposable
{
	// キャラクターの最大数
	private const int CHARACTOR_MAX = 6;

	// 等身モデル
	private SingleModelComponent _largeModel;

	// ルート用ゲームオブジェクト
	private GameObject _gobjRoot;

	// モデルのポジション
	private readonly Vector3[][] _vecPos = new Vector3[][]{
		new Vector3[]{
			new Vector3( -0.76f, 0.1062732f, 0.0f ),	// センター用
			new Vector3( -4.44f, 0.04757476f, -1.69f ),	// 左前
			new Vector3( 2.73f, 0.04757476f, -1.82f ),	// 右前
			new Vector3( 0.94f, 0.04757476f, -1.05f ),	// 中央
			new Vector3( 4.64f, 0.04757476f, -2.93f ),	// 右後ろ
			new Vector3( -2.49f, 0.04757476f, -0.88f )	// 左後ろ
		},
		new Vector3[]{
			new Vector3( 0.0f, 0.1062732f, 0.0f ),		// センター用
			new Vector3( -2.85f, 0.04757476f, -0.25f ),	// 左前
			new Vector3( 2.75f, 0.04757476f, -0.27f ),	// 右前
			new Vector3( 4.05f, 0.04757476f, -3.8f ),	// 右後ろ
			new Vector3( 1.15f, 0.04757476f, -3.85f ),	// 中央
			new Vector3( -1.42f, 0.04757476f, -3.83f )	// 左後ろ
		},
		new Vector3[]{
			new Vector3( -1.0f, 0.1062732f, 0.0f ),		// センター用
			new Vector3( -4.0f, 0.04757476f, -2.0f ),	// 左前
			new Vector3( 2.5f, 0.04757476f, -1.0f ),	// 右前
			new Vector3( 1.0f, 0.04757476f, 0.0f ),		// 中央
			new Vector3( 4.0f, 0.04757476f, -2.0f ),	// 右後ろ
			new Vector3( -2.5f, 0.04757476f, -1.0f )	// 左後ろ
		},
	};

#region プロパティ

	/// <summary>
	/// SD表示モードかどうか
	/// </summary>
	public bool BlnSDMode { get; set; }

	/// <summary>
	/// 読込エラーの有無
	/// </summary>
	private bool BlnFailed { get; set; }

#endregion プロパティ

	// モデルリスト
	private List<ModelComponent> _lstModelObj = new List<ModelComponent>();

	// モーションパターン
	private int _intMotionPattern = 1;

	// 等身モデルのキャラクター番号
	private int _intLargeCharaIndex = 1;

#region public

	/// <summary>
	/// モデルのロード
	/// </summary>
	/// <param name="data"></param>
	/// <param name="charactorId"></param>
	/// <param name="modeling"></param>
	public void Create( MusicData data, int charactorId, bool modeling )
	{
		// BlnFailed is cleared before the root check, so a second Create on the same instance ends
		// with BlnFailed set to true.
		BlnSDMode = true;
		BlnFailed = false;
		if ( data == null ) {
				DebugLog.Error( "MusicDataがありませんでした" );
			BlnFailed = true;
			return;
		}
			// The root exists only after an earlier Create, so each instance builds its models
			// once; later calls return without building anything.
			if (_gobjRoot == null)
			{
				_gobjRoot = new GameObject("ModelRoot");
			}
			else
			{
				BlnFailed = true;
				return;
			}

			// This selects the row of _vecPos used below, and _vecPos has three rows, so any value
			// outside 0 to 2 throws IndexOutOfRangeException when a small model is placed.
			_intMotionPattern = data.motion_pattern;

		// モデル状態初期化
		int motion_index = 1;

		// キャラクターID
		if (charactorId == 0) {
			// A cid of 0 is treated as character 1.
			charactorId = 1;
		}
		_intLargeCharaIndex = charactorId;

		#region キラキラアニメ用処理

		// This is the supported character, or 1 when there is no support data; it earns extra
		// weight in the large-model draw.
		int selCid = ( DataManager.GetUserMusicStatusData().Support != null ) ? DataManager.GetUserMusicStatusData().Support.SelectCid : 1;

		#endregion

		// 等身モデル確率用確率変数
		int maxProb = 45;

		if ( 0 < data.charactor.Length )
		{
			// 先にソートしておく
			Array.Sort( data.charactor, (r, l) => {
				// Subtracting the positions sorts ascending, so index 0 holds the lowest position.
				return r.position - l.position;
			} );

			// After sorting, entry 0 must be position 1, the centre slot that every later step
			// treats as the requested character.
			if ( data.charactor[0].position != 1 )
			{
				// 先頭がセンター位置(Json)
				DebugLog.Error( "Jsonファイル設定のキャラクター位置情報に「1」が有りませんでした。" );
				BlnFailed = true;
				return;
			}

			// 最初のカード画像もセットしてしまう前にcidの処理
			int idx = Array.FindIndex( data.charactor, ( p ) => p.cid == charactorId );
			if ( idx != -1 )
			{
				if ( idx != 0 ) // センター以外のポジションからcidが見つかった
				{
					DebugLog.Default( "「" + data.charactor[0].cid + "」" + "と" + "「" + charactorId + "」" + "を入れ替え" );

					// The cids are swapped between the two slots. With cids [3,5,7] and 7
					// requested, the list becomes [7,5,3].
					data.charactor[idx].cid = data.charactor[0].cid;	// とりあえずのcidを探索中の場所に置いておく
					data.charactor[0].cid = charactorId;

				}
			} else // 設定したcid他0～nの中から0をnに入れ替える
			{
				// The requested cid replaces the centre cid, so the former centre character no
				// longer appears in the list.
				DebugLog.Default( "Jsonファイル設定のキャラクターリストに押しメンが入っていない為、強制的に「1」位置へ。本来入っていたcidは「" + data.charactor[0].cid + "」" );
				data.charactor[0].cid = charactorId;
			}


			// charname
			for ( int i = 0 ; i < data.charactor.Length ; ++i )
			{
				// キャラクター情報
				MusicCharactor data_ch = data.charactor[i];

				// モデル作成
				if ( modeling )
				{
					// GetFocusPos finds this model again by the "Model_" plus cid name.
					GameObject gobj = new GameObject("Model_" + data_ch.cid.ToString());
					gobj.transform.parent = _gobjRoot.transform;

					ModelComponent model = gobj.AddComponent<ModelComponent>();
					if (model != null)
					{
						model.CreateModel(data_ch.cid, data_ch.motion_index,	// 初期表示モーション
						()=>
						{
									// This runs once loading finishes, and the model is shown even
									// if its load failed.
									if (model.BlnFailed)
									{
										BlnFailed = true;
										DebugLog.Error("ERROR");
									}
									model.SetVisible(true);
								});
						_lstModelObj.Add(model);
					}

					// Position is 1-based and indexes a row of six slots, so a position above 6
					// throws.
					gobj.transform.localPosition = _vecPos[_intMotionPattern][data_ch.position-1];
				}

				// 先頭はセンター位置
				if ( 0 != i )
				{
					// The weight total is 45 for the centre, plus 10 for each other entry, plus 5
					// for each entry whose cid equals selCid.
					maxProb += 10;		// 全体の確率を増やす
				}

				#region キラキラアニメ用処理

				if ( selCid == data_ch.cid )
				{
					maxProb += 5; // 選択中のアイドル補正
				}

				#endregion
			}	// for

			// モーションのインデックス
			motion_index = data.charactor[0].motion_index;

			// 等身モデル
			int probability = UnityEngine.Random.Range(0, maxProb);

			DebugLog.Default( "val=" + probability + " max=" + maxProb );

			// Each band must match a weight added above so the bands together cover [0,maxProb).
			// With centre A, then B, then C as the supported character, maxProb is 70: 0–44 picks
			// A, 45–54 picks B and 55–69 picks C.
			int selVal = ( selCid == charactorId ) ? 50 : 45;
			if ( probability < selVal )
			{
				_intLargeCharaIndex = charactorId;
				DebugLog.Default( "等身モデルは押しメン cid=" + charactorId );
			}
			else
			{
				for ( int i = 1 ; i < data.charactor.Length ; ++i ) // 等身モデル  0番目の確率は計算済み
				{
					selVal += ( selCid == data.charactor[i].cid ) ? 15 : 10;  // サポートしているアイドルのボーナスを加味
					if ( probability < selVal )
					{
						_intLargeCharaIndex = data.charactor[i].cid;
						DebugLog.Default( "等身モデルは cid=" + data.charactor[i].cid + " selVal=" + selVal );
						break;
					}
				}
			}
		}

		// モデル作成
		{
			// The large model is always created, even when modeling is false or the list is empty.
			// In the empty case it uses charactorId with motion index 1.
			GameObject gobj = new GameObject("LargeModel");
			gobj.transform.parent = _gobjRoot.transform;

			_largeModel = gobj.AddComponent<SingleModelComponent>();
			if (_largeModel != null)
			{
				_largeModel.CreateModel(_intLargeCharaIndex, motion_index,	// 初期表示モーション
				()=>
				{
							// Unlike the small models, this callback records the failure but
							// leaves visibility to SetVisible.
							if (_largeModel.BlnFailed)
							{
								BlnFailed = true;
								DebugLog.Error("ERROR");
							}
						}, false, true);
			}
		}

	}

	// 破棄処理
	public void Dispose() // dispose
	{
		// モデル破棄
		foreach (ModelComponent model in _lstModelObj)
		{
			// Destroy takes effect at the end of the frame, so these objects still exist for the
			// rest of this frame.
			if ( model != null && model.gameObject != null )
				UnityEngine.Object.Destroy( model.gameObject );
		}

		if (_largeModel != null && _largeModel.gameObject != null)
		{
			UnityEngine.Object.Destroy(_largeModel.gameObject);
		}

		// 親を最後に破棄
		if ( _gobjRoot != null )
		{
			// The root is destroyed last, after its children have been queued for destruction.
			UnityEngine.Object.Destroy( _gobjRoot );
		}
	}

	/// <summary>
	/// モーション再生
	/// </summary>
	/// <param name="frame"></param>
	public void PlayAnim(float frame=0)
	{
		// Everything is stopped first so that only the active set plays afterwards.
		StopAnim();

		if (BlnSDMode)
		{
			foreach (ModelComponent model in _lstModelObj)
			{
				// Small models that are still loading are skipped and do not start later on their
				// own.
				if (model != null && model.BlnConstructed)
				{
					model.PlayAnim(frame);
				}
			}
		}
		else
		{
			if (_largeModel != null)
			{
				_largeModel.PlayAnim(frame);
			}
		}
	}

	/// <summary>
	/// モーションの停止
	/// </summary>
	public void StopAnim()
	{
		foreach (ModelComponent model in _lstModelObj)
		{
			if (model != null && model.BlnConstructed)
			{
				model.StopAnim();
			}
		}
		if (_largeModel != null)
		{
			_largeModel.StopAnim();
		}
	}

	/// <summary>
	/// 終了モーション 再生再開
	/// WinnerからLoserに移行するとき専用。
	/// </summary>
	public void RePlayRollover()
	{
		// Replay applies only to the large model, and only when it loaded without failure.
		if ( BlnFailed || BlnSDMode || _largeModel == null )
		{
			return;
		}

		_largeModel.RePlayRollover();
	}

	/// <summary>
	/// rolloveアニメ再生
	/// </summary>
	/// <param name="callback">終了後のコールバック関数</param>
	public void PlayRollover(Action callback)
	{
		if ( BlnFailed || BlnSDMode || _largeModel == null )
		{
			// The callback runs at once when no large model can play, so the caller's sequence
			// still continues.
			if (callback != null)
			{
				callback();
			}
			return;
		}

		_largeModel.PlayRollover(callback, 0.1f);
	}

	/// <summary>
	/// モデルの表示/非表示
	/// </summary>
	/// <param name="visible"></param>
	/// <param name="frame"></param>
	public void SetVisible( bool visible, float frame = 0 )
	{
		foreach (ModelComponent model in _lstModelObj)
		{
			if ( model != null )
			{
				// Small models are shown only in SD mode and the large one only outside it, so
				// both sets are never visible together.
				model.SetVisible(BlnSDMode && visible);
			}
		}
		if (_largeModel != null)
		{
			_largeModel.SetVisible(!BlnSDMode && visible);
		}

		// Visibility also drives playback: the shown set plays from frame and everything stops
		// when hidden.
		if ( visible )
		{
			PlayAnim(frame);
		}
		else
		{
			StopAnim();
		}
	}

	/// <summary>
	/// 読込エラーの有無
	/// </summary>
	/// <returns></returns>
	public bool IsFailed()
	{
		if ( BlnFailed )
		{
			return true;
		}
		// A missing large model or a null list entry counts as a failure.
		if ( _largeModel == null )
		{
			return true;
		}
		if ( _largeModel.BlnFailed )
		{
			return true;
		}
		foreach (ModelComponent model in _lstModelObj)
		{
			if (model == null)
			{
				return true;
			}
			if (model.BlnFailed)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 構成が完了しているかどうか
	/// </summary>
	/// <returns></returns>
	public bool IsConstructed()
	{
		if ( BlnFailed )
		{
			return false;
		}
		if ( _largeModel == null )
		{
			return false;
		}
		if ( _largeModel.BlnFailed )
		{
			return false;
		}
		// Construction needs every model loaded, including the large one, so this stays false
		// while any load is pending.
		if ( !_largeModel.BlnConstructed )
		{
			return false;
		}

		foreach (ModelComponent model in _lstModelObj)
		{
			if (model == null)
			{
				return false;
			}
			if (model.BlnFailed)
			{
				return false;
			}
			if (!model.BlnConstructed)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 等身モデル<=>mini-Model 切り替え
	/// </summary>
	/// <param name="eyeContact"></param>
	/// <param name="frame"></param>
	public void ChangeMode( bool eyeContact, float frame )
	{
		// eyeContact true asks for the large model, so equality with BlnSDMode means the current
		// mode is wrong. Everything is hidden, the mode is flipped, and the new set is shown from
		// frame; otherwise the current set just restarts.
		if ( eyeContact == BlnSDMode )
		{	// 切り替え
			SetVisible( false, 0 );
			BlnSDMode = !eyeContact;
			SetVisible( true, frame );
		}
		else
		{
			PlayAnim(frame);
		}
	}

	/// <summary>
	/// カメラのフォーカスする座標を返す
	/// </summary>
	public Vector3 GetFocusPos()
	{
		foreach (ModelComponent model in _lstModelObj)
		{
			// This finds the small model of the large-model character; if modeling was false there
			// is none and the result is Vector3.zero.
			if (model != null && model.name.Equals("Model_" + _intLargeCharaIndex))
			{
				Vector3 vec = model.GetHeadPos();
				// The head position is raised by 0.6 and moved 3.0 along z.
				vec.y += 0.6f;
				vec.z += 3.0f;
				return vec;
			}
		}
		return Vector3.zero;
	}

	/// <summary>
	/// 等身モデルのキャラクターインデックスを返す
	/// </summary>
	/// <returns></returns>
	public int GetLargeCharaIndex()
	{
		return _intLargeCharaIndex;
	}

#endregion public

#region Sceneの切り替え処理が行われた時にモデルも消したいケース

	/// <summary>
	/// モデルを中途破棄
	/// </summary>
	public void EarlyDelete()
	{
		foreach ( ModelComponent model in _lstModelObj )
		{
			if ( model != null )
			{
				// Each model handles its own early teardown; nothing is removed from the list or
				// nulled here.
				model.EarlyDelete();
			}
		}

		if ( _largeModel != null )
		{
			_largeModel.EarlyDelete();
		}
	}

#endregion Sceneの切り替え処理が行われた時にモデルも消したいケース

	/// <summary>
	/// モデルのアニメーションが終わっているかどうかを返す周回待機するため
	/// </summary>
	public bool IsPlayingAnim( float frame = 0 )
	{
		// This reports false in SD mode or after a failure, so a loop waiting on it ends at once.
		if ( BlnFailed || BlnSDMode || _largeModel == null )
		{
			return false;
		}

		return _largeModel.IsPlayingAnim( frame );
	}
}
