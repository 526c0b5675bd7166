// The server stand-in, one for the test run and shared by every start of the app: the settings
// GAME_API_URL, GAME_RESOURCE_URL and GAME_BUCKET_URL point the game at it on 127.0.0.1.
using System;
using UnityEngine;

public static class Backend
{
	public static GameServer Server
	{
		get
		{
			lock (typeof(GameServer))
			{
				GameServer server = AppDomain.CurrentDomain.GetData(nameof(GameServer)) as GameServer;
				if (server == null)
				{
					server = new GameServer(Device.NewFolder()).Start();
					Environment.SetEnvironmentVariable("GAME_API_URL", server.ApiUrl);
					Environment.SetEnvironmentVariable("GAME_RESOURCE_URL", server.ResourceUrl);
					Environment.SetEnvironmentVariable("GAME_BUCKET_URL", server.BucketUrl);
					AppDomain.CurrentDomain.SetData(nameof(GameServer), server);
				}
				return server;
			}
		}
	}

	// The title's sequence on this start of the app, then a new player where the device holds none.
	public static void Login(string name = "Tester", int cid = 1, LiveRank rank = LiveRank.A)
	{
		TitleSequence.CreateSceneObjects();
		Xunit.Assert.True(TitleSequence.CheckInfo(), "the title's login and download finish");
		if (!TitleSequence.HasAccount) Xunit.Assert.True(TitleSequence.NewPlayer(name, cid, rank), "the new player is registered");
	}

	// Starts a request and runs frames until its callback has come.
	public static void Call(Action<Action> start)
	{
		Xunit.Assert.True(TitleSequence.Wait(start), "the request's callback came");
	}

	public static string Uid { get { return DataManager.GetUserStatusData().Uid; } }
}
