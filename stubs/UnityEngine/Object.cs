// Stand-in for Unity 4's UnityEngine.Object: names, instance ids, "destroyed equals null",
// Instantiate / Destroy / DontDestroyOnLoad / FindObject(s)OfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;
		readonly int m_InstanceID = ++s_NextId;
		string m_Name = "";
		internal bool m_Destroyed, m_Dying;

		/// <summary>
		/// The name can still be read after destruction here, unlike Unity, which throws
		/// MissingReferenceException when a destroyed object's name is read.
		/// </summary>
		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		public int GetInstanceID() { return m_InstanceID; }

		static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			return xn || yn ? xn && yn : ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public override bool Equals(object o)
		{
			return o is Object ? this == (Object)o : o == null && m_Destroyed;
		}

		public override int GetHashCode() { return m_InstanceID; }

		public override string ToString() { return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, position, rotation);
		}

		/// <summary>Destroyed at the end of the current frame (or of the frame in which t seconds have passed).</summary>
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
				EngineHost.QueueDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target is Component ? ((Component)target).gameObject : null);
			if (!IsNull(go))
				go.m_DontDestroyOnLoad = true;
		}

		/// <summary>Active in-scene GameObjects, or the components of the given type on them.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.LiveObjects())
			{
				if (type.IsAssignableFrom(typeof(GameObject)))
					found.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c))
						found.Add(c);
			}
			return found.ToArray();
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}
	}
}
