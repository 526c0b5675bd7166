// Stand-in for the engine's animation API (legacy Animation with AnimationState and AnimationClip,
// Animator with RuntimeAnimatorController), written from the game's callers for a headless .NET
// build. Nothing moves: a played state's time advances with Time.time and speed, and the state
// stops at the clip's end (at its start when played backwards), no sooner than the next frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Seconds; settable here, as nothing carries curves (a new clip is 0 long).</summary>
        public float length { get; set; }
    }

    public class AnimationState
    {
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public float length => clip != null ? clip.length : 0f;

        internal bool _playing;
        int _startFrame;
        float _time, _speed = 1f, _anchor;

        public float speed { get { Sync(); return _speed; } set { Sync(); _speed = value; } }
        public float time { get { Sync(); return _time; } set { Sync(); _time = value; } }
        public float normalizedTime { get => length > 0f ? time / length : 0f; set => time = value * length; }
        public bool enabled { get { Sync(); return _playing; } set { Sync(); if (value && !_playing) Begin(); else if (!value) _playing = false; } }

        internal void Begin() { _playing = true; _startFrame = Time.frameCount; _anchor = Time.time; }
        internal void Rewind() { _playing = false; _time = 0f; }

        void Sync()
        {
            float now = Time.time;
            if (_playing)
            {
                _time += (now - _anchor) * _speed;
                // A state stops at the clip's end whatever the clip, as no wrap mode is kept here;
                // in Unity a state whose wrap mode loops goes on from the start.
                if (Time.frameCount > _startFrame && (_speed >= 0f ? _time >= length : _time <= 0f)) Rewind();
            }
            _anchor = now;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        [SerializeField] List<AnimationClip> _clips = new List<AnimationClip>();
        [SerializeField] List<string> _clipNames = new List<string>();
        List<AnimationState> _states;

        List<AnimationState> States
        {
            get
            {
                if (_states == null)
                {
                    _states = new List<AnimationState>();
                    for (int i = 0; i < _clips.Count; i++) _states.Add(new AnimationState { clip = _clips[i], name = _clipNames[i] });
                }
                return _states;
            }
        }

        /// <summary>The state of that name, or null.</summary>
        public AnimationState this[string name] => States.Find(s => s.name == name);

        public void AddClip(AnimationClip c, string newName)
        {
            int i = _clipNames.IndexOf(newName);
            if (i >= 0) _clips[i] = c; else { _clips.Add(c); _clipNames.Add(newName); }
            var s = this[newName];
            if (s != null) s.clip = c; else States.Add(new AnimationState { clip = c, name = newName });
        }

        public bool Play()
        {
            if (clip == null) return States.Count > 0 && Play(States[0].name);
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name);
        }

        /// <summary>Plays from the state's current time, stopping the others.</summary>
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null) return false;
            foreach (var o in States) if (o != s && o.enabled) o.Rewind();
            if (!s.enabled) s.Begin();
            return true;
        }

        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }
        public bool isPlaying => States.Exists(s => s.enabled);
        public void Stop() { foreach (var s in States) s.Rewind(); }
        public void Stop(string name) { this[name]?.Rewind(); }
        public IEnumerator GetEnumerator() => States.ToArray().GetEnumerator();
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string _name;
        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => _name != null && (_name == name || _name.EndsWith("." + name));
    }

    public struct AnimationInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        string _state;
        float _speed = 1f, _time, _anchor;

        /// <summary>
        /// A state is matched to the clip of the same name here, so a state named apart from its
        /// clip finds none and has length 0; in Unity a state carries its own name.
        /// </summary>
        AnimationClip Clip()
        {
            if (runtimeAnimatorController == null || _state == null) return null;
            foreach (var c in runtimeAnimatorController.animationClips) if (c != null && c.name == _state) return c;
            return null;
        }

        void Sync() { float now = Time.time; _time += (now - _anchor) * _speed; _anchor = now; }

        public float speed { get => _speed; set { Sync(); _speed = value; } }

        /// <summary>
        /// This always restarts at 0, even for the state that is already playing; in Unity the
        /// default time lets such a state go on from its current time.
        /// </summary>
        public void Play(string stateName) => Play(stateName, -1, 0f);
        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            Sync();
            _state = stateName;
            float len = Clip()?.length ?? 0f;
            _time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * len;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            float len = Clip()?.length ?? 0f;
            return new AnimatorStateInfo { _name = _state, length = len, normalizedTime = len > 0f ? _time / len : 0f };
        }

        public AnimationInfo[] GetCurrentAnimationClipState(int layerIndex)
        {
            var c = Clip();
            return c == null ? new AnimationInfo[0] : new[] { new AnimationInfo { clip = c, weight = 1f } };
        }
    }
}
