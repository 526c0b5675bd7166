/*
 * Plays background music, sound effects and voice through three AudioSource components on one
 * singleton object that persists across scenes. Each channel has an enable flag read from stored
 * settings. Effect clips sit in a dictionary keyed by name. When
 * DeviceTimingParam.LiveSeUseUnitSound() is false, PlaySE queues the names in SE_NAMES instead,
 * and LateUpdate hands them to LibSoundPoolManager using ids that GetSoundFilePath fills in. Scene
 * flows pair an init call (InitIngame_SetClip or InitTiming) with its destroy call, which unloads
 * clips and releases the pool. Music changes run through fade coroutines that scale the volume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundManager : Singleton<SoundManager>
{
	private AudioSource m_audMusicPlayer;
	private AudioSource m_audSePlayer;
	private AudioSource m_audVoicePlayer;
	private AudioListener m_audListener;
	/// <summary>
	/// Effect clips keyed by clip.name; AddSE and RemoveSE unload the clip they replace or remove.
	/// </summary>
	private Dictionary<string, AudioClip> _dicSeData = new Dictionary<string, AudioClip>();
	/// <summary>
	/// While false, SetBGMVolume forces music volume to 0 and SetClipBGM ignores new clips.
	/// </summary>
	private bool _blnEnableBGM = true;
	private bool _blnEnableSE = true;
	private bool _blnEnableVoice = true;
	/// <summary>
	/// Name of the clip most recently requested by ChangeToFade; the fade-out callback compares
	/// against it so a superseded request does not assign its clip.
	/// </summary>
	private string _strClipName = string.Empty;
	/// <summary>
	/// Index-aligned with soundVolume and soundIDs. The three "default" entries share a name, so
	/// PlaySE's first-match lookup uses index 0, while PlaySE_Private's loop keeps the last match.
	/// </summary>
	private readonly string[] SE_NAMES = new string[] { "default", "default", "default", "excellent", "miss" };
	/// <summary>
	/// Per-name effect volumes, e.g. "miss" at index 4 plays at 0.2.
	/// </summary>
	private readonly float[] soundVolume = new float[] { 0.5f, 0.5f, 0.5f, 0.5f, 0.2f };
	/// <summary>
	/// Effects queued by PlaySE during the frame, drained and cleared in LateUpdate.
	/// </summary>
	private List<SoundManager.libSeData> PlaySeList = new List<SoundManager.libSeData>();
	/// <summary>
	/// Pool ids per SE_NAMES index; each stays -1 until GetSoundFilePath has loaded that entry, so
	/// effects queued earlier carry -1.
	/// </summary>
	private int[] soundIDs = new int[] { -1, -1, -1, -1, -1 };
	private struct libSeData
	{
		public int id;
		public float volume;
	}
	public float FltMusicTime_Ingame
	{
		get
		{
			return (!(this.m_audMusicPlayer != null)) ? 0f : this.m_audMusicPlayer.time;
		}
		set
		{
			if (this.m_audMusicPlayer != null)
			{
				this.m_audMusicPlayer.time = value;
			}
		}
	}
	/// <summary>
	/// Unlike FltMusicVolume_Timing, the setter goes through SetBGMVolume, so the volume stays 0
	/// while BGM is disabled.
	/// </summary>
	public float FltMusicVolume_Ingame
	{
		get
		{
			return (!(this.m_audMusicPlayer != null)) ? 0f : this.m_audMusicPlayer.volume;
		}
		set
		{
			this.SetBGMVolume(value);
		}
	}
	public float FltMusicPitch_Ingame
	{
		get
		{
			return (!(this.m_audMusicPlayer != null)) ? 1f : this.m_audMusicPlayer.pitch;
		}
		set
		{
			if (this.m_audMusicPlayer != null)
			{
				this.m_audMusicPlayer.pitch = value;
			}
		}
	}
	public bool BlnMusicPlaying_Ingame
	{
		get
		{
			return this.m_audMusicPlayer != null && this.m_audMusicPlayer.isPlaying;
		}
	}
	public bool BlnMusicLoop_Ingame
	{
		get
		{
			return this.m_audMusicPlayer != null && this.m_audMusicPlayer.loop;
		}
		set
		{
			if (this.m_audMusicPlayer != null)
			{
				this.m_audMusicPlayer.loop = value;
			}
		}
	}
	/// <summary>
	/// Disabled BGM still plays, only at volume 0, so playback time keeps advancing.
	/// </summary>
	public void MusicPlay_Ingame()
	{
		if (!this._blnEnableBGM)
		{
			this.FltMusicVolume_Ingame = 0f;
		}
		if (this.m_audMusicPlayer != null)
		{
			this.m_audMusicPlayer.Play();
		}
	}
	public void MusicPause_Ingame()
	{
		if (this.m_audMusicPlayer != null)
		{
			this.m_audMusicPlayer.Pause();
		}
	}
	public void MusicStop_Ingame()
	{
		if (this.m_audMusicPlayer != null)
		{
			this.m_audMusicPlayer.Stop();
		}
	}
	public bool BlnMusicPlaying
	{
		get
		{
			return this.m_audMusicPlayer != null && this.m_audMusicPlayer.isPlaying;
		}
	}
	public bool BlnVoicePlaying
	{
		get
		{
			return this.m_audVoicePlayer != null && this.m_audVoicePlayer.isPlaying;
		}
	}
	/// <summary>
	/// Sets the frame rate before the base singleton setup, then creates each missing AudioSource
	/// and reads its enable flag. A channel is enabled unless the out flag from GetInt is set and
	/// the stored value is nonzero; e.g. flag true with value 1 disables BGM. The three menu clips
	/// are registered under their own clip names.
	/// </summary>
	public override void Awake()
	{
		Application.targetFrameRate = GameParam.TARGET_FRAME_RATE;
		base.Awake();
		if (this.m_audListener == null)
		{
			this.m_audListener = base.gameObject.AddComponent<AudioListener>();
		}
		if (this.m_audMusicPlayer == null)
		{
			this.m_audMusicPlayer = base.gameObject.AddComponent<AudioSource>();
			this.m_audMusicPlayer.playOnAwake = false;
			bool flag;
			int @int = PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumSetting.BGM, out flag);
			this.SetEnableBGM(!flag || (flag && @int == 0));
		}
		if (this.m_audSePlayer == null)
		{
			this.m_audSePlayer = base.gameObject.AddComponent<AudioSource>();
			this.m_audSePlayer.playOnAwake = false;
			bool flag2;
			int int2 = PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumSetting.SE, out flag2);
			this.SetEnableSE(!flag2 || (flag2 && int2 == 0));
		}
		if (this.m_audVoicePlayer == null)
		{
			this.m_audVoicePlayer = base.gameObject.AddComponent<AudioSource>();
			this.m_audVoicePlayer.playOnAwake = false;
			// Voice starts at half volume; the enable flag alone does not change volume.
			this.SetVoiceVolume(0.5f);
			bool flag3;
			int int3 = PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumSetting.VOICE, out flag3);
			this.SetEnableVoice(!flag3 || (flag3 && int3 == 0));
		}
		AudioClip audioClip = Resources.Load("SE/decided") as AudioClip;
		this.AddSE(audioClip);
		AudioClip audioClip2 = Resources.Load("SE/cancel") as AudioClip;
		this.AddSE(audioClip2);
		AudioClip audioClip3 = Resources.Load("SE/popup") as AudioClip;
		this.AddSE(audioClip3);
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}
	/// <summary>
	/// Unloads the clip on each source, destroys the sources, then unloads every registered effect
	/// clip before the base teardown.
	/// </summary>
	public override void OnDestroy()
	{
		if (this.m_audMusicPlayer != null)
		{
			if (this.m_audMusicPlayer.clip != null)
			{
				Resources.UnloadAsset(this.m_audMusicPlayer.clip);
			}
			UnityEngine.Object.Destroy(this.m_audMusicPlayer);
			this.m_audMusicPlayer = null;
		}
		if (this.m_audSePlayer != null)
		{
			if (this.m_audSePlayer.clip != null)
			{
				Resources.UnloadAsset(this.m_audSePlayer.clip);
			}
			UnityEngine.Object.Destroy(this.m_audSePlayer);
			this.m_audSePlayer = null;
		}
		if (this.m_audVoicePlayer != null)
		{
			if (this.m_audVoicePlayer.clip != null)
			{
				Resources.UnloadAsset(this.m_audVoicePlayer.clip);
			}
			UnityEngine.Object.Destroy(this.m_audVoicePlayer);
			this.m_audVoicePlayer = null;
		}
		foreach (AudioClip current in this._dicSeData.Values)
		{
			Resources.UnloadAsset(current);
		}
		this._dicSeData.Clear();
		this._dicSeData = null;
		base.OnDestroy();
	}
	private void Start()
	{
	}
	private void Update()
	{
	}
	/// <summary>
	/// When BGM is disabled the clip is not assigned at all, so enabling BGM later will not bring
	/// it back.
	/// </summary>
	public void SetClipBGM(AudioClip clip, bool isPlaying = false)
	{
		if (!this._blnEnableBGM)
		{
			return;
		}
		if (this.m_audMusicPlayer == null)
		{
			return;
		}
		this.m_audMusicPlayer.clip = clip;
		if (isPlaying)
		{
			this.m_audMusicPlayer.Play();
		}
	}
	public void PlayVoice(AudioClip clip)
	{
		if (!this._blnEnableVoice)
		{
			return;
		}
		if (this.m_audVoicePlayer == null)
		{
			return;
		}
		this.m_audVoicePlayer.PlayOneShot(clip);
	}
	/// <summary>
	/// Stopping first cuts any voice still playing, and volume is reset to 0.5 each time,
	/// overriding SetVoiceVolume.
	/// </summary>
	public void PlayVoiceOnlyOne(AudioClip clip)
	{
		if (!this._blnEnableVoice)
		{
			return;
		}
		if (this.m_audVoicePlayer == null)
		{
			return;
		}
		this.m_audVoicePlayer.Stop();
		this.m_audVoicePlayer.volume = 0.5f;
		this.m_audVoicePlayer.PlayOneShot(clip);
	}
	public void StopVoice()
	{
		if (this.m_audVoicePlayer != null)
		{
			this.m_audVoicePlayer.Stop();
		}
	}
	/// <summary>
	/// Stop cuts earlier one-shots on the shared effect source so only this clip is heard.
	/// </summary>
	public void PlaySEOnlyOne(AudioClip clip)
	{
		if (!this._blnEnableSE)
		{
			return;
		}
		if (this.m_audSePlayer == null)
		{
			return;
		}
		this.m_audSePlayer.Stop();
		this.m_audSePlayer.PlayOneShot(clip);
	}
	public void PlayDecided()
	{
		this.PlaySE("decided");
	}
	/// <summary>
	/// Static entry for callers without an instance reference; does nothing if the singleton is
	/// absent.
	/// </summary>
	public static void PlayDecidedStatic()
	{
		if (Singleton<SoundManager>.instance != null)
		{
			Singleton<SoundManager>.instance.PlayDecided();
		}
	}
	public void PlayCancel()
	{
		this.PlaySE("cancel");
	}
	public static void PlayCancelStatic()
	{
		if (Singleton<SoundManager>.instance != null)
		{
			Singleton<SoundManager>.instance.PlayCancel();
		}
	}
	/// <summary>
	/// With unit sound, plays from the dictionary at once. Otherwise a name found in SE_NAMES is
	/// queued with its pool id and volume for LateUpdate, e.g. "excellent" queues soundIDs[3] at
	/// 0.5; any other name falls back to the dictionary.
	/// </summary>
	public void PlaySE(string name)
	{
		if (!this._blnEnableSE)
		{
			return;
		}
		if (DeviceTimingParam.LiveSeUseUnitSound())
		{
			this.PlaySE_Private(name);
		}
		else
		{
			bool flag = false;
			for (int i = 0; i < this.SE_NAMES.Length; i++)
			{
				if (this.SE_NAMES[i] == name)
				{
					int id = this.soundIDs[i];
					SoundManager.libSeData item;
					item.id = id;
					item.volume = this.soundVolume[i];
					this.PlaySeList.Add(item);
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				this.PlaySE_Private(name);
			}
		}
	}
	/// <summary>
	/// Names missing from the dictionary are silently ignored. The chosen volume is written to the
	/// shared effect source, overwriting any SetSEVolume value; names outside SE_NAMES play at 1.
	/// </summary>
	private void PlaySE_Private(string name)
	{
		if (this.m_audSePlayer != null)
		{
			float volume = 1f;
			if (this._dicSeData.ContainsKey(name))
			{
				for (int i = 0; i < this.SE_NAMES.Length; i++)
				{
					if (this.SE_NAMES[i] == name)
					{
						volume = this.soundVolume[i];
					}
				}
				this.m_audSePlayer.volume = volume;
				this.m_audSePlayer.PlayOneShot(this._dicSeData[name]);
			}
		}
	}
	public void StopSE()
	{
		if (this.m_audSePlayer != null)
		{
			this.m_audSePlayer.Stop();
		}
	}
	/// <summary>
	/// Null clips are ignored. Re-adding a name unloads the previous clip before replacing it.
	/// </summary>
	public void AddSE(AudioClip clip)
	{
		if (clip != null)
		{
			if (this._dicSeData.ContainsKey(clip.name))
			{
				Resources.UnloadAsset(this._dicSeData[clip.name]);
			}
			this._dicSeData[clip.name] = clip;
		}
	}
	public void RemoveSE(string name)
	{
		if (this._dicSeData.ContainsKey(name))
		{
			AudioClip clip = this._dicSeData[name];
			Resources.UnloadAsset(clip);
			this._dicSeData.Remove(name);
		}
	}
	/// <summary>
	/// If a clip is loaded and clip matches the last requested name, nothing happens. Otherwise the
	/// current music fades out, and its callback unloads the old clip and starts the new one with a
	/// fade-in, but only if no later call changed _strClipName meanwhile. E.g. requesting A then B
	/// during the fade: A's callback returns early and B's assigns B. With no clip loaded, the new
	/// one starts at once.
	/// </summary>
	public void ChangeToFade(AudioClip clip, bool loop = true, Action action = null, float fadeTime = 1f)
	{
		if (this.m_audMusicPlayer == null)
		{
			return;
		}
		if (!this._blnEnableBGM)
		{
			this.SetBGMVolume(0f);
		}
		if (this.m_audMusicPlayer.clip != null)
		{
			if (this._strClipName.Equals(clip.name))
			{
				return;
			}
			this._strClipName = clip.name;
			this.FadeOut(fadeTime, delegate
			{
				if (this.m_audMusicPlayer.clip != null)
				{
					Resources.UnloadAsset(this.m_audMusicPlayer.clip);
				}
				if (!this._strClipName.Equals(clip.name))
				{
					return;
				}
				this.m_audMusicPlayer.clip = clip;
				this.m_audMusicPlayer.time = 0f;
				this.m_audMusicPlayer.loop = loop;
				this.FadeIn(fadeTime, action);
				this.m_audMusicPlayer.Play();
			}, false);
		}
		else
		{
			this._strClipName = clip.name;
			this.m_audMusicPlayer.clip = clip;
			this.m_audMusicPlayer.time = 0f;
			this.m_audMusicPlayer.loop = loop;
			this.FadeIn(fadeTime, action);
			this.m_audMusicPlayer.Play();
		}
	}
	/// <summary>
	/// With isRelease, the clip reference and stored name are cleared after the fade, without
	/// unloading the clip.
	/// </summary>
	public void FadeOut(float fadeTime = 1f, Action action = null, bool isRelease = false)
	{
		base.StartCoroutine(this.StartFade(fadeTime, 1f, 0f, action, isRelease));
	}
	public void FadeIn(float fadeTime = 1f, Action action = null)
	{
		base.StartCoroutine(this.StartFade(fadeTime, 0f, 1f, action, false));
	}
	/// <summary>
	/// Each frame current grows by GameParam.GetRate(1f, fadeTime) and volume is lerped between
	/// from and to until current passes 1; a zero fadeTime jumps straight to the final volume.
	/// Volume changes are skipped while BGM is disabled, but the callback still runs.
	/// </summary>
	private IEnumerator StartFade(float fadeTime, float from, float to, Action action = null, bool isRelease = false)
	{
		float current = 0f;
		float rate = GameParam.GetRate(1f, fadeTime);
		if (fadeTime != 0f)
		{
			while (current <= 1f)
			{
				if (this._blnEnableBGM)
				{
					this.SetBGMVolume(Mathf.Lerp(from, to, current));
				}
				current += rate;
				yield return null;
			}
		}
		if (this._blnEnableBGM)
		{
			this.SetBGMVolume(to);
		}
		if (isRelease)
		{
			this.m_audMusicPlayer.clip = null;
			this._strClipName = string.Empty;
		}
		if (action != null)
		{
			action();
		}
		yield break;
	}
	public void SetBGMVolume(float val)
	{
		if (this.m_audMusicPlayer != null)
		{
			this.m_audMusicPlayer.volume = ((!this._blnEnableBGM) ? 0f : val);
		}
	}
	public void SetSEVolume(float val)
	{
		if (this.m_audSePlayer != null)
		{
			this.m_audSePlayer.volume = val;
		}
	}
	public void SetVoiceVolume(float val)
	{
		if (this.m_audVoicePlayer != null)
		{
			this.m_audVoicePlayer.volume = val;
		}
	}
	/// <summary>
	/// Resets music volume to 1 or 0, discarding any earlier SetBGMVolume value.
	/// </summary>
	public void SetEnableBGM(bool enable)
	{
		this._blnEnableBGM = enable;
		this.SetBGMVolume((!this._blnEnableBGM) ? 0f : 1f);
	}
	public void SetEnableSE(bool enable)
	{
		this._blnEnableSE = enable;
	}
	public void SetEnableVoice(bool enable)
	{
		this._blnEnableVoice = enable;
	}
	/// <summary>
	/// Unloads the previous music clip before assigning, then loads the effects for the active
	/// playback path.
	/// </summary>
	public void InitIngame_SetClip(AudioClip clip)
	{
		if (this.m_audMusicPlayer != null)
		{
			if (this.m_audMusicPlayer.clip != null)
			{
				Resources.UnloadAsset(this.m_audMusicPlayer.clip);
			}
			this.m_audMusicPlayer.clip = clip;
		}
		this.InitIngame_Se();
	}
	/// <summary>
	/// Sends each effect queued this frame to the pool in order, then empties the queue.
	/// </summary>
	private void LateUpdate()
	{
		if (this.PlaySeList.Count > 0)
		{
			for (int i = 0; i < this.PlaySeList.Count; i++)
			{
				LibSoundPoolManager.AndroidSoundPlay(this.PlaySeList[i].id, this.PlaySeList[i].volume);
			}
		}
		this.PlaySeList.Clear();
	}
	/// <summary>
	/// Unit-sound mode loads each SE_NAMES clip from Resources into the dictionary; otherwise the
	/// pool is initialised and files load asynchronously, so soundIDs stay -1 until the coroutine
	/// reaches them.
	/// </summary>
	public void InitIngame_Se()
	{
		if (DeviceTimingParam.LiveSeUseUnitSound())
		{
			for (int i = 0; i < this.SE_NAMES.Length; i++)
			{
				AudioClip clip = Resources.Load("SE/" + this.SE_NAMES[i]) as AudioClip;
				this.AddSE(clip);
			}
		}
		else
		{
			LibSoundPoolManager.AndroidSoundInit();
			base.StartCoroutine(this.GetSoundFilePath(false));
		}
	}
	/// <summary>
	/// Entries load one at a time: each streaming-assets file is awaited, its bytes written to the
	/// temporary cache, and the returned pool id stored at the same index.
	/// </summary>
	private IEnumerator GetSoundFilePath(bool timing)
	{
		for (int i = 0; i < this.SE_NAMES.Length; i++)
		{
			string streamingPath = Application.streamingAssetsPath + "/Se/" + this.SE_NAMES[i] + "_ogg.ogg";
			WWW streamingWww = new WWW(streamingPath);
			yield return streamingWww;
			string cachePath = Application.temporaryCachePath + "/" + this.SE_NAMES[i] + ".ogg";
			System.IO.File.WriteAllBytes(cachePath, streamingWww.bytes);
			this.soundIDs[i] = LibSoundPoolManager.AndroidSoundLoad(cachePath);
		}
		yield break;
	}
	public void InitIngame_SetLocalPath(string localPath)
	{
	}
	/// <summary>
	/// Unloads the music and effect-source clips, removes each SE_NAMES entry from the dictionary,
	/// and releases the pool.
	/// </summary>
	public void DestroyIngame()
	{
		if (this.m_audMusicPlayer != null)
		{
			if (this.m_audMusicPlayer.clip != null)
			{
				Resources.UnloadAsset(this.m_audMusicPlayer.clip);
			}
			this.m_audMusicPlayer.clip = null;
		}
		if (this.m_audSePlayer != null && this.m_audSePlayer.clip != null)
		{
			Resources.UnloadAsset(this.m_audSePlayer.clip);
		}
		for (int i = 0; i < this.SE_NAMES.Length; i++)
		{
			this.RemoveSE(this.SE_NAMES[i]);
		}
		LibSoundPoolManager.AndroidSoundRelease();
	}
	public void PlaySE_Ingame(string name)
	{
		if (!this._blnEnableSE)
		{
			return;
		}
		this.PlaySE(name);
	}
	public void FadeOut_Ingame(float fadeTime = 1f, Action action = null)
	{
		base.StartCoroutine(this.StartFade(fadeTime, 1f, 0f, action, false));
	}
	public void FadeIn_Ingame(float fadeTime = 1f, Action action = null)
	{
		base.StartCoroutine(this.StartFade(fadeTime, 0f, 1f, action, false));
	}
	/// <summary>
	/// Replaces the music clip with the timing clip from Resources, then registers "excellent" for
	/// the unit-sound path or loads every SE_NAMES entry into the pool otherwise.
	/// </summary>
	public void InitTiming()
	{
		if (this.m_audMusicPlayer != null)
		{
			if (this.m_audMusicPlayer.clip != null)
			{
				Resources.UnloadAsset(this.m_audMusicPlayer.clip);
			}
			this.m_audMusicPlayer.clip = (Resources.Load("SE/timing") as AudioClip);
		}
		if (DeviceTimingParam.LiveSeUseUnitSound())
		{
			for (int i = 0; i < this.SE_NAMES.Length; i++)
			{
				AudioClip clip = Resources.Load("SE/excellent") as AudioClip;
				this.AddSE(clip);
			}
		}
		else
		{
			LibSoundPoolManager.AndroidSoundInit();
			base.StartCoroutine(this.GetSoundFilePath(true));
		}
	}
	public void DestroyTiming()
	{
		if (this.m_audMusicPlayer != null)
		{
			if (this.m_audMusicPlayer.clip != null)
			{
				Resources.UnloadAsset(this.m_audMusicPlayer.clip);
			}
			this.m_audMusicPlayer.clip = null;
		}
		if (this.m_audSePlayer != null && this.m_audSePlayer.clip != null)
		{
			Resources.UnloadAsset(this.m_audSePlayer.clip);
		}
		this.RemoveSE("excellent");
		LibSoundPoolManager.AndroidSoundRelease();
	}
	public float FltPlayTime_Timing
	{
		get
		{
			return (!(this.m_audMusicPlayer != null)) ? 0f : this.m_audMusicPlayer.time;
		}
		set
		{
			if (this.m_audMusicPlayer != null)
			{
				this.m_audMusicPlayer.time = value;
			}
		}
	}
	public bool BlnPlaying_Timing
	{
		get
		{
			return this.m_audMusicPlayer != null && this.m_audMusicPlayer.isPlaying;
		}
	}
	/// <summary>
	/// Writes volume directly, bypassing the BGM enable flag.
	/// </summary>
	public float FltMusicVolume_Timing
	{
		get
		{
			return (!(this.m_audMusicPlayer != null)) ? 0f : this.m_audMusicPlayer.volume;
		}
		set
		{
			if (this.m_audMusicPlayer != null)
			{
				this.m_audMusicPlayer.volume = value;
			}
		}
	}
	/// <summary>
	/// Forces a single non-looping play at full volume regardless of the BGM enable flag.
	/// </summary>
	public void PlayBGM_Timing()
	{
		if (this.m_audMusicPlayer != null)
		{
			this.m_audMusicPlayer.loop = false;
			this.m_audMusicPlayer.volume = 1f;
			this.m_audMusicPlayer.Play();
		}
	}
	public void PauseBGM_Timing()
	{
		if (this.m_audMusicPlayer != null)
		{
			this.m_audMusicPlayer.Pause();
		}
	}
	public void StopBGM_Timing()
	{
		if (this.m_audMusicPlayer != null)
		{
			this.m_audMusicPlayer.Stop();
		}
	}
	/// <summary>
	/// Goes through PlaySE, so it is queued to the pool unless unit sound is used.
	/// </summary>
	public void PlaySE_Timing()
	{
		this.PlaySE("excellent");
	}
}
