namespace com.norronor
{
	/// <summary>
	/// The state machine an IStateable exposes.
	/// </summary>
	public class StateMachine
	{
	}
}
