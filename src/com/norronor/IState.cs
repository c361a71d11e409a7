namespace com.norronor
{
	/// <summary>
	/// One state of a state machine: entered once, updated repeatedly while active, and exited
	/// once.
	/// </summary>
	public interface IState
	{
	    ///<summary>
	    /// Return this object's class name.
	    ///</summary>
		string Id
		{
			get;
		}
		
	    /// <summary>
	    /// Logic to run when the state is entered.
	    /// </summary>
	    void Enter();
	
	    /// <summary>
	    /// Logic to constantly run while the state is running.
	    /// </summary>
	    void Update();
	
	    /// <summary>
	    /// Logic to run when exiting the state.
	    /// </summary>
	    void Exit();
		
	}
}
