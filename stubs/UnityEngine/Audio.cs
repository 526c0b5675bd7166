// Stand-in for the engine's audio API (AudioClip, AudioSource, AudioListener), written from the
// game's callers for a headless .NET build. Nothing is heard; a playing source's time advances
// with Time.time and pitch up to the clip's length (the live's clock).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };

        // A clip of WAV data has its length from the header; other data gives a clip of length 0.
        internal static AudioClip FromData(string name, byte[] d)
        {
            var clip = new AudioClip { name = name };
            if (d == null || d.Length < 12 || d[0] != 'R' || d[1] != 'I' || d[2] != 'F' || d[3] != 'F') return clip;
            int rate = 0, align = 0;
            for (int i = 12; i + 8 <= d.Length;)
            {
                int len = BitConverter.ToInt32(d, i + 4);
                string id = System.Text.Encoding.ASCII.GetString(d, i, 4);
                if (id == "fmt " && i + 22 <= d.Length) { clip.channels = BitConverter.ToInt16(d, i + 10); rate = BitConverter.ToInt32(d, i + 12); align = BitConverter.ToInt16(d, i + 20); }
                if (id == "data" && rate > 0 && align > 0) { clip.frequency = rate; clip.samples = Math.Min(len, d.Length - i - 8) / align; break; }
                if (len < 0) break;
                i += 8 + len + (len & 1);
            }
            return clip;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip _clip;
        [SerializeField] float _pitch = 1f;
        public float volume = 1f;
        public bool loop, mute, playOnAwake = true;

        bool _playing, _paused;
        float _pos, _anchor;      // clip time at Time.time == _anchor
        float _oneShotEnd = -1f;  // Time.time at which the last one-shot ends

        public AudioClip clip
        {
            get => _clip;
            set { if (!ReferenceEquals(_clip, value)) { _clip = value; _playing = _paused = false; _pos = 0f; } }
        }

        public float pitch
        {
            get => _pitch;
            set { Sync(); _pitch = value; }
        }

        public float time
        {
            get { Sync(); return _pos; }
            set { Sync(); _pos = Math.Max(0f, value); }
        }

        public bool isPlaying
        {
            get { Sync(); return (_playing && !_paused) || Time.time < _oneShotEnd; }
        }

        // Brings _pos up to now; a clip that is not looping stops at its end.
        void Sync()
        {
            float now = Time.time;
            if (_playing && !_paused)
            {
                _pos += (now - _anchor) * _pitch;
                float len = _clip != null ? _clip.length : 0f;
                if (loop && len > 0f) { _pos %= len; if (_pos < 0f) _pos += len; }
                else if (_pos >= len || _pos < 0f) { _playing = false; _pos = 0f; }
            }
            _anchor = now;
        }

        public void Play()
        {
            Sync();
            if (_clip == null) return;
            if (_playing && !_paused) _pos = 0f;
            _playing = true; _paused = false;
        }
        public void Pause() { Sync(); if (_playing) _paused = true; }
        public void Stop() { Sync(); _playing = _paused = false; _pos = 0f; _oneShotEnd = -1f; }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale)
        {
            if (c == null) return;
            float end = Time.time + (_pitch > 0f ? c.length / _pitch : 0f);
            if (end > _oneShotEnd) _oneShotEnd = end;
        }
    }
}
