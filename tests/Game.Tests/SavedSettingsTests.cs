// Saved settings through WrapPPrefs survive a restart of the app on the same data folder.
using PlayerPrefsWrapper;
using UnityEngine;
using Xunit;

public class SavedSettingsTests
{
	[Fact]
	public void TypedAndEncodedValuesSurviveARestart()
	{
		// Both runs share this one data folder, so the second run can only see what the first run
		// persisted.
		string dir = Device.NewFolder();
		Device.Run(dir, () =>
		{
			WrapPPrefs.SetInt(EnumSetting.BGM, 1);
			WrapPPrefs.SetFloat(EnumSetting.TIMING, -12.5f);
			WrapPPrefs.SetBool(EnumTutorial.LIVE, true);
			WrapPPrefs.SetPrefsEncode(EnumApiCookie.UNIQUE, "uid-ユーザ");
			WrapPPrefs.SetInt(EnumSetting.SE, 1);
			// SE is written and then deleted, so after the restart it must read as absent instead
			// of holding the stored 1.
			WrapPPrefs.DeleteKey(EnumSetting.SE);
		});
		int bgm = 0;
		float timing = 0f;
		// hasSe starts true, so the assertion only passes if GetInt really reports the deleted key
		// as missing.
		bool live = false, hasSe = true;
		string uid = null, rawKey = null;
		Device.Run(dir, () =>
		{
			bool has;
			bgm = WrapPPrefs.GetInt(EnumSetting.BGM, out has);
			timing = WrapPPrefs.GetFloat(EnumSetting.TIMING, out has);
			live = WrapPPrefs.GetBool(EnumTutorial.LIVE, out has);
			WrapPPrefs.GetInt(EnumSetting.SE, out hasSe);
			uid = WrapPPrefs.GetPrefsDecode(EnumApiCookie.UNIQUE);
			// The raw string under the key name must be the Base64 of the value's UTF-8 bytes, not
			// the plain text; the non-ASCII part makes the byte encoding matter.
			rawKey = PlayerPrefs.GetString("EnumApiCookie.UNIQUE");
		});
		Assert.Equal(1, bgm);
		Assert.Equal(-12.5f, timing);
		Assert.True(live);
		Assert.False(hasSe);
		Assert.Equal("uid-ユーザ", uid);
		Assert.Equal(System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("uid-ユーザ")), rawKey);
	}
}
