// Runs a test's body as one start of the app on a data folder: a fresh copy of the game and the
// engine stand-in (their statics included) in an assembly load context of its own, the engine
// started on the folder. What the body captures of plain types is copied in and back out.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Device
{
	static readonly string[] Fresh = { "Game", "UnityEngine", "Plugins", "Start", "Game.Tests" };

	sealed class Context : AssemblyLoadContext
	{
		public Context() : base(isCollectible: true) { }
		protected override Assembly Load(AssemblyName name)
		{
			return Array.IndexOf(Fresh, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll")) : null;
		}
	}

	public static string NewFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	public static void Run(string dataFolder, Action body)
	{
		Context context = new Context();
		try
		{
			Assembly tests = context.LoadFromAssemblyPath(typeof(Device).Assembly.Location);
			MethodInfo method = (MethodInfo)tests.ManifestModule.ResolveMethod(body.Method.MetadataToken);
			object target = body.Target == null ? null : Activator.CreateInstance(method.DeclaringType, true);
			Copy(body.Target, target);
			try
			{
				tests.GetType(nameof(Device)).GetMethod(nameof(Boot), BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { dataFolder });
				method.Invoke(target, null);
			}
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			finally { Copy(target, body.Target); }
		}
		finally { context.Unload(); }
	}

	static void Boot(string dataFolder)
	{
		_ = Backend.Server;
		EngineHost.Start(dataFolder);
	}

	static void Copy(object from, object to)
	{
		if (from == null || to == null) return;
		foreach (FieldInfo f in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
		{
			FieldInfo g = to.GetType().GetField(f.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (g != null && g.FieldType == f.FieldType) g.SetValue(to, f.GetValue(from));
		}
	}
}
