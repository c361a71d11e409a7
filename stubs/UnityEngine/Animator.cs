// Stand-in for Unity 4's Mecanim Animator, AnimatorStateInfo, HumanBodyBones and the
// RuntimeAnimatorController asset. The controller is kept in its plainest form (stub-only data API):
// per layer an ordered list of states, each with conditions on the parameters; the current state of
// a layer is the first whose conditions all hold, else the layer's first state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	public enum HumanBodyBones { Hips = 0, LeftFoot = 5, RightFoot = 6, Head = 10, LeftToes = 19, RightToes = 20 }

	public struct AnimatorStateInfo
	{
		public int nameHash;
	}

	public sealed class RuntimeAnimatorController : Object
	{
		readonly List<List<KeyValuePair<string, string[]>>> m_Layers = new List<List<KeyValuePair<string, string[]>>>();

		public RuntimeAnimatorController(string name) { this.name = name; }

		/// <summary>Stub-only: appends a state to a layer. fullName is "StateMachine.State"; each condition is
		/// "Param&gt;v", "Param&lt;v" (floats), "Param" (bool true) or "!Param" (bool false).</summary>
		public RuntimeAnimatorController AddState(int layer, string fullName, params string[] conditions)
		{
			while (m_Layers.Count <= layer)
				m_Layers.Add(new List<KeyValuePair<string, string[]>>());
			m_Layers[layer].Add(new KeyValuePair<string, string[]>(fullName, conditions));
			return this;
		}

		/// <summary>The full name of the layer's current state for these parameters (null: no such layer).</summary>
		internal string CurrentState(int layer, Animator a)
		{
			if (layer < 0 || layer >= m_Layers.Count || m_Layers[layer].Count == 0)
				return null;
			foreach (KeyValuePair<string, string[]> state in m_Layers[layer])
				if (Array.TrueForAll(state.Value, c => Holds(c, a)))
					return state.Key;
			return m_Layers[layer][0].Key;
		}

		static bool Holds(string condition, Animator a)
		{
			int op = condition.IndexOfAny(new[] { '>', '<' });
			if (op < 0)
				return condition.StartsWith("!") ? !a.GetBool(condition.Substring(1)) : a.GetBool(condition);
			float v = a.GetFloat(condition.Substring(0, op).Trim());
			float limit = float.Parse(condition.Substring(op + 1).Trim(), CultureInfo.InvariantCulture);
			return condition[op] == '>' ? v > limit : v < limit;
		}
	}

	public sealed class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public float speed = 1f;
		public float playbackTime;
		public float recorderStartTime;
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		float m_Time;
		bool m_Playback;

		/// <summary>A stable 32-bit hash of the name (FNV-1a of its UTF-8 bytes).</summary>
		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (byte b in Encoding.UTF8.GetBytes(name))
				h = (h ^ b) * 16777619;
			return (int)h;
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetBool(string name, bool value) { m_Bools[name] = value; }
		public bool GetBool(string name) { bool v; return m_Bools.TryGetValue(name, out v) && v; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			string state = (object)runtimeAnimatorController == null ? null : runtimeAnimatorController.CurrentState(layerIndex, this);
			return new AnimatorStateInfo { nameHash = state == null ? 0 : StringToHash(state) };
		}

		/// <summary>The descendant named after the bone ("hips", "head", "leftFoot", ...).</summary>
		public Transform GetBoneTransform(HumanBodyBones humanBoneId)
		{
			string bone = humanBoneId.ToString();
			return FindDescendant(transform, char.ToLowerInvariant(bone[0]) + bone.Substring(1));
		}

		static Transform FindDescendant(Transform t, string name)
		{
			foreach (Transform child in t.m_Children)
			{
				if (child.m_GameObject.name == name)
					return child;
				Transform found = FindDescendant(child, name);
				if ((object)found != null)
					return found;
			}
			return null;
		}

		public void StartRecording(int frameCount) { recorderStartTime = m_Time; }

		public void StopRecording() { }

		public void StartPlayback()
		{
			m_Playback = true;
			playbackTime = recorderStartTime;
		}

		public void StopPlayback() { m_Playback = false; }

		/// <summary>Advances the animator's clock by deltaTime (scaled by speed).</summary>
		public void Update(float deltaTime)
		{
			if (!m_Playback)
				m_Time += deltaTime * speed;
		}

		internal override void EngineUpdate(float deltaTime) { Update(deltaTime); }

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			base.CopyFrom(src, map);
			Animator a = (Animator)src;
			runtimeAnimatorController = a.runtimeAnimatorController;
			speed = a.speed;
		}
	}
}
