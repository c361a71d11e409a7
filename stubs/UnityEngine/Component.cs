// Stand-in for Unity 4's Component, Behaviour and MonoBehaviour (plus the script attributes and
// SendMessageOptions/Space enums): component lookups, enabled with OnEnable/OnDisable, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	/// <summary>
	/// Space here has only Self = 1; Unity also defines World = 0.
	/// </summary>
	public enum Space { Self = 1 }

	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_OnEnabled;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.m_Transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

		public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }

		/// <summary>Whether the engine treats this component as running (its object live, and enabled).</summary>
		internal virtual bool IsRunning { get { return !m_Destroyed && !m_Dying && m_GameObject.IsLive; } }

		/// <summary>Engine components react here to starting/stopping (object activation, enabled).</summary>
		internal virtual void OnRunningChanged(bool running) { }

		/// <summary>Per-frame advance of engine components (animation, audio), while running.</summary>
		internal virtual void EngineUpdate(float deltaTime) { }

		/// <summary>Copies this kind's state from src for Instantiate; map points originals to clones.</summary>
		internal virtual void CopyFrom(Component src, Dictionary<Object, Object> map) { }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				EngineHost.Sync(this);
			}
		}

		internal override bool IsRunning { get { return m_Enabled && base.IsRunning; } }

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map) { m_Enabled = ((Behaviour)src).m_Enabled; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken, m_Started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine); }

		/// <summary>
		/// Only parameterless methods are looked up here, and there is no overload that passes a
		/// value; Unity's StartCoroutine(string, object) can also start a one-parameter method with
		/// that value.
		/// </summary>
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Array.Find(EngineHost.FindMethods(GetType(), methodName), mi => mi.GetParameters().Length == 0);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine((IEnumerator)m.Invoke(this, null));
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			base.CopyFrom(src, map);
			Cloner.CopySerializedFields(src, this, map);
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_Type;
		/// <summary>
		/// Only the one-type constructor exists here; Unity's RequireComponent also takes two or
		/// three types.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type = requiredComponent; }
	}
}
