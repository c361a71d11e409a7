// Stand-in for Unity 4's UnityEngine.GameObject: components, tag, layer, activation (cascading
// activeInHierarchy with Awake/OnEnable/OnDisable), Find by name/path/tag, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal readonly Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsPrefab;
		internal bool m_DontDestroyOnLoad;
		internal readonly long m_Serial;

		/// <summary>
		/// Any string is accepted here and later matched by plain string equality, in CompareTag
		/// and in the tag searches too. Unity instead throws a UnityException when a tag that is
		/// not defined in the Tag Manager is assigned or searched for.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// There is no range check here, unlike Unity, which logs an error for a layer outside 0 to
		/// 31.
		/// </summary>
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			m_Serial = EngineHost.Register(this);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf)
					return false;
				Transform p = m_Transform.m_Parent;
				return (object)p == null || p.m_GameObject.activeInHierarchy;
			}
		}

		/// <summary>Gets the engine's messages: active in hierarchy, in the scene, not being destroyed.</summary>
		internal bool IsLive
		{
			get
			{
				for (GameObject g = this; ; g = g.m_Transform.m_Parent.m_GameObject)
				{
					if (g.m_Dying || g.m_Destroyed || !g.m_ActiveSelf)
						return false;
					if ((object)g.m_Transform.m_Parent == null)
						return !g.m_IsPrefab;
				}
			}
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value)
				return;
			m_ActiveSelf = value;
			EngineHost.SyncTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if ((object)GetComponent(req.m_Type) == null)
					AddComponent(req.m_Type);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			EngineHost.Sync(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in m_Components)
				if (c is T)
					list.Add((T)c);
			return list.ToArray();
		}

		/// <summary>Unity 4: first match in this object or its descendants, depth first, active objects only.</summary>
		public T GetComponentInChildren<T>() where T : Component
		{
			if (!activeInHierarchy)
				return null;
			T own = GetComponent<T>();
			if ((object)own != null)
				return own;
			foreach (Transform child in m_Transform.m_Children)
			{
				T found = child.m_GameObject.GetComponentInChildren<T>();
				if ((object)found != null)
					return found;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			List<T> list = new List<T>();
			CollectInChildren(this, includeInactive, list);
			return list.ToArray();
		}

		static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list) where T : Component
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			list.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.m_Transform.m_Children)
				CollectInChildren(child.m_GameObject, includeInactive, list);
		}

		public void SendMessage(string methodName) { SendMessage(methodName, EngineHost.NoArg, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, EngineHost.NoArg, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			if (IsLive)
				foreach (Component c in m_Components.ToArray())
					if (c is MonoBehaviour && !c.m_Destroyed)
						received |= EngineHost.Invoke((MonoBehaviour)c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>An active in-scene object by name, or by path "a/b" ("/a/b": a is a root).</summary>
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			bool rooted = name.StartsWith("/");
			foreach (GameObject go in EngineHost.LiveObjects())
			{
				Transform t = go.m_Transform;
				int i = parts.Length - 1;
				while ((object)t != null && i >= 0 && (i > 0 || !rooted) && t.m_GameObject.name == parts[i])
				{
					t = t.m_Parent;
					i--;
				}
				if (i < 0 || (rooted && i == 0 && (object)t == null))
					return go;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in EngineHost.LiveObjects())
				if (go.tag == tag)
					list.Add(go);
			return list.ToArray();
		}
	}
}
