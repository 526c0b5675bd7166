/*
 * Keeps the current story position in player preferences and builds asset and image names for
 * story screens. SaveStory writes three integers, which GetSaveStory and IntStoryIndex read back.
 * StoryClear drops the playing story and music held in memory and deletes the three stored keys.
 * The asset helpers join the story server file code, a fixed subfolder and a name.
 */
using UnityEngine;

public class StoryUtility : Singleton<StoryUtility> {

	/// <summary>
	/// ストーリーのデータ保管
	/// </summary>
	public static void SaveStory(UserStoryData story, int idx) {

		// Chapter is stored under STORY and Selection under CHAPTER, and GetSaveStory reads them
		// back in the same pairing, so the two must change together.
		PlayerPrefsWrapper.WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumStory.STORY, story.Chapter);
		PlayerPrefsWrapper.WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumStory.CHAPTER, story.Selection);
		PlayerPrefsWrapper.WrapPPrefs.SetInt(PlayerPrefsWrapper.EnumStory.POINT, idx);
	}

	/// <summary>
	/// 各種データ取得
	/// </summary>
	/// <value>The index of the int story.</value>
	public static int IntStoryIndex {
		get {
			bool exist;
			// The existence flag is thrown away, so callers cannot tell a stored index from a
			// missing key.
			return PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumStory.POINT, out exist);
		}
	}

	public static UserStoryData GetSaveStory() {
		bool exist;

		// The stored Chapter and Selection go to GetChapter in that order, and neither read's
		// exist flag is checked.
		return DataManager.GetUserStoryData().GetChapter(
			PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumStory.STORY, out exist),
			PlayerPrefsWrapper.WrapPPrefs.GetInt(PlayerPrefsWrapper.EnumStory.CHAPTER, out exist)
			);
	}

	public static void StoryClear() {
		DataManager.GetUserStoryData().PlayingStory = null;
		DataManager.GetUserMusicStatusData().PlayingMusic = null;

		PlayerPrefsWrapper.WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumStory.STORY);
		PlayerPrefsWrapper.WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumStory.CHAPTER);
		PlayerPrefsWrapper.WrapPPrefs.DeleteKey(PlayerPrefsWrapper.EnumStory.POINT);
	}

	public static string StoryLargeIconAssetName() {
		return "slc_001";
	}

	public static string StoryLargeIconAsset() {
		return ContentData.GetServerFileCode(ContentData.EnumServerFileCode.Story) + "/01/" + StoryLargeIconAssetName();
	}

	public static string StoryFaceAssetName() {
		return "scf_001";
	}

	public static string StoryFaceAsset() {
		return ContentData.GetServerFileCode(ContentData.EnumServerFileCode.Story) + "/02/" + StoryFaceAssetName();
	}

	public static string StoryBackGroundAssetName(int index) {
		// Integer division puts fifteen indexes on each background asset: indexes 0 to 14 give
		// sbg_001, 15 gives sbg_002 and 31 gives sbg_003.
		return "sbg_" + ((index / 15) + 1).ToString("000");
	}

	public static string StoryBackGroundAsset(int index) {
		return ContentData.GetServerFileCode(ContentData.EnumServerFileCode.Story) + "/03/" + StoryBackGroundAssetName(index);
	}

	public static string StoryLargeIconImage(int cid, int index) {
		// Both numbers are padded to at least two digits, so cid 3 and index 7 give
		// IconLarge03_07, while 100 or more prints in full.
		return "IconLarge" + cid.ToString("00") + "_" + index.ToString("00");
	}

	public static string StoryFaceImage(int cid, int index) {
		return "Face" + cid.ToString("00") + "_" + index.ToString("00");
	}

	public static string StoryBackGroundImage(int index) {
		return "BackGround" + index.ToString("00");
	}
}
