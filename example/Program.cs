// The start: does the host's part that the engine and the title scene do in the game. It starts the
// server stand-in on 127.0.0.1 (or uses the one that GAME_API_URL, GAME_RESOURCE_URL and
// GAME_BUCKET_URL name), starts the engine stand-in on a data folder, runs the title's sequence,
// registers a new player where the folder holds none, and prints what the home screen shows.
// Usage: Start [dataFolder] [playerName]
using System;
using System.IO;
using UnityEngine;

static class Program
{
	public static int Main(string[] args)
	{
		string folder = Path.GetFullPath(args.Length > 0 ? args[0] : "data");
		string name = args.Length > 1 ? args[1] : "Player";
		GameServer server = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_API_URL"))) {
			server = new GameServer(Path.Combine(folder, "server")) { StateFile = Path.Combine(folder, "server", "players.json") }.Start();
			Environment.SetEnvironmentVariable("GAME_API_URL", server.ApiUrl);
			Environment.SetEnvironmentVariable("GAME_RESOURCE_URL", server.ResourceUrl);
			Environment.SetEnvironmentVariable("GAME_BUCKET_URL", server.BucketUrl);
		}
		try {
			Console.WriteLine("server: " + AppConstant.WEBAPI_URL_BASE);
			EngineHost.Start(Path.Combine(folder, "device"));
			TitleSequence.CreateSceneObjects();
			if (!TitleSequence.CheckInfo()) return Fail("the title's login and download did not finish");
			if (!TitleSequence.Opening()) return Fail("the opening movie and music did not load");
			Console.WriteLine("opening:  " + Singleton<SoundManager>.Instance.GetComponents<AudioSource>()[0].clip.name);
			if (!TitleSequence.HasAccount) {
				Console.WriteLine("new player: " + name);
				if (!TitleSequence.NewPlayer(name, 1, LiveRank.A)) return Fail("the new player was not registered");
			}
			// Title.goMenu: the menu scene, where the home page shows this.
			Application.LoadLevel("MenuScene");
			EngineHost.Step();
			UserStatusData status = DataManager.GetUserStatusData();
			UserParameterData parameter = DataManager.GetUserParameterData();
			parameter.UpdateStamina();
			Console.WriteLine("name:     " + status.Uname);
			Console.WriteLine("rank:     " + status.Rank);
			Console.WriteLine("crystals: " + status.PossessionCrystalSum + " (paid " + status.PossessionCrystalCharge + ")");
			Console.WriteLine("stamina:  " + parameter.NowStamina + " / " + parameter.MaxStamina);
			Console.WriteLine("unread:   " + DataManager.GetUserMailData().GetUnreadDataNum() + " mail, " + DataManager.GetUserInfoData().GetUnreadDataNum() + " info");
			return 0;
		} finally {
			if (server != null) server.Stop();
		}
	}

	static int Fail(string message)
	{
		Console.Error.WriteLine("start: " + message);
		return 1;
	}
}
