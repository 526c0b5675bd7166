// Stands in for the NGUI toolkit's helpers: EventDelegate, BetterList<T>, NGUIText, NGUITools, RealTime.
// Written from how the game's scripts call them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

/// <summary>A callback, or a method named on a target script, run when a control fires.</summary>
public class EventDelegate
{
	public delegate void Callback();

	readonly Callback mCallback;
	readonly MonoBehaviour mTarget;
	readonly string mMethodName;
	MethodInfo mMethod;

	public EventDelegate(Callback call) { mCallback = call; }

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>Runs the callback, or the target's parameterless method of that name (any access). False if there is none.</summary>
	public bool Execute()
	{
		if (mCallback != null) { mCallback(); return true; }
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		const BindingFlags any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type t = mTarget.GetType(); mMethod == null && t != null; t = t.BaseType)
			mMethod = t.GetMethod(mMethodName, any, null, Type.EmptyTypes, null);
		if (mMethod == null)
		{
			Debug.LogWarning("EventDelegate: " + mTarget.GetType().Name + " has no method " + mMethodName + "()");
			return false;
		}
		try { mMethod.Invoke(mMethod.IsStatic ? null : mTarget, null); }
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		return true;
	}

	/// <summary>Runs every delegate of the list in order; the list may change while it runs.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate d = list[i];
			if (d != null) d.Execute();
		}
	}
}

/// <summary>A growable list whose buffer and size are open to callers.</summary>
public class BetterList<T> : IEnumerable<T>
{
	public T[] buffer = new T[0];
	public int size;

	public T this[int i]
	{
		get { Check(i); return buffer[i]; }
		set { Check(i); buffer[i] = value; }
	}

	void Check(int i) { if ((uint)i >= (uint)size) throw new ArgumentOutOfRangeException(nameof(i)); }

	void Grow() { if (size == buffer.Length) Array.Resize(ref buffer, Math.Max(8, buffer.Length * 2)); }

	public void Add(T item) { Grow(); buffer[size++] = item; }

	public void Insert(int index, T item)
	{
		if ((uint)index > (uint)size) throw new ArgumentOutOfRangeException(nameof(index));
		Grow();
		Array.Copy(buffer, index, buffer, index + 1, size - index);
		buffer[index] = item;
		++size;
	}

	public int IndexOf(T item) { return size == 0 ? -1 : Array.IndexOf(buffer, item, 0, size); }

	public bool Contains(T item) { return IndexOf(item) >= 0; }

	public bool Remove(T item)
	{
		int i = IndexOf(item);
		if (i < 0) return false;
		RemoveAt(i);
		return true;
	}

	public void RemoveAt(int index)
	{
		Check(index);
		--size;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	public void Clear() { Array.Clear(buffer, 0, size); size = 0; }

	public T[] ToArray() { T[] a = new T[size]; Array.Copy(buffer, a, size); return a; }

	public void Sort(Comparison<T> comparer) { Array.Sort(buffer, 0, size, Comparer<T>.Create(comparer)); }

	public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; ++i) yield return buffer[i]; }

	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}

/// <summary>NGUI's inline text symbols: [rrggbb], [rrggbbaa], [aa], [-], [b] [i] [u] [s] [c] [sub] [sup] [url=..] and their closings.</summary>
public static class NGUIText
{
	static readonly HashSet<string> Tags = new HashSet<string> {
		"-", "b", "/b", "i", "/i", "u", "/u", "s", "/s", "c", "/c", "sub", "/sub", "sup", "/sup", "/url" };

	/// <summary>If a symbol starts at index, skips past it and returns true.</summary>
	public static bool ParseSymbol(string text, ref int index)
	{
		if (text == null || index < 0 || index + 2 >= text.Length || text[index] != '[') return false;
		int close = text.IndexOf(']', index + 1);
		if (close < 0) return false;
		string s = text.Substring(index + 1, close - index - 1);
		bool symbol = Tags.Contains(s) || s.StartsWith("url=", StringComparison.Ordinal)
			|| ((s.Length == 2 || s.Length == 6 || s.Length == 8) && IsHex(s));
		if (symbol) index = close + 1;
		return symbol;
	}

	static bool IsHex(string s)
	{
		foreach (char c in s) if (!Uri.IsHexDigit(c)) return false;
		return true;
	}

	/// <summary>Alpha as the two hex digits of a [aa] symbol.</summary>
	public static string EncodeAlpha(float a) { return Mathf.Clamp(Mathf.RoundToInt(a * 255f), 0, 255).ToString("X2"); }
}

public static class NGUITools
{
	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

	/// <summary>The first T on the transform or one of its parents.</summary>
	public static T FindInParents<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}

	/// <summary>The camera that draws a layer: here, the first enabled camera standing on that layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
		{
			Camera c = (Camera)o;
			if (c.enabled && c.gameObject.layer == layer) return c;
		}
		return null;
	}
}

/// <summary>Time that ignores the time scale.</summary>
public static class RealTime
{
	public static float time { get { return Time.realtimeSinceStartup; } }
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}
