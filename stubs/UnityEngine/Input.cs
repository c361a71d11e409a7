// Stand-in for Unity 4's UnityEngine.Input (keys, mouse buttons, axes) and for the player at the
// keyboard (InputHost, stub-only): what the host queues is applied at the next frame's input phase.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Space = 32, E = 101, P = 112, R = 114
	}

	public static class Input
	{
		internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>();
		internal static readonly HashSet<int> s_MouseHeld = new HashSet<int>(), s_MouseDown = new HashSet<int>();
		internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return s_MouseDown.Contains(button); }

		/// <summary>"Mouse X", "Mouse Y", "Mouse ScrollWheel"; 0 for other axes.</summary>
		public static float GetAxis(string axisName)
		{
			float v;
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}
	}

	public static class InputHost
	{
		static readonly List<Action> s_Queued = new List<Action>();
		static readonly List<KeyCode> s_PressedLastFrame = new List<KeyCode>();
		static readonly List<GameObject> s_Clicks = new List<GameObject>();

		/// <summary>GetKeyDown (and GetKey) for one frame.</summary>
		public static void PressKey(KeyCode k) { s_Queued.Add(() => { Down(k); s_PressedLastFrame.Add(k); }); }
		public static void HoldKey(KeyCode k) { s_Queued.Add(() => Down(k)); }
		public static void ReleaseKey(KeyCode k) { s_Queued.Add(() => Up(k)); }

		public static void MouseButtonDown(int b)
		{
			s_Queued.Add(() => { if (Input.s_MouseHeld.Add(b)) Input.s_MouseDown.Add(b); });
		}

		public static void MouseButtonUp(int b)
		{
			s_Queued.Add(() => Input.s_MouseHeld.Remove(b));
		}

		public static void MoveMouse(float dx, float dy)
		{
			s_Queued.Add(() => { AddAxis("Mouse X", dx); AddAxis("Mouse Y", dy); });
		}

		public static void Scroll(float d) { s_Queued.Add(() => AddAxis("Mouse ScrollWheel", d)); }

		/// <summary>Next frame: OnMouseUpAsButton on go, if it is active and has an enabled Collider.</summary>
		public static void Click(GameObject go) { s_Queued.Add(() => s_Clicks.Add(go)); }

		static void Down(KeyCode k)
		{
			if (Input.s_Held.Add(k))
				Input.s_Down.Add(k);
		}

		static void Up(KeyCode k) { Input.s_Held.Remove(k); }

		static void AddAxis(string axis, float v) { Input.s_Axes[axis] = Input.GetAxis(axis) + v; }

		/// <summary>The input phase: last frame's one-frame states end, queued input applies; returns the clicks.</summary>
		internal static List<GameObject> BeginFrame()
		{
			Input.s_Down.Clear();
			Input.s_MouseDown.Clear();
			Input.s_Axes.Clear();
			s_Clicks.Clear();
			foreach (KeyCode k in s_PressedLastFrame.ToArray())
				Up(k);
			s_PressedLastFrame.Clear();
			foreach (Action a in s_Queued.ToArray())
				a();
			s_Queued.Clear();
			return new List<GameObject>(s_Clicks);
		}

		internal static void Clear()
		{
			s_Queued.Clear();
			s_PressedLastFrame.Clear();
			s_Clicks.Clear();
			Input.s_Held.Clear();
			Input.s_Down.Clear();
			Input.s_MouseHeld.Clear();
			Input.s_MouseDown.Clear();
			Input.s_Axes.Clear();
		}
	}
}
