using UnityEngine;

/// <summary>
/// Marks a page of the UI. UIManager sends EnterMessage when the page is shown and ExitMessage when
/// it is left, with the page as argument, to the page's own object; an empty name sends nothing.
/// </summary>
public class UIPage : MonoBehaviour
{
	public string EnterMessage;
	public string ExitMessage;
}
