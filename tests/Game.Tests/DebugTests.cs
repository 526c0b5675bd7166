// Debug menu, log and tweakers: off while BuildInfo's flags are false; the menu's tree and touch lock in a debug build.
using UnityEngine;
using Xunit;

public class DebugTests
{
	[Fact]
	public void AReleaseBuildHasNoDebugManagerOrMenu()
	{
		bool noManager = false, noMenu = false;
		Device.Run(Device.NewFolder(), () =>
		{
			TitleSequence.CreateSceneObjects();
			noManager = UnityEngine.Object.FindObjectOfType<DebugManager>() == null && Singleton<SoundManager>.Instance != null;
			noMenu = DebugManager.GetDebugMenuRootNode() == null && DebugGUINode.CreateChild("Live") == null;
			// The log goes nowhere and its window has nothing to draw.
			DebugLog.Error("error");
			GUIDebug.OnGUI();
		});
		Assert.True(noManager);
		Assert.True(noMenu);
	}

	[Fact]
	public void ADebugBuildKeepsAMenuTreeAndLocksTouchesWhileTheMenuIsOpen()
	{
		Device.Run(Device.NewFolder(), () =>
		{
			BuildInfo.IsEnableDebugMenu = BuildInfo.IsEnableUnityLog = true;
			TitleSequence.CreateSceneObjects();
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<DebugManager>());
			DebugLog.Default("logged to the debug log window");

			DebugGUINode root = DebugManager.GetDebugMenuRootNode();
			DebugGUINode live = DebugGUINode.CreateChild("Live");
			DebugGUINode score = DebugGUINode.CreateChild(live, "Score");
			Assert.Equal("/root/Live/Score", score.GetPath());
			Assert.Same(live, root.FindChild("Live"));

			DebugMenu menu = DebugManager.GetDebugMenuStatic();
			menu.Open();
			Assert.Same(root, menu.GetCurrent());
			EngineHost.Step();
			Assert.True(ScreenLockAll.IsActive);

			// The page shown goes away with its parent: the focus passes up to the root.
			menu.SetCurrent(score);
			live.Dispose();
			Assert.Same(root, menu.GetCurrent());
			Assert.Null(root.FindChild("Live"));

			menu.Close();
			EngineHost.Step();
			Assert.False(ScreenLockAll.IsActive);

			// The open menu's lock outlives a scene change that takes the overlay; an error dialog's AllEnd still clears it.
			menu.Open();
			EngineHost.Step();
			Application.LoadLevel("MenuScene");
			EngineHost.Step();
			Assert.True(ScreenLockAll.Current == null);
			DialogUtil.OpenDefaultDialogError("確認", "error");
			Assert.False(ScreenLockAll.IsActive);
			menu.Close();
			EngineHost.Step();

			// The debug manager stays across scenes like the other managers.
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<DebugManager>());
		});
	}
}
