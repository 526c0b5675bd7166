// Stand-in for Unity's engine (UnityEngine): the host's side, which the real engine keeps to itself.
// Start(dataFolder) starts the engine on a data folder; Step() runs one frame: Start, Update,
// coroutines, LateUpdate, end-of-frame coroutines, then the destroys of the frame. RunUntil steps
// frames until a condition holds or a frame limit is reached. Written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameTime = 1f / 60f;
		// Real time a frame waits at most for the network work that is in flight.
		const int TaskWaitMilliseconds = 30000;

		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<Task> s_Tasks = new List<Task>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();

		public static string DataFolder { get; private set; }

		// Starts the engine on a data folder: persistent data, caches and the saved settings live below it.
		public static void Start(string dataFolder)
		{
			foreach (GameObject go in s_Objects.ToArray()) DestroyNow(go);
			s_Objects.Clear();
			s_Coroutines.Clear();
			s_DestroyQueue.Clear();
			DataFolder = Path.GetFullPath(dataFolder);
			Directory.CreateDirectory(DataFolder);
			Time.Reset();
			Application.Reset();
			Resources.Reset();
			PlayerPrefs.Load(Path.Combine(DataFolder, "PlayerPrefs.json"));
		}

		public static void Step()
		{
			WaitForTasks();
			Time.Advance();
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.m_Started || !b.m_Awoken || b.m_Destroyed || !b.isActiveAndEnabled) continue;
				b.m_Started = true;
				if (Send(b, "Start") is IEnumerator routine) b.StartCoroutine(routine);
			}
			foreach (MonoBehaviour b in Behaviours())
				if (b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled) Send(b, "Update");
			ResumeCoroutines(false);
			foreach (MonoBehaviour b in Behaviours())
				if (b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled) Send(b, "LateUpdate");
			ResumeCoroutines(true);
			foreach (KeyValuePair<Object, float> entry in s_DestroyQueue.ToArray())
			{
				if (entry.Value > Time.time) continue;
				s_DestroyQueue.Remove(entry);
				DestroyNow(entry.Key);
			}
		}

		public static bool RunUntil(Func<bool> condition, int maxFrames = 100000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Step();
			}
			return condition();
		}
		public static void RunFrames(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}
		// The application is sent to the background (true) or comes back (false).
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour b in Behaviours())
				if (!b.m_Destroyed && b.isActiveAndEnabled) Send(b, "OnApplicationPause", paused);
		}

		internal static void TrackTask(Task task) { lock (s_Tasks) s_Tasks.Add(task); }
		static void WaitForTasks()
		{
			Task[] pending;
			lock (s_Tasks)
			{
				s_Tasks.RemoveAll(t => t.IsCompleted);
				pending = s_Tasks.ToArray();
			}
			if (pending.Length > 0)
			{
				try { Task.WaitAll(pending, TaskWaitMilliseconds); } catch (AggregateException) { }
			}
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return s_Objects.ToArray().Where(go => !go.m_Destroyed);
		}
		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
				foreach (Component c in go.m_Components)
					if (c is MonoBehaviour mb) list.Add(mb);
			return list;
		}

		// Calls a message of a script (Awake, Start, Update, OnDestroy ...) by name, whatever its access;
		// an exception is logged as the engine does and the frame goes on.
		internal static object Send(Component c, string message, params object[] args)
		{
			Type type = c.GetType();
			string key = type.AssemblyQualifiedName + ":" + message + ":" + args.Length;
			if (!s_Methods.TryGetValue(key, out MethodInfo method))
			{
				for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
				s_Methods[key] = method;
			}
			if (method == null) return null;
			try { return method.Invoke(c, args.Length == 0 ? null : args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static void AwakeComponent(Component c)
		{
			if (c.m_Awoken) return;
			c.m_Awoken = true;
			if (c is MonoBehaviour) Send(c, "Awake");
		}
		internal static void EnableBehaviour(Behaviour b)
		{
			if (b.m_OnEnableSent || b.m_Destroyed) return;
			AwakeComponent(b);
			b.m_OnEnableSent = true;
			if (b is MonoBehaviour) Send(b, "OnEnable");
		}
		internal static void DisableBehaviour(Behaviour b)
		{
			if (!b.m_OnEnableSent) return;
			b.m_OnEnableSent = false;
			if (b is MonoBehaviour) Send(b, "OnDisable");
		}

		internal static void QueueDestroy(Object obj, float time)
		{
			if (!s_DestroyQueue.Any(e => ReferenceEquals(e.Key, obj))) s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
		}
		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy && go.m_Registered) go.Deactivate();
				foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.m_Components.ToArray())
				{
					if (c is MonoBehaviour mb) { StopCoroutines(mb, r => true); if (mb.m_Awoken) Send(mb, "OnDestroy"); }
					c.m_Destroyed = true;
				}
				Transform parent = go.transform.m_Parent;
				if (parent != null) parent.m_Children.Remove(go.transform);
				go.m_Destroyed = true;
				s_Objects.Remove(go);
			}
			else if (obj is Component comp)
			{
				if (comp is Transform) { Debug.LogError("Can't destroy Transform component."); return; }
				if (comp is Behaviour b) DisableBehaviour(b);
				if (comp is MonoBehaviour mb) { StopCoroutines(mb, r => true); if (mb.m_Awoken) Send(mb, "OnDestroy"); }
				comp.m_Destroyed = true;
				comp.gameObject?.m_Components.Remove(comp);
			}
			else obj.m_Destroyed = true;
		}

		// LoadLevel: every root object that isn't kept with DontDestroyOnLoad goes at the end of the frame.
		internal static void UnloadScene()
		{
			foreach (GameObject go in SceneObjects())
				if (go.transform.m_Parent == null && !go.m_DontDestroy) QueueDestroy(go, 0f);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				c.m_Done = true;
				return c;
			}
			c.m_Stack.Push(routine);
			s_Coroutines.Add(c);
			Advance(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
				if (c.m_Owner == (object)owner && match(c)) Finish(c);
		}
		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			s_Coroutines.Remove(c);
		}

		// Runs a coroutine to its next yield. A nested enumerator runs inside it; an exception ends
		// this coroutine only, logged.
		static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); Finish(c); return; }
				if (c.m_Done) return;
				if (!more)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) { Finish(c); return; }
					continue;
				}
				object wait = top.Current;
				if (wait is IEnumerator nested) { c.m_Stack.Push(nested); continue; }
				c.m_Wait = wait;
				c.m_YieldFrame = Time.frameCount;
				if (wait is WaitForSeconds w) c.m_WaitUntil = Time.time + w.m_Seconds;
				return;
			}
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner == null || !c.m_Owner.gameObject.activeInHierarchy) { Finish(c); continue; }
				object wait = c.m_Wait;
				bool ready;
				if (wait is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (c.m_YieldFrame >= Time.frameCount) ready = false;
				else if (wait is WaitForSeconds) ready = Time.time >= c.m_WaitUntil;
				else if (wait is Coroutine other) ready = other.m_Done;
				else if (wait is CustomYieldInstruction custom) ready = !custom.keepWaiting;
				else if (wait is AsyncOperation op) ready = op.isDone;
				else ready = true;
				if (ready) Advance(c);
			}
		}
	}

	public class YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal int m_YieldFrame;
		internal float m_WaitUntil;
		internal bool m_Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// This is always true here, so a coroutine that waits on one goes on the next frame; in
		/// Unity it stays false until the operation ends.
		/// </summary>
		public bool isDone { get { return true; } }
		public int priority { get; set; }
	}
}
