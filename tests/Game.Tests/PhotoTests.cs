// Photos: FrameCaptureManager's captures, PictureSelectDialog and PictureDecisionDialog, ScreenShotScript's upload to the bucket.
using System;
using System.IO;
using PlayerPrefsWrapper;
using UnityEngine;
using Xunit;
using static PrefabParts;

/// <summary>
/// The photo tests capture through FrameCaptureManager, pick a slot in the select dialog, confirm
/// in the decision dialog, and check the upload flags, the local files and the files the bucket
/// serves.
/// </summary>
public class PhotoTests
{
	// The two photo dialogs' prefabs: the current photo and five capture slots, each with its
	// button and texture; the decision dialog's picture.
	static void CreatePrefabs()
	{
		// DialogBase's parts are prepared first, since both photo dialogs open inside it.
		Dialogs();
		const string select = "Prefabs/Dialog/PictureSelectDialog", decision = "Prefabs/Dialog/PictureDecisionDialog";
		Prefab(select, typeof(PictureSelectDialog));
		Part(select, "DialogRoot", typeof(UIGrid));
		// The loop runs to 5, making six slots. Slot 0 is the current photo and slots 1 to 5 are
		// the captures.
		for (int i = 0; i <= 5; i++)
		{
			Part(select, "DialogRoot/RootPicture" + i + "/EvtPicture", typeof(UISprite), typeof(CustomButton));
			Part(select, "DialogRoot/RootPicture" + i + "/Tex", typeof(UITexture));
		}
		// Only slot 0 gets the selection mark and the default member sprite.
		foreach (string s in new[] { "SprSelect", "SprDefault" }) Part(select, "DialogRoot/RootPicture0/" + s, typeof(UISprite));
		Prefab(decision, typeof(PictureDecisionDialog));
		Part(decision, "DialogRoot/SprDefault", typeof(UISprite));
		Part(decision, "DialogRoot/Tex", typeof(UITexture));
	}

	/// <summary>
	/// This maps a rawdata path to the file's place on the device.
	/// </summary>
	static string Raw(string path) { return ResourceManager.GetRawdataLocalPath(path); }

	// Three captures in the flashback, then the select dialog as the flashback's end opens it.
	static PictureSelectDialog CaptureThreeAndSelect(Action<DialogBase, object> closed)
	{
		int done = 0;
		for (int i = 0; i < 3; i++)
		{
			int index = i;
			// Each shutter's callback counts only the captures that succeed. A Step follows each
			// one before the next is taken.
			Singleton<FrameCaptureManager>.Instance.Shutter(index, failed => { if (!failed) done++; });
			EngineHost.Step();
		}
		// All three captures must succeed before the dialog is filled.
		Assert.Equal(3, done);
		CreatePrefabs();
		PictureSelectDialog dialog = DialogUtil.OpenDialog<PictureSelectDialog>("Prefabs/Dialog/PictureSelectDialog", false);
		dialog.SetPicture(Singleton<FrameCaptureManager>.Instance.ListTumbnail, 3);
		// The close callback may be null; the upload-failure test passes null.
		dialog.m_actCloseDialog = closed;
		// Thirty frames let the opening animation run before any slot is tapped.
		EngineHost.RunFrames(30);
		return dialog;
	}

	// Slot pos of the select dialog, then the decision dialog's right button.
	static void Choose(PictureSelectDialog dialog, int pos)
	{
		// Inside the instance, the dialog's content sits under DialogBase, so slot paths start
		// there.
		EventDelegate.Execute(dialog.transform.FindChild("DialogBase/DialogRoot/RootPicture" + pos + "/EvtPicture").GetComponent<CustomButton>().onClick);
		EngineHost.RunFrames(30);
		// The decision dialog is found by type, and its right button confirms the choice.
		Tap(UnityEngine.Object.FindObjectOfType<PictureDecisionDialog>(), DialogButtonPosition.Right);
	}

	[Fact]
	public void AChosenCaptureIsUploadedServedBackAtItsKeyAndKeptAsTheSupportPhoto()
	{
		string slots = null, defaultIcon = null, memberIcon = null;
		byte[] thumb = null, image = null, servedThumb = null, servedImage = null, keptIcon = null, keptLarge = null;
		bool closed = false, tmpGone = false;
		int flags = -1, listLeft = -1;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Photo");
			PictureSelectDialog dialog = CaptureThreeAndSelect((d, o) => closed = true);
			Transform root = dialog.transform.FindChild("DialogBase/DialogRoot");
			for (int i = 1; i <= 5; i++)
			{
				Transform pic = root.FindChild("RootPicture" + i);
				// An active slot adds its texture's width and an inactive one adds "-", so three
				// captures give "320 320 320 - - ".
				slots += pic.gameObject.activeSelf ? pic.FindChild("Tex").GetComponent<UITexture>().mainTexture.width + " " : "- ";
			}
			// No support photo yet: slot 0 shows the member's default picture.
			defaultIcon = root.FindChild("RootPicture0/SprDefault").GetComponent<UISprite>().spriteName;
			memberIcon = DataManager.GetUserStatusData().MasterCharactor.DefaultThumbnail;
			// Slot i shows capture i − 1, so the bytes of capture 1 are read here before slot 2 is
			// chosen.
			thumb = Singleton<FrameCaptureManager>.Instance.ListTumbnail[1];
			image = File.ReadAllBytes(Raw(FrameCaptureManager.GetTmpFilePath(1)));

			Choose(dialog, 2);
			Assert.True(EngineHost.RunUntil(() => closed, 600));
			bool has;
			// Thumbnail flag × 10 + image flag gives 0 only when both are cleared. For example, a
			// pending thumbnail with a finished image would give 10.
			flags = WrapPPrefs.GetInt(EnumImageUpload.THUMBNAIL, out has) * 10 + WrapPPrefs.GetInt(EnumImageUpload.IMAGE, out has);
			listLeft = Singleton<FrameCaptureManager>.Instance.ListTumbnail.Length;
			// After a successful upload, the unchosen captures' temporary files are deleted and
			// the thumbnail list is emptied.
			tmpGone = !File.Exists(Raw(FrameCaptureManager.GetTmpFilePath(0))) && !File.Exists(Raw(FrameCaptureManager.GetTmpFilePath(2)));
			keptIcon = File.ReadAllBytes(Raw(FrameCaptureManager.GetThumbnailFilePath()));
			// The chosen capture is kept at the thumbnail path and at temporary index −1, the
			// large image.
			keptLarge = File.ReadAllBytes(Raw(FrameCaptureManager.GetTmpFilePath(-1)));

			// The icons as others' devices fetch them.
			WWW small = new WWW(ResourceManager.GetRawdataURL(DataManager.GetUserStatusData().GetIconImage()));
			WWW large = new WWW(ResourceManager.GetRawdataURL(DataManager.GetUserStatusData().GetLargeIconImage()));
			EngineHost.RunUntil(() => small.isDone && large.isDone, 600);
			servedThumb = small.bytes;
			servedImage = large.bytes;
		});
		Assert.Equal("320 320 320 - - ", slots);
		Assert.Equal(memberIcon, defaultIcon);
		Assert.True(closed);
		Assert.Equal(0, flags);
		Assert.Equal(0, listLeft);
		Assert.True(tmpGone);
		Assert.Equal(thumb, keptIcon);
		Assert.Equal(image, keptLarge);
		Assert.Equal(thumb, servedThumb);
		Assert.Equal(image, servedImage);
	}

	[Fact]
	public void AFailedUploadIsMarkedForRetryAndKeepsTheCapturesAndTheCurrentPhotoSendsNothing()
	{
		int flag = -1, left = -1;
		bool errorShown = false, kept = false, closedWithoutSending = false;
		string dir = Device.NewFolder();
		// The account is made in the first run. The bucket URL is changed only afterwards, so the
		// later run in the same folder reuses that account.
		Device.Run(dir, () => Backend.Login("NoBucket"));
		string bucket = Environment.GetEnvironmentVariable("GAME_BUCKET_URL");
		Environment.SetEnvironmentVariable("GAME_BUCKET_URL", "http://127.0.0.1:1/");
		try
		{
			Device.Run(dir, () =>
			{
				TitleSequence.CreateSceneObjects();
				// The title's check loads the stored account into DataManager, standing in for a
				// login.
				Assert.True(TitleSequence.CheckInfo());
				PictureSelectDialog dialog = CaptureThreeAndSelect(null);
				Choose(dialog, 3);
				errorShown = EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<DefaultDialog>() != null, 600);
				bool has;
				// A thumbnail flag of 1 marks the upload as still to be sent.
				flag = WrapPPrefs.GetInt(EnumImageUpload.THUMBNAIL, out has);
				left = Singleton<FrameCaptureManager>.Instance.ListTumbnail.Length;
				// The failed upload leaves all three thumbnails in the list and keeps the chosen
				// capture's file.
				kept = File.Exists(Raw(FrameCaptureManager.GetTmpFilePath(2)));

				// The error's OK closes the select dialog too.
				EngineHost.RunFrames(2);
				Tap(UnityEngine.Object.FindObjectOfType<DefaultDialog>(), DialogButtonPosition.Center);
				// The dialog reference compares equal to null once Unity has destroyed it.
				Assert.True(EngineHost.RunUntil(() => dialog == null, 120));

				// The current photo (slot 0, none yet): both dialogs close with nothing sent.
				bool closed = false;
				PictureSelectDialog again = DialogUtil.OpenDialog<PictureSelectDialog>("Prefabs/Dialog/PictureSelectDialog", false);
				again.SetPicture(Singleton<FrameCaptureManager>.Instance.ListTumbnail, 3);
				again.m_actCloseDialog = (d, o) => closed = true;
				EngineHost.RunFrames(30);
				// The raw key is deleted here so that HasKey afterwards shows whether choosing
				// slot 0 set the flag again.
				PlayerPrefs.DeleteKey("EnumImageUpload.THUMBNAIL");
				Choose(again, 0);
				closedWithoutSending = EngineHost.RunUntil(() => closed, 300) && !PlayerPrefs.HasKey("EnumImageUpload.THUMBNAIL");
			});
		}
		finally { Environment.SetEnvironmentVariable("GAME_BUCKET_URL", bucket); }
		Assert.True(errorShown);
		Assert.Equal(1, flag);
		Assert.Equal(3, left);
		Assert.True(kept);
		Assert.True(closedWithoutSending);
	}
}
