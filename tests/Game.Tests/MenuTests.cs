// J5 Menu: SceneChanger's pages and header, MenuStatusSetting's status bar and MenuSceneFadeManager's fades.
using UnityEngine;
using Xunit;

public class MenuTests
{
	static GameObject Child(GameObject parent, string name, params System.Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		foreach (System.Type t in components) go.AddComponent(t);
		return go;
	}

	// What MenuScene holds for these scripts: MenuStatusSetting with its footer (the tabs and the
	// title bar under RootFooter/Menu) and status bar, and MenuSceneFadeManager with its fade.
	static SceneChanger CreateMenuScene()
	{
		new GameObject("Camera2D");
		GameObject fade = new GameObject("MenuSceneFadeManager");
		GameObject pnl = Child(Child(fade, "MenuSceneFade", typeof(Animation)), "PnlFade");
		GameObject anim = Child(pnl, "RootAnimFade");
		foreach (string s in new[] { "SprFadeLeft", "SprFadeCenter", "SprFadeRight" }) Child(anim, s, typeof(UISprite));
		Child(Child(pnl, "RootCircleFade"), "TxuFade", typeof(UITexture)).GetComponent<UITexture>().material = new Material((Shader)null);
		Child(Child(pnl, "RootSquare"), "TxuSquare", typeof(UITexture)).GetComponent<UITexture>().material = new Material((Shader)null);
		fade.AddComponent<MenuSceneFadeManager>();

		GameObject root = new GameObject("MenuStatusSetting");
		GameObject menu = Child(Child(root, "RootFooter"), "Menu");
		for (int i = 0; i < 6; i++) Child(menu, "SprMenu" + i, typeof(UISprite), typeof(CustomButton));
		Child(menu, "SprTitleBar");
		Child(menu, "SprTitle", typeof(UISprite));
		Child(menu, "SprBack", typeof(UISprite), typeof(CustomButton));
		GameObject status = Child(Child(root, "RootStatus"), "SprStatusBase", typeof(UISprite));
		foreach (string s in new[] { "LblStatusRank", "LblStatusSmile", "LblStatusCrystal", "LblStatusStamina", "LblStatusMaxStamina" }) Child(status, s, typeof(UILabel));
		foreach (string s in new[] { "SprHeaderCharItem", "SprExp", "SprStamina" }) Child(status, s, typeof(UISprite)).GetComponent<UISprite>().width = 200;
		Child(Child(status, "SprHeaderNextStamina"), "LblStatusStaminaTime", typeof(UILabel));
		root.AddComponent<MenuStatusSetting>();
		return menu.AddComponent<SceneChanger>();
	}

	static string Page()
	{
		foreach (Transform t in MenuStatusSetting.TranGetRoot)
			if (t.name.StartsWith("Prefab")) return t.name;
		return null;
	}

	[Fact]
	public void TheMenuOpensHomeWithTheStatusBarAndATabChangesThePageAfterTheFade()
	{
		string first = null, second = null, rank = null, crystal = null, stamina = null;
		bool locked = true, homeSelected = false, shopSelected = false, titleBarShown = true;
		int expWidth = -1;
		Device.Run(Device.NewFolder(), () =>
		{
			Backend.Login("Menu");
			SceneChanger changer = CreateMenuScene();
			Assert.True(EngineHost.RunUntil(() => Page() != null, 600));
			first = Page();
			UserStatusData user = DataManager.GetUserStatusData();
			Transform bar = MenuStatusSetting.GobjGetStatusObject.transform;
			rank = bar.FindChild("LblStatusRank").GetComponent<UILabel>().text + "/" + user.Rank;
			crystal = bar.FindChild("LblStatusCrystal").GetComponent<UILabel>().text + "/" + user.PossessionCrystalSum.ToString("#,0");
			stamina = bar.FindChild("LblStatusStamina").GetComponent<UILabel>().text + "/" + DataManager.GetUserParameterData().NowStamina;
			expWidth = bar.FindChild("SprExp").GetComponent<UISprite>().width - Mathf.FloorToInt(200 * user.GetExpRatio());
			titleBarShown = changer.transform.FindChild("SprTitleBar").gameObject.activeSelf;
			EngineHost.RunUntil(() => Singleton<MenuSceneFadeManager>.Instance.BlnIsFadeInStartOK() && !ScreenLockAll.IsActive, 600);
			locked = ScreenLockAll.IsActive;

			// The shop tab: the fade out, the new page, then the fade in.
			EventDelegate.Execute(changer.transform.FindChild("SprMenu4").GetComponent<CustomButton>().onClick);
			Assert.Equal("PrefabHome(Clone)", Page());
			Assert.True(ScreenLockAll.IsActive);
			Assert.True(EngineHost.RunUntil(() => Page() == "PrefabShop(Clone)", 600));
			second = Page();
			shopSelected = !changer.transform.FindChild("SprMenu4").GetComponent<CustomButton>().collider2D;
		});
		Assert.Equal("PrefabHome(Clone)", first);
		Assert.Equal("PrefabShop(Clone)", second);
		Assert.False(locked);
		Assert.False(titleBarShown);
		Assert.Equal(0, expWidth);
	}
}
