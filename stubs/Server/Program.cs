// Stand-in for the game's server, written from the client's code: run it by hand.
// Usage: Server [resourceFolder] [port]; prints the URLs to set as GAME_API_URL, GAME_RESOURCE_URL
// and GAME_BUCKET_URL, then serves until Enter or Ctrl+C.
using System;
using System.IO;
using System.Threading;

static class Program
{
	public static int Main(string[] args)
	{
		string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "game-server-resource");
		int port = args.Length > 1 ? int.Parse(args[1]) : 0;
		using (var server = new GameServer(folder, port).Start()) {
			Console.WriteLine("GAME_API_URL=" + server.ApiUrl);
			Console.WriteLine("GAME_RESOURCE_URL=" + server.ResourceUrl);
			Console.WriteLine("GAME_BUCKET_URL=" + server.BucketUrl);
			Console.WriteLine("resources: " + server.ResourceFolder + " (index " + server.ResourceIndex + ")");
			Console.WriteLine("Press Enter or Ctrl+C to stop.");
			var done = new ManualResetEventSlim();
			Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
			new Thread(() => { if (Console.ReadLine() != null) done.Set(); }) { IsBackground = true }.Start();
			done.Wait();
		}
		return 0;
	}
}
