using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Integer-keyed state machine. Setting State always runs the current state's exit and the new
/// state's enter, even when the value does not change; callbacks get the master clock's time.
/// </summary>
public class FiniteStateMachine : MonoBehaviour
{
	public delegate void StateCallback(FSMObject pSelf, float fTime);

	public class FSMObject
	{
		private class StateEntry
		{
			public StateCallback Enter;
			public StateCallback Exec;
			public StateCallback Exit;
		}

		private Dictionary<int, StateEntry> m_kStates = new Dictionary<int, StateEntry>();
		private int m_iState = -1;
		private int m_iPrevState = -1;
		// No exit runs for the value a machine holds before its first change.
		private bool m_bStarted = false;

		public int State
		{
			get { return m_iState; }
			set
			{
				float fTime = TimeManager.Instance.MasterSource.TotalTime;
				StateEntry pEntry;

				if (m_bStarted && m_kStates.TryGetValue(m_iState, out pEntry))
				{
					pEntry.Exit(this, fTime);
				}

				m_iPrevState = m_iState;
				m_iState = value;
				m_bStarted = true;

				if (m_kStates.TryGetValue(m_iState, out pEntry))
				{
					pEntry.Enter(this, fTime);
				}
			}
		}

		public int PrevState
		{
			get { return m_iPrevState; }
		}

		public bool HasState(int iState)
		{
			return m_kStates.ContainsKey(iState);
		}

		/// <summary>
		/// Registering an id again replaces its callbacks.
		/// </summary>
		public void AddState(int iState, StateCallback pEnter, StateCallback pExec, StateCallback pExit)
		{
			StateEntry pEntry = new StateEntry();
			pEntry.Enter = pEnter;
			pEntry.Exec = pExec;
			pEntry.Exit = pExit;
			m_kStates[iState] = pEntry;
		}

		public void Update()
		{
			StateEntry pEntry;
			if (m_bStarted && m_kStates.TryGetValue(m_iState, out pEntry))
			{
				pEntry.Exec(this, TimeManager.Instance.MasterSource.TotalTime);
			}
		}
	}

	protected FSMObject fsmObject = new FSMObject();

	public int startState = -1;

	public int State
	{
		get { return fsmObject.State; }
		set { fsmObject.State = value; }
	}

	public int PrevState
	{
		get { return fsmObject.PrevState; }
	}

	/// <summary>
	/// Enters startState when it was registered before Start; subclasses that register their states
	/// later set their first state themselves.
	/// </summary>
	protected void Start()
	{
		if (fsmObject.HasState(startState))
		{
			State = startState;
		}
	}
}
