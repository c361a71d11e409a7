// Stand-in for Unity 4's legacy Animation, AnimationState and AnimationClip: named clips with a
// length (placeholder clips carry no curves), states whose time advances by speed * deltaTime while
// playing; a clip that is not looping stops at its end with normalizedTime held at 1.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;

		public AnimationClip() { }

		/// <summary>Stub-only: a blank placeholder clip of that length.</summary>
		public AnimationClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public sealed class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time;
		public float speed = 1f;
		public bool enabled;
		public WrapMode wrapMode;

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
			wrapMode = clip.wrapMode;
		}

		public float length { get { return clip.length; } }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 1f; }
			set { time = value * length; }
		}

		bool Loops { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }

		internal void Advance(float dt)
		{
			if (!enabled)
				return;
			time += speed * dt;
			if (Loops)
				return;
			if (speed >= 0f && time >= length)
			{
				time = length;
				enabled = false;
			}
			else if (speed < 0f && time <= 0f)
			{
				time = 0f;
				enabled = false;
			}
		}

		internal AnimationState Clone()
		{
			return new AnimationState(name, clip) { time = time, speed = speed, enabled = enabled, wrapMode = wrapMode };
		}
	}

	public sealed class Animation : Behaviour
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;

		/// <summary>The default clip: the first one added unless set.</summary>
		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

		public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }

		public bool isPlaying { get { return m_States.Exists(s => s.enabled); } }

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			m_States.RemoveAll(s => s.name == newName);
			m_States.Add(new AnimationState(newName, clip));
			if ((object)m_Clip == null)
				m_Clip = clip;
		}

		public bool Play()
		{
			AnimationState s = (object)m_Clip == null ? null : m_States.Find(st => st.clip == (object)m_Clip);
			return s != null && Play(s.name);
		}

		/// <summary>Stops and rewinds the other states; this one plays on from its current time.</summary>
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in m_States)
				if (s != state)
				{
					s.enabled = false;
					s.time = 0f;
				}
			state.enabled = true;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_States)
				s.time = 0f;
		}

		/// <summary>Applies the states' current pose; placeholder clips have no curves, so nothing moves.</summary>
		public void Sample() { }

		internal override void EngineUpdate(float deltaTime)
		{
			foreach (AnimationState s in m_States)
				s.Advance(deltaTime);
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map)
		{
			base.CopyFrom(src, map);
			Animation a = (Animation)src;
			m_Clip = a.m_Clip;
			foreach (AnimationState s in a.m_States)
				m_States.Add(s.Clone());
		}
	}
}
