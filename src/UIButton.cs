using UnityEngine;

/// <summary>
/// A clickable UI object (it needs a collider): a click sends Message to Target with the button as
/// argument, unless the button is disabled or a modal popup covers it.
/// </summary>
public class UIButton : MonoBehaviour
{
	public enum StateType
	{
		NORMAL,
		ACTIVE,
		DISABLED
	}

	public GameObject Target;
	public string Message;
	public StateType State;

	void OnMouseUpAsButton()
	{
		if(State == StateType.DISABLED || GameManager.Instance.uiManager.IsBlocked(gameObject))
			return;

		Target.SendMessage(Message, this, SendMessageOptions.DontRequireReceiver);
	}
}
