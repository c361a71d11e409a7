// Stand-in for Unity 4's coroutines (Coroutine, YieldInstruction, WaitForFixedUpdate): IEnumerators
// stepped by the player loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Fixed, Child }

		static readonly List<Coroutine> s_Running = new List<Coroutine>();
		static int s_Pass;

		readonly MonoBehaviour m_Owner;
		readonly IEnumerator m_Routine;
		bool m_Done;
		Wait m_Wait;
		int m_YieldFrame, m_YieldPass;
		object m_WaitOn;
		Coroutine m_Parent;

		Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}

		/// <summary>As Unity: runs the first step at once; refused on an inactive object.</summary>
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (!owner.m_GameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(owner, routine);
			s_Running.Add(c);
			c.Step();
			return c;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Running)
				if (c.m_Owner == (object)owner)
					c.m_Done = true;
			s_Running.RemoveAll(c => c.m_Done);
		}

		internal static void Clear() { s_Running.Clear(); }

		/// <summary>Resumes the coroutines whose wait of this kind is over (Frame also covers Seconds and downloads).</summary>
		internal static void Resume(Wait kind)
		{
			s_Pass++;
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Done || c.m_YieldPass == s_Pass)
					continue;
				bool ready;
				if (kind == Wait.Fixed)
					ready = c.m_Wait == Wait.Fixed;
				else if (c.m_YieldFrame >= Time.frameCount)
					ready = false;
				else
					ready = c.m_Wait == Wait.Frame;
				if (ready)
					c.Step();
			}
			s_Running.RemoveAll(c => c.m_Done);
		}

		void Step()
		{
			while (!m_Done)
			{
				bool more;
				try
				{
					more = m_Routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					more = false;
				}
				if (!more)
				{
					m_Done = true;
					if (m_Parent != null && !m_Parent.m_Done && m_Parent.m_WaitOn == this)
						m_Parent.Step();
					return;
				}
				object y = m_Routine.Current;
				m_YieldFrame = Time.frameCount;
				m_YieldPass = s_Pass;
				m_WaitOn = y;
				// Only a Coroutine or a WaitForFixedUpdate gets its own wait here. Any other
				// yielded value, null included, resumes in the frame pass of a later frame, after
				// Update. Yield instructions that Unity times on their own therefore fall back to
				// that.
				if (y is Coroutine)
				{
					Coroutine child = (Coroutine)y;
					if (child.m_Done)
						continue;
					child.m_Parent = this;
					m_Wait = Wait.Child;
				}
				else if (y is WaitForFixedUpdate)
					m_Wait = Wait.Fixed;
				else
					m_Wait = Wait.Frame;
				return;
			}
		}
	}
}
