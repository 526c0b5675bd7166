// The host's part of the title scene. In the game the engine loads the title scene, whose objects
// (Title, DontDestroyLoader, launch) start it; the scenes are art and aren't here, so this creates
// in code what the scene holds and runs the title's server sequence through the public pieces that
// Title's private steps call (Title.Start, checkInfo, fileDonwloadMain, downloadFileToRetry,
// openingDownload), and the new player's registration at the tutorial's end (TutorialResultMenu,
// NameChangeDialog).
using System;
using System.Data;
using PlayerPrefsWrapper;
using UnityEngine;

public static class TitleSequence
{
	// Frames a step may take before it counts as stuck (two minutes of game time).
	const int MaxFrames = 60 * 120;

	// The title scene's objects: the persistent managers, the ad-tracking start, and Title.Start's
	// own first steps.
	public static void CreateSceneObjects()
	{
		new GameObject("DontDestroyLoader").AddComponent<DontDestroyLoader>();
		new GameObject("launch").AddComponent<launch>();
		AppConstant.InitializeKpi();
		WrapPPrefs.DeleteKey<EnumApiCookie>(EnumApiCookie.IV);
		EngineHost.Step();
	}

	public static bool HasAccount
	{
		get { bool has; WrapPPrefs.GetString<EnumApiCookie>(EnumApiCookie.UNIQUE, out has); return has; }
	}

	// Title.checkInfo: 101 and the version check, the download list and the files it lists before
	// the tips, player data (201) for a known player, then a pending purchase receipt (355).
	public static bool CheckInfo()
	{
		if (!Wait(done => Connect101ExistLogin.StartConnection(done))) return false;
		if (!Title.checkAppVersion()) return false;
		if (!FileDownloadUtility.BlnCheckVersion() && !Download(ContentData.FILENAME_DLLISTDB)) return false;
		if (!DownloadFiles(ContentData.EnumDownloadGenre.StatusBeforeTips)) return false;
		if (HasAccount) {
			DataManager.BlnFrameWait = true;
			if (!Wait(done => Connect201ReceiveUserInfos.StartConnection(done))) return false;
		}
		return Wait(done => AccountUtility.CheckKey(done));
	}

	// Title.fileDonwloadMain: each listed file that is missing or stale is fetched, and every file
	// gets its flag.
	public static bool DownloadFiles(ContentData.EnumDownloadGenre genre)
	{
		DataTable dt = FileDownloadUtility.GetDownloadFileList(genre);
		if (dt == null) return true;
		foreach (DataRow row in dt.Rows) {
			string file = (string)row["file_path"];
			if (FileDownloadUtility.CheckFileExistAndHash(file) == FileDownloadUtility.FILE_STATUS.DOWNLOAD && !Download(file)) return false;
			FileDownloadUtility.UpdateDownloadFlag(file);
		}
		return true;
	}

	// Title.openingDownload and setOpeningAudio: the opening movie is fetched unless it is LOCAL, then
	// the opening music loads through the ResourceManager and fades in, where the movie would start.
	public static bool Opening()
	{
		if (FileDownloadUtility.CheckFileExistAndHash(ContentData.FILENAME_OPENINGMOVIE) != FileDownloadUtility.FILE_STATUS.LOCAL
			&& !Download(ContentData.FILENAME_OPENINGMOVIE)) return false;
		TResourceAutoPtr<AssetBundleResourceObject> music = new TResourceAutoPtr<AssetBundleResourceObject>();
		AudioClip clip = null;
		bool loaded = Wait(done => music.Reset(Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>(ContentData.FILENAME_OPENINGMUSIC, o => {
			AssetResourceObject a = o as AssetResourceObject;
			if (!o.IsFailed() && a != null) clip = a.GetAssetBundle().mainAsset as AudioClip;
			done();
		})));
		return loaded && clip != null && Wait(done => Singleton<SoundManager>.Instance.ChangeToFade(clip, false, done, 0.0f));
	}

	// Title.downloadFileToRetry: up to three tries, one second apart.
	public static bool Download(string file)
	{
		for (int count = 0; count < 3; count++) {
			if (count > 0) EngineHost.RunFrames((int)(1f / EngineHost.FrameTime));
			HttpDataGetUtility.DataCopy(file);
			EngineHost.RunUntil(() => HttpDataGetUtility._BlnCopyFinish || HttpDataGetUtility._BlnError, MaxFrames);
			if (HttpDataGetUtility._BlnCopyFinish && !HttpDataGetUtility._BlnError) return true;
		}
		return false;
	}

	// The tutorial's end: TutorialResultMenu keeps the rank and the gifts, NameChangeDialog sends
	// them with the name and the chosen member (402), then the player data (201).
	public static bool NewPlayer(string name, int cid, LiveRank rank)
	{
		UserItemData items = DataManager.GetUserItemData();
		items.SetTutorialRank(rank);
		items.GetTutorialCostume();
		items.GetTutorialGoods();
		bool sent = Wait(done => Connect402SignifyCreateUserDate.StartConnection(name, cid, Saved(EnumTutorialScore.RANK),
			Saved(EnumTutorialScore.COSTUME_CID), Saved(EnumTutorialScore.COSTUME_PID), Saved(EnumTutorialScore.COSTUME_ID),
			Saved(EnumTutorialScore.GOODS_CID_1), Saved(EnumTutorialScore.GOODS_PID_1), Saved(EnumTutorialScore.GOODS_ID_1),
			Saved(EnumTutorialScore.GOODS_CID_2), Saved(EnumTutorialScore.GOODS_PID_2), Saved(EnumTutorialScore.GOODS_ID_2),
			Saved(EnumTutorialScore.GOODS_CID_3), Saved(EnumTutorialScore.GOODS_PID_3), Saved(EnumTutorialScore.GOODS_ID_3),
			Saved(EnumTutorialScore.GOODS_CID_4), Saved(EnumTutorialScore.GOODS_PID_4), Saved(EnumTutorialScore.GOODS_ID_4),
			Saved(EnumTutorialScore.GOODS_CID_5), Saved(EnumTutorialScore.GOODS_PID_5), Saved(EnumTutorialScore.GOODS_ID_5),
			Saved(EnumTutorialScore.GOODS_CID_6), Saved(EnumTutorialScore.GOODS_PID_6), Saved(EnumTutorialScore.GOODS_ID_6), done));
		if (!sent || !ConnectErrorCheckUtility.Check402Error()) return false;
		return Wait(done => Connect201ReceiveUserInfos.StartConnection(done));
	}

	// A saved tutorial result, -1 when it was never saved (as NameChangeDialog reads them).
	static int Saved(EnumTutorialScore key)
	{
		bool has;
		int value = WrapPPrefs.GetInt(key, out has);
		return has ? value : -1;
	}

	// Starts a request (or any step with a callback) and runs frames until the callback has come.
	public static bool Wait(Action<Action> start)
	{
		bool done = false;
		start(() => done = true);
		return EngineHost.RunUntil(() => done, MaxFrames);
	}
}
