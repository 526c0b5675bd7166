// Stand-in for Unity's engine (UnityEngine): Time (a fixed step a frame), Application (paths below
// the host's data folder, platform Android, LoadLevel), PlayerPrefs (kept in a file of the data
// folder), Resources (a missing asset loads as a blank placeholder,
// unless the host provides one), Debug (to the console) and the
// script attributes. Written from the game's callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get { return EngineHost.FrameTime; } }
		/// <summary>
		/// This grows by the fixed frame time at each Advance, not by the wall clock as in Unity,
		/// so a slow frame still counts as FrameTime.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0f;
			timeScale = 1f;
			frameCount = 0;
		}
		internal static void Advance()
		{
			frameCount++;
			deltaTime = EngineHost.FrameTime * timeScale;
			time += deltaTime;
			realtimeSinceStartup += EngineHost.FrameTime;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

	public sealed class Application
	{
		static string Folder(string name)
		{
			string path = Path.Combine(EngineHost.DataFolder ?? Path.GetTempPath(), name);
			Directory.CreateDirectory(path);
			return path;
		}
		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		public static string streamingAssetsPath { get { return Folder("streaming"); } }
		public static string dataPath { get { return Folder("data"); } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Setting it changes no frame's length, which stays EngineHost.FrameTime; in Unity it
		/// paces the player.
		/// </summary>
		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get; private set; } = "";
		public static string lastOpenedURL { get; private set; }

		internal static void Reset()
		{
			loadedLevelName = "";
			lastOpenedURL = null;
		}
		public static void LoadLevel(string name)
		{
			Debug.Log("LoadLevel " + name);
			loadedLevelName = name;
			EngineHost.UnloadScene();
		}
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
			lastOpenedURL = url;
		}
		/// <summary>
		/// This only logs here; in Unity the player shuts down.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("Quit");
		}
	}

	public sealed class PlayerPrefs
	{
		static Dictionary<string, JsonElement> s_Values = new Dictionary<string, JsonElement>();
		static string s_Path;

		internal static void Load(string path)
		{
			s_Path = path;
			s_Values = File.Exists(path)
				? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
				: new Dictionary<string, JsonElement>();
		}
		/// <summary>
		/// Each set writes the whole file at once, whereas Unity keeps changes in memory until Save
		/// or quit.
		/// </summary>
		static void Set(string key, object value)
		{
			s_Values[key] = JsonSerializer.SerializeToElement(value);
			Save();
		}
		public static void Save()
		{
			if (s_Path != null) File.WriteAllText(s_Path, JsonSerializer.Serialize(s_Values));
		}
		public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (s_Values.Remove(key)) Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			return s_Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out int v) ? v : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			return s_Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.Number ? e.GetSingle() : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return s_Values.TryGetValue(key, out JsonElement e) && e.ValueKind == JsonValueKind.String ? e.GetString() : defaultValue;
		}
	}

	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> s_Provided = new Dictionary<string, Object>();

		internal static void Reset() { s_Loaded.Clear(); s_Provided.Clear(); }

		// Host: the asset at a path, as the art would hold it (a sound clip of some length, say); a
		// load of that path, untyped or of a type the asset is, then gives it.
		public static void Provide(string path, Object asset) { s_Provided[path] = asset; }

		// The assets are art that isn't here: each loads as a blank placeholder named after the last
		// part of its path, a GameObject for an untyped load, the asked type for a typed one.
		public static Object Load(string path)
		{
			return s_Provided.TryGetValue(path, out Object given) && given != null ? given : Load(path, typeof(GameObject));
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (s_Provided.TryGetValue(path, out Object provided) && provided != null && systemTypeInstance.IsInstanceOfType(provided)) return provided;
			string key = systemTypeInstance.FullName + ":" + path;
			if (s_Loaded.TryGetValue(key, out Object found) && found != null) return found;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object asset;
			if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
			{
				GameObject go = new GameObject(name, false);
				asset = systemTypeInstance == typeof(GameObject) ? (Object)go : go.AddComponent(systemTypeInstance);
			}
			else
			{
				asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
				asset.name = name;
			}
			s_Loaded[key] = asset;
			return asset;
		}
		/// <summary>
		/// This does nothing here, and UnloadUnusedAssets is done at once, unlike Unity, which
		/// frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public sealed class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
}
