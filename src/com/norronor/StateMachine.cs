namespace com.norronor
{
	/// <summary>
	/// Holds the current IState: a change exits the old state and enters the new one, and Update
	/// runs the current state's Update.
	/// </summary>
	public class StateMachine
	{
		private IState m_pCurrentState;

		public IState CurrentState
		{
			get { return m_pCurrentState; }
		}

		public void ChangeState(IState pState)
		{
			if (m_pCurrentState != null)
			{
				m_pCurrentState.Exit();
			}

			m_pCurrentState = pState;

			if (m_pCurrentState != null)
			{
				m_pCurrentState.Enter();
			}
		}

		public void Update()
		{
			if (m_pCurrentState != null)
			{
				m_pCurrentState.Update();
			}
		}
	}
}
