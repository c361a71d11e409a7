// Stand-in for Unity's player loop and scene loading, driven by the host program (stub-only API):
// frames of simulated time, script messages by reflection, deferred Awake during scene builds and
// Instantiate, pending destroys and level loads, prefabs held outside the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		/// <summary>Simulated seconds per frame.</summary>
		public static float FrameLength = 1f / 60f;

		/// <summary>Layer names by index; the project settings fill the user layers (8+).</summary>
		public static string[] Layers = NewLayers();

		internal static readonly object NoArg = new object();

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static long s_NextSerial;
		static int s_DeferDepth;
		static bool s_InFrame, s_Loading;
		static string s_PendingLoad;
		static readonly List<KeyValuePair<Object, double>> s_PendingDestroy = new List<KeyValuePair<Object, double>>();
		static readonly List<string> s_SceneNames = new List<string>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Methods = new Dictionary<(Type, string), MethodInfo[]>();
		static readonly Dictionary<MethodInfo, Type> s_ParamTypes = new Dictionary<MethodInfo, Type>();

		static string[] NewLayers()
		{
			string[] layers = new string[32];
			layers[0] = "Default";
			layers[1] = "TransparentFX";
			layers[2] = "Ignore Raycast";
			layers[4] = "Water";
			layers[5] = "UI";
			return layers;
		}

		/// <summary>Registers a scene for Application.LoadLevel; build creates its objects.</summary>
		public static void RegisterScene(string name, Action build)
		{
			if (!s_Scenes.ContainsKey(name))
				s_SceneNames.Add(name);
			s_Scenes[name] = build;
		}

		/// <summary>A root object outside the scene (no messages, not found); Instantiate gives in-scene clones.</summary>
		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			go.m_IsPrefab = true;
			return go;
		}

		/// <summary>Destroys every object without messages and clears time, input, pending work and page calls.</summary>
		public static void Reset()
		{
			foreach (GameObject go in s_Objects)
			{
				go.m_Destroyed = true;
				foreach (Component c in go.m_Components)
					c.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_PendingDestroy.Clear();
			s_PendingLoad = null;
			s_DeferDepth = 0;
			s_InFrame = s_Loading = false;
			Coroutine.Clear();
			Physics.Clear();
			Time.Reset();
			InputHost.Clear();
			Random.seed = 0;
			BrowserPage.Calls.Clear();
			PlayerPrefs.Drop();
			Resources.Clear();
			Application.loadedLevelName = "";
		}

		/// <summary>Frames until that much simulated time has passed.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / FrameLength - 1E-4);
			for (int i = 0; i < frames; i++)
				Frame();
		}

		/// <summary>One frame, in Unity's order.</summary>
		public static void Frame()
		{
			s_InFrame = true;
			try
			{
				Time.BeginFrame(FrameLength);
				while (Time.BeginFixedStep())
				{
					Call("FixedUpdate");
					Physics.Step(Time.fixedDeltaTime);
					Coroutine.Resume(Coroutine.Wait.Fixed);
					Time.EndFixedStep();
				}
				foreach (GameObject go in InputHost.BeginFrame())
					if (go.activeInHierarchy && go.GetComponent<Collider>() != null)
						go.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
				// Start runs after the fixed steps here, so a script that has not started yet gets
				// no FixedUpdate in the frame that starts it. Unity runs Start before the first
				// FixedUpdate.
				RunStarts();
				Call("Update");
				WWW.WaitPending();
				Coroutine.Resume(Coroutine.Wait.Frame);
				foreach (Component c in LiveComponents<Component>())
					if (!(c is MonoBehaviour) && c.IsRunning)
						c.EngineUpdate(Time.deltaTime);
				Call("LateUpdate");
				DestroyDue();
			}
			finally
			{
				s_InFrame = false;
			}
			if (s_PendingLoad != null)
				LoadPending();
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in LiveComponents<MonoBehaviour>())
				if (mb.m_Awoken && !mb.m_Started && mb.IsRunning)
				{
					mb.m_Started = true;
					Invoke(mb, "Start", NoArg);
				}
		}

		/// <summary>Calls a message on every running script whose Start has run.</summary>
		static void Call(string message)
		{
			foreach (MonoBehaviour mb in LiveComponents<MonoBehaviour>())
				if (mb.m_Started && mb.IsRunning)
					Invoke(mb, message, NoArg);
		}

		internal static long Register(GameObject go)
		{
			s_Objects.Add(go);
			return s_NextSerial++;
		}

		/// <summary>Active in-scene objects, in creation order (a snapshot).</summary>
		internal static List<GameObject> LiveObjects()
		{
			return s_Objects.FindAll(go => go.IsLive);
		}

		internal static List<T> LiveComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in s_Objects)
				if (go.IsLive)
					foreach (Component c in go.m_Components)
						if (c is T)
							list.Add((T)c);
			return list;
		}

		// ---- activation ----

		internal static long BeginDefer()
		{
			s_DeferDepth++;
			return s_NextSerial;
		}

		internal static void EndDefer(long firstSerial)
		{
			if (--s_DeferDepth > 0)
				return;
			foreach (GameObject go in s_Objects.ToArray())
				if (go.m_Serial >= firstSerial)
					foreach (Component c in go.m_Components.ToArray())
						Sync(c);
		}

		/// <summary>Brings a component's callbacks in line with its state: Awake on first activation,
		/// OnEnable/OnDisable when it starts or stops running, coroutines stopped with its object.</summary>
		internal static void Sync(Component c)
		{
			if (s_DeferDepth > 0 && !c.m_Dying)
				return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.m_Awoken && !c.m_Dying && c.m_GameObject.IsLive)
			{
				mb.m_Awoken = true;
				Invoke(mb, "Awake", NoArg);
			}
			bool running = c.IsRunning;
			if (running != c.m_OnEnabled)
			{
				c.m_OnEnabled = running;
				if (mb != null)
					Invoke(mb, running ? "OnEnable" : "OnDisable", NoArg);
				else
					c.OnRunningChanged(running);
			}
			if (mb != null && (c.m_Dying || !c.m_GameObject.IsLive))
				Coroutine.StopAll(mb);
		}

		internal static void SyncTree(GameObject go)
		{
			if (s_DeferDepth > 0)
				return;
			foreach (GameObject g in go.m_Transform.Subtree())
				foreach (Component c in g.m_Components.ToArray())
					Sync(c);
		}

		// ---- messages ----

		/// <summary>Instance methods of that name declared by the script's class or its bases, most derived first.</summary>
		internal static MethodInfo[] FindMethods(Type type, string name)
		{
			MethodInfo[] found;
			if (!s_Methods.TryGetValue((type, name), out found))
			{
				List<MethodInfo> list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
						{
							list.Add(m);
							s_ParamTypes[m] = m.GetParameters().Length == 1 ? m.GetParameters()[0].ParameterType : null;
						}
				s_Methods[(type, name)] = found = list.ToArray();
			}
			return found;
		}

		/// <summary>Calls the script's method of that name taking arg (or no parameter); a thrown exception
		/// is logged as Unity does. False when the script has no such method.</summary>
		internal static bool Invoke(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo[] methods = FindMethods(mb.GetType(), name);
			if (methods.Length == 0)
				return false;
			MethodInfo target = null;
			foreach (MethodInfo m in methods)
			{
				Type p = s_ParamTypes[m];
				if (p == null && target == null)
					target = m;
				else if (p != null && arg != NoArg && (arg == null ? !p.IsValueType : p.IsInstanceOfType(arg)))
				{
					target = m;
					break;
				}
			}
			if (target == null)
				return false;
			try
			{
				// Any message method that returns an IEnumerator is run as a coroutine here,
				// Update and LateUpdate included. Unity allows coroutines only for messages such
				// as Start and reports an error for Update.
				object result = target.Invoke(mb, s_ParamTypes[target] != null ? new object[] { arg } : null);
				if (result is IEnumerator)
					Coroutine.Start(mb, (IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				Exception inner = e.InnerException;
				while (inner is TargetInvocationException && inner.InnerException != null)
					inner = inner.InnerException;
				Debug.LogException(inner);
			}
			return true;
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object obj, float t)
		{
			s_PendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + t));
		}

		static void DestroyDue()
		{
			foreach (KeyValuePair<Object, double> p in s_PendingDestroy.ToArray())
				if (p.Value <= Time.s_Time + 1E-6)
				{
					s_PendingDestroy.Remove(p);
					DestroyNow(p.Key);
				}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed)
				return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<GameObject> all = new List<GameObject>(go.m_Transform.Subtree());
				foreach (GameObject g in all)
				{
					g.m_Dying = true;
					foreach (Component c in g.m_Components)
						c.m_Dying = true;
				}
				foreach (GameObject g in all)
					foreach (Component c in g.m_Components.ToArray())
						Sync(c);
				foreach (GameObject g in all)
					foreach (Component c in g.m_Components.ToArray())
						if (c is MonoBehaviour && ((MonoBehaviour)c).m_Awoken)
							Invoke((MonoBehaviour)c, "OnDestroy", NoArg);
				go.m_Transform.SetParentKeepLocal(null);
				foreach (GameObject g in all)
				{
					g.m_Destroyed = true;
					foreach (Component c in g.m_Components)
						c.m_Destroyed = true;
				}
				s_Objects.RemoveAll(g => g.m_Destroyed);
			}
			else if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed.");
					return;
				}
				comp.m_Dying = true;
				Sync(comp);
				if (comp is MonoBehaviour && ((MonoBehaviour)comp).m_Awoken)
					Invoke((MonoBehaviour)comp, "OnDestroy", NoArg);
				comp.m_GameObject.m_Components.Remove(comp);
				comp.m_Destroyed = true;
			}
			else
				obj.m_Destroyed = true;
		}

		// ---- level loading ----

		internal static void LoadLevel(string name)
		{
			if (!s_Scenes.ContainsKey(name))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			s_PendingLoad = name;
			if (!s_InFrame && !s_Loading)
				LoadPending();
		}

		static void LoadPending()
		{
			s_Loading = true;
			try
			{
				while (s_PendingLoad != null)
				{
					string name = s_PendingLoad;
					s_PendingLoad = null;
					int index = s_SceneNames.IndexOf(name);
					foreach (GameObject go in s_Objects.ToArray())
						if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null && !go.m_IsPrefab && !go.m_DontDestroyOnLoad)
							DestroyNow(go);
					Application.loadedLevelName = name;
					BeginDefer();
					try
					{
						s_Scenes[name]();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					finally
					{
						EndDefer(0);
					}
					// The level index sent here is the scene's place in RegisterScene order, which
					// plays the part of Unity's build settings index.
					foreach (GameObject go in LiveObjects())
						go.SendMessage("OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
				}
			}
			finally
			{
				s_Loading = false;
			}
		}
	}
}
