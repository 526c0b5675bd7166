// Menu: SceneChanger's pages, header and BGM, MenuStatusSetting's status bar, MenuSceneFadeManager's fades.
using UnityEngine;
using Xunit;

/// <summary>
/// Each test here builds the scene by hand from bare GameObjects and drives it frame by frame
/// through EngineHost. Results are copied out of Device.Run into locals and asserted only after the
/// run returns.
/// </summary>
public class MenuTests
{
	/// <summary>
	/// Creates a named object under parent and adds each given component in order. It returns the
	/// child so that calls can nest, as in Child(Child(root, "RootFooter"), "Menu").
	/// </summary>
	static GameObject Child(GameObject parent, string name, params System.Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (System.Type t in components) go.AddComponent(t);
		return go;
	}

	// What MenuScene holds for these scripts: MenuSceneFadeManager with its fade, and
	// MenuStatusSetting with the footer (tabs, title bar, back button under RootFooter/Menu, where
	// SceneChanger is) and the status bar.
	internal static SceneChanger CreateMenuScene()
	{
		// The camera object goes in before any script component is added, so it already exists
		// when their Awake or Start looks the scene over.
		new GameObject("Camera2D");
		// The fade manager is built before MenuStatusSetting and SceneChanger are added, so its
		// singleton is in place when they start their first fade.
		CreateFade();
		GameObject root = new GameObject("MenuStatusSetting");
		GameObject menu = Child(Child(root, "RootFooter"), "Menu");
		// There are six tabs, SprMenu0 to SprMenu5, each with a sprite, a collider and a button.
		// Selected reads the collider, and the first test taps SprMenu4 through its button.
		for (int i = 0; i < 6; i++) Child(menu, "SprMenu" + i, typeof(UISprite), typeof(Collider2D), typeof(CustomButton));
		Child(menu, "SprTitleBar");
		Child(menu, "SprTitle", typeof(UISprite));
		Child(menu, "SprBack", typeof(UISprite), typeof(CustomButton));
		GameObject status = Child(Child(root, "RootStatus"), "SprStatusBase", typeof(UISprite));
		foreach (string s in new[] { "LblStatusRank", "LblStatusSmile", "LblStatusCrystal", "LblStatusStamina", "LblStatusMaxStamina" }) Child(status, s, typeof(UILabel));
		// All three bars are 200 wide so the experience bar's width can be checked as floor(200 ×
		// ratio); a ratio of 0.375, for example, gives 75.
		foreach (string s in new[] { "SprHeaderCharItem", "SprExp", "SprStamina" }) Child(status, s, typeof(UISprite)).GetComponent<UISprite>().width = 200;
		Child(Child(status, "SprHeaderNextStamina"), "LblStatusStaminaTime", typeof(UILabel));
		// MenuStatusSetting and then SceneChanger are added only after every named child exists,
		// since their setup finds children by these names.
		root.AddComponent<MenuStatusSetting>();
		return menu.AddComponent<SceneChanger>();
	}

	// MenuSceneFadeManager as the menu and game scenes hold it, with its fade's panels.
	internal static void CreateFade()
	{
		GameObject fade = new GameObject("MenuSceneFadeManager");
		Animation clips = Child(fade, "MenuSceneFade", typeof(Animation)).GetComponent<Animation>();
		// These two 0.3-second clips are the all-alpha fade out and fade in. The third test asks
		// for FADE_TYPE.ALLALPHA.
		clips.AddClip(new AnimationClip { length = 0.3f }, "FadeOutAllAlpha");
		clips.AddClip(new AnimationClip { length = 0.3f }, "FadeInAllAlpha");
		GameObject pnl = Child(clips.gameObject, "PnlFade");
		GameObject anim = Child(pnl, "RootAnimFade");
		foreach (string s in new[] { "SprFadeLeft", "SprFadeCenter", "SprFadeRight" }) Child(anim, s, typeof(UISprite));
		// The circle and square textures each get a material so the fade code has one to read and
		// set. The second test checks that, after a white fade begins, RootAnimFade is found and
		// RootSquare is not.
		Child(Child(pnl, "RootCircleFade"), "TxuFade", typeof(UITexture)).GetComponent<UITexture>().material = new Material((Shader)null);
		Child(Child(pnl, "RootSquare"), "TxuSquare", typeof(UITexture)).GetComponent<UITexture>().material = new Material((Shader)null);
		// The manager is added last, once its whole panel tree is in place.
		fade.AddComponent<MenuSceneFadeManager>();
	}

	// The page prefab under the menu's root, and which tab is selected (its collider off).
	static string Page()
	{
		// This returns the first direct child of the menu root whose name starts with "Prefab",
		// such as "PrefabHome(Clone)". It returns null until a page is instantiated, and the tests
		// poll for that.
		foreach (Transform t in MenuStatusSetting.TranGetRoot)
			if (t.name.StartsWith("Prefab")) return t.name;
		return null;
	}
	static bool Selected(SceneChanger changer, int tab)
	{
		// A tab counts as selected when its collider is disabled, so it can't be tapped again.
		return !changer.transform.FindChild("SprMenu" + tab).GetComponent<Collider2D>().enabled;
	}
	static string Music()
	{
		// The first AudioSource on SoundManager is taken as the BGM channel. The result is null
		// while it is silent, otherwise the clip name, such as "ac_001".
		AudioSource music = Singleton<SoundManager>.Instance.GetComponents<AudioSource>()[0];
		return music.isPlaying ? music.clip.name : null;
	}

	[Fact]
	public void TheMenuOpensHomeWithItsBgmAndStatusBarAndATabChangesPageAndBgmAfterTheFade()
	{
		string first = null, second = null, status = null, expected = null, bgmHome = null, bgmShop = null;
		// Flags that must end true start false and the one that must end false starts true, so a
		// run that never reaches its assignment fails the assert.
		bool homeTab = false, shopTab = false, homeTabAfter = true, unlocked = false, lockedDuringChange = false, dataCleared = false;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Menu");
			// Three BGM files of 30 seconds each are served. The home page must play ac_001 and
			// the shop ac_004.
			foreach (string bgm in new[] { "001", "002", "004" }) SoundTests.PutSound("11/00/00/ac_" + bgm, 30f);
			SceneChanger changer = CreateMenuScene();
			Assert.True(EngineHost.RunUntil(() => Page() != null, 600));
			first = Page();
			homeTab = Selected(changer, 0);
			UserStatusData user = DataManager.GetUserStatusData();
			Transform bar = MenuStatusSetting.GobjGetStatusObject.transform;
			// Both strings are joined with "|" in the same order: rank, crystals in "#,0" form
			// (12345 gives "12,345"), stamina, exp bar width and frame sprite. One compare checks
			// all five.
			status = string.Join("|", bar.FindChild("LblStatusRank").GetComponent<UILabel>().text, bar.FindChild("LblStatusCrystal").GetComponent<UILabel>().text,
				bar.FindChild("LblStatusStamina").GetComponent<UILabel>().text, bar.FindChild("SprExp").GetComponent<UISprite>().width, bar.GetComponent<UISprite>().spriteName);
			expected = string.Join("|", user.Rank, user.PossessionCrystalSum.ToString("#,0"), DataManager.GetUserParameterData().NowStamina,
				Mathf.FloorToInt(200 * user.GetExpRatio()), user.GetStatusFrame());
			// Unlocked needs both the fade-in-start flag and the screen lock to be released within
			// 300 frames.
			unlocked = EngineHost.RunUntil(() => Singleton<MenuSceneFadeManager>.Instance.BlnIsFadeInStartOK() && !ScreenLockAll.IsActive, 300);
			EngineHost.RunUntil(() => Music() != null, 120);
			bgmHome = Music();

			// The shop tab: the page stays through the fade out, then the shop and its BGM come.
			DataManager.GetUserMusicStatusData().PlayingMusic = new UserMusicStatusData();
			// The shop tab is tapped by running its onClick delegates directly.
			EventDelegate.Execute(changer.transform.FindChild("SprMenu4").GetComponent<CustomButton>().onClick);
			// This is read before any frame runs: the home page must still be there and the lock
			// already taken.
			lockedDuringChange = Page() == "PrefabHome(Clone)" && ScreenLockAll.IsActive;
			Assert.True(EngineHost.RunUntil(() => Page() == "PrefabShop(Clone)", 600));
			second = Page();
			shopTab = Selected(changer, 4);
			homeTabAfter = Selected(changer, 0);
			// The PlayingMusic set just before the tap must have been cleared by the page change.
			dataCleared = DataManager.GetUserMusicStatusData().PlayingMusic == null;
			// The wait's result is not asserted; bgmShop, checked after the run, carries the
			// outcome.
			EngineHost.RunUntil(() => Music() == "ac_004", 300);
			bgmShop = Music();
		});
		Assert.Equal("PrefabHome(Clone)", first);
		Assert.True(homeTab);
		Assert.Equal(expected, status);
		Assert.True(unlocked);
		Assert.Equal("ac_001", bgmHome);
		Assert.True(lockedDuringChange);
		Assert.Equal("PrefabShop(Clone)", second);
		Assert.True(shopTab);
		Assert.False(homeTabAfter);
		Assert.True(dataCleared);
		Assert.Equal("ac_004", bgmShop);
	}

	[Fact]
	public void TheFirstPageFollowsTheTutorialTheStoryInPlayAndTheChosenSong()
	{
		// All three runs share one folder, so the account saved in one run is there for the next.
		string dir = Device.NewFolder(), tutorial = null, story = null, live = null;
		bool whiteFade = false, storyKept = false, songKept = false;
		Device.Run(dir, () =>
		{
			// Before the tutorial's end there is no player yet: the story page, after a white fade.
			TitleSequence.CreateSceneObjects();
			// No Backend.Login precedes this, so the menu opens with the tutorial not yet
			// finished.
			Assert.True(TitleSequence.CheckInfo());
			CreateMenuScene();
			// After one frame, the white fade shows RootAnimFade while RootSquare is not found.
			EngineHost.Step();
			whiteFade = GameObject.Find("MenuSceneFadeManager/MenuSceneFade/PnlFade/RootAnimFade") != null
				&& GameObject.Find("MenuSceneFadeManager/MenuSceneFade/PnlFade/RootSquare") == null;
			EngineHost.RunUntil(() => Page() != null, 600);
			tutorial = Page();
		});
		Device.Run(dir, () =>
		{
			Backend.Login("Pages");
			UserStoryData playing = new UserStoryData();
			DataManager.GetUserStoryData().PlayingStory = playing;
			CreateMenuScene();
			EngineHost.RunUntil(() => Page() != null, 600);
			story = Page();
			// Opening the story page must leave the same PlayingStory object in place, not replace
			// or clear it.
			storyKept = DataManager.GetUserStoryData().PlayingStory == playing;
		});
		Device.Run(dir, () =>
		{
			Backend.Login("Pages");
			UserMusicStatusData song = new UserMusicStatusData();
			DataManager.GetUserMusicStatusData().PlayingMusic = song;
			CreateMenuScene();
			EngineHost.RunUntil(() => Page() != null, 600);
			live = Page();
			// The chosen song's data must survive opening the live page unchanged.
			songKept = DataManager.GetUserMusicStatusData().PlayingMusic == song;
		});
		Assert.True(whiteFade);
		Assert.Equal("PrefabStory(Clone)", tutorial);
		Assert.Equal("PrefabStory(Clone)", story);
		Assert.True(storyKept);
		Assert.Equal("PrefabLive(Clone)", live);
		Assert.True(songKept);
	}

	[Fact]
	public void TheHeaderSkipsUnsetSubIdsAndAWaitingFadeInHoldsUntilItsCallbackEnds()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Header");
			SceneChanger changer = CreateMenuScene();
			EngineHost.RunUntil(() => Page() != null && Singleton<MenuSceneFadeManager>.Instance.BlnIsFadeInStartOK(), 600);

			// Header ids of -1 are skipped and the rest are joined with "_": (3, 1, -1, 2) gives
			// "3_1_2".
			changer.SetHeader(3, 1, -1, 2);
			Assert.Equal("3_1_2", MenuStatusSetting.StrTitleName);
			Assert.True(changer.transform.FindChild("SprTitleBar").gameObject.activeSelf);
			int backs = 0;
			changer.SetBack(new EventDelegate(() => backs++));
			// A second SetBack replaces the first, so the tap adds 10, not 11.
			changer.SetBack(new EventDelegate(() => backs += 10));
			EventDelegate.Execute(changer.transform.FindChild("SprBack").GetComponent<CustomButton>().onClick);
			Assert.Equal(10, backs);
			// Called with no arguments, these clear the title to "" and hide the title bar and the
			// back button.
			changer.SetHeader();
			changer.SetBack();
			Assert.Equal("", MenuStatusSetting.StrTitleName);
			Assert.False(changer.transform.FindChild("SprTitleBar").gameObject.activeSelf);
			Assert.False(changer.transform.FindChild("SprBack").gameObject.activeSelf);

			// A fade out whose callback has work to do: the fade in waits for SetCallbackEnd.
			MenuSceneFadeManager fade = Singleton<MenuSceneFadeManager>.Instance;
			bool called = false;
			// The final true makes the fade in wait for SetCallbackEnd. The screen lock is taken
			// at once.
			fade.FadeOutAfterIn(() => called = true, MenuSceneFadeManager.FADE_COLOR.BLACK, MenuSceneFadeManager.FADE_TYPE.ALLALPHA, true);
			Assert.True(ScreenLockAll.IsActive);
			Assert.True(EngineHost.RunUntil(() => called, 120));
			// After the callback, 120 more frames pass with the fade unfinished and the lock still
			// held.
			EngineHost.RunFrames(120);
			Assert.False(fade.BlnIsFadeEnd());
			Assert.True(ScreenLockAll.IsActive);
			fade.SetCallbackEnd();
			Assert.True(EngineHost.RunUntil(() => fade.BlnIsFadeInStartOK(), 120));
			Assert.False(ScreenLockAll.IsActive);
			// GameObject.Find misses inactive objects as well, so the panel only has to be hidden
			// or gone.
			Assert.Null(GameObject.Find("MenuSceneFadeManager/MenuSceneFade/PnlFade"));
		});
	}
}
