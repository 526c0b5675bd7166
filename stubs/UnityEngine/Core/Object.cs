// Stand-in for Unity's engine (UnityEngine): the base Object, with destroyed objects equal to null,
// Instantiate (clones a hierarchy with its components), Destroy at the end of the frame,
// DestroyImmediate, DontDestroyOnLoad and FindObjectOfType. Written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = (object)x == null || x.m_Destroyed, yNull = (object)y == null || y.m_Destroyed;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			EngineHost.QueueDestroy(obj, Time.time + t);
		}
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (obj != null) EngineHost.DestroyNow(obj);
		}
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_Components)
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (GameObject go in EngineHost.SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components)
						if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return list.ToArray();
		}

		public static Object Instantiate(Object original)
		{
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject ?? (original as Component)?.gameObject;
			if (go == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.m_Destroyed = false;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(go, null, map);
			clone.name = go.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component) CopySerialized((Component)pair.Key, (Component)pair.Value, map);
			clone.Register();
			clone.Activate();
			return original is Component ? map[original] : clone;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = Instantiate(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : (o as Component)?.transform;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name, false);
			dst.layer = src.layer;
			dst.tag = src.tag;
			dst.m_ActiveSelf = src.m_ActiveSelf;
			map[src] = dst;
			map[src.transform] = dst.transform;
			Transform t = dst.transform;
			t.m_LocalPosition = src.transform.m_LocalPosition;
			t.m_LocalRotation = src.transform.m_LocalRotation;
			t.m_LocalScale = src.transform.m_LocalScale;
			if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.m_GameObject = dst;
				dst.m_Components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.m_Children)
				CloneTree(child.gameObject, t, map);
			return dst;
		}

		// Copies what the engine would serialize: public fields and [SerializeField] fields, with
		// references into the cloned hierarchy pointed at their copies.
		static void CopySerialized(Component src, Component dst, Dictionary<Object, Object> map)
		{
			if (dst is Behaviour) ((Behaviour)dst).m_Enabled = ((Behaviour)src).m_Enabled;
			for (Type type = src.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			}
		}
		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if ((object)o != null) return map.TryGetValue(o, out Object m) ? m : o;
			if (value is Array arr)
			{
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}
}
