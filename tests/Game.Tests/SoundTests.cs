// Sound: SoundManager's settings, BGM, SE and voices by voice group through SoundUtility and MasterVoiceData.
using System.IO;
using PlayerPrefsWrapper;
using UnityEngine;
using Xunit;

public class SoundTests
{
	// A sound bundle as the title's download leaves it: the file on the device and its row in the
	// download list.
	internal static void PutSound(string name, float seconds)
	{
		string path = ResourceManager.GetLocalPath(name + ContentData.FILENAME_EXTENSION);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		byte[] bytes = SmileBuilder.SilentWav(seconds);
		File.WriteAllBytes(path, bytes);
		string hash = System.Convert.ToHexString(System.Security.Cryptography.MD5.HashData(bytes)).ToLowerInvariant();
		FileDownloadUtility.ExecDlListSQL("INSERT INTO master_download_list (file_path, file_hash, flag_download, genre_download) VALUES ('" + name + "', '" + hash + "', 1, 0)");
	}

	// The sources SoundManager adds in Awake: music, SE, voice.
	static AudioSource Source(int i) { return Singleton<SoundManager>.Instance.GetComponents<AudioSource>()[i]; }

	[Fact]
	public void VoicesAndBgmLoadByGroupAndPlayAsTheSavedSettingsAllow()
	{
		string dir = Device.NewFolder(), bgm = null;
		bool voice = false, se = false, quietVoice = true, quietSe = true;
		float offVolume = -1f, onVolume = -1f;
		Device.Run(dir, () =>
		{
			WrapPPrefs.SetInt(EnumSetting.BGM, 1);	// a stored 1 is off, as SettingDialog saves it
			WrapPPrefs.SetInt(EnumSetting.VOICE, 0);
			Resources.Provide("SE/decided", AudioClip.Create("decided", 4000, 1, 8000, false));	// the built-in SE
			Backend.Login("Sound", 2);
			PutSound("11/02/ac_2003", 0.5f);		// the title voice of member 2
			PutSound("11/00/01/s_101", 3f);			// the story BGM
			PrefabParts.Prefab("Prefabs/Menu/SoundObject", typeof(SoundObject));	// the sound prefab
			GameObject page = new GameObject("Page");

			SoundUtility.ExecVoice(page.transform, ContentData.EnumVoiceGroup.Title, 2);
			voice = EngineHost.RunUntil(() => Singleton<SoundManager>.Instance.BlnVoicePlaying, 300);
			SoundUtility.ExecBGM(page.transform, ContentData.EnumVoiceGroup.StoryBGM);
			Assert.True(EngineHost.RunUntil(() => Singleton<SoundManager>.Instance.BlnMusicPlaying, 300));
			bgm = Source(0).clip.name;
			EngineHost.RunFrames(90);
			offVolume = Source(0).volume;
			Singleton<SoundManager>.Instance.SetEnableBGM(true);
			onVolume = Source(0).volume;

			SoundManager.PlayDecidedStatic();
			se = Source(1).isPlaying;
		});
		Assert.True(voice);
		Assert.Equal("s_101", bgm);
		Assert.Equal(0f, offVolume);
		Assert.Equal(1f, onVolume);
		Assert.True(se);

		// Voice and SE off: the voice loads but is not heard, nor is the SE.
		Device.Run(dir, () =>
		{
			WrapPPrefs.SetInt(EnumSetting.VOICE, 1);
			WrapPPrefs.SetInt(EnumSetting.SE, 1);
			Resources.Provide("SE/decided", AudioClip.Create("decided", 4000, 1, 8000, false));
			TitleSequence.CreateSceneObjects();
			PrefabParts.Prefab("Prefabs/Menu/SoundObject", typeof(SoundObject));
			GameObject page = new GameObject("Page");
			SoundUtility.ExecVoice(page.transform, ContentData.EnumVoiceGroup.Title, 2);
			quietVoice = EngineHost.RunUntil(() => ResourceManager.Instance.FindResource("11/02/ac_2003") is AssetBundleResourceObject v && v.IsConstructed(), 120)
				&& !Singleton<SoundManager>.Instance.BlnVoicePlaying;
			SoundManager.PlayDecidedStatic();
			quietSe = !Source(1).isPlaying;
		});
		Assert.True(quietVoice);
		Assert.True(quietSe);
	}

	[Fact]
	public void ChangeToFadeSwapsTheClipAfterTheFadeOutAndOnlyTheLastRequestWins()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			TitleSequence.CreateSceneObjects();
			SoundManager sound = Singleton<SoundManager>.Instance;
			AudioClip a = AudioClip.Create("a", 8000 * 60, 1, 8000, false), b = AudioClip.Create("b", 8000 * 60, 1, 8000, false),
				c = AudioClip.Create("c", 8000 * 60, 1, 8000, false);

			// Nothing playing: the clip starts at once and fades in over a second.
			sound.ChangeToFade(a);
			Assert.Equal("a", Source(0).clip.name);
			Assert.True(sound.BlnMusicPlaying);
			EngineHost.RunFrames(70);
			Assert.Equal(1f, Source(0).volume);

			// Asking for the playing clip again does not restart it.
			float before = Source(0).time;
			sound.ChangeToFade(a);
			EngineHost.Step();
			Assert.True(Source(0).time > before);

			// b then c during the fade out: a plays on until the fade ends, then only c comes in.
			sound.ChangeToFade(b);
			EngineHost.RunFrames(30);
			Assert.True(Source(0).volume < 0.6f);
			sound.ChangeToFade(c);
			Assert.Equal("a", Source(0).clip.name);
			bool sawB = false;
			EngineHost.RunUntil(() => { sawB |= Source(0).clip.name == "b"; return false; }, 100);
			Assert.False(sawB);
			Assert.Equal("c", Source(0).clip.name);
			Assert.True(sound.BlnMusicPlaying);

			// A released fade out clears the clip, so the same clip then starts again at once.
			bool faded = false;
			sound.FadeOut(0.5f, () => faded = true, true);
			EngineHost.RunUntil(() => faded, 120);
			Assert.Null(Source(0).clip);
			sound.ChangeToFade(c);
			Assert.Equal(0f, Source(0).time);
			Assert.True(sound.BlnMusicPlaying);
		});
	}
}
