// Stand-in for Unity 4's legacy Animation, AnimationState and AnimationClip: named clips with a
// length (placeholder clips carry no curves), states whose time advances by speed * deltaTime while
// playing; a clip stops at its end with normalizedTime held at 1.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		public float length;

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

		internal AnimationState(string name, AnimationClip clip)
		{
			this.name = name;
			this.clip = clip;
		}

		public float length { get { return clip.length; } }

		public float normalizedTime
		{
			get { return length > 0f ? time / length : 1f; }
			set { time = value * length; }
		}

		internal void Advance(float dt)
		{
			if (!enabled)
				return;
			time += speed * dt;
			if (time >= length)
			{
				time = length;
				enabled = false;
			}
		}
	}

	public sealed class Animation : Behaviour
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;

		/// <summary>The default clip: the first one added unless set.</summary>
		public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }

		public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }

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
	}
}
