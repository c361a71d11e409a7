/*
 * Marks a type that exposes a read-only StateMachine property.
 */
namespace com.norronor
{
	public interface IStateable
	{
		StateMachine StateMachine
		{
			get;
		}
	}
}
