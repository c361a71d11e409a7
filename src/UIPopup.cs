using UnityEngine;

/// <summary>
/// Marks a popup of the UI, known by its object name. UIManager sends "OnShow" and "OnHide" to it
/// with the popup as argument.
/// </summary>
public class UIPopup : MonoBehaviour
{
}
