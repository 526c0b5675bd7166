// What the title's requests and downloads rest on: the version check, retries and
// the error dialog of a failing connection, the download list and the files it lists, and a named
// resource loaded from the CDN, then from the disk cache.
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using Xunit;

public class ConnectionTests
{
	/// <summary>
	/// Finds the named GameObject and returns its DefaultDialog, or null when no object of that
	/// name exists; the tests look up the error dialogs by their object names.
	/// </summary>
	static DefaultDialog Dialog(string name)
	{
		GameObject go = GameObject.Find(name);
		return go == null ? null : go.GetComponent<DefaultDialog>();
	}

	[Fact]
	public void ANewerAppOnTheServerOpensTheUpdatePathAndDropsTheCallback()
	{
		// Both flags start true, so the asserts below pass only if the run sets them false; a
		// throw inside the run leaves them true.
		bool called = true, upToDate = true;
		string url = null, level = null, market = null;
		// The server now reports a version above the device's "1.0.0"; the finally puts it back
		// because every test shares this one server through Backend.Server.
		Backend.Server.AppVersion = "1.0.1";
		try
		{
			Device.Run(Device.NewFolder(), () =>
			{
				TitleSequence.CreateSceneObjects();
				called = TitleSequence.Wait(done => Connect201ReceiveUserInfos.StartConnection(done));
				upToDate = Title.checkAppVersion();
				DefaultDialog dialog = Dialog("gobjError");
				// Presses the error dialog's centre button, after which the test expects the
				// market URL to have been opened and TitleScene loaded.
				dialog.m_actButtonClick(dialog, null, DialogButtonPosition.Center);
				url = Application.lastOpenedURL;
				level = Application.loadedLevelName;
				market = AppConstant.APP_DL_MARKET_URL;
			});
		}
		finally { Backend.Server.AppVersion = "1.0.0"; }
		Assert.False(called);
		Assert.False(upToDate);
		Assert.Equal(market, url);
		Assert.Equal("TitleScene", level);
	}

	[Fact]
	public void AFailingConnectionTriesThreeTimesThenOpensTheErrorDialog()
	{
		bool called = true, dialogOpen = false;
		int left = -1;
		Device.Run(Device.NewFolder(), () =>
		{
			TitleSequence.CreateSceneObjects();
			// Four failures are queued and three tries are expected, so FailuresLeft should read 1
			// once the dialog has opened.
			Backend.Server.FailNextRequests(4);
			called = TitleSequence.Wait(done => Connect101ExistLogin.StartConnection(done));
			left = Backend.Server.FailuresLeft;
			dialogOpen = Dialog("gobjConnectionError") != null;
			// Clears the queue inside the run so the shared server answers the next test's
			// requests normally.
			Backend.Server.FailNextRequests(0);
		});
		Assert.False(called);
		Assert.Equal(1, left);
		Assert.True(dialogOpen);
	}

	[Fact]
	public void TheDownloadListAndAListedFileAreCopiedFromTheCdn()
	{
		string status = null;
		bool listCurrent = false;
		Device.Run(Device.NewFolder(), () =>
		{
			TitleSequence.CreateSceneObjects();
			// A fresh device folder holds no download list, so the version check starts false.
			Assert.False(FileDownloadUtility.BlnCheckVersion());
			// A reply whose index differs from the list's has the list copied before its callback.
			Assert.True(TitleSequence.Wait(done => Connect101ExistLogin.StartConnection(done)));
			listCurrent = FileDownloadUtility.BlnCheckVersion();
			// The listed master file is reported DOWNLOAD before it is fetched and LOCAL
			// afterwards.
			Assert.Equal(FileDownloadUtility.FILE_STATUS.DOWNLOAD, FileDownloadUtility.CheckFileExistAndHash("50/00/md_001"));
			Assert.True(TitleSequence.Download("50/00/md_001"));
			status = FileDownloadUtility.CheckFileExistAndHash("50/00/md_001").ToString();
		});
		Assert.True(listCurrent);
		Assert.Equal("LOCAL", status);
	}

	[Fact]
	public void AResourceComesFromTheCdnThenFromTheDiskCache()
	{
		// Both runs use the same folder, so the second start of the app finds the cache the first
		// one filled.
		string dir = Device.NewFolder(), first = null, second = null;
		byte[] bytes = null, again = null;
		Device.Run(dir, () =>
		{
			TitleSequence.CreateSceneObjects();
			Assert.True(TitleSequence.Download(ContentData.FILENAME_DLLISTDB));
			bytes = Load(out first);
		});
		Device.Run(dir, () =>
		{
			TitleSequence.CreateSceneObjects();
			again = Load(out second);
		});
		Assert.StartsWith(Backend.Server.ResourceUrl, first);
		Assert.StartsWith("file://", second);
		// The expected bytes are those of the master file that the server wrote into its resource
		// folder.
		byte[] served = File.ReadAllBytes(Path.Combine(Backend.Server.ResourceFolder, "50/00/md_001.smile"));
		Assert.Equal(served, bytes);
		Assert.Equal(served, again);
	}

	// The master database as a named resource through ResourceManager, held as the screens hold theirs.
	static byte[] Load(out string url)
	{
		bool loaded = false;
		var res = new TResourceAutoPtr<AssetBundleResourceObject>(
			Singleton<ResourceManager>.Instance.CreateResourceObject<AssetBundleResourceObject>("50/00/md_001", o => loaded = true));
		// Runs up to 600 frames, waiting for the load callback to set loaded.
		Assert.True(EngineHost.RunUntil(() => loaded, 600));
		Assert.True(res.Ptr.IsConstructed());
		url = res.Ptr.GetWWW().url;
		return ((TextAsset)res.Ptr.GetAssetBundle().mainAsset).bytes;
	}
}
