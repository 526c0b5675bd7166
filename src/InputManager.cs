/*
 * Turns raw touches into press, flick and release events for any subscriber to m_listenerInput. A
 * finger is tracked only if its touch begins over a collider hit by a ray from this object's
 * camera. For each tracked finger it keeps the start position and start time. A move or release
 * counts as a flick when it happens within a short time window, and directional moves also need
 * enough distance. With one finger down, an optional glow-stick object follows the finger. A debug
 * menu can tune both the flick time and the flick distance.
 */
using System.Collections.Generic;
using CommonDefine;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    /// <summary>
    /// Subscriber signature. hitObject is null for flicks and for releases that hit nothing.
    /// direction is meaningful only for flicks.
    /// </summary>
    public delegate void listener(InputType type, int fingerId, GameObject hitObject, DirectionType direction = DirectionType.Right);
    public event listener m_listenerInput;
    public GameObject m_gobjCyalume = null;

    private RaycastHit _hit;
    private Ray _ray;
    private DebugGUINode _customDebugNode;

    /// <summary>
    /// Per-finger record of where and when the touch began. It is re-initialised if the same finger
    /// id presses again before being removed.
    /// </summary>
    public class InputPosition
    {
        private Vector3 _vecStartPos = Vector3.zero;

        public Vector3 VecStartPos
        {
            get { return _vecStartPos; }
            set { _vecStartPos = value; }
        }

        /// <summary>
        /// -1 means no press has been recorded, so IsFlick reports false.
        /// </summary>
        private float _fltFlickTime = -1f;

        public InputPosition(Vector3 start)
        {
            Initialize(start);
        }

        public void Initialize(Vector3 start)
        {
            Clear();
            _vecStartPos = start;
            _fltFlickTime = UnityEngine.Time.time;
        }

        /// <summary>
        /// True while no more than s_fltEffectiveTime seconds have passed since Initialize. This
        /// time limit is how a quick swipe is told apart from a slow drag.
        /// </summary>
        public bool IsFlick()
        {
            if (_fltFlickTime == -1f)
            {
                return false;
            }
            return UnityEngine.Time.time - _fltFlickTime <= s_fltEffectiveTime;
        }

        private void Clear()
        {
            _vecStartPos = Vector3.zero;
            _fltFlickTime = -1f;
        }
    }

    /// <summary>
    /// Keyed by Unity's fingerId. Entries are added on a press that hits a collider and removed on
    /// end or cancel.
    /// </summary>
    private Dictionary<int, InputPosition> _dicInputData = new Dictionary<int, InputPosition>();
    /// <summary>
    /// Minimum distance in screen pixels between the start and current position before a moving
    /// finger can report a flick.
    /// </summary>
    private float _fltFlickLength = 60f;

    /// <summary>
    /// Static, so the time window tuned in the debug menu applies to every InputPosition and
    /// survives this component.
    /// </summary>
    private static float s_fltEffectiveTime = 0.2f;

    private void Start()
    {
        if (BuildInfo.IsEnableDebugMenu)
        {
            InitDebug();
        }
        _dicInputData.Clear();
    }

    private void TouchSoundNonPoint()
    {
        Singleton<SoundManager>.Instance.PlaySE_Ingame("excellent");
    }

    private void Update()
    {
        // While the screen lock is active, touches are ignored for that frame. Phases missed then
        // are not replayed, so a finger may stay tracked until its next end event.
        if (ScreenLock.IsActive)
        {
            return;
        }

        if (Input.touchCount > 0)
        {
            foreach (Touch touch in Input.touches)
            {
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        // camera is the Camera on this same GameObject, so this component must sit
                        // on a camera object.
                        _ray = camera.ScreenPointToRay(touch.position);
                        // Presses that hit nothing are neither tracked nor reported. Such a finger
                        // can never flick.
                        if (Physics.Raycast(_ray, out _hit))
                        {
                            if (_dicInputData.ContainsKey(touch.fingerId))
                            {
                                _dicInputData[touch.fingerId].Initialize(touch.position);
                            }
                            else
                            {
                                _dicInputData.Add(touch.fingerId, new InputPosition(touch.position));
                            }
                            if (m_listenerInput != null)
                            {
                                m_listenerInput(InputType.Press, touch.fingerId, _hit.collider.gameObject);
                                // The extra sound is played only when there is a listener and the
                                // track manager reports this state for the last press.
                                if (TrackManager.GetLastPressAccessNon())
                                {
                                    TouchSoundNonPoint();
                                }
                            }
                        }
                        break;

                    case TouchPhase.Moved:
                        if (_dicInputData.ContainsKey(touch.fingerId))
                        {
                            InputPosition prevPos = _dicInputData[touch.fingerId];
                            Vector3 dir = prevPos.VecStartPos;
                            dir.x -= touch.position.x;
                            dir.y -= touch.position.y;
                            
                            // A flick is sent on each Moved frame where the finger is beyond
                            // _fltFlickLength and still inside the time window. Listeners may get
                            // several flicks for one swipe.
                            if (dir.magnitude > _fltFlickLength && prevPos.IsFlick())
                            {
                                bool isNone;
                                DirectionType dirType = CheckDirectionType(touch.position, prevPos.VecStartPos, out isNone);
                                if (!isNone)
                                {
                                    if (m_listenerInput != null)
                                    {
                                        m_listenerInput(InputType.Flick, touch.fingerId, null, dirType);
                                    }
                                }
                            }
                        }
                        // The glow object follows only single-finger drags. The screen point is
                        // turned into world space and then into the parent's local space, and is
                        // pushed just in front of the near clip plane.
                        if (Input.touchCount == 1)
                        {
                            if (m_gobjCyalume != null)
                            {
                                Vector3 vec3Cyalume = transform.parent.InverseTransformPoint(camera.ScreenToWorldPoint((Vector3)touch.position));
                                m_gobjCyalume.transform.localPosition = new Vector3(vec3Cyalume.x, vec3Cyalume.y, camera.nearClipPlane + 1);
                            }
                        }
                        break;

                    case TouchPhase.Ended:
                    case TouchPhase.Canceled:
                        if (_dicInputData.ContainsKey(touch.fingerId))
                        {
                            InputPosition prevPos = _dicInputData[touch.fingerId];
                            // At release only the time window is checked, not the distance. A
                            // quick tap that moved at all can still report a flick.
                            if (prevPos.IsFlick())
                            {
                                bool isNone;
                                DirectionType dirType = CheckDirectionType(touch.position, prevPos.VecStartPos, out isNone);
                                if (!isNone)
                                {
                                    if (m_listenerInput != null)
                                    {
                                        m_listenerInput(InputType.Flick, touch.fingerId, null, dirType);
                                    }
                                }
                            }
                        }
                        // The finger is removed before Release is sent, so a listener calling
                        // GetInputPosition for it gets null.
                        if (_dicInputData.ContainsKey(touch.fingerId))
                        {
                            _dicInputData.Remove(touch.fingerId);
                        }

                        _ray = camera.ScreenPointToRay(touch.position);
                        // Release is always sent, with the hit object if the ray hits something
                        // and with null if not.
                        if (Physics.Raycast(_ray, out _hit))
                        {
                            if (m_listenerInput != null)
                            {
                                m_listenerInput(InputType.Release, touch.fingerId, _hit.collider.gameObject);
                            }
                        }
                        else
                        {
                            if (m_listenerInput != null)
                            {
                                m_listenerInput(InputType.Release, touch.fingerId, null);
                            }
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Picks the dominant axis of the motion. Example: start (100,100) and now (130,40) give x = 30
    /// and y = -60. Since |y| &gt; |x| and y &lt; 0, the result is Down. Touch y grows upward in
    /// Unity screen space. Equal magnitudes, including no movement, set isNone.
    /// </summary>
    private DirectionType CheckDirectionType(Vector3 nowPos, Vector3 startPos, out bool isNone)
    {
        isNone = false;
        DirectionType ret = DirectionType.Right;

        float x = nowPos.x - startPos.x;
        float y = nowPos.y - startPos.y;

        if (Mathf.Abs(y) < Mathf.Abs(x))
        {
            if (0f < x)
            {
                ret = DirectionType.Right;
            }
            else if (0f > x)
            {
                ret = DirectionType.Left;
            }
            else
            {
                isNone = true;
            }
        }
        else if (Mathf.Abs(x) < Mathf.Abs(y))
        {
            if (0f < y)
            {
                ret = DirectionType.Up;
            }
            else if (0f > y)
            {
                ret = DirectionType.Down;
            }
            else
            {
                isNone = true;
            }
        }
        else
        {
            isNone = true;
        }
        return ret;
    }

    private void OnDestroy()
    {
        // The debug node is disposed and the subscribers dropped so nothing keeps this destroyed
        // object alive through them.
        CommonLib.SafeDispose<DebugGUINode>(ref _customDebugNode);
        m_listenerInput = null;
        _dicInputData.Clear();
    }

    /// <summary>
    /// Returns null for a finger that is not currently tracked.
    /// </summary>
    public InputPosition GetInputPosition(int fingerId)
    {
        if (_dicInputData.ContainsKey(fingerId))
        {
            return _dicInputData[fingerId];
        }
        return null;
    }

    private void InitDebug()
    {
        _customDebugNode = DebugGUINode.CreateChild("入力");
        DebugGUINode.SetReceiver(_customDebugNode, OnDebugGUI);
    }

    private void OnDebugGUI(DebugGUINode node)
    {
        // Tweaker ranges: the time window goes 0 to 1 s in 0.01 steps, and the flick distance goes
        // 0 to 200 px in 1 px steps.
        node.CreateTweaker<float>("フリック判定時間", ref s_fltEffectiveTime, 0f, 1f, 0.01f);
        node.CreateTweaker<float>("フリック判定距離", ref _fltFlickLength, 0f, 200f, 1f);
    }
}
