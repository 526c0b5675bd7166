// Tutorial live and its result: TutorialDialog over TutorialDataCtrl's script, TutorialResultMenu and the tutorial gifts.
using PlayerPrefsWrapper;
using UnityEngine;
using Xunit;
using static PrefabParts;

public class TutorialTests
{
	// The tutorial's balloon prefab: the tap area, the balloon with its text, buttons and note
	// sprite, and the frame and arrow.
	static void CreateDialogPrefab()
	{
		const string prefab = "Prefabs/InGame/RootTutorial";
		Prefab(prefab, typeof(TutorialDialog));
		Part(prefab, "EvtTap", typeof(UIEventTrigger));
		// SprTrackObj sits inside the balloon; the test reads its sprite name to see which
		// practice note is shown.
		foreach (string s in new[] { "SprBalloonBG", "SprFrame", "SprArrow", "SprBalloonBG/SprTrackObj" }) Part(prefab, s, typeof(UISprite));
		foreach (string s in new[] { "BtnNext", "BtnRetry" }) Part(prefab, "SprBalloonBG/" + s, typeof(UISprite), typeof(CustomButton));
		foreach (string s in new[] { "LblBody", "LblIconName" }) Part(prefab, "SprBalloonBG/" + s, typeof(LabelExtension));
	}

	// The tutorial result's prefab, as GameManager.OnResult instantiates it, and the item thumbnail's.
	static void CreateResultPrefab()
	{
		const string prefab = "Prefabs/InGame/RootTutorialResult";
		Prefab(prefab, typeof(TutorialResultMenu));
		foreach (string s in new[] { "LblExcellentNum", "LblGreatNum", "LblGoodNum", "LblBadNum", "LblResultScore", "LblCombo" }) Part(prefab, s, typeof(LabelExtension));
		foreach (string s in new[] { "SprTrophy", "SprNewRecode", "SprMaxCombo", "SprNext", "SprPresent/SprPresentBox" }) Part(prefab, s, typeof(UISprite));
		Part(prefab, "SprPresent/RootPresentItem");
		foreach (string rank in GameParam.RANK_NAMES) Part(prefab, "SprRankItem/RootRank_" + rank);
		Part(prefab, "EvtTap", typeof(UIEventTrigger));
		Prefab("Prefabs/Collection/ItemThumbnail", typeof(ItemThumbnail));
		Part("Prefabs/Collection/ItemThumbnail", "SprImage", typeof(UISprite));
	}

	/// <summary>
	/// These helpers run the onClick delegates directly, with no input events.
	/// </summary>
	static void Tap(TutorialDialog dialog) { EventDelegate.Execute(dialog.transform.FindChild("EvtTap").GetComponent<UIEventTrigger>().onClick); }
	static void Press(TutorialDialog dialog, string button) { EventDelegate.Execute(dialog.transform.FindChild("SprBalloonBG/" + button).GetComponent<CustomButton>().onClick); }
	static string Text(Component root, string path) { return root.transform.FindChild(path).GetComponent<UILabel>().text; }

	[Fact]
	public void TheDialogWalksTheScriptThroughPracticeRetryLiveAndResult()
	{
		string states = "", early = null, firstText = null, practice = null, frame = null;
		bool voice = false, buttonsNotTap = false;
		Device.Run(Device.NewFolder(), () =>
		{
			// Before registration: the title's download only, then the live scene's dialog.
			TitleSequence.CreateSceneObjects();
			// The test stops here unless the title's data check succeeds.
			Assert.True(TitleSequence.CheckInfo());
			// The dialog loads the guide's voices before its first step, so this file has to exist
			// on the device first.
			SoundTests.PutSound("11/07/ac_6201", 1f);	// the guide's voice 6201
			CreateDialogPrefab();
			Prefab("Prefabs/Menu/SoundObject", typeof(SoundObject));
			TutorialDialog dialog = TutorialDialog.CreateTutorialDialog(new GameObject("UI").transform);
			string last = null;
			// Every state callback is logged as its name, or as name(time) when time is not zero,
			// so states keeps the whole order.
			dialog.InitIngame((state, time) => { last = state + (time != 0f ? "(" + time + ")" : ""); states += last + " "; });

			// A tap before LoadEnd does not move the script on, so the body is still empty.
			Tap(dialog);		// the voices are still loading: no step yet
			early = Text(dialog, "SprBalloonBG/LblBody");
			Assert.True(EngineHost.RunUntil(() => last == "LoadEnd", 300));
			Tap(dialog);
			firstText = Text(dialog, "SprBalloonBG/LblBody");
			// The loop taps at most 20 times and stops at the first state after LoadEnd; a voice
			// must be playing when the body starts with the checked line.
			for (int i = 0; i < 20 && last == "LoadEnd"; i++)
			{
				Tap(dialog);
				if (Text(dialog, "SprBalloonBG/LblBody").StartsWith("それでは")) voice = Singleton<SoundManager>.Instance.BlnVoicePlaying;
			}
			practice = dialog.transform.FindChild("SprBalloonBG/SprTrackObj").GetComponent<UISprite>().spriteName;

			// The practice ends (GameManager moves the dialog on): the buttons, not the tap area.
			dialog.OnTutorialMoveNext();
			// Once a practice ends, Retry and Next are shown and the tap area is hidden, so only
			// the buttons can move the script on.
			buttonsNotTap = dialog.transform.FindChild("SprBalloonBG/BtnRetry").gameObject.activeSelf
				&& !dialog.transform.FindChild("EvtTap").gameObject.activeSelf;
			// Retry runs the same practice again, which is why Training(10) appears twice in the
			// expected states.
			Press(dialog, "BtnRetry");		// the same practice again
			dialog.OnTutorialMoveNext();
			Press(dialog, "BtnNext");
			// The loop stands in for GameManager for up to 60 rounds: it ends each Training, taps
			// or presses Next when shown, and ends the live after Play, until a Result state
			// arrives.
			for (int i = 0; i < 60 && !last.StartsWith("Result"); i++)
			{
				if (last.StartsWith("Training")) dialog.OnTutorialMoveNext();
				if (dialog.transform.FindChild("EvtTap").gameObject.activeSelf) Tap(dialog);
				else if (dialog.transform.FindChild("SprBalloonBG/BtnNext").gameObject.activeSelf) Press(dialog, "BtnNext");
				else if (last == "Play") dialog.OnTutorialMoveNext();	// the live has ended
			}
			// The result screen's tap moves the dialog on to the first result frame.
			dialog.OnTutorialMoveNext();
			frame = dialog.transform.FindChild("SprFrame").GetComponent<UISprite>().spriteName;
		});
		Assert.Equal("", early);
		Assert.StartsWith("ライブでは", firstText);
		Assert.True(voice);
		Assert.Equal("track01", practice);
		Assert.True(buttonsNotTap);
		Assert.Equal("LoadEnd Training(10) Training(10) Training(20) Training(30) Training(40) Training(50) Play Result", states.Trim());
		Assert.Equal("frame_4", frame);
	}

	[Fact]
	public void TheResultKeepsTheRankAndGivesOneGoodsPerRankStepAndTheSameGiftsAfterwards()
	{
		// Two runs on the same folder check what the result screen leaves saved after a restart.
		string dir = Device.NewFolder(), score = null, rank = null, shownAfterSkip = null;
		int ranked = 0, goods = 0, gifts = 0, keptRank = 0, goodsAgain = 0, costumeAgain = 0, costume = 0;
		bool sameGoods = false, skipped = false;
		Device.Run(dir, () =>
		{
			TitleSequence.CreateSceneObjects();
			Assert.True(TitleSequence.CheckInfo());
			MenuTests.CreateFade();
			CreateResultPrefab();
			GameObject root = (GameObject)Object.Instantiate(Resources.Load("Prefabs/InGame/RootTutorialResult"));
			TutorialResultMenu result = root.GetComponent<TutorialResultMenu>();
			result.SetData(false, true, true, 12345, 50, 40, 8, 2, 0, false, LiveRank.B);
			// SprNext shows only after the count-up finishes, so this waits up to 600 frames.
			Assert.True(EngineHost.RunUntil(() => root.transform.FindChild("SprNext").gameObject.activeSelf, 600));
			// The score is shown with a thousands separator, giving "12,345".
			score = Text(root.transform, "LblResultScore") + " " + Text(root.transform, "LblCombo");
			rank = root.transform.FindChild("SprTrophy").GetComponent<UISprite>().spriteName;
			// Counts the rank slots that got a thumbnail; rank B fills 3.
			foreach (Transform slot in root.transform.FindChild("SprRankItem"))
				if (slot.FindChild("gobjThumb") != null) ranked++;
			gifts = root.transform.FindChild("SprPresent/RootPresentItem/gobjThumb") != null ? 1 : 0;
			bool has;
			keptRank = WrapPPrefs.GetInt(EnumTutorialScore.RANK, out has);
			goods = DataManager.GetUserItemData().GetTutorialGoods().Count;
			costume = WrapPPrefs.GetInt(EnumTutorialScore.COSTUME_ID, out has);
			string first = string.Join(",", DataManager.GetUserItemData().GetTutorialGoods().ConvertAll(g => g.IdItem));
			// Reading the goods twice gives the same ids, so the list does not change between
			// reads.
			sameGoods = first == string.Join(",", DataManager.GetUserItemData().GetTutorialGoods().ConvertAll(g => g.IdItem));

			// A failed live: no rank shown, but its rank is still kept. A tap skips the count up.
			GameObject again = (GameObject)Object.Instantiate(Resources.Load("Prefabs/InGame/RootTutorialResult"));
			again.GetComponent<TutorialResultMenu>().SetData(true, false, false, 300, 3, 1, 1, 1, 5, false, LiveRank.D);
			EngineHost.RunFrames(2);
			// Tapping during the count-up jumps to the end: Next is shown, the score is final, and
			// a failed live shows no trophy.
			EventDelegate.Execute(again.transform.FindChild("EvtTap").GetComponent<UIEventTrigger>().onClick);
			skipped = again.transform.FindChild("SprNext").gameObject.activeSelf;
			shownAfterSkip = Text(again.transform, "LblResultScore") + " " + again.transform.FindChild("SprTrophy").gameObject.activeSelf;
		});
		Device.Run(dir, () =>
		{
			bool has;
			// keptRank puts the first run's rank in the tens digit and the rank stored after the
			// restart in the ones digit, so the expected 31 means B was kept as 3 and D then
			// replaced it with 1.
			keptRank = keptRank * 10 + WrapPPrefs.GetInt(EnumTutorialScore.RANK, out has);
			goodsAgain = DataManager.GetUserItemData().GetTutorialGoods().Count;
			// After the restart there is one tutorial goods item, and the costume id matches the
			// COSTUME_ID stored in the first run.
			costumeAgain = DataManager.GetUserItemData().GetTutorialCostume().IdItem;
		});
		Assert.Equal("12,345 50", score);
		Assert.Equal("rank_b", rank);
		Assert.Equal(3, ranked);
		Assert.Equal(1, gifts);
		Assert.Equal(3, goods);
		Assert.True(sameGoods);
		Assert.True(skipped);
		Assert.Equal("300 False", shownAfterSkip);
		Assert.Equal(31, keptRank);
		Assert.Equal(1, goodsAgain);
		Assert.Equal(costume, costumeAgain);
	}
}
