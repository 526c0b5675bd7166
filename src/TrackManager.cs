/*
 * Keeps fixed pools of track objects and result effects, fills idle track objects from the game
 * manager's track data, and passes music time and touch input to them. Start builds both pools
 * and, depending on the effect type, either particle systems or TrackEffect instances under each
 * effect target object. Each pooled track object reports back through SetResult,
 * SetFirstResultEffect and SetResultEnd. SetTrackData clears and refills the pool for a given
 * time, and SetResultEnd refills freed slots from the current music time. SetResult plays a sound,
 * forwards the result, arms the treasure box for item balls, and starts a result effect and a
 * per-position effect.
 */
using UnityEngine;

public class TrackManager	: Singleton<TrackManager> {
	/// <summary>
	/// Cloned _intRecyclingMax times in Start; each clone must carry a TrackObject component.
	/// </summary>
	public	UnityEngine.GameObject			m_gobjTrackObj			= null;
	/// <summary>
	/// Cloned _intRecyclingMax times in Start; each clone must carry a TrackResultEffect component.
	/// </summary>
	public	UnityEngine.GameObject			m_gobjEffectObj			= null;
	
	// < Effect
	private	UnityEngine.ParticleSystem[]	m_parTouchEffects		= null;
	
	/// <summary>
	/// Created only when effectType is 1, and indexed by pos. Its entries stay null if the
	/// TrackEffect prefab fails to load.
	/// </summary>
	private	TrackEffect[]					m_EffectList			= null;
	
	/// <summary>
	/// Start parents one effect under each entry and stores it at the same index in an array of 7.
	/// </summary>
	public	UnityEngine.GameObject[] 		m_EffectTargetObj		= null;
	// > Effect

	public	BezierCurveObject				m_customTreasureBox;
	/// <summary>
	/// Set when SetResult arms the treasure box, and cleared when SetTrackData is called with time
	/// 0.
	/// </summary>
	private	bool							_blnIsGetItem			= false;

	private BetterList<TrackResultEffect>	_lstResultEffect		= new BetterList<TrackResultEffect>();
	private BetterList<TrackObject>			_lstTrackList			= new BetterList<TrackObject>();
	
	// Lot付け用 : 先ボタンを押してしまっていたら、Nonを叩く
	private bool _blnLastPressAccessNon = false;
	/// <summary>
	/// Reading the flag also clears it, so a press that hit nothing yields true only once. Returns
	/// false while no instance exists.
	/// </summary>
	public static bool GetLastPressAccessNon() {
		if (instance != null && instance._blnLastPressAccessNon) {
			instance._blnLastPressAccessNon	= false;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Size of both pools. OnMusicUpdate loops up to this count rather than the list size, so the
	/// two must stay equal.
	/// </summary>
	private int				_intRecyclingMax		= 20;
	private UnityEngine.Vector3 _vecStartPos		= UnityEngine.Vector3.zero;

	/// <summary>
	/// 0 selects particle touch effects and 1 selects TrackEffect; any other value creates neither.
	/// </summary>
	private int effectType { get { return (int)DebugManager.eType; } }

	public bool BlnIsGetItem { get { return _blnIsGetItem; } }
	
	void Start () {
		// Start position handed to every track object in SetData.
		_vecStartPos = UnityEngine.GameObject.Find("RootInput/Start").transform.localPosition;
		UnityEngine.GameObject rootTrack = UnityEngine.GameObject.Find("RootTrackList");
		//--------------------------------------------------------
		for (int i = 0; i < _intRecyclingMax; i++) {
			// Clones start inactive with no track data, which getPooledObject treats as free.
			UnityEngine.GameObject obj = UnityEngine.Object.Instantiate(m_gobjTrackObj, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
			obj.transform.parent		= rootTrack.transform;
			obj.transform.localScale	= UnityEngine.Vector3.one;
			obj.transform.localPosition	= UnityEngine.Vector3.zero;
			
			TrackObject track = obj.GetComponent<TrackObject>();
			// These subscriptions are the only route by which a track object reports results back
			// here.
			track.m_listenerResult		+= SetResult;
			track.m_listenerResultEnd	+= SetResultEnd;
			track.m_listenerFirstResult	+= SetFirstResultEffect;
			_lstTrackList.Add(track);
			
			obj.SetActive(false);
		}
		//--------------------------------------------------------
		UnityEngine.GameObject rootEffect = UnityEngine.GameObject.Find("RootEffectList");
		//--------------------------------------------------------
		for (int i = 0; i < _intRecyclingMax; i++) {
			UnityEngine.GameObject obj = UnityEngine.Object.Instantiate(m_gobjEffectObj, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity) as UnityEngine.GameObject;
			obj.transform.parent		= rootEffect.transform;
			obj.transform.localScale	= UnityEngine.Vector3.one;
			
			TrackResultEffect eff = obj.GetComponent<TrackResultEffect>();
			_lstResultEffect.Add(eff);
			
			obj.SetActive(false);
		}
		//--------------------------------------------------------
		// < Effect
		
		if(this.effectType == 0) {	// Effect 1
			// Entries below index 5 use the TapTouchEffect prefab, and the rest use the Ec
			// variant.
			m_parTouchEffects						= new UnityEngine.ParticleSystem[7];
			
			UnityEngine.GameObject						graphicPrefab		= UnityEngine.Resources.Load("Prefabs/Particle/TapTouchEffect")			as UnityEngine.GameObject;
			UnityEngine.GameObject						graphicPrefabEc		= UnityEngine.Resources.Load("Prefabs/Particle/TapTouchEffectEc")		as UnityEngine.GameObject;
			for (int i = 0; i < (int)m_EffectTargetObj.Length; i++) {
				UnityEngine.GameObject targetObj	= null;
				if(i < 5) {
					targetObj	= UnityEngine.Object.Instantiate(graphicPrefab) as UnityEngine.GameObject;
				}
				else {
					targetObj	= UnityEngine.Object.Instantiate(graphicPrefabEc) as UnityEngine.GameObject;
				}
				
				targetObj.transform.parent				= m_EffectTargetObj[i].transform;
				targetObj.transform.localPosition		= UnityEngine.Vector3.zero;
				if(i < 5) {
					targetObj.transform.localScale		= UnityEngine.Vector3.one;
				}
				else {
					targetObj.transform.localScale		= UnityEngine.Vector3.one;
				}
				
				m_parTouchEffects[i]					= targetObj.GetComponent<UnityEngine.ParticleSystem>();
			}
		}
		
		if(this.effectType == 1 ) {	// Effect 2
			m_EffectList						= new TrackEffect[7];
			
			UnityEngine.GameObject	prefab		= UnityEngine.Resources.Load("Prefabs/Particle/TrackEffect")	as UnityEngine.GameObject;
			if(prefab != null) {
				for (int i = 0; i < (int)m_EffectTargetObj.Length; i++) {
					UnityEngine.GameObject	targetObj			= UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
					targetObj.transform.parent					= m_EffectTargetObj[i].transform;
					targetObj.transform.localScale				= UnityEngine.Vector3.one;
					targetObj.transform.localPosition			= UnityEngine.Vector3.zero;
					
					m_EffectList[i]								= targetObj.GetComponent<TrackEffect>();
				}
			}
		}
		//--------------------------------------------------------
	}
	
	/// <summary>
	/// Stops all result effects, clears every track object, then assigns qualifying track data
	/// entries in array order until the pool is full. In EyeContact mode only positions at or above
	/// INPUT_POSITION_MAX qualify; in other modes only positions below it.
	/// </summary>
	public void SetTrackData (float time) {
		if (time == 0f && m_customTreasureBox != null) {
			m_customTreasureBox.Reset();
			_blnIsGetItem = false;
		}
		for (int i = 0; i < _lstResultEffect.size; i++) {
			_lstResultEffect[i].Stop();
		}
		for (int i = 0; i < _lstTrackList.size; i++) {
			_lstTrackList[i].Clear();
		}
		for (int ii = 0; ii < Singleton<GameManager>.Instance.TrackData.Length; ii++) {
			if (GameManager.instance.EnumMusicMode == GameManager.Mode.EyeContact) {
				if (Singleton<GameManager>.Instance.TrackData[ii].position < GameParam.INPUT_POSITION_MAX) {
					continue;
				}
			} else if (Singleton<GameManager>.Instance.TrackData[ii].position >= GameParam.INPUT_POSITION_MAX) {
				continue;
			}
			// Only entries starting at or after time are assigned. Example: for time 12, entries
			// with StartFrame 10, 12 and 15 give 12 and 15.
			if(Singleton<GameManager>.Instance.TrackData [ii].StartFrame >= time) {
				TrackObject trackObj	= getPooledObject();
				if(trackObj != null) {
					// The free object is fetched before this check. An entry whose id is already
					// held is skipped, and that same free object is offered to the next entry.
					if(findPooledObjectToId(Singleton<GameManager>.Instance.TrackData[ii].Id) == true) {
						continue;
					}
					
					trackObj.SetData(Singleton<GameManager>.Instance.TrackData[ii],_vecStartPos);
				}
				else {
					// The pool is full, so the remaining entries are left for SetResultEnd to
					// assign as objects free up.
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Passes the time to the treasure box and to each pooled object that holds data.
	/// </summary>
	public void OnMusicUpdate(float musicTime) {
		if (m_customTreasureBox != null) {
			m_customTreasureBox.OnMusicUpdate( musicTime );
		}
		for (int i = 0; i < _intRecyclingMax; i++) {
			if(_lstTrackList[i].TrackData == null) {
				continue;
			}
			
			_lstTrackList[i].OnMusicUpdate(musicTime);
		}
	}
	
	private bool findPooledObjectToId(int id) {
		for (int i = 0; i < _lstTrackList.size; i++) {
			if(_lstTrackList[i].TrackData.Id == id) {
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns the first object in pool order with no data or type None, or null when every object
	/// is in use.
	/// </summary>
	private TrackObject getPooledObject() {
		for (int i = 0; i < _lstTrackList.size ; i++) {
			TrackObject obj	= _lstTrackList[i];
			if(obj.TrackData == null || obj.TrackData.Type == TrackType.None ) {
				return obj;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Among objects that accept the press, picks the one with the smallest PressFrame. Only a
	/// strictly greater frame is skipped, so a tie goes to the later object in the pool. Example:
	/// frames 30 then 25 select the object with 25.
	/// </summary>
	public void	OnTrackPress(float musicTime,int fingerId,int pos) {
		TrackObject obj = null;
		
		for (int i = 0; i < _lstTrackList.size; i++) {
			TrackObject trackObj = _lstTrackList[i];
			
			if(trackObj.TrackData == null) {
				continue;
			}
			
			if( trackObj.IsValidTrackPress(musicTime,fingerId,pos) == false ) {
				continue;
			}
			
			if( obj == null ) {
				obj = trackObj;
			}
			else {
				if( trackObj.TrackData.PressFrame > obj.TrackData.PressFrame ) {
					continue;
				}
				
				obj = trackObj;
			}
		}
		
		if(obj != null) {
			obj.OnTrackPress(musicTime,fingerId,pos);
			
			// Records whether this press hit nothing; GetLastPressAccessNon reads the flag.
			_blnLastPressAccessNon	= false;
		}
		else {
			_blnLastPressAccessNon	= true;
		}
	}
	
	/// <summary>
	/// Every object holding data receives the release and decides for itself whether it applies.
	/// </summary>
	public void	OnTrackRelease(float musicTime,int fingerId,int pos) {
		for (int i = 0; i < _lstTrackList.size; i++) {
			TrackObject trackObj = _lstTrackList[i];
			
			if(trackObj.TrackData == null) {
				continue;
			}
			
			trackObj.OnTrackRelease(musicTime,fingerId,pos);
		}
	}
	
	/// <summary>
	/// Passed to every object holding data, in the same way as OnTrackRelease.
	/// </summary>
	public void	OnTrackFlick(float musicTime,int fingerId,int pos,DirectionType type) {
		for (int i = 0; i < _lstTrackList.size; i++) {
			TrackObject trackObj = _lstTrackList[i];
			
			if(trackObj.TrackData == null) {
				continue;
			}
			
			trackObj.OnTrackFlick(musicTime,fingerId,pos,type);
		}
	}
	
	/// <summary>
	/// Track objects call this when they are judged. An option of 1 suppresses the sound. A miss
	/// plays "miss", track data types 5 and 6 play "default", and all other types play "excellent".
	/// </summary>
	public void SetResult(TrackResultType type,int pos,bool effect,TrackObject obj,int option) {
		if(option != 1 && obj != null) {
			if(type == TrackResultType.Miss) {
				SoundManager.Instance.PlaySE_Ingame("miss");
			}
			else if( obj.TrackData.type == 5 ||  obj.TrackData.type == 6) {
				SoundManager.Instance.PlaySE_Ingame("default");
			}
			else {
				SoundManager.Instance.PlaySE_Ingame("excellent");
			}
		}
		
		GameManager.Instance.SetTrackResult(type,obj);
		
		// A non-miss on an item ball starts the treasure box at the converted input position and
		// the current music time.
		if (obj.TrackData.ItemBall && type != TrackResultType.Miss && m_customTreasureBox != null) {
			m_customTreasureBox.Init(GameParam.ConvertInputPosition(pos), GameManager.Instance.FltMusicTime);
			_blnIsGetItem	= true;
		}
		
		// Uses the first idle result effect; when all are in use, no result effect is shown.
		// Sliders place it at their sub end position.
		for (int i = 0; i < _lstResultEffect.size; i++) {
			if( _lstResultEffect[i].BlnUse == false) {
				_lstResultEffect[i].SetResult(type,obj.TrackData.Type == TrackType.Slider ? obj.TrackData.VecSubEndPos : obj.TrackData.VecEndPos);
				break;
			}
		}

		// < Effect
		if (effect) {
			if(m_parTouchEffects != null) {
				if(pos >= 0 && m_parTouchEffects.Length > pos && m_parTouchEffects[pos] != null) {
					m_parTouchEffects[pos].Play();
				}
			}
			if(m_EffectList != null) {
				if(pos >= 0 && m_EffectList.Length > pos && m_EffectList[pos] != null) {
					if(obj.TrackData.type == 1) {
						m_EffectList[pos].play_old();
					}
					else if(obj.TrackData.type == 2 || obj.TrackData.type == 6) {
						m_EffectList[pos].stop_long();
					}
					else if(obj.TrackData.type == 4) {
						m_EffectList[pos].play_flic(obj.TrackData.Direction);
					}
					else {
						m_EffectList[pos].play_Default();
					}
				}
			}
		}
		else {
			// Even without an effect, types 2 and 6 still stop the long effect that
			// SetFirstResultEffect started.
			if(obj.TrackData.type == 2 || obj.TrackData.type == 6) {
				if(m_EffectList != null && pos >= 0 && m_EffectList.Length > pos && m_EffectList[pos] != null) {
					m_EffectList[pos].stop_long();
				}
			}
		}
		// > Effect
	}
	
	/// <summary>
	/// Called on an object's first result. Type 3 calls play_old, and types 2 and 6 start the long
	/// effect that SetResult later stops.
	/// </summary>
	public void SetFirstResultEffect(TrackResultType type,int pos,bool effect,TrackObject obj,int option) {
		if(m_EffectList != null) {
			if(pos >= 0 && m_EffectList.Length > pos && m_EffectList[pos] != null) {
				if(obj.TrackData.type == 3) {
					m_EffectList[pos].play_old();
				}
				else if(obj.TrackData.type == 2 || obj.TrackData.type == 6) {
					m_EffectList[pos].play_long();
				}
			}
		}			
	}
	
	/// <summary>
	/// Refills freed pool slots using the same mode filter and id check as SetTrackData, but from
	/// the current music time and without clearing anything first.
	/// </summary>
	public void SetResultEnd() {
		float musicTime = GameManager.Instance.FltMusicTime;
		for (int ii = 0; ii < Singleton<GameManager>.Instance.TrackData.Length; ii++) {
			if(Singleton<GameManager>.Instance.TrackData [ii].StartFrame >= musicTime) {
				if (GameManager.instance.EnumMusicMode == GameManager.Mode.EyeContact) {
					if (Singleton<GameManager>.Instance.TrackData[ii].position < GameParam.INPUT_POSITION_MAX) {
						continue;
					}
				} else if (Singleton<GameManager>.Instance.TrackData[ii].position >= GameParam.INPUT_POSITION_MAX) {
					continue;
				}
				TrackObject trackObj	= getPooledObject();
				if(trackObj != null) {
					if(findPooledObjectToId(Singleton<GameManager>.Instance.TrackData[ii].Id) == true) {
						continue;
					}
					
					trackObj.SetData(Singleton<GameManager>.Instance.TrackData[ii],_vecStartPos);
				}
				else {
					// No free object remains, so the rest of the entries wait for the next
					// SetResultEnd call.
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Draws one label per pooled object near the right screen edge, starting at y 20 and moving
	/// down 16 pixels per row.
	/// </summary>
	public void OnDebugGUI() {
		float y = 20;
		for (int i = 0; i < _lstTrackList.size; i++) {
			TrackObject obj = _lstTrackList[i];
			
			UnityEngine.GUI.Label(new UnityEngine.Rect(UnityEngine.Screen.width - 130, y, 100, 20),obj.TrackData.Id + "/" + obj.TrackData.Position + "/" + obj.TrackData.Type);
			y = y + 16;
		}
	}
}
