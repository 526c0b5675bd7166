// Timing calibration and device offsets: TimingCtrl, TimingSettindDialog, DeviceTimingParam and the TIMING setting.
using PlayerPrefsWrapper;
using UnityEngine;
using Xunit;
using static PrefabParts;

public class TimingTests
{
	// The timing-setting prefab: its slider, wired to the dialog's UpdateValue, and the value label.
	static void CreateTimingPrefabs()
	{
		Dialogs();
		const string prefab = "Prefabs/Option/TimingSettingDialog";
		Prefab(prefab, typeof(TimingSettindDialog));
		Part(prefab, "RootTiming/LblValue", typeof(UILabel));
		Part(prefab, "RootTiming/SldSlider", typeof(UISlider)).GetComponent<UISlider>().onChange
			.Add(new EventDelegate(() => Object.FindObjectOfType<TimingSettindDialog>().UpdateValue()));
	}

	static float PlayTime() { return Singleton<SoundManager>.Instance.FltPlayTime_Timing; }

	[Fact]
	public void ATapInAToneWindowIsMeasuredCorrectedForTheDeviceAndKeptAsTheTimingSetting()
	{
		int measured = 0, saved = 0;
		string label = null;
		bool pageHidden = false, pageBack = false, statusBack = false, ended = false;
		float applied = 0f;
		Device.Run(Device.NewFolder(), () =>
		{
			SystemInfo.deviceModel = "Sony SO-01G";		// offset -8
			Backend.Login("Timing");
			SceneChanger changer = MenuTests.CreateMenuScene();
			EngineHost.RunUntil(() => MenuStatusSetting.TranGetRoot.FindChild("PrefabHome(Clone)") != null, 600);
			CreateTimingPrefabs();
			// The calibration track: 15 seconds, its high tones at 5.5, 7.5, 9.5, 11.5 and 13.5.
			Resources.Provide("SE/timing", AudioClip.Create("timing", 8000 * 15, 1, 8000, false));

			// Option's timing button: the timing object on the option page.
			GameObject timing = new GameObject("TimingCtrl");
			TimingCtrl ctrl = timing.AddComponent<TimingCtrl>();
			ctrl.m_tutorialTexture = new GameObject("TxuTutorial").AddComponent<UITexture>();
			EngineHost.RunFrames(2);
			pageHidden = !MenuStatusSetting.TranGetRoot.FindChild("PrefabHome(Clone)").gameObject.activeSelf;
			Tap(Object.FindObjectOfType<DefaultDialog>(), DialogButtonPosition.Right);		// OK: start
			Assert.True(EngineHost.RunUntil(() => Singleton<SoundManager>.Instance.BlnPlaying_Timing, 120));

			EngineHost.RunUntil(() => PlayTime() >= 3f, 600);
			ctrl.OnPressTiming();			// no tone near: not counted
			EngineHost.RunUntil(() => PlayTime() >= 5.42f, 600);
			float tap = PlayTime();
			ctrl.OnPressTiming();			// the first tone, early
			measured = (int)((5.5f - tap) * 100);
			EngineHost.RunUntil(() => PlayTime() >= 5.7f, 600);
			ctrl.OnPressTiming();			// the same tone again: not counted

			// The track ends at 14 s: the setting dialog shows the average, corrected for the device.
			Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<TimingSettindDialog>() != null, 900));
			EngineHost.RunFrames(15);
			label = Object.FindObjectOfType<TimingSettindDialog>().transform.FindChild("DialogBase/RootTiming/LblValue").GetComponent<UILabel>().text;
			Tap(Object.FindObjectOfType<TimingSettindDialog>(), DialogButtonPosition.Right);	// Keep
			ended = EngineHost.RunUntil(() => timing == null, 120);
			bool has;
			saved = WrapPPrefs.GetInt(EnumSetting.TIMING, out has);
			applied = DeviceTimingParam.GetTiming(saved);
			pageBack = MenuStatusSetting.TranGetRoot.FindChild("PrefabHome(Clone)").gameObject.activeSelf;
			statusBack = MenuStatusSetting.GobjGetStatusObject.activeInHierarchy;
		});
		Assert.True(pageHidden);
		Assert.InRange(measured, 5, 8);
		Assert.Equal((measured + 8).ToString(), label);
		Assert.True(ended);
		Assert.Equal(measured + 8, saved);
		Assert.Equal(measured / 100f, applied, 4);
		Assert.True(pageBack);
		Assert.True(statusBack);
	}

	// GetTiming and Correction on a device of that model name (each start of the app looks the
	// device up once).
	static string Offsets(string model)
	{
		string result = null;
		Device.Run(Device.NewFolder(), () =>
		{
			SystemInfo.deviceModel = model;
			result = DeviceTimingParam.GetDevice().deviceModel + " " + DeviceTimingParam.Correction(10) + " " + DeviceTimingParam.GetTiming(10)
				+ (DeviceTimingParam.LiveSeUseUnitSound() ? " unit" : "");
		});
		return result;
	}

	[Fact]
	public void TheDeviceIsFoundByItsModelNameOrOneCloseWordAndOtherwiseHasNoOffset()
	{
		Assert.Equal("SH-01F 31 -0.11", Offsets("SHARP SH-01F"));			// the name within the model
		Assert.Equal("SO-05F(Tablet) 31 -0.11", Offsets("Sony SO-05F"));	// one listed name holds a word of it
		Assert.Equal("Nexus 6 13 0.07 unit", Offsets("motorola Nexus 6"));	// the one device on the sound unit
		Assert.Equal("Unknown 10 0.1", Offsets("Nexus"));					// a word of several: none
		Assert.Equal("Unknown 10 0.1", Offsets("Headless"));
	}
}
